/*
 * Drives a boss that moves, shoots in bursts and turns into a beast that rams its target after
 * picking three clovers. Start scales health by difficulty, sets two-thirds and one-third
 * thresholds and calls Activate. Activate starts the movement coroutines (on a host or offline
 * game only) and the Attack loop. Move applies the moveDirection and moveSpeed that
 * ChangeSideDirection, ChangeForwardDirection, ApplyDamage and the beast and football modes keep
 * rewriting, and only while moveVectorReady is true. Damage is cut unless a player's three-clover
 * window is open; crossing a threshold swaps the body, head and gun. Death spawns a head that
 * players then kick toward a goal.
 */
using UnityEngine;
using System.Collections;

[ RequireComponent( typeof( AudioSource ) ) ]
public class BossJohnGore : BaseBoss
{
    /// <summary>
    /// Compared against a loop counter, so 5 gives five shots per burst; a fraction such as 2.5
    /// gives three.
    /// </summary>
    public float maxBulletsEmitted = 5f;

    public float beastHitPoints = 100f;
    /// <summary>
    /// Scales every hit taken while neither player's three-clover window is open; 0.1 turns 50
    /// damage into 5.
    /// </summary>
    public float damageDecreaseMultiplier = 0.1f;
    public AudioSource audioSource;

    public float beastAttackRadius = 1.4f;

    public float moveSpeedWounded = 10f;
    public float moveSpeedBeast = 8f;
    public float moveSpeedFootball = 5f;
    public float moveSpeedShoot = 3f;

    public float sideMoveTime = 2.0f;
    public float forwardMoveTime = 1.0f;
    public float shootRateSeconds = 0.5f;
    /// <summary>
    /// Starts above the default shootRateSeconds, so the first time the target is in shooting range
    /// a burst fires at once rather than after a delay.
    /// </summary>
    float shootTimer = 3f;
    public float moveForwardTimer = 1.0f;
    public float receiveDamageTime = 8f;

    public float beastTime = 5.0f;


    public float beastMoveUpdateTime = 0.6f;

    public Transform deadBodyPrefab;
    public Transform deadHead;

    public GameObject body1st;
    public GameObject body2nd;
    public GameObject body3rd;
    /// <summary>
    /// Together with john2nd this gives the current form: first while john1st is true, second while
    /// john2nd is true, and third when both are false.
    /// </summary>
    bool john1st = true;

    public GameObject head1st;
    public GameObject head2nd;
    public GameObject head3rd;

    public GameObject machinegun;
    public GameObject machinegun2;

    public UIClovers uiClovers;
    public GameObject strap;
    public GameObject beastMesh;

    public MeshRenderer glowCircle;

    public AudioClip soundJohnAppear;
    public AudioClip soundJohnAllYouGot;
    public AudioClip threeClovers;
    public AudioClip threeCloversBob;
    public AudioClip stopBeast;
    public AudioClip stopReceivingDamage;
    public AudioClip soundBeastAttack;
    public AudioClip soundHurt;
    public AudioClip soundKick;
    public AudioClip soundJohn3rd;


    public ParticleEmitter particleBulletsEmitter;
    public ParticleEmitter particleBulletsEmitter2;
    public ParticleEmitter BeastFlamesParticles;


    public float hitMultiplier = 8f;
    public float hitFrequency = 0.2f;
    public float torqueMultiplier = 6f;
    public Transform enemyNetGoal;
    public Transform playerNetGoal;
    Rigidbody playerDeadHeadRigidbody;
    public Transform PlayerDeadHead
    {
        set
        {
            // The rigidbody is cached here, and both the head-kick collision check and
            // StartKickingPlayerHead read it, so this must be assigned before either can run.
            playerDeadHeadRigidbody = value.rigidbody;
        }
    }

    MainController mainController;

    bool canKickHead = false;
    /// <summary>
    /// Re-arms kicking after hitFrequency seconds, so one contact that lasts several frames pushes
    /// the head only once per interval.
    /// </summary>
    IEnumerator HitTimerReset()
    {
        yield return new WaitForSeconds(hitFrequency);
        canKickHead = true;
    }

    PlayerHitGore BH_PlayerHitGore;

