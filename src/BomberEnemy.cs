/*
 * Drives an enemy that walks toward its target and throws one bomb at a time at it, using
 * coroutines run by a state loop. EnemyStateLoop runs the coroutine for currentState and waits for
 * it to end. Attack starts a throw when TriggerAttackStateCondition holds. BombThrow then flies
 * the bomb along an arc, flashes it, damages colliders near where it lands, and returns it to its
 * original parent. bombReady and throwingBomb are shared with the death paths: bombReady gates the
 * next throw, and DieCR and AutoKill wait for throwingBomb to clear before deactivating. Awake
 * must run before any throw, because it records the bomb's parent, local position and the
 * post-release animation time.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BomberEnemy : BaseEnemy
{
    /// <summary>
    /// Half-width of the random offset that SetRandomVariables adds to attackShootDistance; with 3
    /// the distance shifts by anything from -3 to +3.
    /// </summary>
    public float attackShootDistanceRandomRange = 3;
    /// <summary>
    /// Original parent of bombAO, captured in Awake; every path that retrieves a thrown bomb
    /// reattaches it here.
    /// </summary>
    private Transform bombParentBone;
    public Transform bombAO;
    public AudioClip soundBombFuse;
    public AudioClip soundBombExplode;
    public AudioClip soundBombHitGround;
    public float bombInAirTime = 1.5f;
    public float bombOnGroundTime = 0.2f;
    public float bombExplosionRadius = 3.1f;
    public float bombExplosionDamage = 100f;
    /// <summary>
    /// Distance units consumed per second of flight in BombThrow, so a 10-unit throw at the default
    /// 20 lasts 0.5 s.
    /// </summary>
    public float bombTimerThrowArcIncrement = 20f;
    /// <summary>
    /// Arc peak for a throw exactly attackShootDistance long; shorter throws scale it down
    /// linearly.
    /// </summary>
    public float bombTrajectoryHeight = 3f;
    /// <summary>
    /// False from the moment an attack commits until the bomb is back on its parent;
    /// TriggerAttackStateCondition requires it and AttackIdle loops while it is false.
    /// </summary>
    private bool bombReady = true;
    public bool isKeyEnemy;
    public bool moneyPopupAutoseek;


    MeshRenderer bombAOCircle;
    Transform bombChild;
    Color originalBombColor = Color.gray;
    Transform bombAOxForm;
    /// <summary>
    /// Rest of the attack clip after release, set in Awake as clip length minus detachBombTime.
    /// </summary>
    float finishAttackAnimationTime;
    /// <summary>
    /// Seconds into the attack animation at which the bomb leaves the hand.
    /// </summary>
    float detachBombTime = 0.33333333f;

    Vector3 originalBombLocalPosition;

    Vector3 relativeTargetPosition;

    /// <summary>
    /// Controller radius saved in Awake; DieCR sets the radius to zero and Activate(int) writes
    /// this value back.
    /// </summary>
    float controllerRadius = 1f;

    /// <summary>
    /// True while BombThrow runs; DieCR and AutoKill poll it so the enemy is not deactivated with
    /// the bomb in flight.
    /// </summary>
    private bool throwingBomb;

    /// <summary>
    /// Chance that a spawned kill outside survival and arcade mode awards score; Awake doubles it
    /// to 0.4 when survivalMode is set.
    /// </summary>
    float chanceToDropMoney = 0.2f;

    /// <summary>
    /// Index-taking activation: after the base call it resets wrap modes, rearms the bomb, restores
    /// the radius cleared by DieCR and starts the loop in RunTowardsPlayer.
    /// </summary>
    public override void Activate(int indexBomber)
    {
        base.Activate(indexBomber);

        anim.wrapMode = WrapMode.Loop;
        // ClampForever holds the last frame of the death clip instead of looping it like the
        // others.
        anim["die"].wrapMode = WrapMode.ClampForever;
        bombReady = true;
        characterController.radius = controllerRadius;

        currentState = EnemyState.RunTowardsPlayer;
        StartEnemyStateLoop();
    }

    /// <summary>
    /// Runs one state coroutine at a time and waits for it; Attack and AttackIdle end after
    /// changing currentState, and the loop then picks the next state. The yield after the switch
    /// stops a state that returns at once from spinning the loop inside one frame.
    /// </summary>
    IEnumerator EnemyStateLoop()
    {
        if (gameObject.active)
        {
            while (!dead)
            {
                switch (currentState)
                {
                    case EnemyState.RunTowardsPlayer:
                        // Stopping before starting leaves a single run-animation coroutine each
                        // time the loop passes through this state again.
                        StopCoroutine("PlayRunAnimation");
                        StartCoroutine("PlayRunAnimation");
                        yield return StartCoroutine("RunTowardsPlayer");
                        break;
                    case EnemyState.Attack:
                        yield return StartCoroutine("Attack");
                        break;
                    case EnemyState.TryToMoveIfBlocked:
                        StopCoroutine("PlayRunAnimation");
                        StartCoroutine("PlayRunAnimation");
                        yield return StartCoroutine("TryToMoveIfBlocked");
                        break;
                    case EnemyState.Idle:
                        yield return StartCoroutine("Idle");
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
    /// Attack is allowed only when the target is within attackShootDistance (compared squared, so
    /// no square root), nothing on attackObstaclesLayerMask lies on the straight line between the
    /// two, and the bomb is in hand.
    /// </summary>
    protected override bool TriggerAttackStateCondition()
    {
        return ((xForm.position - currentTarget.position).sqrMagnitude < (attackShootDistance * attackShootDistance) &&
                !Physics.Linecast(xForm.position, currentTarget.position, attackObstaclesLayerMask) && bombReady);
    }

    protected override void StopStatesCoroutines()
    {
        StopCoroutine("PlayRunAnimation");
        StopCoroutine("EnemyStateLoop");
        StopCoroutine("RunTowardsPlayer");
        StopCoroutine("ShootTarget");
        StopCoroutine("Threaten");
        StopCoroutine("TryToMoveIfBlocked");
        StopCoroutine("Idle");
    }

    /// <summary>
    /// Parameterless activation, called by Start for fixed-position enemies: begins in Idle and
    /// also starts the aggro system, which Activate(int) does not do.
    /// </summary>
    public override void Activate()
    {
        SetActive();
        goingAroundObstacles = false;

        anim.wrapMode = WrapMode.Loop;
        anim.Play("idle");
        anim["die"].wrapMode = WrapMode.ClampForever;

        currentState = EnemyState.Idle;
        StartEnemyStateLoop();
        StartAggroSystem();
    }

    protected override void SetRandomVariables()
    {
        base.SetRandomVariables();
        // Only a single-player game or the server rolls the distance; a network client skips the
        // roll.
        if (!Utils.IsNetworkGame || !Network.isClient)
        {
            attackShootDistance += Random.Range(-attackShootDistanceRandomRange, attackShootDistanceRandomRange);
        }
        if (Utils.IsNetworkGame && Network.isServer)
        {
            // The server sends its rolled value to the other peers by RPC.
            levelStatus.networkView.RPC("C_SyncEnemyAttackShootDistance", RPCMode.Others, NetworkID, attackShootDistance);
        }
    }

    /// <summary>
    /// Detaches the bomb and moves it each frame toward the target's position as it was at release,
    /// then waits, flashes and explodes. cTime starts at the straight-line distance and falls by
    /// bombTimerThrowArcIncrement per second, so cTime/timerThrow runs from 1 to 0. Lerp therefore
    /// goes from startPos to the target, while the sine term is zero at both ends and peaks
    /// halfway. If the bomb already sits on the target point, timerThrow is zero and the loop is
    /// skipped, so no division by zero occurs.
    /// </summary>
    IEnumerator BombThrow()
    {
        // Copied once, so the bomb lands where the target stood at release even if the target
        // moves.
        var initialTargetPosition = currentTarget.position;
        throwingBomb = true;
        // Unparenting lets the bomb move in world space apart from the animated body; parent ==
        // null is the test the other methods use for a bomb that is out.
        bombAO.parent = null;
        PlayLoopingSound(soundBombFuse);
        initialTargetPosition.y = 0.01812553f;
        bombAOxForm.rotation = new Quaternion(0.1f, -0.7f, -0.7f, -0.1f);
        var timerThrow = (bombAO.position - initialTargetPosition).magnitude;
        var cTime = timerThrow;
        var startPos = bombAO.position;
        // Example: a 5-unit throw with attackShootDistance 10 and height 3 peaks 1.5 above the
        // straight line.
        var trajectoryHeight = bombTrajectoryHeight * timerThrow / attackShootDistance;
        while (cTime > 0)
        {
            cTime -= bombTimerThrowArcIncrement * Time.deltaTime;
            var currentPos = Vector3.Lerp(initialTargetPosition, startPos, cTime / timerThrow);
            // On the last frame cTime can drop below zero; Lerp clamps to the target, but the sine
            // turns negative, which the 0.007 floor catches.
            currentPos.y += trajectoryHeight * Mathf.Sin((cTime / timerThrow) * Mathf.PI);
            if (currentPos.y < 0.007f)
            {
                currentPos.y = 0.007f;
            }
            bombAO.position = currentPos;
            yield return null;
        }
        Utils.PlaySoundClip(audio, soundBombHitGround);
        bombAOCircle.enabled = true;
        yield return new WaitForSeconds(bombOnGroundTime);
        // Three yellow flashes of 0.1 s on and 0.1 s off add 0.6 s of fuse after bombOnGroundTime.
        var i = 0;
        while (i < 3)
        {
            bombChild.renderer.material.SetColor("_Color", Color.yellow);
            yield return new WaitForSeconds(0.1f);
            bombChild.renderer.material.SetColor("_Color", originalBombColor);
            yield return new WaitForSeconds(0.1f);
            i++;
        }
        // Uses the bomb's actual landing position, not the aimed point.
        var transformPosition = bombAOxForm.position;
        Utils.PlayClipAtPoint(soundBombExplode, transformPosition);
        var colliders = Physics.OverlapSphere(transformPosition, bombExplosionRadius);
        foreach (var hit in colliders)
        {
            var closestPoint = hit.ClosestPointOnBounds(transformPosition);
            var distance = Vector3.Distance(closestPoint, transformPosition);
            // Damage falls linearly with distance from the bomb to the closest point of each
            // collider's bounds: with radius 3.1 and damage 100, a collider 1.55 away takes 50 and
            // one at the centre takes 100.
            var damage = 1f - Mathf.Clamp01(distance / bombExplosionRadius);
            damage *= bombExplosionDamage;
            attackerInfo.Damage = damage;
            // DontRequireReceiver lets colliders without an ApplyDamage method be passed over
            // without an error.
            hit.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
        }
        // Stops the looping fuse sound started when the bomb was released.
        audio.clip = soundBombFuse;
        audio.Stop();
        var explosionEffect = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionBomb);
        if (explosionEffect)
        {
            explosionEffect.position = transformPosition;
            explosionEffect.rotation = Quaternion.identity;
            explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
        }
        // The bomb goes back to the bone, and only then does bombReady turn true, so each enemy has
        // at most one bomb out at a time.
        bombAO.parent = bombParentBone;
        bombAO.localPosition = originalBombLocalPosition;
        bombAOCircle.enabled = false;
        // If the bomber died while the bomb was out, the bomb's visible child is hidden once the
        // bomb is back on the parent.
        if (dead)
        {
            bombChild.gameObject.active = false;
        }
        bombReady = true;
        throwingBomb = false;
    }

    /// <summary>
    /// While in Attack, turns toward the target each frame. Each time TriggerAttackStateCondition
    /// holds, it runs one throw cycle: face the target flat, wait detachBombTime, launch BombThrow
    /// without waiting, then wait out the clip. Once the condition fails it switches to AttackIdle,
    /// which waits for the bomb to return.
    /// </summary>
    IEnumerator Attack()
    {
        if (!dead)
        {
            anim.CrossFade("idle");
        }
        var angle = 180f;
        var timerLostSight = 0f;
        var lostSight = false;
        while (currentState == EnemyState.Attack && !dead)
        {
            // The timer starts once the angle from RotateTowardsPosition exceeds 40 in magnitude
            // and is not reset within this call; after extraRunTime seconds the enemy falls back
            // to Idle.
            if (timerLostSight > extraRunTime)
            {
                SwitchState(EnemyState.Idle);
            }
            angle = RotateTowardsPosition(currentTarget.position, attackRotateSpeed);
            if (Mathf.Abs(angle) > 40f)
            {
                lostSight = true;
            }
            if (lostSight)
            {
                timerLostSight += Time.deltaTime;
            }
            relativeTargetPosition = currentTarget.position - xForm.position;
            // Zeroing y keeps LookRotation from tilting the enemy toward a target above or below
            // it.
            relativeTargetPosition.y = 0f;
            if (TriggerAttackStateCondition())
            {
                bombReady = false;
                xForm.rotation = Quaternion.LookRotation(relativeTargetPosition);
                anim.Play("attack");
                yield return StartCoroutine(WaitForSecondsOnCurrentState(detachBombTime));
                // The state can change during the wind-up. In that case no bomb is thrown and the
                // bomb stays in hand, ready for the next attack.
                if (currentState == EnemyState.Attack)
                {
                    // Started without a yield, so the clip can finish while the bomb flies.
                    StartCoroutine(BombThrow());
                }
                else
                {
                    bombReady = true;
                }
                yield return StartCoroutine(WaitForSecondsOnCurrentState(finishAttackAnimationTime));
                if (!dead)
                {
                    anim.Play("idle");
                }
                // 5% chance of a taunt after each throw cycle.
                if (pRNG.value < 0.05f)
                {
                    VoiceManager.instance.PlayRandomTaunt();
                }
            }
            else
            {
                SwitchState(EnemyState.AttackIdle);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Keeps facing the target while the bomb is out, then re-enters Attack if a throw is possible,
    /// or Idle otherwise. If bombReady is already true on entry, the loop body never runs and the
    /// choice is made at once.
    /// </summary>
    IEnumerator AttackIdle()
    {
        if (!dead)
        {
            anim.CrossFade("idle");
        }
        var angle = 180f;
        var timerLostSight = 0f;
        var lostSight = false;
        while (currentState == EnemyState.AttackIdle && !dead && !bombReady)
        {
            if (timerLostSight > extraRunTime)
            {
                SwitchState(EnemyState.Idle);
            }
            angle = RotateTowardsPosition(currentTarget.position, attackRotateSpeed);
            if (Mathf.Abs(angle) > 40f)
            {
                lostSight = true;
            }
            if (lostSight)
            {
                timerLostSight += Time.deltaTime;
            }
            yield return null;
        }
        if (TriggerAttackStateCondition())
        {
            SwitchState(EnemyState.Attack);
        }
        else
        {
            SwitchState(EnemyState.Idle);
        }
    }

    /// <summary>
    /// Hit points fall only while the enemy is alive. The hit that takes them to zero or below
    /// kills it, through KillOnNetwork in a network game or Die otherwise; any other hit plays the
    /// hit sound and the damage flash. The base coroutine is started first, regardless of these
    /// checks.
    /// </summary>
    public override IEnumerator ApplyDamage(AttackerInfo ai)
    {
        StartCoroutine(base.ApplyDamage(ai));
        var damage = ai.Damage;
        if (hitPoints <= 0f || dead)
        {
            yield return null;
        }
        else
        {
            hitPoints -= damage;
            if (!dead && hitPoints <= 0f)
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
                if (!fireDamage)
                {
                    AManager.instance.PlayClipAtPointNotLooping(soundHit, xForm.position);
                }
                // fireDamage mutes the hit sound for one hit and is cleared here, so the next hit
                // is heard again.
                fireDamage = false;
                StartCoroutine(SwitchColorDamage());
            }
        }
    }

    /// <summary>
    /// Marks the enemy dead, stops its states, plays the death clip and updates level bookkeeping,
    /// then waits for the clip. After a voice line and score, it waits for any bomb in flight
    /// before returning the bomb and deactivating. Fixed-position enemies leave the level's enemy
    /// lists; spawned ones report through EnemyDied and count toward TotalKilledEnemies.
    /// </summary>
    protected override IEnumerator DieCR()
    {
        dead = true;
        StopStatesCoroutines();
        Utils.PlayClipAtPoint(soundDie, xForm.position);
        // Resetting the clip time restarts the death animation from its first frame.
        anim["die"].time = 0;
        anim.Play("die", PlayMode.StopAll);
        if (spawnMode == SpawnMode.FixedPosition)
        {
            if (isKeyEnemy)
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
            if (pRNG.value < chanceToDropPowerUp)
            {
                if (AManager.instance.SurvivalMode)
                {
                    DropPowerUp(AManager.PoolObjectType.PowerUpBoost);
                }
            }
        }
        characterController.radius = 0f;
        yield return new WaitForSeconds(anim["die"].length);
        // Each branch reads pRNG.value again, so later lines are tried only after earlier draws
        // failed; with uniform draws the laugh fires about 0.9 × 0.9 × 0.2 ≈ 16% of the time.
        if (pRNG.value < 0.1f)
        {
            VoiceManager.instance.PlayRandomBomberDied();
        }
        else if (pRNG.value < 0.1f)
        {
            VoiceManager.instance.PlayRandomEnemyDied();
        }
        else if (pRNG.value < 0.2f)
        {
            VoiceManager.instance.PlayRandomLaugh();
        }
        if (spawnMode != SpawnMode.FixedPosition)
        {
            // In survival or arcade mode every spawned kill scores; otherwise scoring depends on
            // chanceToDropMoney.
            if (survivalMode || AManager.ArcadeMode)
            {
                AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor);
            }
            else
            {
                if (pRNG.value < chanceToDropMoney)
                {
                    AManager.instance.ScoreAdd(scorePoints, xForm.position, false, lastAggressor);
                }
            }
            AManager.TotalKilledEnemies++;
        }
        else
        {
            AManager.instance.ScoreAdd(scorePoints, xForm.position, moneyPopupAutoseek, lastAggressor);
        }
        // Waits for BombThrow to finish, so the bomb is back on its parent before the enemy is
        // deactivated.
        while (throwingBomb)
        {
            yield return null;
        }
        if (bombAO.parent == null)
        {
            Debug.LogError("Bomb is free and the guy died");
        }
        if (Utils.IsNetworkGame)
        {
            // In a network game the reparent goes to every peer, this one included, by RPC;
            // offline it is called directly.
            levelStatus.networkView.RPC("CS_ReparentBombOnNetworkByID", RPCMode.All, NetworkID);
        }
        else
        {
            ReparentBombAndHideIt();
        }
        if (spawnMode == SpawnMode.FixedPosition)
        {
            NetworkDeactivate(true);
        }
        else
        {
            NetworkDeactivate(false);
            levelStatus.EnemyDied(enemyIndex, SpawnEnemyType.EnemyBomber);
        }
        // A pooled dead body is placed where the enemy stood.
        deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.EnemyBomberDead);
        if (deadModel)
        {
            deadModel.gameObject.SetActiveRecursively(true);
            deadModel.position = xForm.position;
            deadModel.rotation = xForm.rotation;
        }
    }

    /// <summary>
    /// Puts a loose bomb back on its parent and resets the throw flags; when the bomb is already
    /// attached it changes nothing, so repeated calls have no further effect.
    /// </summary>
    public void ReparentBombAndHideIt()
    {
        if (bombAO.parent == null)
        {
            Debug.Log("bomb reparented");
            bombAO.parent = bombParentBone;
            bombAO.localPosition = originalBombLocalPosition;
            bombAOCircle.enabled = false;
            bombReady = true;
            throwingBomb = false;
        }
    }

    /// <summary>
    /// Shorter death path: no voice line, score, drop or killed-receiver count, and only the loop,
    /// Attack and Idle coroutines are stopped. It still waits for a bomb in flight, reattaches the
    /// bomb inline and deactivates with true.
    /// </summary>
    IEnumerator AutoKill()
    {
        dead = true;
        StopCoroutine("EnemyStateLoop");
        StopCoroutine("Attack");
        StopCoroutine("Idle");
        Utils.PlayClipAtPoint(soundDie, xForm.position);
        anim.Play("die", PlayMode.StopAll);
        if (spawnMode == SpawnMode.FixedPosition)
        {
            if (isKeyEnemy)
            {
                levelStatus.RemoveKeyEnemy(gameObject);
            }
            else
            {
                levelStatus.RemoveEnemy(gameObject);
            }
        }
        yield return new WaitForSeconds(anim["die"].length);
        while (throwingBomb)
        {
            yield return null;
        }
        if (bombAO.parent == null)
        {
            Debug.Log("bomb reparented");
            bombAO.parent = bombParentBone;
            bombAO.localPosition = originalBombLocalPosition;
            bombAOCircle.enabled = false;
            bombReady = true;
            throwingBomb = false;
        }
        NetworkDeactivate(true);
        deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.EnemyBomberDead);
        if (deadModel)
        {
            deadModel.gameObject.SetActiveRecursively(true);
            deadModel.position = xForm.position;
            deadModel.rotation = xForm.rotation;
        }
    }

    /// <summary>
    /// Caches the bomb parts and timings the throw code relies on, so bombAO must be assigned and
    /// have a child, and the animation needs an attack clip. For example, a 1 s attack clip leaves
    /// about 0.67 s for finishAttackAnimationTime.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        bombAOxForm = bombAO.transform;
        if (survivalMode)
        {
            chanceToDropMoney *= 2;
        }
        // Read before anything changes the radius, so it keeps the starting value.
        controllerRadius = characterController.radius;
        bombChild = bombAO.GetChild(0);
        bombAOCircle = (MeshRenderer)bombAO.GetComponent(typeof(MeshRenderer));
        originalBombLocalPosition = bombAOxForm.localPosition;
        bombParentBone = bombAOxForm.parent;
        finishAttackAnimationTime = anim["attack"].length - detachBombTime;
    }

    /// <summary>
    /// Only fixed-position enemies set themselves up here. They register as damage receivers and
    /// with the level, take the most aggressive nearby player as target if none is set, and then
    /// activate if that target is within activateDistance or disable themselves otherwise.
    /// </summary>
    void Start()
    {
        if (spawnMode == SpawnMode.FixedPosition)
        {
            AManager.instance.AddDamageReceiver();
            if (!currentTarget)
            {
                var index = AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance);
                currentTarget = AManager.instance.playerList[index];
            }
            if (isKeyEnemy)
            {
                levelStatus.AddKeyEnemy(gameObject);
            }
            else
            {
               levelStatus.AddEnemy(gameObject);
            }
            if ((currentTarget.position - xForm.position).sqrMagnitude < (activateDistance * activateDistance))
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
    /// If the object is disabled while alive with a bomb out, the fuse sound stops and the bomb is
    /// reattached and rearmed, since BombThrow stops along with the object and would never do it.
    /// </summary>
    void OnDisable()
    {
        if (!dead)
        {
            StopLoopingSound(soundBombFuse);
            if (bombAO && bombAO.parent == null)
            {
                bombAO.parent = bombParentBone;
                bombAO.localPosition = originalBombLocalPosition;
                bombAOCircle.enabled = false;
                bombReady = true;
                throwingBomb = false;
            }
        }
    }

    /// <summary>
    /// Yellow marks the throw range and red marks attackDistance.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, attackShootDistance);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackDistance);
    }
}
