/*
 * Runs a suicide enemy that charges its target and explodes. Awake counts it as a damage receiver,
 * and Start registers it with the level, activating it only when the target is within
 * activateDistance. Activate starts network lerping, the aggro system, and an EnemyStateLoop that
 * alternates Attack and Idle until death. Attack turns toward the target, charges, and kills the
 * enemy on contact. DieCR produces an area blast that damages everything in range and scores only
 * if no player was caught in it.
 */
using System;
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class KamikazeEnemy : BaseEnemy {

	public AudioClip soundHit1;
	public AudioClip soundHit2;
	public AudioClip soundAttack;
	public AudioClip soundExplode;

	public bool startIdle = false;
	
	/// <summary>
	/// Contact distance: Attack kills the enemy once its centre is within this radius of the
	/// target.
	/// </summary>
	public float kamikazeRadius = 1.4f;
	/// <summary>
	/// Blast damage falls linearly from kamikazeExplosionDamage at the centre to zero at this
	/// radius.
	/// </summary>
	public float kamikazeExplosionRadius = 3.1f;
	public float kamikazeExplosionPower = 10.0f;
	public float kamikazeExplosionDamage = 100.0f;
	
	// Use this for initialization
	protected override void  Awake (){
		
		base.Awake();
		
		AManager.instance.AddDamageReceiver();
	}
	
	// Use this for initialization
	void Start () {

		// Finds LevelStatus on the root object named Level.
		levelStatus = (LevelStatus) GameObject.Find("/Level").GetComponent("LevelStatus");
		
		if (!levelStatus)
		{
			Debug.Log("KamikazeEnemy: ERROR! NO LEVEL STATUS SCRIPT FOUND.");
		}
		
		if( !currentTarget )
		{
			currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
		}

		levelStatus.AddEnemy(gameObject);
			
		if( ((currentTarget.position - xForm.position).sqrMagnitude) < (activateDistance * activateDistance) )
		{
			Activate();
		}
		else
		{
			gameObject.active = false;
		}
	}
	
	public override void  Activate ()
	{
		SetActive();

		anim.wrapMode = WrapMode.Loop;
		
		goingAroundObstacles = false;
		anim.Play("idle");
		
		if( !currentTarget )
		{
			currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
		}
		
		StartLerpingOnNetwork();
		StartCoroutine(EnemyStateLoop());
		
		StartAggroSystem();
	}
	
	IEnumerator EnemyStateLoop ()
	{
		// With startIdle, one Idle runs before the first attack; after that, Attack and Idle
		// alternate until death.
		if( startIdle )
		{
			yield return StartCoroutine(Idle());
		}
		
		while(!dead)
		{
			yield return StartCoroutine(Attack());
			yield return StartCoroutine(Idle());
		}
	}
	
	protected override IEnumerator Idle ()
	{
		yield return new WaitForSeconds(idleTime);
		
		while (true)
		{
			yield return new WaitForSeconds(0.2f);
			// Checked every 0.2 s with a jittered threshold. With attackDistance 10 and pRNG.value
			// 0.9, the limit is 10 × (10 + 2) = 120, so the enemy leaves Idle within about 11
			// units.
			if( (xForm.position - currentTarget.position).sqrMagnitude < attackDistance * (attackDistance + (pRNG.value - 0.5f)*5.0f) )
			{
				break;
			}
		}
	}
	
	IEnumerator Attack()
	{
		Utils.PlaySoundClip(audio, soundAttack);
		
		anim.CrossFade("run");

		float angle = 180.0f;
		// The turn phase ends only once the enemy is within 5 degrees of the target and at least
		// attackTurnTime has passed.
		float time = 0.0f;
		// initial random run
		while (angle > 5.0f || time < attackTurnTime)
		{
			time += Time.deltaTime;
			angle = Mathf.Abs( RotateTowardsPosition (currentTarget.position, rotateSpeed) );
			
			// Forward speed scales with facing: 0° gives full speed, 45° half speed, 90° or more
			// none.
			float move = Mathf.Clamp01( (90 - angle) / 90);
			
			// The run clip's speed and blend weight follow the same factor, so the stride slows
			// during sharp turns.
			anim["run"].speed = anim["run"].weight = move;
			direction = xForm.TransformDirection (Vector3.forward * attackSpeed * move);
			
			characterController.SimpleMove(direction);
			
			yield return null;
		}
		
		float timer = 0.0f;
		bool lostSight = false;
		// Charge phase. It ends after extraRunTime seconds, counted only after the target leaves a
		// 40 degree cone, or earlier once actual speed drops below 30% of attackSpeed.
		while (timer < extraRunTime)
		{
			angle = RotateTowardsPosition (currentTarget.position, attackRotateSpeed);

			if( Mathf.Abs(angle) > 40.0f )
			{
				lostSight = true;
			}
			
			if( lostSight )
			{
				timer += Time.deltaTime;
			}
			
			direction = xForm.TransformDirection (Vector3.forward * attackSpeed);
			
			characterController.SimpleMove(direction);

			// Coming within kamikazeRadius of the target kills the enemy through KillOnNetwork or
			// Die.
			if( (xForm.position - currentTarget.position).sqrMagnitude < (kamikazeRadius * kamikazeRadius) )
			{
				if(Utils.IsNetworkGame)
				{
					KillOnNetwork();
				}
				else
				{
					Die();
				}
			}
			
			if (characterController.velocity.sqrMagnitude < (attackSpeed * attackSpeed * (0.3f * 0.3f)))
			{
				break;
			}
			
			yield return null;				
		}
		
		anim.CrossFade("idle");
	}

		
	
	public override IEnumerator ApplyDamage (AttackerInfo ai)
	{
		
		// Waits for base handling to finish, then stops early if the enemy is already dead or out
		// of hit points.
		yield return StartCoroutine(base.ApplyDamage(ai));
		
		float damage = ai.Damage;
		
		if( hitPoints <= 0 || dead )
		{
			yield break;
		}
		
		if(!fireDamage)
		{
			// On a non-fire hit, picks one of the two hit sounds.
			if( pRNG.Range(1, 3) == 1 )
			{
				Utils.PlaySoundClip(audio, soundHit1);
			}
			else
			{
				Utils.PlaySoundClip(audio, soundHit2);
			}
		}
		fireDamage = false;
		
		hitPoints -= damage;
		if (!dead && (hitPoints <= 0))
		{
			if( Utils.IsNetworkGame )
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
			StartCoroutine(SwitchColorDamage());
		}
	}
	
	/// <summary>
	/// Marks the hit as fire so ApplyDamage skips the hit sound. After more than catchFireHitCount
	/// fire hits, it sets the enemy alight and resets the count.
	/// </summary>
	public override void ApplyFireDamage (AttackerInfo ai)
	{
		fireDamage = true;
		
		StartCoroutine(ApplyDamage(ai));
		
		fireHitCount ++;
		if( fireHitCount > catchFireHitCount )
		{
			fireHitCount = 0;
			
			AManager.instance.SetEnemyOnFire(transform);
		}
	}
	
	protected override IEnumerator DieCR ()
	{
		dead = true;
		
		// Cached so the sound, the blast centre and the distance checks all use one point.
		Vector3 transformPosition = xForm.position;
		
		if( Camera.main )
		{
			// Sent as a message, so a main camera without ShakeCamera is simply ignored.
			Camera.main.SendMessage( "ShakeCamera", 1.2f, SendMessageOptions.DontRequireReceiver );
		}


		Utils.PlayClipAtPoint(soundExplode, transformPosition);
			
		Collider[] colliders = Physics.OverlapSphere (transformPosition, kamikazeExplosionRadius);
		bool playerDeservesPoints = true;

		foreach (Collider hit in colliders)
		{	
			Vector3 closestPoint = hit.ClosestPointOnBounds(transformPosition);
			float distance = Vector3.Distance(closestPoint, transformPosition);
			
			// The closer to transformPosition, the power goes closer to 1
			
			float damage = 1.0f - Mathf.Clamp01( distance / kamikazeExplosionRadius );
			// Falloff from the nearest bounds point: at 0 units the full 100, at 1.55 units (half
			// of 3.1) 50, at 3.1 units or more 0.
			damage *= kamikazeExplosionDamage; 
			
			// The shared attackerInfo is overwritten for each collider so every receiver gets its
			// own distance-based damage.
			attackerInfo.Damage = damage;
			
			hit.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver );
	
			// A player caught in the blast forfeits the kill score and the laugh.
			if( hit.gameObject.layer == Cnst.LAYER_PLAYER )
			{
				playerDeservesPoints = false;
			}
		}
		
		Transform explosionEffect  = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
		
		if( explosionEffect )
		{
			explosionEffect.position = xForm.position;
			
			explosionEffect.rotation = xForm.rotation;
		
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		if( playerDeservesPoints )
		{
			if( pRNG.value < 0.2f )
			{
				VoiceManager.instance.PlayRandomLaugh();	
			}
			
			levelStatus.AddKilledDamageReceiver();
			AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor );
		}
		
		NetworkDeactivate(true);
		levelStatus.RemoveEnemy(gameObject);
		
		yield return null;	
	}
	
	private void AutoKill()
	{
		dead = true;
		
		Vector3 transformPosition = xForm.position;
		
		Utils.PlayClipAtPoint(soundExplode, transformPosition);
		
		Transform explosionEffect  = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
		
		if( explosionEffect )
		{
			explosionEffect.position = xForm.position;
			
			explosionEffect.rotation = Quaternion.identity;
		
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		NetworkDeactivate(true);
		levelStatus.RemoveEnemy(gameObject);
	}
	
	/// <summary>
	/// Editor view: the yellow sphere shows the contact radius, the red one the attack distance.
	/// </summary>
	void OnDrawGizmosSelected(){
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (transform.position, kamikazeRadius);
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position, attackDistance);
	}
}
