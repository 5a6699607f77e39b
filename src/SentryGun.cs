using UnityEngine;
using System.Collections;

/// <summary>
/// Turret that turns toward its target and fires fixed-size bursts while the target is within
/// attackRange.
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class SentryGun : BaseEnemy 
{
	FireBullet fireBullet;															// Used in multiplayer for syncronising bullet fire over network

	public ParticleEmitter metalExplosion;											// sparks coming out of turret when it dies
	public Transform deadReplacement;												// gui after sentry gun is destroyed
	public ParticleEmitter particleBulletsEmitter;									// partice effect for the bullets
	public ParticleEmitter particleBulletsEmitter2;									// TRiple Barrel Sentry Gun
	public AudioClip soundExplode;													// sound plays when gun dies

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
		if(AManager.HardDifficulty)
		{
			maxBulletsEmitted += 1;
		}
		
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
		
		// Hit points grow with the difficulty level and are clamped between the original value and
		// maxFullHitPoints. With 10 original hit points and difficulty level 2, that is 30, and
		// hard difficulty then doubles the clamped value.
		fullHitPoints = originalFullHitPoints + originalFullHitPoints * AManager.difficultyLevel;
		fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
		
		if(AManager.HardDifficulty)
		{
			fullHitPoints *= 2;
		}
		
		hitPoints = fullHitPoints;	
		
		
		// A target further along z than the turret means the turret is already behind the player,
		// so it removes itself instead of counting as a key enemy.
		if(currentTarget.position.z > xForm.position.z)				// helps gun to know if to add itself to enemy list or not. if player is behind gun, it must be activated by other means
		{
			dead = true;
			RemoveFromDestructablesList();
			Destroy(gameObject);
		}
		else
		{
			levelStatus.AddKeyEnemy(gameObject);
			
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
	}
	
	public override void Activate()
	{
		SetActive();
		if(particleBulletsEmitter)
		{
			particleBulletsEmitter.emit = false;
			
			if(particleBulletsEmitter2)
			{
				particleBulletsEmitter2.emit = false;
			}
		}
		StartCoroutine(EnemyStateLoop());
		StartAggroSystem();
	}
	
	IEnumerator EnemyStateLoop()
	{
		while(!dead)
		{
			// Each pass is one burst, or no burst, followed by the shootRateSeconds wait, so the
			// loop never spins within a single frame.
			yield return StartCoroutine(Attack());	
		}
	}
	
	IEnumerator Attack()
	{
		// targetDir is refreshed in Update, so the range check uses the last frame's direction,
		// with y flattened to 0.
		if(targetDir.sqrMagnitude < attackRange * attackRange)									// enable shooting when player is within range
		{
			int i=0;
			while(i < maxBulletsEmitted)														// emit set number of bullets
			{
				particleBulletsEmitter.Emit(1);
				if(particleBulletsEmitter2)
				{
					particleBulletsEmitter2.Emit(1);
				}
				
				
				Utils.PlaySoundClip(audio, soundShoot);
				
				// Shots are 0.1 seconds apart, so a burst of 3 lasts about 0.3 seconds before the
				// shootRateSeconds pause.
				yield return new WaitForSeconds(0.1f);
				
				i++;
			}
			
		}else																					// disable emitter
		{
			particleBulletsEmitter.emit = false;
			if(particleBulletsEmitter2)
			{
				particleBulletsEmitter2.emit = false;
			}
		}
		yield return new WaitForSeconds(shootRateSeconds);										// wait until cycle repeats again
	}
	
	void Update( )
	{
		targetDir = currentTarget.position -  xForm.position; 									// djust  direction from turret to player
		
		// Flattening the direction keeps the turret turning only around the vertical axis.
		targetDir.y = 0;
		Quaternion rot = Quaternion.LookRotation( targetDir ); 									// rotate the gun to face player
		xForm.rotation = Quaternion.Slerp( xForm.rotation, rot, Time.deltaTime * rotateSpeed ); // adjust speed with time
	}
	
	public override void ApplyFireDamage(AttackerInfo ai)
	{
		StartCoroutine(ApplyDamage(ai));
	}
	
	public override IEnumerator ApplyDamage(AttackerInfo ai)
	{
		// Unlike the kamikaze, the base damage runs at the same time as this method, not before
		// it.
		StartCoroutine( base.ApplyDamage(ai) );
		
		float damage = ai.Damage;
		
		// Damage is applied one frame after the hit.
		yield return null;
		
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
			}
			else
			{
				AManager.instance.PlayClipAtPointNotLooping(soundHit,xForm.position);

				StartCoroutine(SwitchColorDamage());										// change the appearence of enemy to indicate it has taken damage				
			}
		}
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
		if(particleBulletsEmitter2)
		{
			particleBulletsEmitter2.emit = false;
		}
		
		dead = true;
		
		RemoveFromDestructablesList();
		
		// pRNG.value below 0.2 gives a 20 percent chance.
		if(pRNG.value < 0.2f) // small chance to play laugh voice
		{
			VoiceManager.instance.PlayRandomLaugh();
		}
		
		Utils.PlayClipAtPoint(soundExplode, xForm.position);

		if (Camera.main)
			Camera.main.SendMessage("ShakeCamera", 3f, SendMessageOptions.DontRequireReceiver);

		AManager.instance.ScoreAdd( scorePoints, xForm.position, true, lastAggressor );			// player gets points
		
		// remove emitter so old particles disappear slowly while destroying this
		if(particleBulletsEmitter)
		{
			particleBulletsEmitter.emit = false;
			// The emitter is unparented and destroyed a second later, so bullets already fired
			// outlive the turret.
			particleBulletsEmitter.transform.parent = null;
			Destroy(particleBulletsEmitter.gameObject, 1);
		}
		if(particleBulletsEmitter2)
		{
			particleBulletsEmitter2.emit = false;
			particleBulletsEmitter2.transform.parent = null;
			Destroy(particleBulletsEmitter2.gameObject, 1);
		}
		
		Destroy(gameObject); 
			
		// Unity destroys objects at the end of the frame, so the calls after Destroy still see a
		// valid gameObject and xForm.
		levelStatus.RemoveKeyEnemy(gameObject);
		levelStatus.AddKilledDamageReceiver(); // make sure to call this to update extraDamageReceivers( the ones that arent counted in levelStatus enemyCount
		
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
