/*
 * A boss enemy that idles, can play a one-time taunt cutscene, runs toward its target, and fires
 * bursts of bullet particles while its attack condition holds. EnemyStateLoop drives it: on each
 * pass it resets the attack state, then starts and waits on the coroutine named for currentState.
 * Each state coroutine ends by calling SwitchState to choose the next state. ApplyDamage lowers
 * hit points and hands off to Die or KillOnNetwork at zero, after which DieCR plays the death
 * animation, adds score, and either swaps a Spawnable boss for a pooled dead model or removes a
 * fixed boss from the level's enemy lists. Awake decides whether a fixed boss activates at once or
 * starts inactive.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class BossMachineGun : BaseBoss
{
	public ParticleEmitter particleBulletsEmitter;
	public ParticleEmitter particleFallingBullet;
	public MeshRenderer muzzleFlash;
	
	/// <summary>
	/// Bullets per burst. The loop emits one bullet every 0.1 s, so 5 gives a burst of about 0.5 s.
	/// </summary>
	public float maxBulletsEmitted = 5;
	/// <summary>
	/// Seconds before the instantiated dead model of a non-Spawnable boss is destroyed.
	/// </summary>
	public float removeDeathModelSecs = 8;
	/// <summary>
	/// Delay after the death animation before a Spawnable boss is replaced by its pooled dead
	/// model.
	/// </summary>
	public float dieSetParticlesInactiveTime = 1f;
	/// <summary>
	/// Minimum time between bursts. shootTimer only grows while TriggerAttackStateCondition holds.
	/// </summary>
	public float shootRateSeconds = 0.5f;
	
	public bool isKeyEnemy = true;
	
	/// <summary>
	/// Starts at 3, which is above the default rate of 0.5, so the first burst on entering Attack
	/// fires at once. ResetAttackState restores this value on every state-loop pass.
	/// </summary>
	float shootTimer = 3f;
	/// <summary>
	/// Cached in Awake so Activate(int) can restore the radius after DieCR set it to 0.
	/// </summary>
	float controllerRadius = 1;
	
	/// <summary>
	/// Set only by CutScene and never cleared in this class, so Idle's cutscene wait is skipped
	/// from then on.
	/// </summary>
	bool playedCutscene;
	
	/// <summary>
	/// Index kept from Activate(int) and passed back to levelStatus.EnemyDied when a Spawnable boss
	/// dies.
	/// </summary>
	int bossIndex;

	/// <summary>
	/// Reactivation path that takes a boss index. It clears the death and obstacle flags,
	/// recomputes hit points, restores the collider radius and material, and faces the target
	/// before starting the loops.
	/// </summary>
	public override void Activate(int indexBoss)
	{
		dead = false;
		SetActive();

		currentTarget = AManager.instance.playerList.GetMostAggressivePlayerCloseToEnemy(xForm.position, attackDistance);

		lastColliderHit = null;
		goingAroundObstacles = false;	

		checkBlocking = false;
		foundObstacle = false;	

		StartCoroutine(ActivationTimer());

		// Example: originalFullHitPoints 100 and difficultyLevel 2 give 300, which is then clamped
		// between 100 and maxFullHitPoints.
		fullHitPoints = originalFullHitPoints + (originalFullHitPoints * AManager.difficultyLevel);
		fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
		
		healthBar.renderer.enabled = true;
		healthBar.ResetHealthBar();		
		
		bossIndex = indexBoss;
		hitPoints = fullHitPoints;
		// Undoes the zero radius that DieCR sets on Spawnable bosses.
		characterController.radius = controllerRadius;
		
		childRootWithMaterial.renderer.material = normalMaterial;
	
		if(particleBulletsEmitter)
		{
			particleBulletsEmitter.emit = false;
		}
		
		anim.wrapMode = WrapMode.Loop;
		anim.Play("idle");
		// The taunt plays once so it can end. The die clip holds its last frame.
		anim["chaingun_rocket_taunt"].wrapMode = WrapMode.Once;
		anim["die"].wrapMode = WrapMode.ClampForever;

		// y is zeroed so the boss turns only around the vertical axis.
		targetDir = currentTarget.position - xForm.position;
		targetDir.y = 0;
		
		xForm.rotation = Quaternion.LookRotation(targetDir);
		
		StartEnemyStateLoop();
		StartAggroSystem();
	}
	
	/// <summary>
	/// Activation path for fixed bosses, called from Awake. The starting state depends on
	/// shouldPlayCutscene: Idle waits for the cutscene, otherwise the boss runs straight at the
	/// player.
	/// </summary>
	public override void Activate()
	{
		SetActive();
		InitHealthBar();
		
		goingAroundObstacles = false;

		if(particleBulletsEmitter)
		{
			particleBulletsEmitter.emit = false;
		}
		
		anim.wrapMode = WrapMode.Loop; 
		anim.Play("idle");
		anim["walk"].wrapMode = WrapMode.Loop;
		anim["idle_attack"].wrapMode = WrapMode.Loop;
		
		anim["attack"].wrapMode = WrapMode.Loop;
		anim["chaingun_rocket_taunt"].wrapMode = WrapMode.Once; 
		anim["die"].wrapMode = WrapMode.ClampForever;
		
		if(shouldPlayCutscene)
		{
			currentState = EnemyState.Idle;
		}
		else
		{
			currentState = EnemyState.RunTowardsPlayer;
		}
		
		StartEnemyStateLoop();
		StartAggroSystem();
	}
	
	//is called from threat animation
	public void CutSceneThreat()
	{
		SwitchState(EnemyState.CutScene);	
	}
	
	/// <summary>
	/// Waits idleTime first. A FixedPosition boss then polls every 0.2 s until the target is inside
	/// attackDistance, then waits for the cutscene if one is required, and finally moves to
	/// running.
	/// </summary>
	protected override IEnumerator Idle()
	{
		if(!dead)
		{
			anim.CrossFade(idleAnimation);
		}
		
		yield return StartCoroutine(WaitForSecondsOnCurrentState(idleTime));
		
		while(!dead && currentState == EnemyState.Idle && spawnMode == SpawnMode.FixedPosition)
		{		
			yield return StartCoroutine(WaitForSecondsOnCurrentState(0.2f));
		
			//boss in activateable mode has a strict activation distance
			
			if(((xForm.position - currentTarget.position).sqrMagnitude) < (attackDistance * attackDistance))
			{
				break;
			}
		}
		
		//for the key enemies especially, they should do a cutscene threat after being activated from far away
		
		while( !dead && currentState == EnemyState.Idle && !playedCutscene && shouldPlayCutscene )
		{
			// CutSceneThreat, called from the threat animation, switches to CutScene, which ends
			// this wait.
			yield return null;	
		}
		
		// This guard keeps a state set during the waits, such as CutScene, from being overwritten.
		if(currentState == EnemyState.Idle)
		{
			SwitchState(EnemyState.RunTowardsPlayer);
		}
	}
	
	/// <summary>
	/// Resetting time to 0 restarts the taunt clip from its first frame. After 2 s, playedCutscene
	/// is set and the state returns to Idle, which then lets the boss run.
	/// </summary>
	IEnumerator CutScene()
	{
		Utils.PlaySoundClip(audio, soundThreaten);
		anim["chaingun_rocket_taunt"].time = 0;
		anim.CrossFade("chaingun_rocket_taunt");
		
		yield return StartCoroutine(WaitForSecondsOnCurrentState(2));


		if(!dead)
		{		
			anim.CrossFade("idle");
		}
		
		playedCutscene = true;
		SwitchState(EnemyState.Idle);
	}
	
	/// <summary>
	/// Runs at the top of every state-loop pass, so the emitter never keeps streaming across a
	/// state change and each Attack entry can fire at once.
	/// </summary>
	void ResetAttackState()
	{
		shootTimer = 3f;
		particleBulletsEmitter.emit = false;
	}
	
	/// <summary>
	/// PlayRunAnimation is started by name so StopCoroutine with the same name can end an earlier
	/// instance first. Unity stops by name only those coroutines started by string.
	/// </summary>
	IEnumerator EnemyStateLoop()
	{
		if(gameObject.active)
		{
			while(!dead) 
			{	
				ResetAttackState();
				
				switch(currentState)
				{
					case EnemyState.RunTowardsPlayer:
						
						ShowHealthBar();
						
						StopCoroutine("PlayRunAnimation");
						StartCoroutine("PlayRunAnimation");
						yield return StartCoroutine("RunTowardsPlayer");	
						break;
						
					case EnemyState.Attack:
						yield return StartCoroutine("Attack");	
						break;
						
					case EnemyState.Threaten:
						yield return StartCoroutine("Threaten");	
						break;
						
					case EnemyState.TryToMoveIfBlocked:
						StopCoroutine("PlayRunAnimation");
						StartCoroutine("PlayRunAnimation");
						yield return StartCoroutine("TryToMoveIfBlocked");	
						break;
						
					case EnemyState.Idle:
						yield return StartCoroutine("Idle");	
						break;
						
					case EnemyState.CutScene:
						yield return StartCoroutine("CutScene");	
						break;
				}
				
				// Waits one frame between states, so a state coroutine that returns at once cannot
				// spin the loop within a single frame.
				yield return null;
			}
		}
	}

	/// <summary>
	/// Rotates toward the target and fires bursts. Once the angle exceeds 40 degrees, lostSight
	/// latches true and timer starts counting. When timer passes extraRunTime, the state changes to
	/// Threaten. Example: with extraRunTime 2, the switch comes 2 s after the target first left the
	/// 40 degree cone.
	/// </summary>
	IEnumerator Attack () 
	{			
		ShowHealthBar();
		
		if(!dead)
		{
			anim.CrossFade(idleAnimation);	
		}		

		float angle = 180f;
		
		float timer = 0.0f;		
		bool lostSight = false;
		
		while(!dead && currentState == EnemyState.Attack) 
		{	
			if(timer > extraRunTime && currentState == EnemyState.Attack)
			{
				SwitchState(EnemyState.Threaten);	
			}
			
			if(currentTarget != null)
			{
				angle = RotateTowardsPosition(currentTarget.position, attackRotateSpeed);	
				
				if(Mathf.Abs(angle) > 40f)
				{
					lostSight = true;	
				}

				if(lostSight)
				{
					timer += Time.deltaTime;
				}
				
			}
			
			// When the shooting condition fails, the boss drops to Threaten instead of waiting for
			// the shot timer.
			if(TriggerAttackStateCondition())
			{		
				shootTimer += Time.deltaTime;
				
				if(shootTimer > shootRateSeconds && !dead)
				{
					anim.Play("attack");
					muzzleFlash.enabled = true;	
					
					// Each bullet re-aims directly at the target. Each 0.1 s wait pauses the rest
					// of this loop, including the lost-sight timer.
					for(int i = 0; i < maxBulletsEmitted; i++)
					{
						//snap back to facing the enemy on every bullet
						
						targetDir = currentTarget.position - xForm.position;
						targetDir.y = 0;
						
						xForm.rotation = Quaternion.LookRotation(targetDir);
						
						particleBulletsEmitter.Emit(1);
						particleFallingBullet.Emit(1);
						Utils.PlaySoundClip(audio, soundShoot);
						
						yield return StartCoroutine(WaitForSecondsOnCurrentState(0.1f));
					}
					
					muzzleFlash.enabled = false;
					
					// Zeroing here spaces later bursts by shootRateSeconds. Only the first burst
					// is immediate.
					shootTimer = 0;
					
					if(!dead)
					{
						anim.CrossFade("idle_attack");	
					}				
				}
			}
			else if(currentState == EnemyState.Attack)
			{
				SwitchState(EnemyState.Threaten);	
			}
			
			yield return null;
		}
	}
	
	IEnumerator Threaten()
	{
		// Range(0, 2) below 0.5 gives a 25% chance of the taunt animation. Otherwise, 20% of the
		// remaining cases play a voice taunt, which is 15% overall.
		if(pRNG.Range(0f, 2f) < 0.5f && !dead)
		{
			anim.CrossFade("chaingun_rocket_taunt");
			Utils.PlaySoundClip(audio, soundThreaten);
			
			yield return StartCoroutine(WaitForSecondsOnCurrentState(1));
		}
		else
		{
			if(pRNG.value < 0.2f)
			{
				VoiceManager.instance.PlayRandomBossTaunt();	
			}
		}
		
		// Returns to running only if nothing changed the state during the taunt wait.
		if(currentState == EnemyState.Threaten)
		{
			SwitchState(EnemyState.RunTowardsPlayer);
		}
	}
	
	/// <summary>
	/// The base damage runs first. In co-op with coOpKillFromBehind, a hit from in front is scaled
	/// down to push players to attack from behind.
	/// </summary>
	public override IEnumerator ApplyDamage(AttackerInfo ai) 
    {	
		yield return StartCoroutine( base.ApplyDamage(ai) );
		
		float damage = ai.Damage;
		
		if(hitPoints > 0 && !dead) 
		{
			if(coOpKillFromBehind && AManager.instance.COOP)
			{
				//roughly checks with Vector3.Dot whether the attacker is in front of the enemy
				
				if(Vector3.Dot(xForm.forward, (ai.Transform.position - xForm.position).normalized) > 0.5f)
				{
					damage *= 0.3f;
				}
			}
			
			hitPoints -= damage;
			// The bar takes a 0 to 1 fraction of full hit points.
			healthBar.UpdateHealthBar(hitPoints / fullHitPoints);
			
			if(!dead && hitPoints <= 0.0f) 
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
			else
			{
				if(!fireDamage)
				{
					Utils.PlayClipAtPoint(soundHit, xForm.position);
				}
				// fireDamage suppresses the hit sound for one hit and is cleared every time.
				fireDamage = false;
				StartCoroutine(SwitchColorDamage());
			}
		}
    }
	
	 /// <summary>
	 /// dead is set first so every state coroutine's while(!dead) loop ends. Score is added only
	 /// after the death animation's full length.
	 /// </summary>
	 protected override IEnumerator DieCR()
 	{	
		healthBar.HideHealthBar();
		
 		dead = true;
		StopStatesCoroutines();
		
		particleBulletsEmitter.emit = false;
		
		Utils.PlayClipAtPoint(soundDie, xForm.position);
			
		anim["die"].time = 0;
		anim.Play("die",PlayMode.StopAll);
		
		if(muzzleFlash)
		{
			muzzleFlash.enabled = false;	
		}
		
		if(spawnMode == SpawnMode.Spawnable)
		{
			DropPowerUp(AManager.PoolObjectType.PowerUpWeapon);
			
			//don't collide with collidable environments
			
			characterController.radius = 0;
			
			if(pRNG.value < 0.4f)
			{
				VoiceManager.instance.PlayRandomLaugh();	
			}
		}
		
 		yield return new WaitForSeconds(anim["die"].length);

		AManager.instance.ScoreAdd(scorePoints, xForm.position, true, lastAggressor);
 		
		if(spawnMode == SpawnMode.Spawnable)
		{
			AManager.TotalKilledEnemies++;	
		}
		
		if(particleBulletsEmitter)
 		{
			particleBulletsEmitter.emit = false;
			
			// On a fixed boss, the emitter is detached and destroyed 1 s later.
			if(spawnMode != SpawnMode.Spawnable)
			{	
				particleBulletsEmitter.transform.parent = null;
				Destroy(particleBulletsEmitter.gameObject, 1);
			}
		}
		
		// Spawnable bosses wait dieSetParticlesInactiveTime, place a pooled dead model,
		// deactivate, and report their index. Fixed bosses post an achievement, leave the key or
		// normal enemy list, and spawn a timed dead model.
		if(spawnMode == SpawnMode.Spawnable)
		{
			yield return new WaitForSeconds(dieSetParticlesInactiveTime);
			
			Transform deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.BossMachinegunDead);
				
			if(deadModel)
			{
				deadModel.gameObject.SetActiveRecursively(true);
				deadModel.position = xForm.position;
				deadModel.rotation = xForm.rotation;
			}
			
			NetworkDeactivate(false);
			levelStatus.EnemyDied(bossIndex, SpawnEnemyType.EnemyBoss);
		}
		else
		{
			Utils.PostAchievement(Utils.Achievement.BubbaGun);
			NetworkDeactivate(true);
			
			if(isKeyEnemy)
			{
				levelStatus.RemoveKeyEnemy(gameObject);
			}
			else
			{
				levelStatus.RemoveEnemy(gameObject);	
			}
			
			levelStatus.AddKilledDamageReceiver();
			
			Transform deadModel = (Transform)Instantiate(deadModelPrefab, transform.position, transform.rotation);	
			Destroy(deadModel.gameObject, removeDeathModelSecs);
		}
 	}
	
	/// <summary>
	/// The radius is cached before anything can change it. Non-Spawnable bosses compute hit points
	/// here and register with the level. They activate only if the target is inside
	/// activateDistance; otherwise the GameObject is turned off.
	/// </summary>
	protected override void Awake()
 	{	
		base.Awake();
		
		controllerRadius = characterController.radius;
		
		if(spawnMode != SpawnMode.Spawnable)
		{
			anim.playAutomatically = false;
			AManager.instance.AddDamageReceiver();
			
			fullHitPoints = originalFullHitPoints + (originalFullHitPoints * AManager.difficultyLevel);
			fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
			
			hitPoints = fullHitPoints;
 		
			// Doubling comes after the clamp, so hard mode can exceed maxFullHitPoints. Example:
			// base 100 with difficulty 1 gives 200, then 400.
			if(AManager.HardDifficulty)
			{
				hitPoints *= 2;
				fullHitPoints *= 2;
			}
			
			currentTarget = AManager.instance.playerList.GetMostAggressivePlayerCloseToEnemy(xForm.position, attackDistance);
		}
		
		if(particleBulletsEmitter == null)
		{
			particleBulletsEmitter = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));	
		}

		if (spawnMode != SpawnMode.Spawnable) 
		{
			if( isKeyEnemy )
			{		
				levelStatus.AddKeyEnemy(gameObject);
			}
			else
			{
				levelStatus.AddEnemy(gameObject);
			}
	
			//in this game boss only activates when a player is close	

			if(((currentTarget.position - transform.position).sqrMagnitude) < (activateDistance * activateDistance))
			{
				Activate();
			}
			else
			{
				gameObject.active = false;
			}
		} 
		else 
		{
			InitHealthBar();
		}
 	}

	
	/// <summary>
	/// Draws the shooting radius in yellow and the attack radius in red in the editor.
	/// </summary>
	void OnDrawGizmosSelected() 
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, attackShootDistance);
		
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, attackDistance);
	}
}
