/*
 * Runs a flame-throwing enemy as a coroutine state machine on top of BaseEnemy. Start registers a
 * placed enemy with the level, then either activates it or disables the object, depending on its
 * distance to the target. Activate picks a target and an opening state, then starts
 * EnemyStateLoop. That loop runs one state coroutine per pass and calls ResetAttackState before
 * each pass, so flames never carry over between states. ApplyDamage subtracts hit points and
 * routes death to Die or KillOnNetwork. DieCR plays the death, awards score or rewards, and places
 * a pooled dead model.
 */
using System;
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class FlamerEnemy : BaseEnemy {

	public AudioClip soundFlameStart;
	public AudioClip soundFlameLoop;
	
	public ParticleEmitter particleFlamerEmitter;
	public bool isKeyEnemy = false;
	
	public bool moneyPopupAutoseek = false;
	
	/// <summary>
	/// True while the emitter and flame loop sound are on. Attack starts the effects only when this
	/// is false, and ResetAttackState clears it.
	/// </summary>
	private bool shootingFlames = false;
	private Vector3 relativeTargetPosition;
	
	public bool startIdle = false;
	
	/// <summary>
	/// Half-width of the random offset Awake adds once to attackShootDistance, so with 0.5 each
	/// flamer ends up within ±0.5 of the inspector value.
	/// </summary>
	public float attackShootDistanceRandomRange = 0.5f;
	
	public float flameCheckTime = 0.1f;
	
	/// <summary>
	/// Length in seconds of each flame burst. Attack counts shootFlamesTimer down from this value.
	/// </summary>
	public float flameOnTimeMin = 2f;
	
	private float shootFlamesTimer = 5.0f;
	/// <summary>
	/// Radius captured in Awake so Activate(int) can restore it after DieCR shrinks the controller
	/// to zero.
	/// </summary>
	private float controllerRadius = 1f;
	
	/// <summary>
	/// Chance that a spawned enemy, outside survival and arcade modes, awards its score on death.
	/// </summary>
	private float chanceToDropMoney = 0.2f;
	
	// Use this for initialization
	protected override void Awake () {
	
		base.Awake();
	
		if(survivalMode)
		{
			chanceToDropMoney *= 2;
		}
		
		if( particleFlamerEmitter == null )
		{
			// Falls back to the first emitter found on this object or its children when none is
			// assigned.
			particleFlamerEmitter = (ParticleEmitter) GetComponentInChildren(typeof(ParticleEmitter));
		}
		
		controllerRadius = characterController.radius;
		
		attackShootDistance += pRNG.Range(-attackShootDistanceRandomRange, attackShootDistanceRandomRange);
	}
		
	// Use this for initialization
	void Start () {
		
		// Only fixed-position enemies are set up here; in other spawn modes Start does nothing.
		if( spawnMode == SpawnMode.FixedPosition )
		{
			AManager.instance.AddDamageReceiver();
			
			if( !currentTarget )
			{
				currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
			}
			
			if( isKeyEnemy )
			{
				levelStatus.AddKeyEnemy(gameObject);
			}
			else
			{
				levelStatus.AddEnemy(gameObject);
			}
			
			// Squared distances avoid a square root: with activateDistance 20 the target must be
			// closer than 400 squared units, otherwise the object is disabled.
			if( ((currentTarget.position - xForm.position).sqrMagnitude) < (activateDistance * activateDistance) )
			{
				Activate();
			}
			else
			{
				gameObject.active = false;
			}
		}
	}
	
	/// <summary>
	/// Activation with a level index. It restores the controller radius and picks the opening state
	/// but, unlike the parameterless overload, neither chooses a target nor starts the aggro
	/// system.
	/// </summary>
	public override void  Activate (int indexEnemyLevel)
	{
		base.Activate(indexEnemyLevel);
		
		characterController.radius = controllerRadius;
		
		if (particleFlamerEmitter)
		{
			particleFlamerEmitter.emit = false;
		}		
		
		anim.wrapMode = WrapMode.Loop;
		
		// ClampForever holds the last death frame instead of looping the corpse animation.
		anim["die"].wrapMode = WrapMode.ClampForever;
		
		if( startIdle )
		{
			currentState = EnemyState.Idle;
		}
		else
		{
			currentState = EnemyState.RunTowardsPlayer;
		}
		
		StartEnemyStateLoop();
		
	}
	
	public override void  Activate ()
	{
		SetActive();
		
		if (particleFlamerEmitter)
		{
			particleFlamerEmitter.emit = false;
		}
		
		goingAroundObstacles = false;
		
		anim.wrapMode = WrapMode.Loop;
		anim.Play("idle");
		
		anim["threat"].wrapMode = WrapMode.Loop;
		anim["run"].wrapMode = WrapMode.Loop;
		anim["attack"].wrapMode = WrapMode.Loop;
		anim["die"].wrapMode = WrapMode.ClampForever;
		
		if( !currentTarget )
		{
			currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
		}

		if( startIdle )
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
	
	IEnumerator Threaten()
	{
		if(!dead)
		{
			// A roll below 1 in the 0–2 range plays the threat animation with a flame puff.
			// Otherwise a separate pRNG.value roll below 0.1 plays a voice taunt.
			if( pRNG.Range(0.0f, 2.0f) < 1.0f )
			{
				anim.CrossFade("threat");
				
				Utils.PlaySoundClip(audio, soundThreaten);

				yield return StartCoroutine(WaitForSecondsOnCurrentState(0.5f));
			
				Utils.PlaySoundClip(audio, soundFlameStart);
				
				// Checked again because the enemy may have died during the wait.
				if(!dead)
				{
					particleFlamerEmitter.Emit(5);
				}
				
				yield return StartCoroutine(WaitForSecondsOnCurrentState(0.5f));
			}
			else if( pRNG.value < 0.1f )
			{
				VoiceManager.instance.PlayRandomTaunt();
			}
		}
		
		// Whichever branch ran, the state always returns to running at the player.
		SwitchState(EnemyState.RunTowardsPlayer);
	}
	
	/// <summary>
	/// Switches to CutScene, which EnemyStateLoop maps to the CutScene coroutine.
	/// </summary>
	public void CutSceneThreat()
	{
		SwitchState(EnemyState.CutScene);
	}
	
	IEnumerator CutScene()
	{
		if(!dead)
		{
			// Rewinds the clip so the threat plays from its first frame even if it ran before.
			anim["threat"].time = 0f;
			anim.Play("threat");
		
			Utils.PlaySoundClip(audio, soundThreaten);

			yield return StartCoroutine(WaitForSecondsOnCurrentState(0.5f));
		
			if(!dead)
			{
				Utils.PlaySoundClip(audio, soundFlameStart);
				
				particleFlamerEmitter.Emit(5);
			}
			
			yield return StartCoroutine(WaitForSecondsOnCurrentState(0.5f));
			
			if(!dead)
			{
				anim.CrossFade("idle");
			}
		}
		
		SwitchState(EnemyState.RunTowardsPlayer);
	}
	
	void OnDisable ()
	{
		// Stops looping audio when the object is disabled, for instance when Start deactivates a
		// distant enemy.
		StopLoopingSounds();
	}
	
	IEnumerator Attack()
	{
		if(!dead)
		{
			anim.CrossFade(idleAnimation);
		}
		
		// timer only advances once the target has left a 40 degree cone. When it passes
		// extraRunTime the enemy switches to Threaten.
		float timer = 0.0f;
		float angle = 180.0f;
		bool lostSight = false;
		
		while( !dead && (currentState == EnemyState.Attack) )
		{
			if( timer > extraRunTime )
			{
				SwitchState( EnemyState.Threaten );
			}
			
			if(currentTarget)
			{
				angle = RotateTowardsPosition (currentTarget.position, attackRotateSpeed);
				
				// lostSight latches: once set, it stays true for the rest of this Attack run.
				if( Mathf.Abs(angle) > 40.0f )
				{
					lostSight = true;
				}
				
				if( lostSight )
				{
					timer += Time.deltaTime;
				}
			}
			
			// Shoot at close range
			if( TriggerAttackStateCondition() )
			{
				// Each burst lasts flameOnTimeMin seconds. With 2 s, the inner loop runs about 120
				// frames at 60 fps, turning to face the target every frame.
				shootFlamesTimer = flameOnTimeMin;
				
				while(( shootFlamesTimer > 0.0f ) && (currentState == EnemyState.Attack) && !dead )
				{
					
					relativeTargetPosition = currentTarget.position - xForm.position;
					// Zeroing y keeps LookRotation to a pure yaw, so the enemy never tilts toward
					// a higher or lower target.
					relativeTargetPosition.y = 0;
					
					xForm.rotation = Quaternion.LookRotation(relativeTargetPosition);
				
					// Effects start on the first frame of a burst only. shootingFlames stays set
					// until ResetAttackState, so later bursts in the same Attack run keep the
					// effects that are already on.
					if( !shootingFlames )
					{
						Utils.PlayLoopingSound(audio, soundFlameLoop);
						Utils.PlaySoundClip(audio, soundFlameStart);
						
						particleFlamerEmitter.emit = true;
						shootingFlames = true;
						
						anim.CrossFade("attack", 0.1f);
					}
					
					shootFlamesTimer -= Time.deltaTime;

					yield return null;
				}
			}
			else
			{
				// Out of shooting range: hands over to Threaten, which leads back to
				// RunTowardsPlayer.
				SwitchState(EnemyState.Threaten);
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Turns off the flame effects. It runs at the top of every EnemyStateLoop pass and on death.
	/// </summary>
	void ResetAttackState ()
	{
		audio.clip = soundFlameLoop;
		audio.Stop();
		particleFlamerEmitter.emit = false;
		shootingFlames = false;
	}
	
	IEnumerator EnemyStateLoop ()
	{
		// An object that Start deactivated never enters the loop.
		if( gameObject.active )
		{
			while(!dead)
			{
				ResetAttackState();
				
				switch (currentState)
				{
				case EnemyState.RunTowardsPlayer:
					// Stopping by name first keeps a second PlayRunAnimation from running next to
					// one left over from an earlier pass.
					StopCoroutine("PlayRunAnimation");
					StartCoroutine("PlayRunAnimation");
					// Each state coroutine is awaited, so the next state is read only after the
					// current one ends.
					yield return StartCoroutine("RunTowardsPlayer");
					break;
				case EnemyState.CutScene:
					yield return StartCoroutine("CutScene");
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
				}
	
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Base damage handling is started as a separate coroutine, not awaited. fireDamage mutes the
	/// hit sound for one burning hit and is cleared on every call.
	/// </summary>
	public override IEnumerator ApplyDamage (AttackerInfo ai)
	{
		StartCoroutine(base.ApplyDamage(ai));
		float damage = ai.Damage;
		
		if(!dead)
		{
			if(!fireDamage)
			{
				AManager.instance.PlayClipAtPointNotLooping(soundHit, xForm.position);
			}
			fireDamage = false;
			
			hitPoints -= damage;
			// In a networked game the kill goes through KillOnNetwork instead of calling Die
			// locally.
			if (hitPoints <= 0)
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
				StartCoroutine(SwitchColorDamage());
			}
		}
		
		yield return null;
	}
	
	protected override IEnumerator DieCR ()
	{
		// Set first so the state loops and ApplyDamage stop acting on this enemy.
		dead = true;
		
		ResetAttackState();
		StopStatesCoroutines();
		
		Utils.PlayClipAtPoint(soundDie, xForm.position);
		
		anim.Stop();
		anim["die"].time = 0.0f;
		anim.Play("die", PlayMode.StopAll);
		
		// Placed enemies always score and leave the level's enemy lists. Spawned enemies always
		// score in survival or arcade mode, otherwise only on a chanceToDropMoney roll, and in
		// survival mode may drop a boost power-up.
		if( spawnMode == SpawnMode.FixedPosition )
		{
			AManager.instance.ScoreAdd(scorePoints, xForm.position, moneyPopupAutoseek, lastAggressor);
			if( isKeyEnemy )
			{
				levelStatus.RemoveKeyEnemy(gameObject);
			}
			else
			{
				levelStatus.RemoveEnemy(gameObject);
			}
			levelStatus.AddKilledDamageReceiver();
		}
		else
		{
			if( survivalMode || AManager.ArcadeMode )
			{
				AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor );
			}
			else if( pRNG.value < chanceToDropMoney )
			{
				AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor );
			}
			
			// The enemy has a chance to drop a power up, enemies on the course don't drop power ups
			if( (pRNG.value < chanceToDropPowerUp) && AManager.instance.SurvivalMode )
			{
				DropPowerUp(AManager.PoolObjectType.PowerUpBoost);
			}
		}
		
		// Shrinks the controller to nothing while the corpse plays out; Activate(int) restores it
		// from controllerRadius.
		characterController.radius = 0.0f;
		
			// Each branch draws a fresh value, so a later voice line is tried only when every
			// earlier roll failed.
			if( pRNG.value < 0.1f )
			{
				VoiceManager.instance.PlayRandomPyroDied();
			}
			else if( pRNG.value < 0.1f )
			{
				VoiceManager.instance.PlayRandomEnemyDied();
			}
			else if( pRNG.value < 0.2f )
			{
				VoiceManager.instance.PlayRandomLaugh();
			}
		
		// Waits for the full death clip before deactivating.
		yield return new WaitForSeconds(anim["die"].length);
		if( spawnMode == SpawnMode.FixedPosition )
		{
			// Detaches the emitter so deactivating the enemy does not take it along; it is
			// destroyed one second later.
			if(particleFlamerEmitter)
			{
				particleFlamerEmitter.emit = false;
				particleFlamerEmitter.transform.parent = null;
				Destroy(particleFlamerEmitter.gameObject, 1f);
			}
			NetworkDeactivate(true);
		}
		else
		{
			// Spawned enemies linger one more second, then count toward total kills and report
			// their index to the level.
			yield return new WaitForSeconds(1f);
			AManager.TotalKilledEnemies ++;
			
			NetworkDeactivate(false);
		
			levelStatus.EnemyDied(enemyIndex, SpawnEnemyType.EnemyFlamer);
		}
		
		// The pooled dead model is placed at the enemy's final position and rotation.
		deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.EnemyFlamerDead);
		if( deadModel )
		{
			deadModel.gameObject.SetActiveRecursively(true);
			deadModel.position = xForm.position;
			deadModel.rotation = xForm.rotation;
		}
	}
	
	private IEnumerator AutoKill()
	{
		dead = true;
		StopCoroutine("AttackOld");
		StopCoroutine("Idle");
		StopCoroutine("EnemyStateLoop");
		
		particleFlamerEmitter.emit = false;
		Utils.PlayClipAtPoint(soundDie, xForm.position);
		anim.Stop();
		anim.Play("die", PlayMode.StopAll);
		
		yield return new WaitForSeconds(anim["die"].length);
		NetworkDeactivate(true);
		if( spawnMode == SpawnMode.FixedPosition )
		{
			if( isKeyEnemy )
			{
				levelStatus.RemoveKeyEnemy(gameObject);
			}
			else
			{
				levelStatus.RemoveEnemy(gameObject);
			}
		}
		
		deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.EnemyFlamerDead);
		if( deadModel )
		{
			deadModel.gameObject.SetActiveRecursively(true);
			deadModel.position = xForm.position;
			deadModel.rotation = xForm.rotation;
		}
	}
	
	/// <summary>
	/// Editor view: the yellow sphere shows the shoot distance, the red one the attack distance.
	/// </summary>
	void OnDrawGizmosSelected(){
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (transform.position, attackShootDistance);
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position, attackDistance);
	}
}
