/*
 * Runs a shooting enemy as a chain of coroutine states that shoots at a player target.
 * Fixed-position enemies register themselves with the level in Start and activate only when a
 * player is near. Spawned enemies are started through Activate(int). EnemyStateLoop repeatedly
 * runs the coroutine named after currentState; each state ends by calling SwitchState, and the
 * loop then picks the next one. Attack fires the particle emitter on shootTimer, ApplyDamage
 * lowers hitPoints, and DieCR unregisters the enemy, awards score and puts a pooled corpse in its
 * place.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The AudioSource is needed because shot and threaten clips are played through base.audio.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class ShootingEnemy : BaseEnemy
{
    /// <summary>
    /// Selects the firing pattern: WithHelmet fires two shots 0.1 s apart per volley, NoHelmet
    /// fires one. It also selects which pooled dead model replaces the enemy.
    /// </summary>
    public enum ShootingEnemyType
    {
        WithHelmet,
        NoHelmet,
    }

    /// <summary>
    /// When set, Attack aims at the target position offset by Raft.getRaftDirection() instead of at
    /// the target itself.
    /// </summary>
    public RaftWater Raft;
    public ShootingEnemy.ShootingEnemyType shootingEnemyType = ShootingEnemy.ShootingEnemyType.NoHelmet;
    public bool moveOnStart;
    public ParticleEmitter particleBulletsEmitter;
    /// <summary>
    /// Delay after the death animation before a spawned enemy is deactivated and reported to
    /// levelStatus.
    /// </summary>
    public float dieSetParticlesInactiveTime = 1f;
    public bool isKeyEnemy;
    /// <summary>
    /// Applied symmetrically in SetRandomVariables: attackShootDistance 10 with range 3 becomes a
    /// value between 7 and 13.
    /// </summary>
    public float attackShootDistanceRandomRange = 3f;
    public float shootRateRandomRange = 0.1f;
    /// <summary>
    /// While set, Idle and Threaten go to Attack or stay Idle instead of running at the player. It
    /// is cleared for good once the enemy's z drops below the target's z.
    /// </summary>
    public bool standBehindCover;
    public bool moneyPopupAutoseek;
    public bool playCutScene;
    /// <summary>
    /// Doubled to 0.4 in Awake for survival mode. DieCR uses it only for spawned enemies outside
    /// survival and arcade modes.
    /// </summary>
    private float chanceToDropMoney = 0.2f;
    public float shootRateSeconds = 1f;
    /// <summary>
    /// Starts above the default fire interval of 1 ± 0.1 s, so the first frame in Attack fires at
    /// once. ResetAttackState does not reset it, so it carries over between attack states.
    /// </summary>
    private float shootTimer = 5f;
    /// <summary>
    /// Cached in Awake and restored in Activate(int), because DieCR shrinks the controller radius
    /// to 0.
    /// </summary>
    private float controllerRadius = 1f;
    /// <summary>
    /// Set after a shot so the idle crossfade does not cut off the shoot animation. It is cleared
    /// only by ResetAttackState at the start of each state-loop pass.
    /// </summary>
    private bool shooting;

    protected override void Awake()
    {
        base.Awake();
        if (survivalMode)
        {
            chanceToDropMoney *= 2f;
        }
        idleAnimation = "idle1";
        // Read before any death can set the radius to 0.
        controllerRadius = characterController.radius;
        if (particleBulletsEmitter == null)
        {
            // Falls back to the first ParticleEmitter found on this object or its children.
            particleBulletsEmitter = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));
        }
    }

    private void Start()
    {
        // Only enemies placed in the level register themselves here. Spawned enemies skip this and
        // are started through Activate(int).
        if (spawnMode == SpawnMode.FixedPosition)
        {
            // Balanced by AddKilledDamageReceiver when a fixed-position enemy dies in DieCR.
            AManager.instance.AddDamageReceiver();
            levelStatus = (LevelStatus)GameObject.Find("/Level").GetComponent("LevelStatus");
            if (!levelStatus)
            {
                Debug.Log("ShootingEnemy: ERROR! NO LEVEL STATUS SCRIPT FOUND.");
            }
            if (!currentTarget)
            {
                currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
            }
            if (isKeyEnemy)
            {
                levelStatus.AddKeyEnemy(base.gameObject);
            }
            else
            {
                levelStatus.AddEnemy(base.gameObject);
            }
            // Compares squared distances: with activateDistance 20, the target must be closer than
            // sqrt(400). Otherwise the object stays inactive until something calls Activate.
            if ((currentTarget.position - xForm.position).sqrMagnitude < activateDistance * activateDistance)
            {
                Activate();
            }
            else
            {
                base.gameObject.active = false;
            }
        }
    }

    protected override void SetRandomVariables()
    {
        base.SetRandomVariables();
        // Random offsets are rolled on a single-player host or a network server. Clients do not
        // roll them; the server sends its values to the other peers with the two RPCs below, keyed
        // by NetworkID.
        if (!Utils.IsNetworkGame || !Network.isClient)
        {
            shootRateSeconds += UnityEngine.Random.Range(-shootRateRandomRange, shootRateRandomRange);
            attackShootDistance += UnityEngine.Random.Range(-attackShootDistanceRandomRange, attackShootDistanceRandomRange);
        }
        if (Utils.IsNetworkGame && Network.isServer)
        {
            levelStatus.networkView.RPC("C_SyncEnemyAttackShootDistance", RPCMode.Others, new object[]
            {
                NetworkID,
                attackShootDistance
            });
            levelStatus.networkView.RPC("C_SyncEnemyShootRate", RPCMode.Others, new object[]
            {
                NetworkID,
                shootRateSeconds
            });
        }
    }

    public override void Activate()
    {
        SetActive();
        if (particleBulletsEmitter)
        {
            particleBulletsEmitter.emit = false;
        }
        goingAroundObstacles = false;
        // Shoot is set to play once, so Attack rewinds it to time 0 for every shot. ClampForever
        // holds the final die frame.
        anim.wrapMode = WrapMode.Loop;
        anim.CrossFade("idle1");
        anim["idle2"].wrapMode = WrapMode.Loop;
        anim["run"].wrapMode = WrapMode.Loop;
        anim["shoot"].wrapMode = WrapMode.Once;
        anim["die"].wrapMode = WrapMode.ClampForever;
        if (!currentTarget)
        {
            currentTarget = AManager.instance.playerList.GetMostAggressivePlayerCloseToEnemy(xForm.position, attackDistance);
        }
        // moveOnStart has no effect while the enemy stands behind cover.
        if (moveOnStart && !standBehindCover)
        {
            currentState = BaseEnemy.EnemyState.RunTowardsPlayer;
        }
        else
        {
            currentState = BaseEnemy.EnemyState.Idle;
        }
        StartEnemyStateLoop();
        StartAggroSystem();
    }

    public override void Activate(int indexEnemyLevel)
    {
        base.Activate(indexEnemyLevel);
        if (particleBulletsEmitter)
        {
            particleBulletsEmitter.emit = false;
        }
        // Undoes the zero radius left by a previous death, so a recycled enemy collides again.
        characterController.radius = controllerRadius;
        anim.wrapMode = WrapMode.Loop;
        anim.Play("idle1");
        anim["idle2"].wrapMode = WrapMode.Loop;
        anim["run"].wrapMode = WrapMode.Loop;
        anim["shoot"].wrapMode = WrapMode.Once;
        anim["die"].wrapMode = WrapMode.ClampForever;
        // Spawned enemies always begin by running at the player, whatever moveOnStart and
        // standBehindCover say.
        currentState = BaseEnemy.EnemyState.RunTowardsPlayer;
        StartEnemyStateLoop();
    }

    private void CutSceneThreat()
    {
        // EnemyStateLoop then runs the CutScene coroutine on its next pass.
        SwitchState(BaseEnemy.EnemyState.CutScene);
    }

    /// <summary>
    /// Plays the threaten animation and sound for one second, then hands over to Idle.
    /// </summary>
    private IEnumerator CutScene()
    {
        anim["idle2"].time = 0f;
        anim.Play("idle2");
        Utils.PlaySoundClip(base.audio, soundThreaten);
        yield return StartCoroutine(WaitForSecondsOnCurrentState(1f));
        SwitchState(BaseEnemy.EnemyState.Idle);
    }

    /// <summary>
    /// Called at the top of every state-loop pass, so the emitter stops and the shooting flag
    /// clears whenever the state changes.
    /// </summary>
    private void ResetAttackState()
    {
        shooting = false;
        particleBulletsEmitter.emit = false;
    }

    /// <summary>
    /// Each pass waits for the current state's coroutine to finish, then one more frame, then runs
    /// the next state. The loop exits once dead is set. States are started by string name so they
    /// can also be stopped by name; the active check is made only on entry.
    /// </summary>
    private IEnumerator EnemyStateLoop()
    {
        if (base.gameObject.active)
        {
            while (!dead)
            {
                ResetAttackState();
                switch (currentState)
                {
                case BaseEnemy.EnemyState.RunTowardsPlayer:
                    // Restarting by name keeps a single copy of the run animation coroutine
                    // running.
                    base.StopCoroutine("PlayRunAnimation");
                    base.StartCoroutine("PlayRunAnimation");
                    yield return StartCoroutine("RunTowardsPlayer");
                    break;
                case BaseEnemy.EnemyState.Attack:
                    yield return StartCoroutine("Attack");
                    break;
                case BaseEnemy.EnemyState.Threaten:
                    yield return StartCoroutine("Threaten");
                    break;
                case BaseEnemy.EnemyState.TryToMoveIfBlocked:
                    base.StopCoroutine("PlayRunAnimation");
                    base.StartCoroutine("PlayRunAnimation");
                    yield return StartCoroutine("TryToMoveIfBlocked");
                    break;
                case BaseEnemy.EnemyState.Idle:
                    yield return StartCoroutine("Idle");
                    break;
                case BaseEnemy.EnemyState.CutScene:
                    yield return StartCoroutine("CutScene");
                    break;
                }
                yield return null;
            }
        }
    }

    private IEnumerator Attack()
    {
        if (!dead)
        {
            anim.CrossFade(idleAnimation);
        }
        // Starts at 180 so that nothing aims before the first rotation; it then holds the
        // remaining angle to the target.
        float angle = 180f;
        float timer = 0f;
        // Latches: once the aim is off by more than 40 degrees, the timer keeps growing every
        // frame even after the enemy turns back. When it passes extraRunTime, the state switches
        // to Threaten.
        bool lostSight = false;
        while (!dead && currentState == BaseEnemy.EnemyState.Attack)
        {
            if (timer > extraRunTime && currentState == BaseEnemy.EnemyState.Attack)
            {
                SwitchState(BaseEnemy.EnemyState.Threaten);
            }
            if (currentTarget != null)
            {
                if (Raft)
                {
                    Vector3 targetPosition = currentTarget.position + Raft.getRaftDirection();
                    angle = RotateTowardsPosition(targetPosition, attackRotateSpeed);
                }
                else
                {
                    angle = RotateTowardsPosition(currentTarget.position, attackRotateSpeed);
                }
                if (Mathf.Abs(angle) > 40f)
                {
                    lostSight = true;
                }
                if (lostSight)
                {
                    timer += Time.deltaTime;
                }
                if (standBehindCover && xForm.position.z < currentTarget.position.z)
                {
                    standBehindCover = false;
                }
            }
            // Fire timing advances only while the attack condition holds. When it fails, the enemy
            // drops to Threaten.
            if (TriggerAttackStateCondition())
            {
                shootTimer += Time.deltaTime;
                // With shootRateSeconds 1.05, a shot fires on the first frame the timer passes
                // 1.05, and the timer is then reset to 0.
                if (shootTimer > shootRateSeconds && !dead)
                {
                    // The second shot fires only if the enemy is still alive and attacking after
                    // the 0.1 s wait. The timer is reset after that wait, so the pause adds to the
                    // interval between volleys.
                    if (shootingEnemyType == ShootingEnemy.ShootingEnemyType.WithHelmet)
                    {
                        particleBulletsEmitter.Emit(1);
                        Utils.PlaySoundClip(base.audio, soundShoot);
                        anim["shoot"].time = 0f;
                        anim.Play("shoot");
                        shooting = true;
                        yield return StartCoroutine(WaitForSecondsOnCurrentState(0.1f));
                        if (currentState == BaseEnemy.EnemyState.Attack && !dead)
                        {
                            particleBulletsEmitter.Emit(1);
                            Utils.PlaySoundClip(base.audio, soundShoot);
                            anim["shoot"].time = 0f;
                            anim.Play("shoot");
                        }
                    }
                    else
                    {
                        particleBulletsEmitter.Emit(1);
                        Utils.PlaySoundClip(base.audio, soundShoot);
                        anim["shoot"].time = 0f;
                        anim.Play("shoot");
                        shooting = true;
                    }
                    shootTimer = 0f;
                }
                else if (!shooting && !dead)
                {
                    anim.CrossFade(idleAnimation);
                }
            }
            else if (currentState == BaseEnemy.EnemyState.Attack)
            {
                SwitchState(BaseEnemy.EnemyState.Threaten);
            }
            yield return null;
        }
    }

    private IEnumerator Threaten()
    {
        if (!dead)
        {
            // Range(0, 4) < 1 gives about a 25% chance of the threaten animation and sound.
            // Otherwise there is a 10% chance of a taunt with the idle pose.
            if (pRNG.Range(0f, 4f) < 1f)
            {
                anim.CrossFade("idle2");
                Utils.PlaySoundClip(base.audio, soundThreaten);
                yield return StartCoroutine(WaitForSecondsOnCurrentState(1f));
            }
            else
            {
                if (pRNG.value < 0.1f)
                {
                    VoiceManager.instance.PlayRandomTaunt();
                }
                anim.CrossFade(idleAnimation);
                yield return StartCoroutine(WaitForSecondsOnCurrentState(1f));
            }
        }
        // The state may have been switched from outside during the wait; only a Threaten that is
        // still current picks what comes next.
        if (currentState == BaseEnemy.EnemyState.Threaten)
        {
            // Out of cover the enemy runs at the player. Behind cover it attacks if the attack
            // condition holds, otherwise it idles.
            if (!standBehindCover)
            {
                SwitchState(BaseEnemy.EnemyState.RunTowardsPlayer);
            }
            else if (TriggerAttackStateCondition())
            {
                SwitchState(BaseEnemy.EnemyState.Attack);
            }
            else
            {
                SwitchState(BaseEnemy.EnemyState.Idle);
            }
        }
    }

    protected override IEnumerator Idle()
    {
        if (!dead)
        {
            anim.CrossFade(idleAnimation);
        }
        yield return StartCoroutine(WaitForSecondsOnCurrentState(idleTime));
        // Only fixed-position enemies poll here: every 0.2 s they check whether the target has
        // come within attackDistance. currentTarget must be set for this to work.
        while (!dead && currentState == BaseEnemy.EnemyState.Idle && spawnMode == SpawnMode.FixedPosition)
        {
            if (standBehindCover && xForm.position.z < currentTarget.position.z)
            {
                standBehindCover = false;
            }
            yield return StartCoroutine(WaitForSecondsOnCurrentState(0.2f));
            if ((xForm.position - currentTarget.position).sqrMagnitude < attackDistance * attackDistance)
            {
                break;
            }
        }
        if (currentState == BaseEnemy.EnemyState.Idle)
        {
            if (!standBehindCover)
            {
                SwitchState(BaseEnemy.EnemyState.RunTowardsPlayer);
            }
            else if (TriggerAttackStateCondition())
            {
                SwitchState(BaseEnemy.EnemyState.Attack);
            }
            else
            {
                // Staying Idle makes the state loop run this coroutine again on its next pass.
                SwitchState(BaseEnemy.EnemyState.Idle);
            }
        }
    }

    public override IEnumerator ApplyDamage(AttackerInfo ai)
    {
        // The base damage handling runs as a separate coroutine alongside this one.
        StartCoroutine(base.ApplyDamage(ai));
        float damage = ai.Damage;
        if (!dead)
        {
            // fireDamage suppresses the hit sound for one hit and is then cleared.
            if (!fireDamage)
            {
                AManager.instance.PlayClipAtPointNotLooping(soundHit, xForm.position);
            }
            fireDamage = false;
            hitPoints -= damage;
            // With hitPoints 10, a 12-damage hit leaves -2 and kills. A network game routes the
            // death through KillOnNetwork instead of calling Die directly.
            if (hitPoints <= 0f)
            {
                if (Utils.IsNetworkGame)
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

    protected override IEnumerator DieCR()
    {
        // Set first so the state loop and the attack loops stop. The zero radius lets other
        // characters pass through the body.
        dead = true;
        characterController.radius = 0f;
        StopStatesCoroutines();
        particleBulletsEmitter.emit = false;
        Utils.PlayClipAtPoint(soundDie, xForm.position);
        if (particleBulletsEmitter)
        {
            particleBulletsEmitter.emit = false;
        }
        anim.Stop();
        anim["die"].time = 0f;
        anim.Play("die", PlayMode.StopAll);
        // Fixed-position enemies leave the level's enemy lists and count as killed damage
        // receivers. Spawned enemies in survival mode may drop a power-up instead; in a network
        // game the drop is sent by RPC to all peers.
        if (spawnMode == SpawnMode.FixedPosition)
        {
            if (isKeyEnemy)
            {
                levelStatus.RemoveKeyEnemy(base.gameObject);
            }
            else
            {
                levelStatus.RemoveEnemy(base.gameObject);
            }
            levelStatus.AddKilledDamageReceiver();
        }
        else if (pRNG.value < chanceToDropPowerUp && AManager.instance.SurvivalMode)
        {
            if (Utils.IsNetworkGame)
            {
                base.networkView.RPC("DropPowerUp", RPCMode.All, new object[]
                {
                    AManager.PoolObjectType.PowerUpBoost
                });
            }
            else
            {
                DropPowerUp(AManager.PoolObjectType.PowerUpBoost);
            }
        }
        // Two separate draws: a 10% chance of a death line, otherwise a second draw below 0.2
        // plays a laugh, which comes to about 0.9 × 0.2 = 18% overall.
        if (pRNG.value < 0.1f)
        {
            VoiceManager.instance.PlayRandomEnemyDied();
        }
        else if (pRNG.value < 0.2f)
        {
            VoiceManager.instance.PlayRandomLaugh();
        }
        // Scoring and cleanup wait until the full death animation has played.
        yield return new WaitForSeconds(anim["die"].length);
        if (spawnMode == SpawnMode.FixedPosition)
        {
            AManager.instance.ScoreAdd(scorePoints, xForm.position, moneyPopupAutoseek, lastAggressor);
            if (particleBulletsEmitter)
            {
                // Detaching the emitter lets its particles outlive the deactivated enemy; it is
                // destroyed one second later.
                particleBulletsEmitter.transform.parent = null;
                UnityEngine.Object.Destroy(particleBulletsEmitter.gameObject, 1f);
            }
            NetworkDeactivate(true);
        }
        else
        {
            // Survival and arcade modes always score a spawned kill. Other modes score it only
            // with chanceToDropMoney, so 0.2 means about one kill in five.
            if (survivalMode || AManager.ArcadeMode)
            {
                AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor);
            }
            else if (pRNG.value < chanceToDropMoney)
            {
                AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor);
            }
            AManager.TotalKilledEnemies++;
            yield return new WaitForSeconds(dieSetParticlesInactiveTime);
            NetworkDeactivate(false);
            // Reports the slot index so levelStatus can account for this spawned enemy.
            levelStatus.EnemyDied(enemyIndex, BaseEnemy.SpawnEnemyType.EnemyShooting);
        }
        // The pooled corpse matches the helmet type and takes the enemy's position and rotation,
        // if the pool returns one.
        if (shootingEnemyType == ShootingEnemy.ShootingEnemyType.NoHelmet)
        {
            deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.EnemyShootingDead);
            if (deadModel)
            {
                deadModel.gameObject.SetActiveRecursively(true);
                deadModel.position = xForm.position;
                deadModel.rotation = xForm.rotation;
            }
        }
        else
        {
            deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.EnemyShootingHelmetDead);
            if (deadModel)
            {
                deadModel.gameObject.SetActiveRecursively(true);
                deadModel.position = xForm.position;
                deadModel.rotation = xForm.rotation;
            }
        }
    }

    /// <summary>
    /// A death path without score, power-up drop or voice lines. It removes the enemy from the
    /// enemy list first, then plays the death animation and deactivates it in place.
    /// </summary>
    private IEnumerator AutoKill()
    {
        dead = true;
        RemoveFromEnemyList();
        StopStatesCoroutines();
        particleBulletsEmitter.emit = false;
        Utils.PlayClipAtPoint(soundDie, xForm.position);
        anim.Stop();
        anim["die"].time = 0f;
        anim.Play("die", PlayMode.StopAll);
        yield return new WaitForSeconds(anim["die"].length);
        if (spawnMode == SpawnMode.FixedPosition)
        {
            if (isKeyEnemy)
            {
                levelStatus.RemoveKeyEnemy(base.gameObject);
            }
            else
            {
                levelStatus.RemoveEnemy(base.gameObject);
            }
        }
        NetworkDeactivate(true);
        if (shootingEnemyType == ShootingEnemy.ShootingEnemyType.NoHelmet)
        {
            deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.EnemyShootingDead);
            if (deadModel)
            {
                deadModel.gameObject.SetActiveRecursively(true);
                deadModel.position = xForm.position;
                deadModel.rotation = xForm.rotation;
            }
        }
        else
        {
            deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.EnemyShootingHelmetDead);
            if (deadModel)
            {
                deadModel.gameObject.SetActiveRecursively(true);
                deadModel.position = xForm.position;
                deadModel.rotation = xForm.rotation;
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Yellow shows attackShootDistance and red shows attackDistance around the selected enemy
        // in the editor.
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(base.transform.position, attackShootDistance);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(base.transform.position, attackDistance);
    }
}
