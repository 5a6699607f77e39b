/*
 * Drives a tracked boss enemy through a loop of idling, turning toward its target and charging,
 * while a separate coroutine fires side flames and crushes players in front of it. Start scales
 * hit points by difficulty and calls Activate, which starts EnemyStateLoop. That loop launches the
 * flame coroutine (co-op or single-player), starts the track animator, then alternates Idle and
 * Attack until dead is set. Idle and Attack write tracksSpeed, which AnimateTracks reads every
 * frame. ApplyDamage counts only hits that come from the sides or behind, and DieCR spawns the
 * wreck and drops bossRocket toward the target.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class ExcavatorBoss : BaseBoss
{

	public Transform explosionPrefab, excavatorTracks;
	public ParticleEmitter	flamesRight, flamesLeft;
	
	public AudioClip		cupHitSound, soundMiss, soundTaunt, soundEngineStart, soundEngineIdle,
							soundEngineMove, soundFlameStart, soundFlameLoop, soundExplode;
	
	public AudioSource		excavatorBodyAudioSource, excavatorFlamesLoopingAudioSource,
							excavatorEngineLoopingAudioSource;

	public float			moveAttackSpeed = 7.0f;
	public float			moveIdleSpeed = 3.0f;
	public float			flameRadius = 5.0f;			// start fire particles
	public float			attackRadius = 3.7f;		// trigger cup attack
	public float			backwardsMoveTime = 1.5f;	// move back when stuck
	public float			removeExplosionEffectSecs = 1.0f;
	public float			flameTime = 1.0f;
	public float			flameCheckTime = 0.1f;
	public float			CupHitDelay = 1.0f;
	public DroppableMover   bossRocket;
	public float			tracksSpeedMultiplier = -0.08f;
	public float			damageHitByExcavator = 30;
	public float			jumpHitSpeed = 12;
	public float			jumpHitTime = 0.3f;
	/// <summary>
	/// Written by Idle and Attack and read each frame by AnimateTracks; zero freezes the track
	/// texture where it is.
	/// </summary>
	float tracksSpeed = -0.4f;

	/// <summary>
	/// Hit points taken after difficulty scaling, used as the denominator of the health bar
	/// fraction.
	/// </summary>
	private float			totalHealth;
	/// <summary>
	/// Latches while the flames are on, so the start sound and the emitters are not retriggered on
	/// every poll.
	/// </summary>
	private bool			shootingFlames = false;
	private bool			hitByExcavator = false;
	private Vector3			TargetDirection;

	void PlayFlamesLoopingSound(AudioClip soundClip)
	{
		if (Utils.sfxOn)
		{
			if (excavatorFlamesLoopingAudioSource.clip != soundClip)
				excavatorFlamesLoopingAudioSource.clip = soundClip;

			excavatorFlamesLoopingAudioSource.Play();
		}
	}

	/// <summary>
	/// Attack calls this every frame, so the clip comparison makes Play run only when the clip
	/// changes, leaving a running loop uninterrupted.
	/// </summary>
	void PlayEngineLoopingSound(AudioClip soundClip)
	{
		if (Utils.sfxOn && excavatorEngineLoopingAudioSource.clip != soundClip)
		{
			excavatorEngineLoopingAudioSource.clip = soundClip;
			excavatorEngineLoopingAudioSource.Play();
		}
	}

	void StopEngineLoopingSounds()
	{
		excavatorEngineLoopingAudioSource.Stop();
		// Clearing the clip lets the next PlayEngineLoopingSound start again, even with the same
		// clip it had before.
		excavatorEngineLoopingAudioSource.clip = null;
	}

	void StopFlamesLoopingSound(AudioClip soundClip)
	{
		if (excavatorFlamesLoopingAudioSource.clip != soundClip)
			excavatorFlamesLoopingAudioSource.clip = soundClip;

		excavatorFlamesLoopingAudioSource.Stop();
	}

	void Start()
	{
		// Example: originalFullHitPoints 100 and difficultyLevel 2 give 300, which is then clamped
		// to between 100 and maxFullHitPoints.
		fullHitPoints = originalFullHitPoints + (originalFullHitPoints * AManager.difficultyLevel);
		fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
		hitPoints = fullHitPoints;
		// The doubling comes after the clamp, so on hard the hit points can exceed
		// maxFullHitPoints.
		if (AManager.HardDifficulty)
		{
			fullHitPoints *= 2f;
			hitPoints *= 2f;
		}

		characterController = (CharacterController)GetComponent("CharacterController");
		levelStatus = (LevelStatus)GameObject.Find("/Level").GetComponent("LevelStatus");
		if (!levelStatus) { Debug.Log("ExcavatorBoss: ERROR! NO LEVEL STATUS SCRIPT FOUND."); }

		if (!currentTarget) currentTarget = GameObject.FindWithTag("Player").transform;
		InitHealthBar();

		// Captured after the hard-mode doubling, so the bar starts full.
		totalHealth = hitPoints;
		Activate();
	} // Start()


	public override void Activate()
	{
		SetActive();
		StartLerpingOnNetwork();
		StartCoroutine(EnemyStateLoop());
		StartAggroSystem();
	}

	IEnumerator EnemyStateLoop()
	{
		// With exactly two players, the co-op version reads playerList[0] and playerList[1]
		// instead of currentTarget.
		if (AManager.instance.playerList.Count == 2)
			StartCoroutine(FireStarterCOOP());
		else
			StartCoroutine(FireStarter());
		StartCoroutine(AnimateTracks());

		VoiceManager.instance.PlayFixedAction(VfxFixedEvents.vfx_not_you_again);

		while (!dead)
		{
			yield return StartCoroutine(Idle());
			// Attack is started by name, so that StopCoroutine("Attack") in DieCR can halt it.
			yield return StartCoroutine("Attack");
		} // while
	} // EnemyStateLoop()


	IEnumerator FireStarter()
	{
		while (true)
		{
			// This vector points from the target to the boss, so -TargetDirection points toward
			// the target.
			TargetDirection = xForm.position - currentTarget.position;
			float targetDistance = TargetDirection.sqrMagnitude;
			
			if (targetDistance < flameRadius * flameRadius)
			{
				// The squared distance is already stored, so normalizing only the longer vectors
				// leaves the distance tests unaffected.
				if (TargetDirection.sqrMagnitude > 1)
					TargetDirection.Normalize();

				// apply cup's crushing hit
				if ((targetDistance < attackRadius * attackRadius) && !hitByExcavator && Vector3.Dot(xForm.forward, -TargetDirection) > 0.5f)
				{
					// A crush needs the target inside attackRadius and within about 60 degrees of
					// forward (dot above 0.5). The coroutine waits through the hit and
					// CupHitDelay, so flames are not updated meanwhile.
					hitByExcavator = true;
					yield return StartCoroutine(ApplyExcavatorHit());
					hitByExcavator = false;
				} // if (targetDistance < attackRadius)

				// put fire on target
				float dotProduct = Vector3.Dot(xForm.right, TargetDirection);
				
				// The absolute dot with right above 0.5 means the target lies toward either side,
				// and both emitters fire at once.
				if (Mathf.Abs(dotProduct) > 0.5f)
				{
					// raise burning fire next to target
					if (!shootingFlames)
					{
						PlayFlamesLoopingSound(soundFlameLoop);
						Utils.PlaySoundClip(excavatorBodyAudioSource, soundFlameStart);
						flamesLeft.emit = true;
						flamesRight.emit = true;
						shootingFlames = true; // raise flag
					} // if !shootingFlames
				} // if facing Player
				else
				{
					shootingFlames = false;
					StopFlamesLoopingSound(soundFlameLoop);
					flamesLeft.emit = false;
					flamesRight.emit = false;
				} // else not facing Player, dont shoot flames
			} // if in fireRadius
			else
			if (shootingFlames)
			{
				// Reached only when the target has left flameRadius while flames were on; the
				// emitters keep running for flameTime first.
				yield return new WaitForSeconds(flameTime); // leave some time for residual flames
				StopFlamesLoopingSound(soundFlameLoop);
				flamesLeft.emit = false;
				flamesRight.emit = false;
				shootingFlames = false;
			} // else flare loop
			// The polling interval for every range and facing check.
			yield return new WaitForSeconds(flameCheckTime);
		} // while
	} // FireStarter()


	IEnumerator FireStarterCOOP()
	{
		// co-op version of FireStarter()
		while (true)
		{
			TargetDirection = xForm.position - AManager.instance.playerList[0].position;
			Vector3 TargetDirectionP2 = xForm.position - AManager.instance.playerList[1].position;

			float targetDistance = TargetDirection.sqrMagnitude;
			float targetDistanceP2 = TargetDirectionP2.sqrMagnitude;

			if (targetDistance < flameRadius * flameRadius
				|| targetDistanceP2 < flameRadius * flameRadius)
			{
				if (TargetDirection.sqrMagnitude > 1)
					TargetDirection.Normalize();
			
				if (TargetDirectionP2.sqrMagnitude > 1)
					TargetDirectionP2.Normalize();

				// apply cup's crushing hit
				if (targetDistance < attackRadius * attackRadius
					|| targetDistanceP2 < attackRadius * attackRadius )
				{
					// Each player in front within attackRadius gets a separate crush, so both can be
					// hit back to back, each followed by CupHitDelay.
					if (!hitByExcavator)
					{
						if (targetDistanceP2 < attackRadius * attackRadius && Vector3.Dot(xForm.forward, -TargetDirectionP2) > 0.5f)
						{
							// Each crush damages every player collider inside the sphere, so when
							// both players stand in front, both calls hit both players.
							hitByExcavator = true;
							yield return StartCoroutine(ApplyExcavatorHit());
							hitByExcavator = false;
						} // if player 2 in front
						if (targetDistance < attackRadius * attackRadius && Vector3.Dot(xForm.forward, -TargetDirection) > 0.5f)
						{
							hitByExcavator = true;
							yield return StartCoroutine(ApplyExcavatorHit());
							hitByExcavator = false;
						} // if player 1 in front
					} // if !hit
				} // if in attackRadius

				// put fire on target
				if(Mathf.Abs(Vector3.Dot(xForm.right, TargetDirection))>0.5f
					|| Mathf.Abs(Vector3.Dot(xForm.right, TargetDirectionP2))>0.5f)
				{
					// raise burning fire next to target
					if (!shootingFlames)
					{
						PlayFlamesLoopingSound(soundFlameLoop);
						Utils.PlaySoundClip(excavatorBodyAudioSource, soundFlameStart);
						flamesLeft.emit = true;
						flamesRight.emit = true;
						shootingFlames = true; // raise flag
					} // if !shootingFlames
				} // if facing Player
				else
				{
					shootingFlames = false;
					StopFlamesLoopingSound(soundFlameLoop);
					flamesLeft.emit = false;
					flamesRight.emit = false;
				} // else not facing Player, dont shoot flames
			} // if in fireRadius
			else
			if (shootingFlames)
			{
				yield return new WaitForSeconds(flameTime); // leave some time for residual flames
				StopFlamesLoopingSound(soundFlameLoop);
				flamesLeft.emit = false;
				flamesRight.emit = false;
				shootingFlames = false;
			} // else flare loop
			yield return new WaitForSeconds(flameCheckTime);
		} // while
	} // FireStarterCOOP()


	IEnumerator ApplyExcavatorHit()
	{
		Utils.PlaySoundClip(excavatorBodyAudioSource, cupHitSound);

		// Facing is not checked here; every collider on the player layer inside attackRadius is
		// damaged.
		Collider[] colliders = Physics.OverlapSphere(xForm.position, attackRadius);
		foreach (Collider hit in colliders)
		{
			if (hit.gameObject.layer == Cnst.LAYER_PLAYER)
			{
				// attackerInfo is shared with the base class and its Damage is overwritten on each
				// crush.
				attackerInfo.Damage = damageHitByExcavator;
				hit.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
			}
		}
		// The caller yields on this coroutine, so the flame polling pauses until CupHitDelay ends.
		yield return new WaitForSeconds(CupHitDelay);
	} // ApplyExcavatorHit()

	
	IEnumerator AnimateTracks()
	{
		while(true)
		{
			if(tracksSpeed!=0)
				excavatorTracks.renderer.material.SetTextureOffset ("_MainTex", new Vector2(0, Time.time*tracksSpeed));
			yield return null;
		}
	} // AnimateTracks()

	protected override IEnumerator Idle()
	{
		// Stopping and clearing the engine loop here makes the next Attack restart the idle loop
		// from its beginning.
		if (soundEngineStart)
		{
			StopEngineLoopingSounds();
			Utils.PlaySoundClip(excavatorBodyAudioSource, soundEngineStart);
		}

		tracksSpeed = 0;

		yield return new WaitForSeconds(idleTime);

		while (true)
		{
			yield return new WaitForSeconds(0.2f);
			// The threshold is attackDistance times a jittered attackDistance. With attackDistance
			// 10 and pRNG.value 0.9, that is 10 × 12 = 120, so the loop breaks within about 10.95
			// units.
			if ((transform.position - currentTarget.position).sqrMagnitude < attackDistance * (attackDistance + ((pRNG.value - 0.5f) * 5f)))
				break;
		} // while
	} // Idle()


	IEnumerator Attack()
	{
		ShowHealthBar();

		// SETUP
		//at the beginning set the target facing the Target gradually
		float angle= 180;
		float time = 0;
		// Keeps turning until the boss faces within 5 degrees and attackTurnTime has passed; both
		// conditions must hold.
		while (angle > 5 || time < attackTurnTime)
		{
			time += Time.deltaTime;
			angle = Mathf.Abs(RotateTowardsPosition(currentTarget.position, rotateSpeed));
			// Forward speed scales with facing: 1 when aimed, 0.5 at 45 degrees off, and 0 at 90
			// degrees or more.
			float move = Mathf.Clamp01((90-angle)/90);
			PlayEngineLoopingSound(soundEngineIdle);
			tracksSpeed = tracksSpeedMultiplier*moveIdleSpeed*move;
			Vector3 direction = transform.TransformDirection(Vector3.forward*moveIdleSpeed*move);
			characterController.SimpleMove(direction);
			yield return null;
		} // while

		// APPROACH
		float timer = 0f;
		// Once the target is more than 40 degrees off, lostSight latches and the charge ends
		// extraRunTime later, unless the target enters attackRadius first.
		bool lostSight = false;
		while (timer < extraRunTime)
		{
			angle = RotateTowardsPosition(currentTarget.position, attackRotateSpeed);
			if (Mathf.Abs(angle) > 40) lostSight = true;
			if (lostSight) timer += Time.deltaTime;

			PlayEngineLoopingSound(soundEngineMove);
			tracksSpeed = tracksSpeedMultiplier*moveAttackSpeed;
			Vector3 direction = transform.TransformDirection(Vector3.forward*moveAttackSpeed);
			characterController.SimpleMove(direction);

			// check if boss got stucked somewhere
			if (characterController.velocity.sqrMagnitude < moveIdleSpeed * moveIdleSpeed* 0.09f)
			{
				// get ExcavatorBoss out of stuck position
				PlayEngineLoopingSound(soundEngineIdle);
				// Counts as stuck when speed falls below 0.3 × moveIdleSpeed (0.9 units per second
				// at the default 3). The boss then reverses for backwardsMoveTime seconds.
				float timerBack = backwardsMoveTime;
				while (timerBack > 0f)
				{
					tracksSpeed = tracksSpeedMultiplier*-moveIdleSpeed;
					direction = transform.TransformDirection(-Vector3.forward*moveIdleSpeed);
					characterController.SimpleMove(direction);
					timerBack -= Time.deltaTime;
					yield return null;
				} // while (timerBack)
			} // if stuck

			// if close enough to active cup
			if ((transform.position - currentTarget.position).sqrMagnitude < attackRadius * attackRadius)
				break;

			yield return null;
		} // while TARGET != Player
	} // Attack()


	public override void ApplyFireDamage(AttackerInfo ai)
	{
		// Fire damage takes the same directional path as any other hit.
		StartCoroutine(ApplyDamage(ai));
	}


	public override IEnumerator ApplyDamage(AttackerInfo ai)
	{
		// The base handling runs as its own coroutine; hit points change only below.
		StartCoroutine(base.ApplyDamage(ai));

		float damage = ai.Damage;
		if (hitPoints <= 0 || dead) yield break;

		// PREVENT WEIRD FIRE HITS, FIRE EFFECT PLAYS, BUT NO DAMAGE.
		Vector3 TargetDirection = ai.Transform.position - xForm.position;
		// The direction runs from the boss to the attacker.
		TargetDirection.Normalize();
		float dotProduct = Vector3.Dot(xForm.forward, TargetDirection);

		// Below 0.5 means more than about 60 degrees off forward, so frontal hits only play
		// soundMiss.
		if (dotProduct < 0.5f)
		{
			AManager.instance.PlayClipAtPointNotLooping(soundHit, xForm.position);
			hitPoints -= damage;
			healthBar.UpdateHealthBar(hitPoints / totalHealth);

			if (!dead && hitPoints <= 0)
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
				StartCoroutine(SwitchColorDamage());
		} // check if hit is against it's back
		else
		{
			Utils.PlaySoundClip(excavatorBodyAudioSource, soundMiss);
		}
	} // ApplyDamage()


	protected override IEnumerator DieCR()
	{
		healthBar.HideHealthBar();
		// Setting dead ends EnemyStateLoop after its current Idle and Attack pass.
		dead = true;
		StopCoroutine("Attack");
		StopCoroutine("Idle");

		yield return null;
		Vector3 transformPosition = transform.position;
		Utils.PlayClipAtPoint(soundExplode, transformPosition);
		if (Camera.main)
			Camera.main.SendMessage("ShakeCamera", 5.0f, SendMessageOptions.DontRequireReceiver);
		Transform explosionEffect = (Transform)Instantiate(explosionPrefab, transformPosition, transform.rotation);

		Utils.PostAchievement(Utils.Achievement.MuchoDolor);

		// ROCKET STUFF
		Vector3 direction = currentTarget.position - transform.position;
		// Flattened so the rocket is placed and bounced horizontally toward the target.
		direction.y = 0;
		direction.Normalize();
		
		// The drop point is 3 units up along the boss's local up axis plus 2 units toward the
		// target. The bounce strength is 4 × (pRNG.value + 0.2).
		Vector3 dropPosition = transform.TransformPoint(Vector3.up * 3.0f) + (direction * 2.0f);
		bossRocket.gameObject.transform.position = dropPosition;
		bossRocket.gameObject.active = true;
		bossRocket.Bounce(direction * 4f * (pRNG.value + 0.2f));
		VoiceManager.instance.PlayFixedAction(VfxFixedEvents.vfx_not_so_tough_are_you);
		// ROCKET STUFF END.
		
		Transform deadmodel = (Transform)Instantiate(deadModelPrefab, transform.position, transform.rotation);

		// Parenting makes the explosion follow the wreck and get destroyed along with it.
		explosionEffect.parent = deadmodel;

		AManager.instance.ScoreAdd(scorePoints, transform.position, true, lastAggressor);
		NetworkDeactivate(true);
	} // DieCR()


	/// <summary>
	/// Yellow shows the flame range, blue the crush and cup range, and red the distance that ends
	/// Idle.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere(transform.position, flameRadius);

		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(transform.position, attackRadius);

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, attackDistance);
	} // OnDrawGizmosSelected()
}