    protected override void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // canKickHead is checked first, so the head's collider is only looked up while football
        // mode is on.
        if( canKickHead && hit.collider == playerDeadHeadRigidbody.collider)
        {
            // The flag is cleared here, in the same call, and HitTimerReset turns it back on only
            // after its delay, so further contacts in between are ignored.
            StartCoroutine(HitTimerReset());
            canKickHead = false;

            playerDeadHeadRigidbody.AddTorque(Vector3.up * torqueMultiplier);

            //Find a direction up and towards the goal where John is going to kick the head
            var dir = enemyNetGoal.position - playerDeadHeadRigidbody.transform.position;
            dir.Normalize();
            // Adding twice the up vector to a flat unit direction lifts the kick. For a goal
            // straight along x, (1,0,0) becomes (1,2,0), which normalizes to about (0.45,0.89,0),
            // roughly 63 degrees upward, before hitMultiplier scales the impulse.
            dir = dir + Vector3.up * 2f;
            dir.Normalize();            
            playerDeadHeadRigidbody.AddForceAtPosition(dir * hitMultiplier, hit.point, ForceMode.Impulse);
            
            Utils.PlaySoundClip(base.audio, soundKick);
        }
    }

    bool vfxBobSaidSomething = false;
    int totalCloversPickedPlayerOne = 0;
    int totalCloversPickedPlayerTwo = 0;
    float totalHealth = 0;
    
    CloverField cloverField;
    /// <summary>
    /// Writing this also toggles rotation syncing on the network component, so beast mode's direct
    /// rotation is sent to the other peers.
    /// </summary>
    bool BeastMode
    {
        get { return beastMode; }
        set
        {
            beastMode = value;
            if (nes) nes.syncRotation = value;
        }
    }
    int totalCloversPicked = 0;
    Vector3 moveDirection = Vector3.zero;
    Vector3 moveSideDirection = Vector3.zero;
    Vector3 cloverPosition = Vector3.zero;
    Vector3 relativeTargetPosition = Vector3.zero;

    float moveSpeed = 0f;
    /// <summary>
    /// Network state: on a client the movement coroutines never start, so these fields are only
    /// written on the host or in an offline game.
    /// </summary>
    float moveSideDirectionZ;
    Color originalColor;
    bool isAttacking = false;
    bool canThreaten = false;
    float hitPoints2nd;
    float hitPoints3rd;
    bool john2nd = false;
    /// <summary>
    /// Seconds between re-aiming at a clover while seeking one; StartKickingPlayerHead halves it to
    /// 0.5.
    /// </summary>
    float cloverRecoverTime = 1f;

    /* Network Variables */
    bool moveVectorReady = false;
    bool seekingClover = false;
    bool receivingDamage;
    bool beastMode;
    bool enemyActive = false;
    NetworkEnemySync nes;


    /// <summary>
    /// The enemyActive guard makes only the first call do the setup, so coroutines are not started
    /// twice; the CloverField lookup still runs on every call.
    /// </summary>
    public override void Activate()
    {
        cloverField = (CloverField)FindObjectOfType(typeof(CloverField));      

        if (!enemyActive)
        {
            enemyActive = true;
            SetActive();

            if (particleBulletsEmitter)
            {
                particleBulletsEmitter.emit = false;
                particleBulletsEmitter2.emit = false;
            }

            // A missing player goal marks a normal boss fight and plays a voice line; with a goal
            // set the football layout is in use and the minigore head is shown instead.
            if( playerNetGoal == null )
            {
                VoiceManager.instance.PlayFixedAction(VfxFixedEvents.vfx_so_we_meet_again);
            }
            else
            {
                uiClovers.ShowMinigoreHead();
            }

            moveSpeed = moveSpeedShoot;

            if (!Utils.IsNetworkGame || !Network.isClient)
            {
                //Movement
                StartCoroutine(Move());
                StartCoroutine(ChangeSideDirection());
                StartCoroutine(ChangeForwardDirection());
            }

            if (Utils.IsNetworkGame) nes = GetComponent<NetworkEnemySync>();
            StartLerpingOnNetwork();

            //Attack
            StartCoroutine("Attack");

            StartAggroSystem();
        }
    }
    /// <summary>
    /// Opens a window of receiveDamageTime seconds during which ApplyDamage skips the
    /// damageDecreaseMultiplier reduction; the flag selects which player's particles are shown.
    /// </summary>
    public void StartReceivingDamage(bool playerOneOnFire)
    {
        if (gameObject) StartCoroutine(StartReceivingDamageCR(playerOneOnFire));
    }

    IEnumerator StartReceivingDamageCR(bool playerOneOnFire)
    {
        receivingDamage = true;
        if(mainController)mainController.EmitBeastParticles(playerOneOnFire,true);
        yield return new WaitForSeconds(receiveDamageTime);

        // ApplyDamage clears receivingDamage when the boss changes form, and in that case the stop
        // sound has already played there, so it is not played again here.
        if (receivingDamage)
        {
            Utils.PlaySoundClip(base.audio, stopReceivingDamage);
            receivingDamage = false;
        }
        if (mainController) mainController.EmitBeastParticles(playerOneOnFire, false); 
    }

    /// <summary>
    /// Waits the same receiveDamageTime as the damage window, then empties that player's clover
    /// counter and display so they can collect three again.
    /// </summary>
    IEnumerator HideClovers( bool playerOne )
    {
        yield return new WaitForSeconds(receiveDamageTime);
        if (playerOne)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.PlayerOne, 0);
            totalCloversPickedPlayerOne = 0;
        }
        else
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.PlayerTwo, 0);
            totalCloversPickedPlayerTwo = 0;
        }
    }

    /// <summary>
    /// Swaps the visible form for the beast mesh, stops the guns and raises speed. After beastTime
    /// it asks StopBeastMode to revert, unless a beast hit has already ended it.
    /// </summary>
    IEnumerator StartBeast()
    {
        BeastMode = true;
        //Beast Mode is ON! USELESS LUCKY!!!
        //Turn off light
        glowCircle.enabled = false;
        moveSpeed = moveSpeedBeast;

        if(BeastFlamesParticles)BeastFlamesParticles.emit = true;
        beastMesh.SetActiveRecursively(true);
        particleBulletsEmitter.emit = false;
        particleBulletsEmitter2.emit = false;

        strap.gameObject.active = false;

        // Only the parts of the current form are hidden, and StopBeastModeSimple shows the same
        // set again using the same flag checks.
        if (john1st)
        {
            body1st.gameObject.active = false;
            head1st.gameObject.active = false;
            machinegun.gameObject.active = false;
        }else if (john2nd)
        {
            body2nd.gameObject.active = false;
            head2nd.gameObject.active = false;
            machinegun.gameObject.active = false;
        }
        else
        {
            body3rd.gameObject.active = false;
            head3rd.gameObject.active = false;
            machinegun2.SetActiveRecursively(false);
        }

        yield return new WaitForSeconds(beastTime);

        //Beast is OFF :(
        StopBeastMode();
    }

    [RPC]
    public void StopBeastModeSimple()
    {
        // The BeastMode check makes a second call do nothing, which matters because both the
        // beastTime timer and a landed beast attack can request the stop.
        if (BeastMode)
        {
            moveSpeed = moveSpeedShoot;

            Utils.PlaySoundClip(base.audio, stopBeast);

			uiClovers.ShowClovers(UIClovers.CloversCharacter.JohnGore, 0);
            if(BeastFlamesParticles)BeastFlamesParticles.emit = false;
            beastMesh.SetActiveRecursively(false);
            strap.gameObject.active = true;

            if (john1st)
            {
                body1st.gameObject.active = true;
                head1st.gameObject.active = true;
                machinegun.gameObject.active = true;
            }
            else if (john2nd)
            {
                body2nd.gameObject.active = true;
                head2nd.gameObject.active = true;
                machinegun.gameObject.active = true;
            }
            else
            {
                body3rd.gameObject.active = true;
                head3rd.gameObject.active = true;
                machinegun2.SetActiveRecursively(true);
            }
            // Cleared last, so the form shown again is the one chosen by john1st and john2nd at
            // this moment; a phase change during beast mode brings back the new form.
            BeastMode = false;
        }
    }

    /// <summary>
    /// In a network game only the server sends the stop, and it goes to all peers including itself;
    /// a client calling this changes nothing. Offline it applies at once.
    /// </summary>
    void StopBeastMode()
    {
        if (Utils.IsNetworkGame)
        {
            if (Network.isServer) networkView.RPC("StopBeastModeSimple", RPCMode.All);
        }else
        {
            StopBeastModeSimple();
        }
    }

    /// <summary>
    /// The single place the character controller is moved. It runs every frame until death, scaling
    /// the shared direction by moveSpeed and frame time.
    /// </summary>
    IEnumerator Move()
    {
        while (!dead)
        {
            if (moveVectorReady) characterController.Move(moveDirection * moveSpeed * Time.deltaTime);
            yield return null;
        }
    }

    IEnumerator ChangeSideDirection()
    {
        // The interval is half to one and a half times sideMoveTime; the default 2 gives a new
        // sideways pick every 1 to 3 seconds.
        float sideMoveMin = sideMoveTime - sideMoveTime * 0.5f;
        float sideMoveMax = sideMoveTime + sideMoveTime * 0.5f;
        while (true)
        {
            // Sideways wandering only happens during the normal shooting attack; while seeking a
            // clover or in beast mode the loop just waits a frame.
            if( !seekingClover && !BeastMode && isAttacking)
            {
                moveVectorReady = false;
                // Only x is chosen here; ChangeForwardDirection fills in z and turns the result
                // into world space before it is used.
                moveSideDirection.x = pRNG.Range(-1.0f, 1.0f);
                moveSideDirection.y = 0f;
                moveSideDirection.z = 0f;
                moveVectorReady = true;

                yield return new WaitForSeconds(pRNG.Range(sideMoveMin, sideMoveMax));
            }
            yield return null;
        }
    }

    /// <summary>
    /// Each pass picks one movement mode in order of priority: head football, then beast chase,
    /// then the shooting approach, then clover seeking.
    /// </summary>
    IEnumerator ChangeForwardDirection()
    {
        float forwardMoveMin = forwardMoveTime - sideMoveTime * 0.5f;
        float forwardMoveMax = forwardMoveTime + sideMoveTime * 0.5f;
        while (true)
        {
            relativeTargetPosition = currentTarget.position - transform.position;
            relativeTargetPosition.y = 0f;

            if (canKickHead)
            {
                //If the direction towards the target is almost opposite to the direction towards the enemy goal, then the enemy must be heading back to their goal with the head 
                //Also the head is always the one chasing the enemy while they are not near their goal
                if(Vector3.Dot(relativeTargetPosition.normalized, (enemyNetGoal.position - transform.position).normalized) < 0f)
                {
                    //move towards the player on field goal
                    moveVectorReady = false;
                    moveDirection = (playerNetGoal.position - transform.position).normalized;
                    moveVectorReady = true;
                }
                else
                {
                    //chase the head
                    moveVectorReady = false;
                    moveDirection = relativeTargetPosition.normalized;
                    moveVectorReady = true;
                }


                transform.rotation = Quaternion.LookRotation(relativeTargetPosition);

                yield return new WaitForSeconds(beastMoveUpdateTime);
            }
            else if(BeastMode)
            {
                moveVectorReady = false;
                moveDirection = relativeTargetPosition.normalized;
                moveVectorReady = true;

                transform.rotation = Quaternion.LookRotation(relativeTargetPosition);

                yield return new WaitForSeconds(beastMoveUpdateTime);          
            }else if( !seekingClover) 
            {
                if (isAttacking)
                {
                    moveVectorReady = false;

                    // Inside shooting distance z is -1 so the boss backs off; outside it is 1 so
                    // it closes in. Both are mixed with the random sideways x.
                    if (relativeTargetPosition.sqrMagnitude < attackShootDistance * attackShootDistance)
                    {
                        moveSideDirection.z = -1f;
                    }
                    else
                    {
                        moveSideDirection.z = 1f;
                    }

                    moveDirection = moveSideDirection.normalized;
                    // The side vector is built in local space, so it is turned into world space
                    // relative to the boss's facing, which Attack keeps pointed at the target.
                    moveDirection = transform.TransformDirection(moveDirection);
                    moveVectorReady = true;

                    yield return new WaitForSeconds(pRNG.Range(forwardMoveMin, forwardMoveMax));
                }
            }
            else
            {
                moveVectorReady = false;
                moveDirection = ( cloverPosition - transform.position ).normalized;
                moveVectorReady = true;

                yield return new WaitForSeconds(cloverRecoverTime);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Each pass either checks beast contact or runs one attack cycle. The cycle turns toward the
    /// target, then tracks and shoots until the target has been out of view for extraRunTime.
    /// </summary>
    IEnumerator Attack()
    {
        ShowHealthBar();
        while (!dead)
        {
            yield return null;

            if (BeastMode)
            {
                // A beast hit deals beastHitPoints once and then ends beast mode, so each beast
                // phase lands at most one hit.
                if ((transform.position - currentTarget.position).sqrMagnitude < beastAttackRadius * beastAttackRadius)                
                {
                    Utils.PlaySoundClip(audioSource, soundBeastAttack);


                    attackerInfo.Damage = beastHitPoints;
                    currentTarget.SendMessage("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
                    StopBeastMode();
                }
            }else
            {
                isAttacking = true;
                float angle = 180f;
                float time = 0f;
                // The turn ends only when the angle is within 5 degrees and at least
                // attackTurnTime has passed, and it is cut short if beast mode starts.
                while ((angle > 5f || time < attackTurnTime) && !BeastMode)
                {
                    time += Time.deltaTime;
                    angle = Mathf.Abs(RotateTowardsPosition(currentTarget.position, rotateSpeed));
                    yield return null;
                }
                float timer = 0f;
                bool lostSight = false;
                while (timer < extraRunTime && !BeastMode)
                {
                    relativeTargetPosition = currentTarget.position - transform.position;
                    angle = RotateTowardsPosition(currentTarget.position, attackRotateSpeed);
                    // Once the target drifts more than 40 degrees off, lostSight stays true for
                    // the rest of the cycle, so the timer keeps running even after the boss turns
                    // back.
                    if (Mathf.Abs(angle) > 40f) lostSight = true;
                    if (lostSight) timer += Time.deltaTime;
                    if ( relativeTargetPosition.sqrMagnitude < attackShootDistance * attackShootDistance )
                    {
                        shootTimer += Time.deltaTime;

                        if (shootTimer > shootRateSeconds)
                        {
                            
                            // Each shot waits 0.06 s with the glow on and 0.04 s with it off, so
                            // five bullets take half a second. The boss snaps to face the target
                            // before each shot.
                            for (int i = 0; i < maxBulletsEmitted; i++)
                            {
                                relativeTargetPosition = currentTarget.position - transform.position;
                                relativeTargetPosition.y = 0f;
                                transform.rotation = Quaternion.LookRotation(relativeTargetPosition);

                                // The second emitter fires only in the third form, which is the
                                // form that shows the second gun.
                                if (!john2nd && !john1st)   particleBulletsEmitter2.Emit(1);
                                particleBulletsEmitter.Emit(1);
                                 
                                glowCircle.enabled = true;
                                
                                Utils.PlaySoundClip(base.audio, soundShoot);
                                yield return new WaitForSeconds(0.06f);
                                glowCircle.enabled = false;
                                yield return new WaitForSeconds(0.04f);
                            }

                            glowCircle.enabled = false;
                            shootTimer = 0f;
                        }
                        canThreaten = true;
                    }
                    else
                    {
                        // Resetting to 3 out of range makes the next return to range fire a burst
                        // at once.
                        shootTimer = 3f;
                        particleBulletsEmitter.emit = false;
                        particleBulletsEmitter2.emit = false;

                        // canThreaten is set only while the target is in range, so at most one
                        // taunt can play each time the target leaves range.
                        if( canThreaten )
                        {
                            // Values 2, 3 and 4 each play a fixed clip and pause one second; any
                            // other value gives an even chance of a random boss taunt.
                            int random = pRNG.Range(1, 7);
                            if (random == 2)
                            {
                                Utils.PlaySoundClip(audioSource, soundThreaten);
                                yield return new WaitForSeconds(1f);
                            }
                            else if (random == 3)
                            {
                                Utils.PlaySoundClip(audioSource, soundJohnAllYouGot);
                                yield return new WaitForSeconds(1f);
                            }
                            else if (random == 4)
                            {
                                Utils.PlaySoundClip(audioSource, soundJohnAppear);
                                yield return new WaitForSeconds(1f);
                            }
                            else if(pRNG.value < 0.5f)
                            {
                                VoiceManager.instance.PlayRandomBossTaunt();
                            }
                        }
                        canThreaten = false;
                        
                    }

                    yield return null;
                }
                

                isAttacking = false;

            }
        }
    }
    #region Clover Handler
    /// <summary>
    /// Runs on every peer through the RPC, keeping the clover count and the beast trigger the same
    /// on each. The third clover starts beast mode and resets the count to 0.
    /// </summary>
    [RPC]
    public void AddCloverSimple()
    {
        // The clover on the field is removed as it is collected, and seekingClover is cleared so
        // ChangeForwardDirection goes back to its other modes.
        if (cloverField.CurrentClover) cloverField.CurrentClover.Disappear();

        seekingClover = false;
        totalCloversPicked++;
        if (totalCloversPicked == 1)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.JohnGore, 1);
        }
        else if (totalCloversPicked == 2)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.JohnGore, 2);
        }
        else if (totalCloversPicked == 3)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.JohnGore, 3);
            Utils.PlaySoundClip(audioSource, threeClovers);
            
            StartCoroutine(StartBeast());

            totalCloversPicked = 0;
        }
    }
    /// <summary>
    /// In a network game the RPC runs on the other peers only; offline it runs locally.
    /// </summary>
    public void AddClover()   
    {
        if (Utils.IsNetworkGame)
        {
            networkView.RPC("AddCloverSimple", RPCMode.Others);
        }
        else
        {
            AddCloverSimple();
        }
    }

    /// <summary>
    /// Reaching three opens the damage window for player two and schedules HideClovers to reset the
    /// counter after the same delay.
    /// </summary>
    public void AddCloverPlayerTwo()
    {
        totalCloversPickedPlayerTwo++;
        if (totalCloversPickedPlayerTwo == 1)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.PlayerTwo, 1);
        }
        else if (totalCloversPickedPlayerTwo == 2)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.PlayerTwo, 2);
        }
        else if (totalCloversPickedPlayerTwo == 3)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.PlayerTwo, 3);
            StartCoroutine(HideClovers( false ));
            StartReceivingDamage( false );
            Utils.PlaySoundClip(base.audio, threeCloversBob);
        }
    }
    public void AddCloverPlayerOne()
    {
        totalCloversPickedPlayerOne++;

        // The voice line plays at most once per fight, only in the normal layout and only on an
        // even chance at some pick.
        if (playerNetGoal == null && !vfxBobSaidSomething && pRNG.value < 0.5f)
        {
            VoiceManager.instance.PlayFixedAction(VfxFixedEvents.vfx_long_time_no_see);
            vfxBobSaidSomething = true;
        }

        if (totalCloversPickedPlayerOne == 1)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.PlayerOne, 1);
        }
        else if (totalCloversPickedPlayerOne == 2)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.PlayerOne, 2);
        }
        else if (totalCloversPickedPlayerOne == 3)
        {
			uiClovers.ShowClovers(UIClovers.CloversCharacter.PlayerOne, 3);
            StartCoroutine(HideClovers( true ));
            StartReceivingDamage( true );
            Utils.PlaySoundClip(base.audio, threeCloversBob);
        }
    }

    /// <summary>
    /// Sets the target point that ChangeForwardDirection steers toward, re-aiming every
    /// cloverRecoverTime seconds until AddCloverSimple clears the flag.
    /// </summary>
    public void SeekClover(Vector3 cloverPositionVector)
    {
        cloverPosition = cloverPositionVector;
        seekingClover = true;
    }
    #endregion

    public override void ApplyFireDamage(AttackerInfo ai)
    {
        StartCoroutine(ApplyDamage(ai));
    }

    /// <summary>
    /// The base coroutine runs to completion first. Then damage is scaled, subtracted and checked
    /// against the death and form-change thresholds.
    /// </summary>
    public override IEnumerator ApplyDamage(AttackerInfo ai)
    {
        //Do the aggro stuff.
        yield return StartCoroutine(base.ApplyDamage(ai));

        float damage = ai.Damage;
        if (!BeastMode && !dead)
        {
            //Reduce damage if coming from behind in coop
            if (AManager.instance.COOP)
            {
                // This reduction applies when the attacker is within about 60 degrees of the
                // boss's backward axis (dot below -0.5).
                if ((Vector3.Dot(xForm.forward, (ai.Transform.position - xForm.position).normalized) < -0.5f))
                {
                    // Reductions multiply. A 50-damage coop hit from behind with no window open
                    // gives 50 × 0.3 × 0.1 = 1.5; with a window open it gives 15.
                    damage *= 0.3f;
                }
            }

            if (!receivingDamage)
            {
                damage = damage * damageDecreaseMultiplier;
            }

            hitPoints -= damage;
            // totalHealth is the starting health from Start, so the bar shows the fraction left.
            healthBar.UpdateHealthBar(hitPoints / totalHealth);

            if (!dead && hitPoints <= 0)
            {
                if (Utils.IsNetworkGame)
                {
                    KillOnNetwork();
                }
                else
                {
                    Die();
                }
            }else
            {
                if (john1st){
                    // hitPoints2nd is two-thirds of the starting health. With 300 the second form
                    // begins below 200 and the third below 100, and a single hit can move only one
                    // step per call.
                    if (hitPoints < hitPoints2nd)
                    {
                        john1st = false;
                        john2nd = true;
                        body1st.active = false;
                        body2nd.active = true;
                        head1st.active = false;
                        head2nd.active = true;

                        Utils.PlaySoundClip(audioSource, soundHurt);

                        isAttacking = false;
                        if (!BeastMode)
                        {
                            moveSpeed = moveSpeedWounded;
                        }
                        // The wound makes the boss back away at moveSpeedWounded for the
                        // half-second pause, and isAttacking is cleared during it.
                        moveDirection = transform.TransformDirection(Vector3.back);

                        if (receivingDamage)
                        {
                            receivingDamage = false;
                            mainController.EmitBeastParticles(true, false);
                            mainController.EmitBeastParticles(false, false);
                            Utils.PlaySoundClip(audioSource, stopReceivingDamage);
                            
                        }
                       // The red damage flash now targets the newly shown head.
                       childRootWithMaterial = head2nd.transform;

                        yield return new WaitForSeconds(0.5f);
                        if( !BeastMode )moveSpeed = moveSpeedShoot;
                        isAttacking = true;

                    }
                }else if (john2nd)
                {
                    if (hitPoints < hitPoints3rd)
                    {
                        john2nd = false;
                        body2nd.active = false;
                        body3rd.active = true;
                        head2nd.active = false;
                        head3rd.active = true;
                        machinegun.active = false;
                        machinegun2.SetActiveRecursively(true);


                        isAttacking = false;
                        if (!BeastMode)
                        {
                            moveSpeed = moveSpeedWounded;
                        }
                        moveDirection = transform.TransformDirection(Vector3.back);

                        if (receivingDamage)
                        {
                            receivingDamage = false;
                            mainController.EmitBeastParticles(true, false);
                            mainController.EmitBeastParticles(false, false);
                            Utils.PlaySoundClip(audioSource, stopReceivingDamage);
                        }
                        childRootWithMaterial = head3rd.transform;

                        Utils.PlaySoundClip(audioSource, soundHurt);
                        yield return new WaitForSeconds(0.5f);
                        Utils.PlaySoundClip(audioSource, soundJohn3rd);
                        if (!BeastMode) moveSpeed = moveSpeedShoot;
                        isAttacking = true;
                    }
                }
                // Reached on every non-lethal hit, including the ones that change form, so the hit
                // sound and color flash follow each of them.
                AManager.instance.PlayClipAtPointNotLooping(soundHit, xForm.position);
                StartCoroutine(SwitchColorDamage());
            }
        }
    }

    /// <summary>
    /// Flashes the current head red for a tenth of a second, then restores the color read in Start
    /// from the first head.
    /// </summary>
    protected override IEnumerator SwitchColorDamage()
    {
        if(childRootWithMaterial )
        {
            childRootWithMaterial.renderer.material.SetColor("_Color", Color.red);

            yield return new WaitForSeconds(0.1f);

            childRootWithMaterial.renderer.material.SetColor("_Color", originalColor);
        }
    }

    /// <summary>
    /// Switches to football mode: the kicked head becomes the target, the shooting loop is stopped
    /// by name and movement follows the canKickHead branch of ChangeForwardDirection.
    /// </summary>
    public void StartKickingPlayerHead()
    {
        canKickHead = true;
        this.currentTarget = playerDeadHeadRigidbody.transform;
        this.isAttacking = false;
        StopCoroutine("Attack");
        moveSpeed = moveSpeedFootball;
        cloverRecoverTime = 0.5f;
    }

    /// <summary>
    /// Kicking ends by making the enemy goal the target. Movement keeps using whichever mode
    /// ChangeForwardDirection selects next.
    /// </summary>
    public void StopKickingPlayerHead()
    {
        canKickHead = false;
        this.currentTarget = enemyNetGoal;
    }

    /// <summary>
    /// Marks the boss dead, which ends Move and the Attack loop, then shuts down effects, awards
    /// the score, spawns the dead body and launches the kickable head.
    /// </summary>
    protected override IEnumerator DieCR()
    {
        healthBar.HideHealthBar();
        dead = true;
        enemyActive = false;

        StopCoroutine("Attack");
        StopCoroutine("Idle");
        StopCoroutine("MoveForward");

        particleBulletsEmitter.emit = false;
        particleBulletsEmitter2.emit = false;
        Utils.PlayClipAtPoint(soundDie, transform.position);

        glowCircle.enabled = false;


        AManager.instance.ScoreAdd(scorePoints, transform.position, true, lastAggressor);
        if (particleBulletsEmitter)
        {
            particleBulletsEmitter.emit = false;
            particleBulletsEmitter2.emit = false;

            // The emitters are detached before being destroyed a second later, so particles
            // already in flight can finish apart from the boss.
            particleBulletsEmitter.transform.parent = null;
            Destroy(particleBulletsEmitter.gameObject,1f);
            particleBulletsEmitter2.transform.parent = null;
            Destroy(particleBulletsEmitter2.gameObject, 1f);


        }


        mainController.EmitBeastParticles(true, false);
        mainController.EmitBeastParticles(false, false);
        uiClovers.HideMinigoreUI();

        Instantiate(deadBodyPrefab, transform.position, transform.rotation);
        // deadHead is an existing object that is moved to the boss and switched on here, rather
        // than a new instance.
        deadHead.transform.position = transform.position;
        deadHead.transform.rotation = transform.rotation;

        //Ragdoll reference for forces
        var deadModelRigidbody = deadHead.rigidbody;

        deadHead.gameObject.active = true;

        //Enable the kicking component on the player controllers, set the field injected from the main controller
        BH_PlayerHitGore = (PlayerHitGore)mainController.PlayerOneController.GetComponent(typeof(PlayerHitGore));
        // Both controllers receive player one's football field reference.
        BH_PlayerHitGore.FootBallField = mainController.PlayerOneController.FootBallField;
        if (BH_PlayerHitGore == false)
        {
            Debug.LogError("BH_PlayerHitGore not set right in BossJohnGore on P1");
        }
        BH_PlayerHitGore.enabled = true;

        if (AManager.instance.SplitScreen || Utils.IsNetworkGame)
        {
            BH_PlayerHitGore = (PlayerHitGore)mainController.PlayerTwoController.GetComponent(typeof(PlayerHitGore));
            BH_PlayerHitGore.FootBallField = mainController.PlayerOneController.FootBallField;
            if (BH_PlayerHitGore == false)
            {
                Debug.LogError("BH_PlayerHitGore not set right in BossJohnGore on P2");
            }
            BH_PlayerHitGore.enabled = true;
        }

        // The target's direction is taken in local space, normalized and turned back to world
        // space. Multiplying by -3 pushes the head away from the target, applied 1.16 units above
        // the boss's position so it also spins.
        Vector3 relativePlayerPosition = transform.InverseTransformPoint(currentTarget.position);

        deadModelRigidbody.AddTorque(Vector3.up * 7f);

        relativePlayerPosition.Normalize();
        deadModelRigidbody.AddForceAtPosition(transform.TransformDirection(relativePlayerPosition) * -3f, transform.position + transform.up * 1.16f, ForceMode.Impulse);
        
        //Show the shoot message if overtime

        if (playerNetGoal != null)
        {
            FootballManager footballManager = (FootballManager)GameObject.Find("FootballController").GetComponent(typeof(FootballManager));
            if (footballManager)
            {
                footballManager.ShowShootHeadMessage();
            }else
            {
                Debug.LogError("football manager not found in boss john gore");
            }
        }
        // Deactivation runs before the single frame yield, so the caller's coroutine finishes one
        // frame later.
        NetworkDeactivate(true);
        yield return null;
    }

    // Use this for initialization
    void Start()
    {
        // With an empty run animation name, any base logic that plays it has nothing to play.
        runAnimation = string.Empty;

        mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
        audioSource = (AudioSource)GameObject.FindGameObjectWithTag("CameraAudioSource").GetComponent(typeof(AudioSource));

        if (audioSource == null)
        {
            Debug.LogError("AudioSource not set on boss");
        }

        //Set health bar
        fullHitPoints = originalFullHitPoints + originalFullHitPoints * AManager.difficultyLevel;
        fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
        hitPoints = fullHitPoints;

		if( AManager.HardDifficulty )
		{
			// Hard difficulty is applied after the clamp, so it can raise health above
			// maxFullHitPoints.
			fullHitPoints *= 4f;
			hitPoints *= 4f;
		}

        characterController = (CharacterController)GetComponent("CharacterController");
        childRootWithMaterial = head1st.transform;
        if( childRootWithMaterial )
        {
            originalColor = childRootWithMaterial.renderer.material.GetColor("_Color");
        }

        if (!currentTarget)
        {
            currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
        }

        if (particleBulletsEmitter == null)
        {
            particleBulletsEmitter = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));
        }

        InitHealthBar();
        // The bar ratio and both form thresholds come from health after every difficulty scaling,
        // so each form gets a third of the total.
        totalHealth = hitPoints;
        hitPoints3rd = hitPoints / 3f;
        hitPoints2nd = hitPoints3rd * 2f;
        Activate();
    }

    /// <summary>
    /// Yellow shows the shooting range that decides backing off or closing in; red shows the attack
    /// distance and the beast hit radius.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, attackShootDistance);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackDistance);
        Gizmos.DrawWireSphere(transform.position, beastAttackRadius);
    }
}
