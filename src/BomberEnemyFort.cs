/*
 * Drives an enemy that only turns and throws. A single Attack coroutine, started on activation,
 * throws the bomb whenever the target is within attackShootDistance. BombThrow flies, flashes,
 * detonates and reattaches the bomb. bombReady and throwingBomb link these coroutines with DieCR,
 * which waits for a throw in flight before deactivating. Start must run before the first attack,
 * since it fills in the level status, target, bomb parts and post-release animation time;
 * activation also scales hit points by difficulty.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BomberEnemyFort : BaseEnemy
{
    private Transform bombParentBone;
    public Transform bombAO;
    public AudioClip soundBombFuse;
    public AudioClip soundBombExplode;
    public AudioClip soundBombHitGround;
    public float bombInAirTime = 1.5f;
    public float bombOnGroundTime = 0.2f;
    public float bombExplosionRadius = 3.1f;
    public float bombExplosionDamage = 100f;
    public float bombTimerThrowArcIncrement = 20f;
    public float bombTrajectoryHeight = 2f;
    public float idleWaitTime = 1f;
    /// <summary>
    /// False while a bomb is out; Attack only yields each frame until BombThrow sets it back.
    /// </summary>
    private bool bombReady = true;

    MeshRenderer bombAOCircle;
    Transform bombChild;
    Color originalBombColor = Color.gray;
    Vector3 originalBombLocalPosition;
    bool throwingBomb;
    Color originalColor;
    float finishAttackAnimationTime;
    /// <summary>
    /// Seconds into the attack clip at which the bomb is released.
    /// </summary>
    float detachBombTime = 0.33333333f;
    Vector3 relativeTargetPosition;

    public override void Activate()
    {
        SetActive();
        goingAroundObstacles = false;

        anim.wrapMode = WrapMode.Loop;
        anim.Play("idle");
        anim["die"].wrapMode = WrapMode.ClampForever;
        StartCoroutine("Attack");

        // Hit points grow with difficulty and are then clamped: with originalFullHitPoints 100 and
        // difficulty 2 the result is 300, limited to the range 100 to maxFullHitPoints.
        fullHitPoints = originalFullHitPoints + (originalFullHitPoints * AManager.difficultyLevel);
        fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
        hitPoints = fullHitPoints;

        StartAggroSystem();
    }

    /// <summary>
    /// Flies the bomb from the hand to the target's position at release: cTime starts at the throw
    /// distance and falls by bombTimerThrowArcIncrement per second, so a 10-unit throw at 20 takes
    /// 0.5 s. The peak is bombTrajectoryHeight scaled by distance over attackShootDistance. It then
    /// waits, flashes three times, damages colliders in range and reattaches the bomb.
    /// </summary>
    IEnumerator BombThrow()
    {
        var initialTargetPosition = currentTarget.position;
        throwingBomb = true;
        // parent == null marks a bomb that is out; OnDisable and DieCR test it.
        bombAO.parent = null;
        PlayLoopingSound(soundBombFuse);
        initialTargetPosition.y = 0.01812553f;
        bombAO.transform.rotation = new Quaternion(0.1f, -0.7f, -0.7f, -0.1f);
        var timerThrow = (bombAO.position - initialTargetPosition).magnitude;
        var cTime = timerThrow;
        var startPos = bombAO.position;
        var trajectoryHeight = bombTrajectoryHeight * timerThrow / attackShootDistance;
        while (cTime > 0)
        {
            cTime -= bombTimerThrowArcIncrement * Time.deltaTime;
            var currentPos = Vector3.Lerp(initialTargetPosition, startPos, cTime / timerThrow);
            currentPos.y += trajectoryHeight * Mathf.Sin((cTime / timerThrow) * Mathf.PI);
            // Overshoot on the last frame makes the sine negative; the floor keeps the bomb above
            // the ground.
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
        var i = 0;
        // Three flashes of 0.1 s on and off add 0.6 s of fuse.
        while (i < 3)
        {
            bombChild.renderer.material.SetColor("_Color", Color.yellow);
            yield return new WaitForSeconds(0.1f);
            bombChild.renderer.material.SetColor("_Color", originalBombColor);
            yield return new WaitForSeconds(0.1f);
            i++;
        }
        var transformPosition = bombAO.transform.position;
        Utils.PlayClipAtPoint(soundBombExplode, transformPosition);
        var colliders = Physics.OverlapSphere(transformPosition, bombExplosionRadius);
        foreach (var hit in colliders)
        {
            var closestPoint = hit.ClosestPointOnBounds(transformPosition);
            var distance = Vector3.Distance(closestPoint, transformPosition);
            // Linear falloff: at 1.55 of a 3.1 radius a collider takes half of
            // bombExplosionDamage.
            var damage = 1f - Mathf.Clamp01(distance / bombExplosionRadius);
            damage *= bombExplosionDamage;
            attackerInfo.Damage = damage;
            hit.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
        }
        audio.clip = soundBombFuse;
        audio.Stop();
        var explosionEffect = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionBomb);
        if (explosionEffect)
        {
            explosionEffect.position = transformPosition;
            explosionEffect.rotation = Quaternion.identity;
            explosionEffect.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
        }
        bombAO.parent = bombParentBone;
        bombAO.localPosition = originalBombLocalPosition;
        bombAOCircle.enabled = false;
        // A bomber that died mid-throw has the bomb's visible child hidden once the bomb is
        // reattached.
        if (dead)
        {
            bombChild.gameObject.active = false;
        }
        bombReady = true;
        throwingBomb = false;
    }

    /// <summary>
    /// Disabling stops coroutines, so a bomb still out when the live enemy is disabled is
    /// reattached and rearmed here.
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
    /// Waits idleWaitTime and then, with the bomb in hand, throws if the target's horizontal
    /// distance is under attackShootDistance. No obstacle test is made. A cycle is idleWaitTime,
    /// then detachBombTime, then the clip remainder, so with a 1 s wait and a 1 s clip successive
    /// throws start at least 2 s apart.
    /// </summary>
    IEnumerator Attack()
    {
        yield return new WaitForSeconds(idleWaitTime);
        while (!dead)
        {
            if (bombReady)
            {
                yield return new WaitForSeconds(idleWaitTime);
                relativeTargetPosition = currentTarget.position - transform.position;
                relativeTargetPosition.y = 0f;
                // y was zeroed, so only horizontal distance counts.
                if (relativeTargetPosition.sqrMagnitude < (attackShootDistance * attackShootDistance))
                {
                    bombReady = false;
                    transform.rotation = Quaternion.LookRotation(relativeTargetPosition);
                    anim.Play("attack");
                    yield return new WaitForSeconds(detachBombTime);
                    // Not awaited, so the clip finishes while the bomb flies.
                    StartCoroutine(BombThrow());
                    yield return new WaitForSeconds(finishAttackAnimationTime);
                    anim.Play("idle");
                }
                else
                {
                    anim.CrossFade("idle");
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Only a living enemy with hit points above zero takes damage. The hit that ends them kills
    /// it, through KillOnNetwork in a network game or Die otherwise; any other hit plays the hit
    /// sound and a red flash.
    /// </summary>
    public override IEnumerator ApplyDamage(AttackerInfo ai)
    {
        StartCoroutine(base.ApplyDamage(ai));
        var damage = ai.Damage;
        if (hitPoints > 0f && !dead)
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
                AManager.instance.PlayClipAtPointNotLooping(soundHit, xForm.position);
                StartCoroutine(SwitchColorDamage());
            }
        }
        yield return null;
    }

    /// <summary>
    /// Tints childRootWithMaterial red for 0.1 s and restores the color Start recorded; without
    /// childRootWithMaterial nothing happens.
    /// </summary>
    protected override IEnumerator SwitchColorDamage()
    {
        if (childRootWithMaterial)
        {
            childRootWithMaterial.renderer.material.SetColor("_Color", Color.red);
            yield return new WaitForSeconds(0.1f);
            childRootWithMaterial.renderer.material.SetColor("_Color", originalColor);
        }
    }

    /// <summary>
    /// Stops the Attack loop, plays the death clip from its start and reports the death to the
    /// level. After the clip it awards score and waits for any throw in flight. It then deactivates
    /// and places a pooled body on the ground plane at y 0.
    /// </summary>
    protected override IEnumerator DieCR()
    {
        dead = true;
        StopCoroutine("Attack");
        Utils.PlayClipAtPoint(soundDie, transform.position);
        anim["die"].time = 0;
        anim.Play("die", PlayMode.StopAll);
        levelStatus.RemoveEnemy(gameObject);
        levelStatus.AddKilledDamageReceiver();
        yield return new WaitForSeconds(anim["die"].length);
        AManager.instance.ScoreAdd(scorePoints, transform.position, true, lastAggressor);
        while (throwingBomb)
        {
            yield return null;
        }
        if (bombAO.parent == null)
        {
            Debug.LogError("Bomb is free and the guy died");
        }
        NetworkDeactivate(true);
        var deadModel = AManager.instance.GetPoolObject(AManager.PoolObjectType.EnemyBomberDead);
        if (deadModel)
        {
            deadModel.gameObject.SetActiveRecursively(true);
            deadModel.position = new Vector3(transform.position.x, 0f, transform.position.z);
            deadModel.rotation = transform.rotation;
        }
    }

    /// <summary>
    /// Registers as a damage receiver in Awake, before Start runs.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        AManager.instance.AddDamageReceiver();
    }

    /// <summary>
    /// Finds the level status on the root object named Level, falls back to the Player-tagged
    /// object as target, caches the bomb parts and timing, and registers with the level. It then
    /// activates only when the target is within activateDistance; otherwise the object disables
    /// itself.
    /// </summary>
    void Start()
    {
        audio.playOnAwake = false;
        levelStatus = (LevelStatus)GameObject.Find("/Level").GetComponent("LevelStatus");
        if (!levelStatus)
        {
            Debug.Log("BombEnemy: ERROR! NO LEVEL STATUS SCRIPT FOUND.");
        }
        if (childRootWithMaterial)
        {
            originalColor = childRootWithMaterial.renderer.material.GetColor("_Color");
        }
        if (!currentTarget)
        {
            currentTarget = GameObject.FindWithTag("Player").transform;
        }
        bombChild = bombAO.GetChild(0);
        bombAOCircle = (MeshRenderer)bombAO.GetComponent(typeof(MeshRenderer));
        originalBombLocalPosition = bombAO.transform.localPosition;
        bombParentBone = bombAO.transform.parent;
        // Clip length minus the release time, so a 1 s attack clip leaves about 0.67 s after the
        // bomb leaves the hand.
        finishAttackAnimationTime = anim["attack"].length - detachBombTime;
        levelStatus.AddEnemy(gameObject);
        if ((currentTarget.position - transform.position).sqrMagnitude < (activateDistance * activateDistance))
        {
            Activate();
        }
        else
        {
            gameObject.active = false;
        }
    }

    /// <summary>
    /// Yellow marks the throw range.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, attackShootDistance);
    }
}
