/*
 * A chainsaw boss walks to its target and cuts it in bursts of damage ticks, then must stand idle
 * for a cooldown before it can cut again. Awake prepares bosses with SpawnMode.FixedPosition: it
 * scales hit points, picks a target, and activates them or switches them off by distance.
 * Spawnable bosses only save their controller radius in Awake and are fully reset in
 * Activate(int). EnemyStateLoop runs one state coroutine at a time and calls ResetAttackState
 * before each one, so the chopping flag, readiness and cooldown timer are shared by Attack,
 * AttackIdle and ChainSawReadyDelay. DieCR plays the death animation, adds score, and then either
 * recycles the boss from the pool or leaves a dead model that is destroyed after a delay.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class BossChainSaw : BaseBoss
{
	public bool levelEndBoss;
	public AudioClip soundHit1;
	public AudioClip soundHit2;
	public AudioClip soundTaunt;
	public AudioClip soundChainsawStart;
	public AudioClip soundChainsawChop;
	public AudioClip soundChainsawIdle;
    public GameObject raftBridgeCollider;
	public float removeDeadModelSecs = 15;
	
	
	public float chainSawDamage = 10;
	/// <summary>
	/// Seconds waited after each damage tick. Each tick also adds this value to timerChop. With
	/// chopTime 1 and about 60 frames per second, each tick adds roughly 0.067, so a burst lasts
	/// about 16 ticks, or about 160 damage at chainSawDamage 10.
	/// </summary>
	public float chainSawDamageRate = 0.05f; // Seems good: 0.033333 or 0.05;
    public float chainSawDamageRadius = 1.5f;
    public float chopTime = 1f;
    public float chainSawReadyNecessaryTime = 1f;
    public bool vfxCutFingers = true;
    public bool vfxMassacre = true;
    /// <summary>
    /// Starts true so the first contact can cut at once. After a burst, ResetAttackState sets it
    /// false, and ChainSawReadyDelay sets it true again.
    /// </summary>
    private bool chainSawReady = true;
	
	/// <summary>
	/// Spawnable bosses copy the real controller radius here in Awake. Activate(int) restores it,
	/// because DieCR sets the radius to zero.
	/// </summary>
	private float controllerRadius = 1.0f;
    private MainController mainController;

    private float chainSawReadyTimer;
    private bool chainSawChopping;
    private Vector3 relativeTargetPosition;
    /// <summary>
    /// Set by Activate(int) and passed back to levelStatus.EnemyDied when a spawnable boss dies.
    /// </summary>
    int bossIndex;
    protected override void Awake()
    {
        base.Awake();
        if (spawnMode == SpawnMode.FixedPosition)
        {
            AManager.instance.AddDamageReceiver();
            // Hit points grow linearly with difficulty and are clamped to the allowed range. For
            // example, original 100 at difficulty 2 gives 300, which a max of 250 would clamp to
            // 250. The hard-mode doubling below comes after the clamp, so it can go above
            // maxFullHitPoints.
            fullHitPoints = originalFullHitPoints + (originalFullHitPoints * AManager.difficultyLevel);
            fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
            hitPoints = fullHitPoints;
            
            if (AManager.HardDifficulty)
            {
                fullHitPoints *= 2;
                hitPoints *= 2;
                attackSpeed++;
            }
            if (!currentTarget)
            {
                currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
            }
            levelStatus.AddEnemy(gameObject);
            // Squared distances are compared, so no square root is needed. A boss that is too far
            // away is switched off instead of activated.
            if ((currentTarget.position - xForm.position).sqrMagnitude < activateDistance * activateDistance)
                Activate();
            else
                gameObject.active = false;
            // Only fixed-position bosses look up the MainController, and only the fixed-position
            // branch of DieCR uses it, to end the level.
            mainController = GameObject.FindWithTag("MainController").GetComponent(typeof(MainController)) as MainController;
            if (!mainController)
            {
                Debug.LogError("mainController not initialized");
                return;
            }
        }
        else
        {
            controllerRadius = characterController.radius;
            InitHealthBar();
        }
	}

    /// <summary>
    /// Re-arms a pooled spawnable boss. It clears the obstacle flags, recomputes hit points, and
    /// restores the health bar, collider radius and material that DieCR changed. The
    /// hard-difficulty doubling from Awake is not applied here.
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
        fullHitPoints = originalFullHitPoints + (originalFullHitPoints * AManager.difficultyLevel);
        fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
        healthBar.renderer.enabled = true;
        healthBar.ResetHealthBar();
        bossIndex = indexBoss;
        hitPoints = fullHitPoints;
		characterController.radius = controllerRadius;
		childRootWithMaterial.renderer.material = normalMaterial;
        anim.wrapMode = WrapMode.Loop;
        anim["attack"].layer = 5;
        anim["chainsaw_taunt"].wrapMode = WrapMode.Once; anim["chainsaw_start"].wrapMode = WrapMode.Once;
        anim["chainsaw_taunt"].layer = 7;
        anim["die"].wrapMode = WrapMode.ClampForever;
        anim["die"].layer = 6;

        // No rotation to target in chainsaw readyness animation or attacking, so we rotate here with facing target
        targetDir = (currentTarget.position - xForm.position);
        // Dropping the height difference keeps the boss upright, so it only turns around the
        // vertical axis.
        targetDir.y = 0;
        xForm.rotation = Quaternion.LookRotation(targetDir);

		currentState = EnemyState.RunTowardsPlayer;
        StartEnemyStateLoop();
        StartAggroSystem();
    }

	/// <summary>
	/// Activation for fixed-position bosses. It starts in CutScene when shouldPlayCutscene is set,
	/// and otherwise runs straight at the player.
	/// </summary>
	public override void Activate()
	{
        SetActive();
        InitHealthBar();
        goingAroundObstacles = false;
		anim.wrapMode = WrapMode.Loop; anim["walk"].wrapMode = WrapMode.Loop; anim["idle_attack"].wrapMode = WrapMode.Loop;
        anim["attack"].wrapMode = WrapMode.Loop;
        anim["attack"].layer = 5;
        anim["chainsaw_taunt"].wrapMode = WrapMode.Once; anim["chainsaw_start"].wrapMode = WrapMode.Once;
        anim["chainsaw_taunt"].layer = 7;
        anim["die"].wrapMode = WrapMode.ClampForever;
        anim["die"].layer = 6;
        if (shouldPlayCutscene)
		    currentState = EnemyState.CutScene;
        else
            currentState = EnemyState.RunTowardsPlayer;
        StartEnemyStateLoop();
        StartAggroSystem();
	}
	
	public void CutSceneThreat ()	{
		SwitchState (EnemyState.CutScene);
	}
	
	/// <summary>
	/// Plays the taunt once from its start together with its sound, then goes back to idle if still
	/// alive. It switches to RunTowardsPlayer even if the boss died meanwhile.
	/// </summary>
	private IEnumerator CutScene()	{
		if (!dead) {
			anim["chainsaw_taunt"].time = 0;
	        anim.Play("chainsaw_taunt");
            Utils.PlaySoundClip(audio, soundTaunt);
			yield return StartCoroutine(WaitForSecondsOnCurrentState(anim["chainsaw_taunt"].length));
			if (!dead)
	        	anim.CrossFade("idle");
		}
		SwitchState (EnemyState.RunTowardsPlayer);
	}

    /// <summary>
    /// Uses the flat, height-free distance to the target. For example, an offset of 1.2 sideways
    /// and 1 up gives 1.44, which is below 1.5², so it returns true. It also stores
    /// relativeTargetPosition, which Attack reuses to face the target.
    /// </summary>
    protected override bool TriggerAttackStateCondition()
    {
        relativeTargetPosition = currentTarget.position - xForm.position;
        relativeTargetPosition.y = 0;
	    return relativeTargetPosition.sqrMagnitude < chainSawDamageRadius * chainSawDamageRadius;
    }

	private IEnumerator EnemyStateLoop()
    {
        if (gameObject.active)
        {
            while (!dead)
            {
                // Because this runs before every state, any change of state ends an active burst
                // and starts the cooldown.
                ResetAttackState();
            
                switch (currentState)
                {
                    case EnemyState.RunTowardsPlayer:
                        ShowHealthBar();
                        // PlayRunAnimation is stopped and restarted by name, so only one copy
                        // runs.
                        StopCoroutine("PlayRunAnimation");
                        StartCoroutine("PlayRunAnimation");
                        yield return StartCoroutine("RunTowardsPlayer");
                        break;
                    case EnemyState.Attack:
                        ShowHealthBar();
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
                    case EnemyState.AttackIdle:
                        yield return StartCoroutine("AttackIdle");
                        break;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Waits only while the chainsaw is not ready, turning to face the target. Once the chainsaw is
    /// ready it goes to Attack if the target is in range, and to Idle otherwise.
    /// </summary>
    IEnumerator AttackIdle()
    {
        if (!dead)
            anim.CrossFade("idle_attack");
        float angle = 180;
        float timerLostSight = 0;
        bool lostSight = false;
        while (currentState == EnemyState.AttackIdle && !dead && !chainSawReady)
        {
            // The lost-sight timer starts only after the angle first goes past 40 degrees. It
            // keeps counting even if the target comes back into that cone.
            if (timerLostSight > extraRunTime)
            {
                SwitchState(EnemyState.Idle);
            }
            angle = RotateTowardsPosition(currentTarget.position, attackRotateSpeed);
            if (Mathf.Abs(angle) > 40) // Player has walked away, rotating between -40 and 40 is allowed wihtout getting impatient
                lostSight = true;
            if (lostSight)
                timerLostSight += Time.deltaTime;
            yield return null;
        }
	    if (TriggerAttackStateCondition ())
	        SwitchState(EnemyState.Attack);
	    else
            SwitchState(EnemyState.Idle);
    }

	/// <summary>
	/// One burst: the first in-range pass starts the chopping sound and animation. Each later pass
	/// deals another tick, until timerChop passes chopTime or the target leaves the radius.
	/// </summary>
	IEnumerator Attack ()
    {
        ShowHealthBar();
        float timerChop = 0;
		while (!dead && currentState == EnemyState.Attack)
        {
            // A burst that has run long enough moves the boss to AttackIdle. The loop then exits
            // and ResetAttackState starts the cooldown.
            if (timerChop > chopTime)
            {
                SwitchState(EnemyState.AttackIdle);// Stop chopping, take a breather
            }
            
            if (TriggerAttackStateCondition())
            {
                if (!chainSawChopping)
                {
                    if (chainSawReady && !dead)
                    {
                        chainSawChopping = true;
                        // Each burst restarts the chop timer, which counts each damage wait as
                        // well as the frame. Once it passes chopTime the boss drops to AttackIdle
                        // and the cooldown begins.
                        timerChop = 0;
                        PlayLoopingSound(soundChainsawChop);                    
                        timerChop += Time.deltaTime + chainSawDamageRate;
                        anim.Play("attack");
                        xForm.rotation = Quaternion.LookRotation(relativeTargetPosition);
                        attackerInfo.Damage = chainSawDamage;
                        // DontRequireReceiver lets a target without an ApplyDamage method ignore
                        // the message instead of raising an error.
                        currentTarget.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
                        yield return StartCoroutine(WaitForSecondsOnCurrentState(chainSawDamageRate));
                    }
                    else // Not ready, try again in a while
                    {
                        // This branch is reached when the chainsaw is still cooling down.
                        // AttackIdle holds the boss until ChainSawReadyDelay sets chainSawReady
                        // again.
                        SwitchState(EnemyState.AttackIdle);
                    }
                   
                }
                else  
                {
                    //  chainsaw is chopping
                    timerChop += Time.deltaTime + chainSawDamageRate;
                    xForm.rotation = Quaternion.LookRotation(relativeTargetPosition);
                    attackerInfo.Damage = chainSawDamage;
                    currentTarget.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
                    // An occasional voice line during chopping, drawn once per damage tick.
                    if (vfxMassacre && pRNG.value < 0.05f)
                    {
                        VoiceManager.instance.PlayFixedAction(VfxFixedEvents.vfx_this_is_a_massacre);
                    }
        		    yield return StartCoroutine(WaitForSecondsOnCurrentState(chainSawDamageRate));
                }
            }
            else // Target has escaped :(, change to other state
                SwitchState(EnemyState.Threaten);
            
            yield return null;
        }
	}

	IEnumerator Threaten ()
	{
        if (!dead)
        {
            // One branch revs the chainsaw and waits for that animation to finish. The other may
            // play a vocal taunt. Both paths end in RunTowardsPlayer.
            if (pRNG.Range(0f, 2f) < 1f)
            {// Chainsaw startful threat
                if (vfxCutFingers && pRNG.value < 0.15f)
                    VoiceManager.instance.PlayFixedAction(VfxFixedEvents.vfx_just_dont_chop_off_your_fingers);
                // Does not restart chainsaw_start if it is already playing, so repeated threats do
                // not make the animation stutter.
                if (!anim.IsPlaying("chainsaw_start"))
                {
                    anim["chainsaw_start"].time = 0;
                    anim.Play("chainsaw_start");
                }
                Utils.PlaySoundClip(audio, soundChainsawStart);
                yield return StartCoroutine(WaitForSecondsOnCurrentState(anim["chainsaw_start"].length));
            }
            else if (pRNG.value < 0.2f)
            {// Vocal Threat
                VoiceManager.instance.PlayRandomBossTaunt();
            }
        }
		SwitchState (EnemyState.RunTowardsPlayer);
	}

    /// <summary>
    /// Adds up frame time until it passes chainSawReadyNecessaryTime. For example, with 1 second it
    /// sets ready on the first frame after 1 s. It ends at once if the chainsaw is already ready.
    /// </summary>
    IEnumerator ChainSawReadyDelay()
    {
        while (!dead && !chainSawReady)
        {
            chainSawReadyTimer += Time.deltaTime;
            if (chainSawReadyTimer > chainSawReadyNecessaryTime)
            {
                chainSawReadyTimer = 0;
                chainSawReady = true;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Only a burst that was actually chopping turns the chainsaw off and clears readiness. The
    /// restart of ChainSawReadyDelay happens on every call, and it exits immediately when the
    /// chainsaw is already ready.
    /// </summary>
    void ResetAttackState()
    {
        if (chainSawChopping)
        {
            chainSawChopping = false;
            anim.Stop("attack");
            PlayLoopingSound(soundChainsawIdle);
            chainSawReadyTimer = 0;
            chainSawReady = false; // Need to stand around for a second until resuming to chopping
        }
        StopCoroutine("ChainSawReadyDelay");
        StartCoroutine("ChainSawReadyDelay"); // Restart coroutine
    }
    public override IEnumerator ApplyDamage(AttackerInfo ai)
    {
        // The base damage handling runs first, and this boss's own hit-point bookkeeping follows
        // it.
        yield return StartCoroutine(base.ApplyDamage(ai));
        
        var damage = ai.Damage;

        if (!dead)
        {
            if (pRNG.Range(1, 3) == 1)
            {
                if (!fireDamage)
                    Utils.PlaySoundClip(audio, soundHit1);
                // fireDamage is cleared on both paths, so it silences only the hit sound for this
                // one hit.
                fireDamage = false;
            }
            else
            {
                if (!fireDamage)
                    Utils.PlaySoundClip(audio, soundHit2);
                fireDamage = false;
            }
            if (coOpKillFromBehind && AManager.instance.COOP)
            {
                // In co-op, a dot product above 0.5 means the attacker stands within about 60
                // degrees in front of the boss. Such hits are cut to 30%, so 10 becomes 3, while
                // hits from behind keep full damage.
                if (Vector3.Dot(xForm.forward, (ai.Transform.position - xForm.position).normalized) > 0.5f)
                {
                    damage *= 0.3f;
                }
            }
            hitPoints -= damage;
		
            if (healthBar)
                healthBar.UpdateHealthBar(hitPoints/fullHitPoints);

            if (!dead && hitPoints <= 0)
            {
                // In a network game the kill goes through KillOnNetwork instead of calling Die
                // directly.
                if (Utils.IsNetworkGame)
                    KillOnNetwork();
                else
                    Die();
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
        healthBar.HideHealthBar();
        // dead is set first, so every state loop that checks it stops before the death animation
        // plays.
        dead = true;
	    StopStatesCoroutines();
        Utils.PlayClipAtPoint(soundDie, xForm.position);
	    anim.Stop();
	    anim["die"].time = 0;
	    anim.Play("die");
	    
		if (spawnMode == SpawnMode.Spawnable) {
            // A zero radius stops the corpse from blocking movement. Activate(int) restores it
            // when the boss is reused.
            characterController.radius = 0;
			DropPowerUp(AManager.PoolObjectType.PowerUpWeapon);
            if (pRNG.value < 0.4f)
                VoiceManager.instance.PlayRandomLaugh();
		} else {
            Utils.PostAchievement(Utils.Achievement.Butchefeller);
        }
		// Score, bridge removal and cleanup wait until the death animation has finished.
		yield return new WaitForSeconds (anim["die"].length);
        if (raftBridgeCollider)
            raftBridgeCollider.active = false;
        AManager.instance.ScoreAdd(scorePoints, xForm.position, true, lastAggressor);
		if (spawnMode == SpawnMode.Spawnable) {
			// Create a fake dead model so we avoid spawning more fades
            Transform deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.BossChainsawDead);
            if (deadModel)
            {
                deadModel.gameObject.SetActiveRecursively(true);
                deadModel.position = xForm.position;
                deadModel.rotation = xForm.rotation;
            }
			NetworkDeactivate(false);
			levelStatus.EnemyDied(bossIndex, SpawnEnemyType.EnemyBoss);
		} else {
			// The position is read before NetworkDeactivate(true) and used to place the dead
			// model.
			Vector3 transformPosition = xForm.position;
            NetworkDeactivate(true);

            levelStatus.RemoveEnemy(gameObject);
            levelStatus.AddKilledDamageReceiver();
            Transform deadModel = Instantiate(deadModelPrefab, transformPosition, xForm.rotation) as Transform;
            Destroy(deadModel.gameObject, removeDeadModelSecs);
            // Only fixed-position bosses marked levelEndBoss start the win sequence.
            if (levelEndBoss)
                mainController.StartWinLevelCoroutine();
        }
	}

    /// <summary>
    /// In the editor, draws the chainsaw damage radius in yellow and the attack distance in red
    /// around the selected boss.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, chainSawDamageRadius);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackDistance);
    }
}
