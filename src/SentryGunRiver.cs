using UnityEngine;
using System.Collections;


/// <summary>
/// River version of the turret. It aims ahead of the target by the raft's heading and snaps
/// straight to that rotation.
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class SentryGunRiver : BaseEnemy 
{
	FireBullet fireBullet;															// Used in multiplayer for syncronising bullet fire over network

	public ParticleEmitter metalExplosion;											// sparks coming out of turret when it dies
	public Transform deadReplacement;												// gui after sentry gun is destroyed
	public ParticleEmitter particleBulletsEmitter;									// partice effect for the bullets
	public AudioClip soundExplode;													// sound plays when gun dies
	public RaftWater Raft;
	public float attackRange = 15;													// How close player should be to be visible by turret before it attacks;
	public float shootAngleDistance = 10;											// accuracy check variable, so gun doesn't shoot backwards. no real impact
	public float shootRateSeconds = 1;												// what is minimum time between bursts of fire
	public int maxBulletsEmitted = 3;												// number of bullets emited per burst
	
	protected override void Awake()
	{
		Initialize();
		
		xForm = transform;
		attackerInfo = new AttackerInfo(xForm);
		
		AManager.instance.AddDamageReceiver();
	}
	
	void Start()
	{
		levelStatus = (LevelStatus) GameObject.Find( "/Level" ).GetComponent( "LevelStatus" );
		if(!levelStatus)
		{
			Debug.Log("Turret: ERROR! NO LEVEL STATUS SCRIPT FOUND.");
		}
		
		if(!currentTarget) // if its undefined because we dont have a parent spawner.
		{
			currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
		}
		
		if(particleBulletsEmitter == null)													// need to get this in case this turret is spawned
		{
			particleBulletsEmitter = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));
		}
		
		// Counted as an ordinary enemy, not a key enemy, and unlike SentryGun it skips the check
		// on whether the player has already passed it.
		levelStatus.AddEnemy(gameObject);
		
		fullHitPoints = originalFullHitPoints + originalFullHitPoints * AManager.difficultyLevel;
		fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
		
		if(AManager.HardDifficulty)
		{
			fullHitPoints *= 2;
		}
		
		hitPoints = fullHitPoints;	
		
		targetDir = currentTarget.position -  xForm.position; 																	// used to get distance in update so it knows when to enable turret guns
		
		if(targetDir.sqrMagnitude < activateDistance * activateDistance)						// if player is within range when level starts, activate
		{
			Activate();
		}
		else
		{
			gameObject.active = false;
		}
	}
	
	public override void Activate()
	{
		SetActive();
		
		if(particleBulletsEmitter)
		{
			particleBulletsEmitter.emit = false;
		}
		StartCoroutine(EnemyStateLoop());
		StartAggroSystem();
	}
	
	IEnumerator EnemyStateLoop()
	{
		while(!dead)
		{
			yield return StartCoroutine(Attack());	
		}
	}
	
	IEnumerator Attack()
	{
		// Same burst timing as SentryGun, 0.1 seconds between shots and then shootRateSeconds
		// between bursts.
		if(targetDir.sqrMagnitude < attackRange * attackRange)									// enable shooting when player is within range
		{
			int i=0;
			while(i < maxBulletsEmitted)														// emit set number of bullets
			{
				particleBulletsEmitter.Emit(1);
				Utils.PlaySoundClip(audio, soundShoot);
				
				yield return new WaitForSeconds(0.1f);
				
				i++;
			}
			
		}else																					// disable emitter
		{
			particleBulletsEmitter.emit = false;
		}
		yield return new WaitForSeconds(shootRateSeconds);										// wait until cycle repeats again
	}
	
	void Update( )
	{
		// getRaftDirection is a unit vector, so the aim point sits one unit ahead of the target in
		// the raft's direction of travel.
		targetDir = currentTarget.position + Raft.getRaftDirection() - xForm.position; 									// djust  direction from turret to player
		
		targetDir.y = 0;
		Quaternion rot = Quaternion.LookRotation( targetDir ); 									// rotate the gun to face player
		xForm.rotation = rot;
	}
	
	public override void ApplyFireDamage(AttackerInfo ai)
	{
		StartCoroutine(ApplyDamage(ai));
	}	
	
	public override IEnumerator ApplyDamage(AttackerInfo ai)
	{
		
		StartCoroutine( base.ApplyDamage(ai) );
		
		float damage = ai.Damage;
		
		if(hitPoints > 0)
		{
			hitPoints -= damage;
			
			if(hitPoints <= 0)
			{
				// Play the death animation on all clients.
				if(Utils.IsNetworkGame)
				{
					KillOnNetwork();
				}
				else
				{
					Die();
				}
				
			}else
			{
				AManager.instance.PlayClipAtPointNotLooping(soundHit,xForm.position);

				StartCoroutine(SwitchColorDamage());										// change the appearence of enemy to indicate it has taken damage				
			}
		}
		
		yield return null;
	}
	
	protected override IEnumerator SwitchColorDamage()
	{
		renderer.material = hurtMaterial;
		yield return new WaitForSeconds(0.1f);
		renderer.material = normalMaterial;
	}
	
	protected override IEnumerator DieCR()
	{
		particleBulletsEmitter.emit = false;
		
		dead = true;
		
		RemoveFromDestructablesList();
		
		Utils.PlayClipAtPoint(soundExplode, xForm.position);

		if (Camera.main)
			Camera.main.SendMessage("ShakeCamera", 3f, SendMessageOptions.DontRequireReceiver);
		
		AManager.instance.ScoreAdd( scorePoints, xForm.position, true, lastAggressor );			// player gets points
		
		// remove emitter so old particles disappear slowly while destroying this
		if(particleBulletsEmitter)
		{
			particleBulletsEmitter.emit = false;
			particleBulletsEmitter.transform.parent = null;
			Destroy(particleBulletsEmitter.gameObject, 1);
		}
		
		Destroy(gameObject); 
		
		// Destroy only takes effect at the end of the frame, so gameObject and xForm are still
		// usable below.
		levelStatus.RemoveEnemy(gameObject);
		levelStatus.AddKilledDamageReceiver( ); // make sure to call this to update extraDamageReceivers( the ones that arent counted in levelStatus enemyCount
		
		Transform explosionEffect =  AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionSmoke);
		if(explosionEffect)
		{
			explosionEffect.position = xForm.position;
			explosionEffect.rotation = xForm.rotation;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		if(metalExplosion)
		{
			metalExplosion.Emit();
		}
		
		if(deadReplacement)
		{
			deadReplacement.gameObject.active = true;
			deadReplacement.rotation = xForm.rotation;
		}
		
		yield return null;
	}
}
