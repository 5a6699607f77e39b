using UnityEngine;
using System.Collections;


/// <summary>
/// Chases the most aggressive nearby player and explodes on contact, damaging every collider within
/// kamikazeExplosionRadius.
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class KamikazeFast : BaseEnemy 
{
	public AudioClip soundAttack;												// sound when Kamikaze gets triggered
	public AudioClip soundExplode;

	public float waitTime = 1f;													// Minimum time to wait between shots
	public float kamikazeRadius = 1.4f;
	public float kamikazeExplosionRadius = 3.1f;
	public float kamikazeExplosionPower = 10f;
	public float kamikazeExplosionDamage = 100f;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Without a spawner to hand over a target, this picks the most aggressive player within
		// attackDistance of where it stands.
		if(!currentTarget) // if its undefined because we dont have a parent spawner.
		{
			currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
		}
		
		AManager.instance.AddDamageReceiver();
	}
	
	void Start()
	{
		audio.playOnAwake = false;
		
		levelStatus.AddEnemy(gameObject);
		
		// Squared distances avoid a square root. An enemy out of activateDistance is switched off
		// until something calls Activate.
		if((currentTarget.position - xForm.position).sqrMagnitude < activateDistance * activateDistance)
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
		anim.wrapMode = WrapMode.Loop;

		goingAroundObstacles = false;
		anim.Play("run");
		Utils.PlaySoundClip(audio, soundAttack);
		
		StartLerpingOnNetwork();

		StartCoroutine("Attack");
		StartAggroSystem();
	}
	
	/// <summary>
	/// Runs once per frame until dead. It steers straight at the target, so it only goes around
	/// obstacles through the navigation the base class supplies.
	/// </summary>
	IEnumerator Attack()
	{
		while(!dead)
		{
			xForm.LookAt(currentTarget.position);											// look at player Attack
			// SimpleMove applies gravity itself and takes a speed in units per second, so
			// attackSpeed is not scaled by deltaTime here.
			direction = xForm.TransformDirection(Vector3.forward * attackSpeed);			// move in the direction its looking
			characterController.SimpleMove(direction);										// move with speed in the 4 directions presed 
			
			// Touching the target counts as death, which sets off the same explosion as being shot
			// down.
			if((xForm.position - currentTarget.position).sqrMagnitude < kamikazeRadius * kamikazeRadius)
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
			
			yield return null;
		}
	}
	
	public override IEnumerator ApplyDamage(AttackerInfo ai)
	{
		// The base damage handling finishes before the hit points are changed here.
		yield return StartCoroutine( base.ApplyDamage(ai) );
		
		float damage = ai.Damage;
		
		// Hits after death are ignored, so Die cannot run twice from overlapping damage.
		if(hitPoints <= 0f || dead)
		{
			yield return null;
		}
		else
		{
			hitPoints -= damage;
			
			if(!dead && hitPoints <= 0f)
			{
				//Play the death animation on all clients.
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
				// Fire hits skip the hit sound. The flag is cleared after each hit so a later
				// bullet hit plays it again.
				if (!fireDamage)
					AManager.instance.PlayClipAtPointNotLooping(soundHit,xForm.position);

				fireDamage = false;
				StartCoroutine(SwitchColorDamage());		// change the appearence of enemy to indicate it has taken damage	
			}
		}
	}


	public override void ApplyFireDamage(AttackerInfo ai)
	{
		fireDamage = true;
		StartCoroutine(ApplyDamage(ai));

		fireHitCount++;

		// The count is reset when the enemy catches fire, so it only ignites again after another
		// run of fire hits.
		if (fireHitCount > catchFireHitCount)
		{
			fireHitCount = 0;
			AManager.instance.SetEnemyOnFire(transform);
		}
	}

	/// <summary>
	/// The explosion damages everything in range, including other enemies and players.
	/// </summary>
	protected override IEnumerator DieCR()
	{
		dead = true;
		StopCoroutine("Attack");
		
		Vector3 transformPosition = xForm.position; 
		//	 explosion start
		if(Camera.main)
		{
			Camera.main.SendMessage("ShakeCamera", 1.2f, SendMessageOptions.DontRequireReceiver);
		}
		
		Utils.PlayClipAtPoint(soundExplode, transformPosition); 
	
		
		Collider[] colliders = Physics.OverlapSphere(transformPosition, kamikazeExplosionRadius);
		
		bool playerDeservesPoints = true; 				// this is used to tell AManager that player deserves points for killing this enemy . This is not true if any player gets hit
		
		foreach(Collider hit in colliders)
		{

			Vector3 closestPoint = hit.ClosestPointOnBounds(transformPosition);

			float distance = Vector3.Distance(closestPoint, transformPosition);
			// Damage falls off linearly from the edge of each collider's bounds. With radius 3.1
			// and damage 100, a collider 1.55 away takes 50 and one at 3.1 or beyond takes 0.
			float damage = 1f - Mathf.Clamp01(distance / kamikazeExplosionRadius);
			damage *= kamikazeExplosionDamage;
			
			// The one attackerInfo object is reused for every collider, so each receiver gets the
			// Damage value of its own turn.
			attackerInfo.Damage = damage;

			hit.SendMessageUpwards("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);

			// When layer 12 is inside the blast, no score or kill count is given.
			if(hit.gameObject.layer == Cnst.LAYER_PLAYER)
			{
				playerDeservesPoints = false;
			}
		}
		Transform explosionEffect =  AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
		if(explosionEffect)
		{
			explosionEffect.position = xForm.position;
			explosionEffect.rotation = Quaternion.identity;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		//	 explosion end  
		
		if(playerDeservesPoints)
		{
			levelStatus.AddKilledDamageReceiver( ); // this is used to know if player has reached the level goal of enemies to kill . most levels don't use it
			AManager.instance.ScoreAdd( scorePoints, xForm.position, false, lastAggressor);
		}
		
		NetworkDeactivate(true);
		
		levelStatus.RemoveEnemy(gameObject);										// make sure to call this to update extraDamageReceivers( the ones that arent counted in levelStatus enemyCount

		yield return null;
	}
	
	/// <summary>
	/// Explodes with no damage, no score and no kill count.
	/// </summary>
	void AutoKill()
	{
		dead = true;
		StopCoroutine("Attack");
		
		Vector3 transformPosition = xForm.position; 
		
		Utils.PlayClipAtPoint(soundExplode, transformPosition); 

		Transform explosionEffect =  AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
		if(explosionEffect)
		{
			explosionEffect.position = xForm.position;
			explosionEffect.rotation = xForm.rotation;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		NetworkDeactivate(true);
		
		levelStatus.RemoveEnemy(gameObject);	// make sure to call this to update extraDamageReceivers( the ones that arent counted in levelStatus enemyCount
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, kamikazeRadius);
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, attackDistance);
		
	}
	
}
