/*
 * Runs a rocket-firing boss as a coroutine state machine on top of BaseBoss. EnemyStateLoop starts
 * the coroutine named after currentState and waits for it to finish, and those coroutines call
 * SwitchState to pass control on. Attack fires rockets by recycling a fixed set of child
 * transforms that Awake collects. Fixed-position bosses set up health and target in Start, then
 * activate only when the target is within activateDistance. Spawnable bosses come back through
 * Activate(int). ApplyDamage lowers hit points, and DieCR handles death differently for the two
 * spawn modes.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BossRocket : BaseBoss
{
    public AudioClip soundMissile;
    public float maxBulletsEmitted = 5f;
    public Vector3 rocketEmitOffset = new Vector3(0.51f, 2.22f, 0.58f);
    public float rocketReloadTime = 0.4f;
    public float rocketSpeed = 22f;
    public MeshRenderer glowCircle;
    public float glowCircleTime = 0.1f;
    public Transform rocketPoolParent;
    public float removeDeathModelSecs = 8f;
    public bool startIdle = true;
    public bool levelEndBoss = false;
    public bool jumpOffExcavator = false;

    /// <summary>
    /// Set at the end of CutScene. Idle waits on this flag while shouldPlayCutscene is true, so the
    /// taunt cutscene plays at most once per boss.
    /// </summary>
    bool playedCutscene = false;
    /// <summary>
    /// Holds the children of rocketPoolParent, filled in Awake and reused round-robin through
    /// currentRocket.
    /// </summary>
    ArrayList rocketsPool;
    int rocketPoolCount = 0;
    int currentRocket = 0;
    /// <summary>
    /// Kept from Activate(int) and handed back to levelStatus.EnemyDied when a spawnable boss dies.
    /// </summary>
    int bossIndex = 0;
    MainController mainController;
    /// <summary>
    /// Start saves the spawnable boss's real radius here. DieCR sets the radius to 0, and
    /// Activate(int) restores it from this value.
    /// </summary>
    float controllerRadius = 1;

    /// <summary>
    /// Re-arms a spawnable boss. It clears death and obstacle flags, picks the most aggressive
    /// nearby player, rescales health, resets the health bar and material, and turns the boss
    /// toward its target before the state loop starts.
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
        // Health grows with difficulty and is clamped to the range from originalFullHitPoints to
        // maxFullHitPoints. For example, with an original of 100 and difficultyLevel 2 the result
        // is 300, capped by maxFullHitPoints.
        fullHitPoints = originalFullHitPoints + originalFullHitPoints * AManager.difficultyLevel;
        fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
        InitHealthBar();
        healthBar.renderer.enabled = true;
        healthBar.ResetHealthBar();
        bossIndex = indexBoss;
        hitPoints = fullHitPoints;
        characterController.radius = controllerRadius;
        childRootWithMaterial.renderer.material = normalMaterial;
        if (!anim)
            anim = (Animation)GetComponent(typeof(Animation));
        anim.wrapMode = WrapMode.Loop;
        // ClampForever holds the last frame of the shot and the taunt instead of looping them,
        // while the death animation ping-pongs.
        anim["shoot_rocket"].wrapMode = WrapMode.ClampForever;
        anim["chaingun_rocket_taunt"].wrapMode = WrapMode.ClampForever;
        anim["die_rocket"].wrapMode = WrapMode.PingPong;
        targetDir = currentTarget.position - xForm.position;
        // Zeroing the height keeps the look rotation level, so the boss turns only around its
        // vertical axis.
        targetDir.y = 0.0f;
        xForm.rotation = Quaternion.LookRotation(targetDir);
        StartEnemyStateLoop();
        StartAggroSystem();
    }


    /// <summary>
    /// Activation path for a fixed-position boss, called from Start. It starts idle when a cutscene
    /// is pending or startIdle is set, and otherwise charges straight at the player.
    /// </summary>
    public override void Activate()
    {
        SetActive();
        goingAroundObstacles = false;
        anim["idle"].wrapMode = WrapMode.Loop;
        anim["walk"].wrapMode = WrapMode.Loop;
        anim["idle_rocket"].wrapMode = WrapMode.Loop;
        anim["shoot_rocket"].wrapMode = WrapMode.ClampForever;
        anim["chaingun_rocket_taunt"].wrapMode = WrapMode.ClampForever;
        anim["die_rocket"].wrapMode = WrapMode.PingPong;
        anim.Play("idle");

        if (shouldPlayCutscene || startIdle)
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

    public void CutSceneThreat()
    {
        SwitchState(EnemyState.CutScene);
    }

    /// <summary>
    /// Plays idle for idleTime. For a fixed-position boss it then polls every 0.2 s until the
    /// target comes within attackDistance, and waits for any pending cutscene. It finally runs at
    /// the player, unless something else changed the state in the meantime.
    /// </summary>
    protected override IEnumerator Idle()
    {
        if (!dead)
            anim.CrossFade(idleAnimation);
        yield return StartCoroutine(WaitForSecondsOnCurrentState(idleTime));

        while (!dead && currentState == EnemyState.Idle && spawnMode == SpawnMode.FixedPosition)
        {
            yield return StartCoroutine(WaitForSecondsOnCurrentState(0.2f));

            // Squared distances are compared, which avoids a square root.
            if ((xForm.position - currentTarget.position).sqrMagnitude < attackDistance * attackDistance)
                break;
        }

        // Waits one frame at a time. The loop ends once the state leaves Idle, for example when
        // CutSceneThreat switches it to CutScene.
        while (!dead && currentState == EnemyState.Idle && !playedCutscene && shouldPlayCutscene)
            yield return null;
            
        // If boss has not been threatened, wait for cutscene if any, and then go threaten
        if (currentState == EnemyState.Idle)
        {
            SwitchState(EnemyState.RunTowardsPlayer);
        }
    }

    /// <summary>
    /// Taunts for 2 s, records that the cutscene has played, then returns to Idle. That Idle pass
    /// no longer blocks on the cutscene and moves on to chasing the player.
    /// </summary>
    IEnumerator CutScene()
    {
        Utils.PlaySoundClip(audio, soundThreaten);

        anim.CrossFade("chaingun_rocket_taunt");
        yield return StartCoroutine(WaitForSecondsOnCurrentState(2f));

        // idle
        if (!dead)
            anim.CrossFade("idle");

        playedCutscene = true;
        yield return null;
        SwitchState(EnemyState.Idle);
    }

    /// <summary>
    /// Runs before every state. It gives a 10% chance of a voice taunt and always hides the muzzle
    /// glow left on by an interrupted shot.
    /// </summary>
    void ResetAttackState()
    {
        if (pRNG.value < 0.1f)
        {
            VoiceManager.instance.PlayRandomBossTaunt();
        }

        glowCircle.enabled = false;
    }

    /// <summary>
    /// Every state coroutine is started by its string name, so StopStatesCoroutines and
    /// StopCoroutine can stop it by that name.
    /// </summary>
    IEnumerator EnemyStateLoop()
    {
        if (gameObject.active)
        {
            while (!dead)
            {
                ResetAttackState();

                switch (currentState)
                {
                    case EnemyState.RunTowardsPlayer:
                        ShowHealthBar();
                        // Stopping before restarting keeps only one PlayRunAnimation coroutine
                        // alive when the boss re-enters a moving state.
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
                }

                // Without this frame wait, a state coroutine that finishes at once would make the
                // while loop spin within a single frame.
                yield return null;
            }
        }
    }

    /// <summary>
    /// Keeps turning toward the target. Once the target has been more than 40 degrees off-axis,
    /// lostSight stays true and timer counts up, and after extraRunTime the boss switches to
    /// Threaten.
    /// </summary>
    IEnumerator Attack()
    {
        // Start attack
        if (!dead)
            anim.CrossFade(idleAnimation);
        float angle = 180f;
        float time = 0;
        float timer = 0;
        bool lostSight = false;

        while (!dead && currentState == EnemyState.Attack)
        {
            if (timer > extraRunTime && currentState == EnemyState.Attack)
                SwitchState(EnemyState.Threaten);

            if (currentTarget != null)
            {
                angle = RotateTowardsPosition(currentTarget.position,
                                              attackRotateSpeed);

                if (Mathf.Abs(angle) > 40)
                    lostSight = true;

                if (lostSight)
                    timer += Time.deltaTime;
            }

            // When the attack condition fails, the boss leaves Attack for Threaten instead of
            // waiting.
            if (TriggerAttackStateCondition())
            {
                // Shoot when in position
                int rocketsToShoot = pRNG.Range(3, 7);
                int rocketsShot = 0;
                while (rocketsShot < rocketsToShoot && !dead)
                {
                    // Check state
                    time = 0.0f;
                    anim.CrossFade("idle_rocket");

                    // Aim
                    while (((angle) > 5 || time < attackTurnTime) && currentState == EnemyState.Attack && !dead)
                    {
                        time += Time.deltaTime;
                        angle = Mathf.Abs(RotateTowardsPosition(currentTarget.position,
                                                        attackRotateSpeed));
                        yield return null;
                    }

                    // Shoot
                    if (!dead)
                    {
                        anim.Play("shoot_rocket");

                        Utils.PlaySoundClip(audio, soundMissile);

                        glowCircle.enabled = true;
                    }

                    // The pool is used round-robin. With 4 rockets the index runs 0, 1, 2, 3, 0,
                    // so a rocket still in flight is picked up and re-fired.
                    Transform currentRocketObject = (Transform)rocketsPool[currentRocket];

                    currentRocketObject.gameObject.SetActiveRecursively(true);
                    // A max angular velocity of 0 keeps the rigidbody from spinning, so the rocket
                    // flies straight along the velocity set below.
                    currentRocketObject.rigidbody.maxAngularVelocity = 0;
                    currentRocketObject.transform.position = xForm.TransformPoint(rocketEmitOffset);
                    currentRocketObject.transform.rotation = xForm.rotation;
                    currentRocketObject.rigidbody.velocity = xForm.TransformDirection(new Vector3(0.0f, 0.0f, rocketSpeed));
                    // Stops the rocket from colliding with the boss that just fired it from inside
                    // its own collider.
                    Physics.IgnoreCollision(currentRocketObject.collider, xForm.collider);

                    if (currentRocket < (rocketPoolCount - 1))
                        currentRocket++;
                    else
                        currentRocket = 0;

                    rocketsShot++;
                    // The glow shows for glowCircleTime, then the boss waits rocketReloadTime
                    // before the next rocket. Both waits use WaitForSecondsOnCurrentState.
                    yield return StartCoroutine(WaitForSecondsOnCurrentState(glowCircleTime));
                    glowCircle.enabled = false;

                    yield return StartCoroutine(WaitForSecondsOnCurrentState(rocketReloadTime));
                }

                // idle
                if (!dead)
                    anim.CrossFade("idle_rocket");
            }
            else
            {
                if (currentState == EnemyState.Attack)
                {
                    SwitchState(EnemyState.Threaten);
                }
            }

            yield return null;
        }
    }

    IEnumerator Threaten()
    {
        // Taunts when a draw between 0 and 2 falls below 0.5. Otherwise there is a 20% chance of a
        // voice taunt only. Either way the boss goes back to running at the player if the state is
        // still Threaten.
        if (pRNG.Range(0f, 2f) < 0.5f && !dead)
        {
            anim.CrossFade("chaingun_rocket_taunt");
            Utils.PlaySoundClip(audio, soundThreaten);
            yield return StartCoroutine(WaitForSecondsOnCurrentState(1));
        }
        else
        {
            if (pRNG.value < 0.2f)
            {
                VoiceManager.instance.PlayRandomBossTaunt();
            }
        }

        if (currentState == EnemyState.Threaten)
        {
            SwitchState(EnemyState.RunTowardsPlayer);
        }
    }


    public override IEnumerator ApplyDamage(AttackerInfo ai)
    {
        // The base damage handling runs first, and this override then does nothing if the boss is
        // already dead or out of hit points.
        yield return StartCoroutine(base.ApplyDamage(ai));

        float damage = ai.Damage;

        if (hitPoints <= 0 || dead)
            yield break;
        else
        {
            // Check if shot from the back in co-op mode
            if (coOpKillFromBehind && AManager.instance.COOP)
            {
                // A dot product above 0.5 means the attacker stands within about 60 degrees of the
                // boss's facing. Such hits in co-op deal 30% damage, so 10 damage becomes 3.
                if (Vector3.Dot(xForm.forward, (ai.Transform.position - xForm.position).normalized) > 0.5f)
                {
                    damage *= 0.3f;
                }
            }

            hitPoints -= damage;
            // The bar takes a fraction, so 150 of 300 hit points shows as 0.5.
            healthBar.UpdateHealthBar(hitPoints / fullHitPoints);

            if (!dead && hitPoints <= 0)
            {
                // In a network game the kill goes through KillOnNetwork instead of calling Die
                // locally.
                if (Utils.IsNetworkGame)
                {
                    KillOnNetwork();
                }
                else
                    Die();
            }
            else
            {
                // The hit sound is skipped for fire damage, and the flag is cleared so the next
                // hit is judged on its own.
                if (!fireDamage)
                    Utils.PlayClipAtPoint(soundHit, xForm.position);

                fireDamage = false;

                StartCoroutine(SwitchColorDamage());
            }
        }
    }

    /// <summary>
    /// Marks the boss dead, stops its states and plays the death animation. Spawnable bosses drop a
    /// weapon power-up, count the kill, leave a pooled corpse and report bossIndex to levelStatus.
    /// Fixed bosses post an achievement unless jumpOffExcavator is set, spawn a corpse destroyed
    /// after removeDeathModelSecs, and can start the level win. Both modes award score.
    /// </summary>
    protected override IEnumerator DieCR()
    {
        healthBar.HideHealthBar();
        dead = true;

        StopStatesCoroutines();

        glowCircle.enabled = false;

        Utils.PlayClipAtPoint(soundDie, xForm.position);
        // Rewinding makes the death animation start from its first frame when a reused boss dies
        // again.
        anim["die_rocket"].time = 0f;
        anim.Play("die_rocket", PlayMode.StopAll);

        if (spawnMode == SpawnMode.Spawnable)
        {
            DropPowerUp(AManager.PoolObjectType.PowerUpWeapon);
            characterController.radius = 0;
            if (pRNG.value < 0.4f)
            {
                VoiceManager.instance.PlayRandomLaugh();
            }
            // The wait matches the death clip's length, so the corpse appears only after the
            // animation ends.
            yield return new WaitForSeconds(anim["die_rocket"].length);

            AManager.TotalKilledEnemies++;

            Transform deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.BossRocketDead);
            if (deadModel)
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
            if (!jumpOffExcavator)
            {
                Utils.PostAchievement(Utils.Achievement.RocketRupert);
            }
            
            yield return new WaitForSeconds(anim["die_rocket"].length);
            NetworkDeactivate(true);
            levelStatus.RemoveKeyEnemy(gameObject);

            levelStatus.AddKilledDamageReceiver();

            Transform deadModel = (Transform) Instantiate(deadModelPrefab, xForm.position, xForm.rotation);
            Destroy(deadModel.gameObject, removeDeathModelSecs);

            if (levelEndBoss)
            {
                // mainController is only looked up in Awake for fixed-position bosses, which is
                // the branch that reaches this call.
                mainController.StartWinLevelCoroutine();
            }
        }

        AManager.instance.ScoreAdd(scorePoints, xForm.position, true, lastAggressor);

        healthBar.HideHealthBar();
    }

    protected override void Awake()
    {
        base.Awake();
        // Every child of rocketPoolParent becomes one poolable rocket, so the child count sets how
        // many rockets can be in flight at once.
        rocketPoolCount = rocketPoolParent.childCount;
        rocketsPool = new ArrayList(rocketPoolCount);
        for (int i = 0; i < rocketPoolCount; i++)
            rocketsPool.Add(rocketPoolParent.GetChild(i));

        // Only add the prefab on the map, it counts in here
        if (spawnMode == SpawnMode.FixedPosition)
        {
            anim.playAutomatically = false;
            // Only a boss placed in the map counts toward the level's damage receivers. Spawned
            // copies skip this.
            AManager.instance.AddDamageReceiver();

            mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));

            if (!mainController)
                Debug.LogError("mainController not initialized");
        }
    }

    /// <summary>
    /// Health and target for a fixed boss are set here rather than in Awake. Hard difficulty then
    /// doubles both hit point values and adds 80 to attack turning and 60 to normal turning. For
    /// example, 100 with difficultyLevel 1 gives 200, or 400 on hard.
    /// </summary>
    void Start()
    {
        // Since the loading of the level is better now, we meed to ajust the health calculation and get the closest target
        // when the level starts, not in awake. Only for boss at this time.
        if (spawnMode == SpawnMode.FixedPosition)
        {
            fullHitPoints = originalFullHitPoints + originalFullHitPoints * AManager.difficultyLevel;
            fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
            hitPoints = fullHitPoints;

            if (AManager.HardDifficulty)
            {
                hitPoints *= 2;
                fullHitPoints *= 2;
                attackRotateSpeed += 80;
                rotateSpeed += 60;
            }

            if (!currentTarget)
                currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
        }

        InitHealthBar();

        if (spawnMode == SpawnMode.FixedPosition)
        {
            levelStatus.AddKeyEnemy(gameObject);
            // A fixed boss activates only when its target is within activateDistance. Otherwise
            // its GameObject is switched off.
            if ((currentTarget.position - xForm.position).sqrMagnitude < activateDistance * activateDistance)
                Activate();
            else
                gameObject.active = false;
        }
        else
        {
            // Saves the configured radius so Activate(int) can undo the zero radius DieCR sets.
            controllerRadius = characterController.radius;
        }
    }

    /// <summary>
    /// In the editor, shows the shoot range in yellow, the attack range in red and the rocket emit
    /// point as a small red sphere.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, attackShootDistance);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackDistance);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.TransformPoint(rocketEmitOffset), 0.1f);
    }
}
