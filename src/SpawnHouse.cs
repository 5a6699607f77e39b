using UnityEngine;
using System.Collections;

/// <summary>
/// Spawner that keeps up to spawnedEnemiesNumberMax live enemies near the closest player. When
/// deadReplacement is set it stops after spawnedEnemiesMaxTotal spawns.
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class SpawnHouse : BaseDestructable 
{
	public Material normalMaterial;
	public Material hurtMaterial;
	
	public Vector3 spawnPosition;
	public Vector3 spawnDirection = Vector3.forward;
	
	public int spawnedEnemiesNumberMax = 2;												// How long enemy spawns are at the same time
	public float spawnRange = 20f;														// when player is within this range, it might start spawning
	public float spawnRate = 4f;														// spawn every x seconds
	
	public float activateDistance = 40;													// When Player is at this distance, it ativates Spawn_house
	
	public float hitPoints = 100f;														// The enemy hit-points
	public int scorePoints = 25;														// Score value
	
	public SpawnEnemyType spawnEnemyType;												// what goes out of spawner. Uses ENUM_Extra
	
	private Transform player;															// References Player. needed for distance checking
		
	private Transform [] spawnedEnemies;												// this array keeps references to the enemies recently spawned to limit numbers
	private int i;																		// interator to spawn them mainly
		
	public Transform childObjectWithMaterial;
	public GameObject deadReplacement;
	
	public AudioClip soundHit;															// initial sound when spawner gets hit
	public AudioClip soundPop;															// sound for when enemy spawns
	public AudioClip soundExplode;														// spawn_house end explosion similar to other enemies

	private Transform xForm;															// cached transform
	
	protected AttackerInfo lastAggressor;
	
	private int spawnedEnemiesNumber;
	private float lastSpawnedTime = -10;
	private bool limitSpawnedEnemies;

	private int spawnedEnemiesMaxTotal = 5;
	protected PersonalRNG pRNG = new PersonalRNG();

	private void Awake()
	{
		Initialize();
		if( deadReplacement )
		{
			AManager.instance.AddDamageReceiver();
		}
	}
	
	protected override void CheckIfItsCloseToPlayer()
	{
		if(deadReplacement)
		{
			// adding to aggro list if within distance and within view
			Vector3 xformPosition = transform.position; 

			// 400 is a 20 unit radius, squared. Only objects inside it that are also on screen go
			// into the aggro list.
			if( (AManager.instance != null && (xformPosition - levelStatus.CachedMainController.PlayerOneTransform.position).sqrMagnitude < 400f) 
			   || (AManager.instance.SplitScreen && (xformPosition - levelStatus.CachedMainController.PlayerTwoTransform.position).sqrMagnitude < 400f) )
			{
				Vector3 viewportPoint = levelStatus.CachedMainController.mainCamera.WorldToViewportPoint(xformPosition);
				// The viewport y starts at 0.1, not 0, so the bottom tenth of the screen does not
				// count as in view.
				if(viewportPoint.x <= 1 && viewportPoint.x >= 0 && viewportPoint.y <= 1 && viewportPoint.y >= 0.1f)
				{
					AManager.instance.enemyList.Add(attackerInfo);
				}
			}
			else
			{
				AManager.instance.enemyList.Remove( transform );
			}
		}
	}
	
	IEnumerator CheckClosestPlayersDistance()
	{
		while(true)
		{
			player = AManager.instance.playerList.GetClosest(xForm.position, true);	// get closest player position for distance checking. important for sharing points fairly when playing coop
			
			yield return new WaitForSeconds(1);
		}
	}
	
	private void Start()
	{
		// make spawner quit spanwing if its a dead replacement one. no point
		if(deadReplacement)
		{
			// Only a spawner that has a dead replacement has a lifetime spawn cap.
			limitSpawnedEnemies = true;
		}
		else
		{
			limitSpawnedEnemies = false;
		}
		
		if(AManager.HardDifficulty)
		{
			// Hard difficulty halves the spawn interval and doubles both the live and the total
			// limits.
			spawnRate = spawnRate / 2f;
			spawnedEnemiesNumberMax *= 2;
			spawnedEnemiesMaxTotal *= 2;
		}
		
		
		xForm = transform;
		player = AManager.instance.playerList.GetClosest(xForm.position, true);	// get closest player position for distance checking. important for sharing points fairly when playing coop
		// The array is sized after the hard difficulty change, so the number of slots follows the
		// doubled limit.
		spawnedEnemies = new Transform[spawnedEnemiesNumberMax];
		
		if((player.position - xForm.position).sqrMagnitude < activateDistance * activateDistance)		// activate right away if player is close enough
		{
			Activate();
		}else																							// set off to save resources until player is close enough
		{
			gameObject.active = false;
		}
		
		levelStatus.AddKeyEnemy(gameObject);
	}

	public override void Activate() 
	{
		SetActive();
		StartCoroutine( EnemyStateLoop());
	
		// In co-op the closest player is checked again every second so the score goes to the
		// nearer player. The coroutine is stopped first so that activating again does not run two
		// copies.
		if(AManager.instance.COOP) // if multiplayer, update which player owns this damageReceive for scorecredit when killed
		{
			StopCoroutine( "CheckClosestPlayersDistance");
			StartCoroutine( "CheckClosestPlayersDistance");
		}
	}
	
	private IEnumerator EnemyStateLoop()																// state machine
	{
		if(limitSpawnedEnemies)
		{
			while(spawnedEnemiesNumber < spawnedEnemiesMaxTotal)
			{
				yield return StartCoroutine( Spawn());
			}
		}
		else
		{
			while(true)
			{
				yield return StartCoroutine( Spawn());
			}
		}
	}
	
	private IEnumerator Spawn()																		
	{
		yield return new WaitForSeconds(0.5f);															// reasonable delay to spawn thus attacking on after a bit when starting game however, if more time is added (ie a couple of seconds) then the enemies look like invisibles
		
		// The random jitter is drawn again every half second, so with spawnRate 4 a spawn needs
		// between 3 and 9 seconds since the last one.
		if( (xForm.position - player.position).sqrMagnitude < spawnRange * spawnRange &&  Time.time > spawnRate + lastSpawnedTime + pRNG.Range(-1f,5f))
		{
			for(i = 0; i < spawnedEnemiesNumberMax; i++)
			{
				// A slot counts as free once its enemy has been destroyed, because Unity's null
				// check treats destroyed objects as null.
				if(spawnedEnemies[i] == null)														// keep track of how many enemies were spawned. dont want too many
				{
					// The count goes up even when the spawn fails, so failed spawns still use up
					// the lifetime cap.
					spawnedEnemiesNumber++;
					spawnedEnemies[i] = levelStatus.SpawnEnemyAtPosition(xForm.TransformPoint( spawnPosition), spawnEnemyType);
					
					if(spawnedEnemies[i])
					{
						spawnedEnemies[i].rotation = Quaternion.LookRotation(spawnDirection);
						Utils.PlaySoundClip(audio, soundPop);
						
						AManager.instance.ExtraSpawnedDamageReceivers++; // not needed as backup doesnt count as key

						lastSpawnedTime = Time.time;
					}
					// At most one enemy spawns per pass.
					break;
				}
			}
		}
	}
	
	private void ApplyFireDamage(AttackerInfo ai)
	{
		ApplyDamage(ai);
	}
	
	private void ApplyDamage(AttackerInfo ai)
	{
		// The aggressor is recorded even when the hit is ignored, so the score goes to whoever hit
		// last.
		lastAggressor = ai;
		float damage = ai.Damage;
		
		if(hitPoints <= 0) 
		{
			return;
		}
		else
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
				if(soundHit)
				{
					Utils.PlaySoundClip(audio, soundHit);
				}
				
				if(childObjectWithMaterial)
				{
					StartCoroutine(SwitchColorDamage());		// change the appearence of enemy to indicate it has taken damage				
				}
			}
		}
	}
	
	private IEnumerator SwitchColorDamage()
	{
		if(childObjectWithMaterial)
		{
			childObjectWithMaterial.renderer.material = hurtMaterial;
			yield return new WaitForSeconds(0.1f);
			childObjectWithMaterial.renderer.material = normalMaterial;
		}
	}

	protected override void Die()
	{
		RemoveFromDestructablesList();
		
		if(soundExplode)
		{
			Utils.PlayClipAtPoint( soundExplode, xForm.position ); 
		}

		if (Camera.main)
			Camera.main.SendMessage("ShakeCamera", 2f, SendMessageOptions.DontRequireReceiver);
		
		AManager.instance.ScoreAdd( scorePoints, xForm.position, true, lastAggressor );
		
		levelStatus.RemoveKeyEnemy(gameObject); // this is used to know if player has reached the level goal of enemies to kill . most levels don't use it

		levelStatus.AddKilledDamageReceiver(); // make sure to call this to update extraDamageReceivers( the ones that arent counted in levelStatus enemyCount
		
		Transform explosionEffect =  AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionSmoke);
		if(explosionEffect)
		{
			explosionEffect.position = xForm.position;
			explosionEffect.rotation = Quaternion.identity;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		if(deadReplacement)
		{
			deadReplacement.gameObject.active = true;
		}
		
		if(childObjectWithMaterial)
		{
			Destroy(childObjectWithMaterial.gameObject);
		}
		
		if(pRNG.value < 0.2f) // small chance to play laugh voice
		{
			VoiceManager.instance.PlayRandomLaugh();
		}
		
		// Only this component is removed. The building and its dead replacement stay in the scene.
		Destroy(this);
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.TransformPoint( spawnPosition), spawnRange);
		
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.TransformPoint( spawnPosition), 0.2f);
	}
}
