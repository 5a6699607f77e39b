using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class SurvivalKamikaze : BaseEnemy {

	public AudioClip soundAttack;
	public AudioClip soundExplode;
	
	private Transform explosionEffect;
	
	public float kamikazeRadius = 1.4f;
	public float kamikazeExplosionRadius = 3.1f;
	public float kamikazeExplosionPower = 10f;
	public float kamikazeExplosionDamage = 100f;
	
	// money is dropped 30% of the time instead of being dropped 100% of the time
	private float chanceToDropMoney = 0.3f;

	public override void Activate(int indexEnemyLevel) {
		base.Activate(indexEnemyLevel);
		
		// Kamikazes rarely drop a power up
		chanceToDropPowerUp = 0.1f;
		
		// Further increase the kamikaze speed if the difficulty level is higher
		attackSpeed += AManager.difficultyLevel; 
		// Clamped after the difficulty bonus so the speed ends up between 60% and 100% of
		// maxAttackSpeed, e.g. max 10 gives a range of 6 to 10 whatever the difficulty adds.
		attackSpeed = Mathf.Clamp(attackSpeed, maxAttackSpeed * 0.6f, maxAttackSpeed);
		
		// Play the attack sound clip
		Utils.PlaySoundClip(audio, soundAttack);
		
		// Start the kamikaze sequence
		StopCoroutine("Move");
		// Stopping by name first keeps a reactivated pooled kamikaze from running two Move loops
		// at once.
		StartCoroutine("Move");
			
		StartLerpingOnNetwork();
				
		// Only in single player games
		if(!Utils.IsNetworkGame) {
			StopCoroutine("Attack");
			// In single player this loop updates heading and direction; in network games Move does
			// that itself every frame instead.
			StartCoroutine("Attack");
		}
	}
	
	IEnumerator Attack() {
		while(!dead) {
			if(!goingAroundObstacles) {
				targetRotation = Quaternion.LookRotation(targetDir);
				direction = xForm.TransformDirection(Vector3.forward * attackSpeed);
			}
			
			// Four yields mean heading is recomputed only every fourth frame, while Move still
			// steers and moves every frame with the last values.
			yield return null;
			yield return null;
			yield return null;
			yield return null;
		}
	}
	
	//Controls what the kamikaze does
	IEnumerator Move() {
		while(!dead) {
			targetDir = currentTarget.position - xForm.position;
			targetDir.y = 0;
			
			// Check if the kamikaze is close enough to its target to explode
			// means Mathf.Abs(Vector3.Distance(currentTarget.position, xForm.position)) < kamikazeRadius
			if(gameObject.active) {
				// Squared distance avoids a square root; the radius is squared to match, so 1.4
				// compares against 1.96.
				if(targetDir.sqrMagnitude < kamikazeRadius*kamikazeRadius) {
					if(Utils.IsNetworkGame) {							
						KillOnNetwork();
					} else {
						Die();
					}
					// The loop ends here because DieCR also stops Move; staying in the loop could
					// trigger a second death.
					break;
				
				} else { // not going to explode yet
				
					if(Utils.IsNetworkGame) {
						targetRotation = Quaternion.LookRotation(targetDir);
						direction = xForm.TransformDirection(Vector3.forward * attackSpeed);
					}
					
					//Rotate towards target
					xForm.rotation = Quaternion.Slerp(xForm.rotation, targetRotation, Time.deltaTime * attackRotateSpeed);
					
					//Move towards target by using simplemove
					characterController.SimpleMove(direction);
					
					// Counts as blocked when actual speed is below about 71% of attackSpeed
					// (squared speed under half), and only when an obstacle was hit and no detour
					// is running.
					if(characterController.velocity.sqrMagnitude < attackSpeed*attackSpeed*0.5f
						&& checkBlocking
						&& lastColliderHit != null
						&& foundObstacle
						&& !goingAroundObstacles) {
														
						foundObstacle = false;
	                    SelectGoAroundWaypoint();
						// The detour is skipped when the chosen waypoint is a player's transform,
						// since heading for the player is already the normal path.
						if(AManager.instance.playerList.NoneOfThePlayersTransformsAreEqualTo(currentWaypoint))
	                        yield return StartCoroutine("GoAround");
					}
				}
			}
			yield return null;
		}
	}
	
	
	/// <summary>
	/// CoRoutine to Apply the Damage of an attack.
	/// Base version calls this.
	/// </summary>
	/// <param name="ai">
	/// A <see cref="AttackerInfo"/> The information about the attack.
	/// </param>
	/// <returns>
	/// A <see cref="IEnumerator"/>.
	/// </returns>
	public override IEnumerator ApplyDamage(AttackerInfo ai) {
		
		// The base damage handling runs as its own coroutine alongside this one, not before it.
		StartCoroutine(base.ApplyDamage(ai));
		
		// The kamikaze accepts damage in a different fashion
		float damage = ai.Damage;
		
		hitPoints -= damage;
		
		// The dead check stops further hits on an exploding kamikaze from starting a second death.
		if(!dead && hitPoints <= 0f) {
			
			if(Utils.IsNetworkGame) {
				KillOnNetwork();
			} else {
				Die();
			}
			
		} else {
			if(!fireDamage) {
				AManager.instance.PlayClipAtPointNotLooping(soundHit, xForm.position);
			}
			
			// Fire damage suppresses only one hit sound; the flag is cleared so the next hit plays
			// normally.
			fireDamage = false;
			
			StartCoroutine(SwitchColorDamage());
		}
			
		yield return null;
	}

	protected override IEnumerator DieCR() {
		dead = true;
				
		// stop moving
		StopCoroutine("Move");
		// Added only for SP.
		if(!Utils.IsNetworkGame) {	
			StopCoroutine("Attack");
		}
		
		Vector3 transformPosition = xForm.position;
		
		Utils.PlayClipAtPoint(soundExplode, transformPosition);
		
		explosionEffect = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
		
		if(explosionEffect) {
			explosionEffect.position = xForm.position;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		// The short wait lets the explosion sound and effect start before damage is dealt.
		yield return new WaitForSeconds(0.05f);
		
		// Position is captured before the wait, so the blast is centred where the kamikaze died
		// even if it moved.
		Collider[] colliders = Physics.OverlapSphere(transformPosition, kamikazeExplosionRadius);
		
		bool playerDeservesPoints = true;
		
		foreach (Collider hit in colliders) {
			
			// Get the closest point from the surface of the counter
			// to the position of the kamikaze
			Vector3 closestPoint = hit.ClosestPointOnBounds(transformPosition);
			// Calculate the distance from the surface of the hit object
			// to the explosion
			float distance = Vector3.Distance(closestPoint, transformPosition);
			// The hit points we will subtract from the hit object will decrease
			// in accordance to how far it is from the center of the blast
			float hitpointsExplode = 1.0f -
				Mathf.Clamp01(distance / kamikazeExplosionRadius
			);
			
			// Damage falls off linearly from the blast surface: with radius 3.1 and damage 100, a
			// collider 1.55 away takes 50 and one at or past 3.1 takes 0.
			hitpointsExplode *= kamikazeExplosionDamage;
			
			// The same attackerInfo object is reused for every collider, overwriting the damage
			// each time.
			attackerInfo.Damage = hitpointsExplode;
			
			hit.SendMessage(
				"ApplyDamage",
				attackerInfo,
				SendMessageOptions.DontRequireReceiver
			);
			
			// Any collider on layer 12 caught in the blast, even with zero damage at the edge,
			// cancels the score, laugh, power-up and kill count.
			if(hit.gameObject.layer == Cnst.LAYER_PLAYER)
			{
				playerDeservesPoints = false;
			}
		}
		
		// Play laugh
		if(playerDeservesPoints) {
			
			if(pRNG.value < 0.2f)
				VoiceManager.instance.PlayRandomLaugh();
			
			// Survival and arcade modes always score; other modes score only with
			// chanceToDropMoney (30%).
			if(survivalMode || AManager.ArcadeMode) {
				AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor);
			} else {
				// Some randomness for score and money
				if(pRNG.value < chanceToDropMoney) {
					AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor);
				}
			}
			
			// Some randomness for score and money
			if(pRNG.value < chanceToDropPowerUp && AManager.instance.SurvivalMode) {
				DropPowerUp(AManager.PoolObjectType.PowerUpBoost);
			}
			
			AManager.TotalKilledEnemies++;
		}
		
		NetworkDeactivate(false); // deactivation logic!!!
		
		// Signal the level status that this enemy has died
		levelStatus.EnemyDied(enemyIndex, SpawnEnemyType.EnemyDemolition);
	}
	
	/// <summary>
	/// Explodes without the blast damage or scoring of DieCR and deactivates across the network.
	/// </summary>
	void AutoKill() {
		dead = true;
		
		Utils.PlayClipAtPoint(soundExplode, xForm.position);
		
		explosionEffect = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionKamikaze);
		
		if(explosionEffect) {
			explosionEffect.position = xForm.position;
			explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		
		// Register this entity as deceased and remove it from everybodies game
		NetworkDeactivate(true);
	}
}
