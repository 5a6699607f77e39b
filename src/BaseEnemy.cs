/*
 * Drives a pooled enemy's pursuit of players: activation resets its state and hit points, then
 * state coroutines (Idle, RunTowardsPlayer, TryToMoveIfBlocked, GoAround) move it with a
 * CharacterController and hand control to each other through SwitchState. Collision callbacks
 * record obstacle hits, which let the running states steer around an obstacle via its tagged
 * waypoint children. A two-second aggro coroutine retargets the most aggressive nearby player. In
 * network games the server decides random values, targets, states and power-up drops and
 * broadcasts them by RPC, while clients receive position corrections through SetPositionLerped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//========================================================================
// BaseEnemy
//========================================================================
[RequireComponent(typeof(AudioSource))]
public class BaseEnemy : BaseDestructable {
    /// <summary>
    /// Compared against a squared distance in SetPositionLerped, so corrections start once the
    /// enemy is more than 1 unit from the given position.
    /// </summary>
    private const float distanceFromServerTolerance = 1.0f;
	/// <summary>
	/// SwitchState sends these values as ints over the network, so the numbers must stay the same
	/// on every peer.
	/// </summary>
	public enum EnemyState {
		TryToMoveIfBlocked = 0,
		Attack = 1,
		Threaten = 2,
		RunTowardsPlayer = 3,
		Idle = 4,
		AttackIdle = 5,
		CutScene = 6,
	
	}
	public enum SpawnMode {
		FixedPosition = 0,
		Spawnable = 1,
		
	}
	
	public SpawnMode spawnMode;
	
	public AudioClip soundHit;
	public AudioClip soundShoot;
	public AudioClip soundThreaten;
	public AudioClip soundDie;
	
	public LayerMask collisionMaskPowerUp = 256;
	
	public int scorePoints = 10;
	
	public float originalFullHitPoints = 150.0f;
	public float maxFullHitPoints = 400.0f;
	
	public float attackTurnTime = 0.7f;
	public float rotateSpeed = 120.0f;
	public float extraRunTime = 2.0f;
	public float attackSpeedRandomRange = 1.0f;
	public float attackSpeed = 5.0f;
	public float goAroundSpeed = 3.0f;
	public float maxAttackSpeed = 5.8f;
	public float attackRotateSpeed = 90.0f;
	public float idleTime = 1.6f;
	public float attackDistance = 17.0f;
	public float attackShootDistance = 12.0f;
	public float activateDistance = 40.0f;
	
	/// <summary>
	/// Written by SwitchState offline and read every frame by the state coroutines, which exit
	/// their loops when it no longer matches their own state.
	/// </summary>
	protected EnemyState currentState = EnemyState.RunTowardsPlayer;
	
	public LayerMask attackObstaclesLayerMask = 256;
	
	protected PersonalRNG pRNG = new PersonalRNG();
	public PersonalRNG PersonalRandomNumber { get { return pRNG; } }
	protected bool survivalMode = true;
	protected string runAnimation = "run";
	protected string idleAnimation = "idle";
	
	public Material normalMaterial;
	public Material hurtMaterial;
	public Transform childRootWithMaterial;

	protected CharacterController characterController;
	protected Transform xForm;
	protected AttackerInfo lastAggressor = null;

	protected Transform currentWaypoint;
	protected Transform deadModel;
	protected Transform currentTarget;
	public Transform CurrentTarget { get { return currentTarget; } set { currentTarget = value; } }
	
	protected Transform bestTransformRight;
	protected Transform bestTransformLeft;
	protected Transform bestTransform;
	protected Transform tempTransform;
	protected Transform waypoint;
	protected Transform destinationWaypoint;
	protected Transform lastWaypoint;
	
	protected Vector3 targetDir = Vector3.forward;
	protected Vector3 direction;
	
	protected Quaternion targetRotation = Quaternion.identity;
	
	protected int enemyIndex;
	protected int fireHitCount = 0;
	protected bool fireDamage = false;
	
	protected bool goingAroundObstacles = false;
	protected bool foundObstacle = false;
	protected bool checkBlocking = false;
	
	/// <summary>
	/// ApplyFireDamage sets the enemy on fire once fireHitCount exceeds this value, so with 5 the
	/// sixth fire hit does it.
	/// </summary>
	protected int catchFireHitCount = 5;
	
	protected float hitPoints = 150.0f;
	protected float fullHitPoints = 50.0f;
	protected float distanceRayCheck = 3.0f;
	/// <summary>
	/// Squared radius: GoAround treats a waypoint as reached within about 0.71 units.
	/// </summary>
	protected float wayPointRadiusSqr = 0.5f;
	/// <summary>
	/// Seconds of slow movement GoAround accepts, counted across the whole detour, before it gives
	/// up.
	/// </summary>
	protected float maxBlockedTimerGoAround = 2.0f;
	
	protected ControllerColliderHit lastColliderHit = null;
	protected Vector3 collisionNormal = Vector3.forward;
	
	/// <summary>
	/// Rebuilt by SelectGoAroundWaypoint on every call from the hit obstacle's children tagged
	/// "Waypoint".
	/// </summary>
	protected ArrayList colliderChildrenForGoingAround;
	
	protected Animation anim;
	protected Collider groundCollider;
	
	protected float chanceToDropPowerUp = 0.08f; // Between 0 and 1
	
	
	// FUNCTIONS 
	protected void PlayLoopingSound(AudioClip soundClip) { Utils.PlayLoopingSound(audio, soundClip); }
	protected void StopLoopingSound(AudioClip soundClip) { Utils.StopLoopingSound(audio, soundClip); }
	protected void StopLoopingSounds() {  Utils.StopLoopingSounds(audio); }
	
	public Vector3 Position {
		get { return xForm.position; }
		set { xForm.position = value; }
	}
    
    public bool Dead { get { return dead; } }
	    
    /// <summary>
    /// Only the server of a network game or a split-screen game runs aggro retargeting; stopping
    /// the coroutine by name first keeps repeated activations from stacking copies.
    /// </summary>
    protected void StartAggroSystem() {
        if ((Utils.IsNetworkGame && Network.isServer) || AManager.instance.SplitScreen) {
            StopCoroutine("CheckMostAggressivePlayer");
            StartCoroutine("CheckMostAggressivePlayer");
        }
    }
    
	/// <summary>
	/// Caches components and the ground collider that OnControllerColliderHit ignores; xForm must
	/// be set here before Activate, Position or any state coroutine uses it.
	/// </summary>
	protected virtual void Awake() {
        Initialize();
		audio.playOnAwake = false;
		
		survivalMode = AManager.instance.SurvivalMode;
		
		xForm = transform;
		
		attackerInfo = new AttackerInfo(xForm);
		
		characterController = (CharacterController)GetComponent(typeof(CharacterController));
		anim = (Animation)GetComponent(typeof(Animation));
		
		colliderChildrenForGoingAround = new ArrayList();
		
		currentWaypoint = AManager.instance.playerList.GetMostAggressivePlayerCloseToEnemy(xForm.position, attackDistance);
		
		groundCollider = GameObject.Find("Collider_Ground").collider;
	}
	
	/// <summary>
	/// Worked example with the defaults: attackSpeed 5 plus a roll in [-1, 1] gives [4, 6], then
	/// the clamp to [3.48, 5.8] caps it. Network clients skip the roll and the server sends its
	/// value to the others.
	/// </summary>
	protected virtual void SetRandomVariables() {
        if(!Utils.IsNetworkGame || !Network.isClient) {
            attackSpeed += Random.Range(-attackSpeedRandomRange,  attackSpeedRandomRange);
            attackSpeed = Mathf.Clamp(attackSpeed, (maxAttackSpeed * 0.6f),  maxAttackSpeed);
        }
        if (Utils.IsNetworkGame && Network.isServer) {
            levelStatus.networkView.RPC("C_SyncEnemyAttackSpeed",
                                        RPCMode.Others,
                                        NetworkID,
                                        attackSpeed);
        }
	}
	
	/// <summary>
	/// Resets obstacle and death flags so a pooled enemy starts clean, then faces the chosen target
	/// on the horizontal plane.
	/// </summary>
	public override void Activate(int indexEnemyLevel) {
		goingAroundObstacles = false;
		checkBlocking = false;
		lastColliderHit = null;
		foundObstacle = false;
		dead = false;
		enemyIndex = indexEnemyLevel;
		
		SetActive();
		
		currentTarget = AManager.instance.playerList[AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance)];
		
		// Hit points grow with difficulty and are clamped: with 150 base, difficulty 1 gives 300
		// and difficulty 2 gives 450, which is capped at 400.
		fullHitPoints = originalFullHitPoints + (originalFullHitPoints * AManager.difficultyLevel);
		fullHitPoints = Mathf.Clamp(fullHitPoints, originalFullHitPoints, maxFullHitPoints);
		hitPoints = fullHitPoints;
		
		childRootWithMaterial.renderer.material = normalMaterial;
		
		targetDir = currentTarget.position - xForm.position;
		targetDir.y = 0.0f;
		xForm.rotation = Quaternion.LookRotation(targetDir);
		
		
		// Blocking checks stay off for the first second after activation, so contacts made while
		// spawning do not trigger a detour.
		StartCoroutine(ActivationTimer());
		
        StartAggroSystem();
		
		SetRandomVariables();
	}
	
	/// <summary>
	/// Started with an IEnumerator rather than a name, so StopStatesCoroutines does not cancel it.
	/// </summary>
	protected IEnumerator ActivationTimer() {
		yield return new WaitForSeconds (1.0f);
		
		checkBlocking = true;
		
		yield break;
	}
	
	// UNITY FUNCTIONS
	protected virtual void OnControllerColliderHit(ControllerColliderHit colliderHit) {
		if(colliderHit.collider != groundCollider && lastColliderHit != colliderHit) {
			if(colliderHit.gameObject.CompareTag("Obstacle")) {
				foundObstacle = true;
				collisionNormal = colliderHit.normal;
				lastColliderHit = colliderHit;
			} else {
				lastColliderHit = null;
			}
		}
	}
	
	protected override void Die() {
		// Removal from the enemy list happens on every call, but DieCR starts only if the enemy is
		// not already dead.
		enemyStateLoopStarted = false;
		
		RemoveFromEnemyList(); // Remove from enemy list before starting Coroutine
		
		if(!dead) {
			StartCoroutine(DieCR());
		}
	}
	
    private void GetDropPositionAndDirection(ref Vector3 aDirection, ref Vector3 aPosition) {
		aDirection = pRNG.onUnitSphere;
		// Each direction is tested with a ray from 1.5 units above the enemy, where the drop
		// starts, and rerolled until nothing on the power-up mask lies within distanceRayCheck
		// along it. This never ends if every direction is blocked.
		while(Physics.Raycast(xForm.TransformPoint(Vector3.up * 1.5f), aDirection, distanceRayCheck, collisionMaskPowerUp.value)) {
			aDirection = pRNG.onUnitSphere;
		}
			
		if(aDirection.y < 0.0f) {
			aDirection.y = -aDirection.y;
		}
		// The drop starts half a unit out from the point 1.5 units above the enemy. Its direction
		// is flipped upward so the power-up never launches into the ground.
		aPosition = xForm.TransformPoint(Vector3.up * 1.5f) + (aDirection / 2.0f);
	}
	
    /// <summary>
    /// In a network game only the server picks the position and direction and broadcasts the drop
    /// to all peers, itself included. Other peers do nothing here, and offline the drop is made
    /// directly with a local random value.
    /// </summary>
    public void DropPowerUp(AManager.PoolObjectType poolObjectType) {
        if(Utils.IsNetworkGame) {
            Debug.Log("Utils.IsNetworkGame");
            if(Network.isServer) {
                Vector3 position = Vector3.zero;
                Vector3 direction = Vector3.zero;
                GetDropPositionAndDirection(ref direction, ref position);
                Debug.Log("Network.isServer");
                levelStatus.networkView.RPC("DropPowerUpAtPosition",
                                            RPCMode.All,
                                            (int)poolObjectType,
                                            position,
                                            direction,
                                            this.PersonalRandomNumber.value);
            }
        }
        else {
            Vector3 position = Vector3.zero;
            Vector3 direction = Vector3.zero;
            GetDropPositionAndDirection(ref direction, ref position);
            
            levelStatus.DropPowerUpAtPosition((int)poolObjectType,
                                              position,
                                              direction,
                                              pRNG.value);
        }
	}
	
	/// <summary>
	/// True when the target is within attackShootDistance (compared squared, so 12 becomes 144) and
	/// no collider on attackObstaclesLayerMask lies on the straight line between them.
	/// </summary>
	protected virtual bool TriggerAttackStateCondition() {
		return ((xForm.position - currentTarget.position).sqrMagnitude < (attackShootDistance * attackShootDistance) && !Physics.Linecast(xForm.position, currentTarget.position, attackObstaclesLayerMask.value));
	}
	
	/// <summary>
	/// Sets the animation speed from actual velocity against attackSpeed. With attackSpeed 5,
	/// speeds under about 1.58 show idle and speeds over about 4.74 run at full rate. A speed of 3
	/// plays the run animation at 0.6.
	/// </summary>
	IEnumerator PlayRunAnimation() {
		while((currentState == EnemyState.RunTowardsPlayer || currentState == EnemyState.TryToMoveIfBlocked) && !dead) {
			if(!goingAroundObstacles) {
				// The animation is left alone during GoAround, which sets the run speed itself.
				if(characterController.velocity.sqrMagnitude < (attackSpeed * attackSpeed * 0.1f)) {
					anim.CrossFade(idleAnimation);
				} else if(characterController.velocity.sqrMagnitude > (attackSpeed * attackSpeed * 0.9f)) {
					anim[runAnimation].speed = 1.0f;
					anim.CrossFade(runAnimation);
				} else {
					anim[runAnimation].speed = characterController.velocity.magnitude / attackSpeed;
					anim.CrossFade(runAnimation);
				}
			}
			
			yield return null;
		}
		
		yield break;
	}
	
	public EnemyState CurrentState { 
		get { return currentState; } 
		set {
			if(currentState != value) {
				currentState = value;
			}
		}
	}
	
	/// <summary>
	/// Acts like WaitForSeconds but ends early when the state changes or the enemy dies, so a
	/// waiting state coroutine can react to a switch at once.
	/// </summary>
	protected IEnumerator WaitForSecondsOnCurrentState(float secondsToWait) {
		float timer = secondsToWait;
		EnemyState startingState = currentState;
		while (timer > 0.0f && currentState == startingState && !dead) {
			timer -= Time.deltaTime;
			yield return null;
		}
		
		yield break;
	}
	
	/// <summary>
	/// StopCoroutine with a name only stops coroutines that were started by that name, so every
	/// state must be started by name to be cancelled here.
	/// </summary>
	protected virtual void StopStatesCoroutines() {
		StopCoroutine("PlayRunAnimation");
		StopCoroutine("EnemyStateLoop");
		
		StopCoroutine("RunTowardsPlayer");
		StopCoroutine("ShootTarget");
		StopCoroutine("Threaten");
		StopCoroutine("TryToMoveIfBlocked");
		StopCoroutine("Idle");
		StopCoroutine("Cutscene");
		StopCoroutine("GoAround");
	}
	
	/// <summary>
	/// Stopping first keeps a single EnemyStateLoop and its state coroutines running.
	/// </summary>
	public void StartEnemyStateLoop() {
		StartLerpingOnNetwork();
		StopStatesCoroutines();
		StartCoroutine("EnemyStateLoop");
	}
	
	/// <summary>
	/// In a network game the field is not written here: the server sends the new state by RPC to
	/// all, and a client call changes nothing. Offline it is assigned directly.
	/// </summary>
	protected void SwitchState(EnemyState newState) {
        if (Utils.IsNetworkGame) {
            if (Network.isServer) {
                levelStatus.networkView.RPC("CS_SynchronizeEnemyState",
                                            RPCMode.All,
                                            NetworkID,
                                            (int)newState);
            }
        }
        else {
            this.CurrentState = newState;    
        }
	}
	
	/// <summary>
	/// Plays idle for idleTime. A FixedPosition enemy then checks every 0.2 seconds until its
	/// target is within attackDistance (17 units, 289 squared). It moves to RunTowardsPlayer only
	/// if nothing else changed the state meanwhile.
	/// </summary>
	protected virtual IEnumerator Idle() {
		if(!dead) {
			anim.CrossFade(idleAnimation);
		}
		yield return StartCoroutine(WaitForSecondsOnCurrentState(idleTime));
		while(!dead && currentState == EnemyState.Idle && spawnMode == SpawnMode.FixedPosition) {
			yield return StartCoroutine(WaitForSecondsOnCurrentState(0.2f));
			if((xForm.position - currentTarget.position).sqrMagnitude < (attackDistance * attackDistance)) {
				break;
			}
		}
		
		if(currentState == EnemyState.Idle) {
			SwitchState(EnemyState.RunTowardsPlayer);
		}
		
		yield break;
	}
	
	/// <summary>
	/// The goingAroundObstacles flag guards against a second detour starting while one runs;
	/// callers also check it.
	/// </summary>
	protected IEnumerator GoAround() {
		if(!goingAroundObstacles) {
			goingAroundObstacles = true;
			
			float runSpeed = goAroundSpeed;
			float blockedTimer = 0.0f;
			
			targetDir = currentWaypoint.position - xForm.position;
			
			// The facing is chosen once from the start position, while the movement direction is
			// recomputed every frame toward the waypoint.
			targetRotation = Quaternion.LookRotation(targetDir);
			
			while(!dead) {
				if(!runAnimation.Equals(string.Empty)) {
					anim[runAnimation].speed = runSpeed / attackSpeed;
				}
				
				if(targetDir.sqrMagnitude < wayPointRadiusSqr) {
					lastColliderHit = null;
					
					break;
				}
				
				xForm.rotation = Quaternion.Slerp(xForm.rotation, targetRotation, Time.deltaTime * 3.0f);
				targetDir.Normalize();
				characterController.Move(targetDir * runSpeed * Time.deltaTime);

				targetDir = currentWaypoint.position - xForm.position;
				
				// Frames where speed falls below about 71% of runSpeed add to the blocked time; it
				// is never reset during one detour.
				if(characterController.velocity.sqrMagnitude < (runSpeed * runSpeed * 0.5f)) {
					blockedTimer += Time.deltaTime;
				}
				
				if(blockedTimer > maxBlockedTimerGoAround) {
					// Clearing the hit on both exits makes a new collision necessary before the
					// next detour.
					lastColliderHit = null;
					
					break;
				}
				
				yield return null;
			}
			
			if(!runAnimation.Equals(string.Empty)) {
				anim[runAnimation].speed = 1.0f;
			}
		
			goingAroundObstacles = false;
		}
		
		yield break;
	}
	
	
	/// <summary>
	/// Needs lastColliderHit to be set; both callers check this first.
	/// </summary>
	protected void SelectGoAroundWaypoint() {
		colliderChildrenForGoingAround.Clear();
		
		int totalChildren = lastColliderHit.transform.childCount;
		for(int childPos = 0; childPos < totalChildren; childPos++) {
			waypoint = lastColliderHit.transform.GetChild(childPos);
			if(waypoint.CompareTag("Waypoint")) {
				colliderChildrenForGoingAround.Add(waypoint);
			}
		}
		
		collisionNormal.Normalize();
		
		// The cross product of the hit normal and up gives a horizontal tangent to the obstacle
		// surface; it and its negation mark the two sides to go around.
		Vector3 vectorToTheRight = Vector3.Cross(collisionNormal, Vector3.up);
		Vector3 vectorToTheLeft = -vectorToTheRight;
		
		
		float dotTemp;
		float minDotRight = 1000.0f;
		float minDotLeft = 1000.0f;
		
		bestTransformRight = AManager.instance.playerList.GetMostAggressivePlayerCloseToEnemy(xForm.position, attackDistance);
		bestTransformLeft = bestTransformRight;
		bestTransform = null;
		
		tempTransform = null;

		for(int colliderChildren = 0; colliderChildren < colliderChildrenForGoingAround.Count; colliderChildren++) {
			tempTransform = (Transform)colliderChildrenForGoingAround[colliderChildren];
			
			// The lowest dot with the left vector is the waypoint lying furthest to the right of
			// the hit normal, and the reverse for the left side. If the obstacle has no tagged
			// waypoint children, both sides fall back to the most aggressive player close by.
			dotTemp = Vector3.Dot(vectorToTheLeft, (tempTransform.position - xForm.position).normalized);
			if(dotTemp < minDotRight) {
				minDotRight = dotTemp;
				bestTransformRight = tempTransform;
			}
			
			dotTemp = Vector3.Dot(vectorToTheRight, (tempTransform.position - xForm.position).normalized);
			if(dotTemp < minDotLeft) {
				minDotLeft = dotTemp;
				bestTransformLeft = tempTransform;
			}
		}
		
		// Of the best candidate on each side, the nearer one is taken.
		if((bestTransformLeft.position - xForm.position).sqrMagnitude < (bestTransformRight.position - xForm.position).sqrMagnitude) {
			bestTransform = bestTransformLeft;
		} else {
			bestTransform = bestTransformRight;
		}
		
		if(bestTransform != null) {
			// The previous waypoint is kept in destinationWaypoint and lastWaypoint before the
			// detour waypoint replaces it.
			destinationWaypoint = currentWaypoint;
			lastWaypoint = currentWaypoint;
			currentWaypoint = bestTransform;
		} else {
			destinationWaypoint = currentWaypoint;
			lastWaypoint = currentWaypoint;
			currentWaypoint = AManager.instance.playerList.GetMostAggressivePlayerCloseToEnemy(xForm.position, attackDistance);
		}
	}
	
	/// <summary>
	/// Runs forward at attackSpeed while turning toward the target. Once the target is more than 40
	/// degrees off, the lost-sight timer starts and never resets in this run; past extraRunTime the
	/// enemy goes idle.
	/// </summary>
	protected virtual IEnumerator RunTowardsPlayer() {
		float angle = 180.0f;
		float timer = 0.0f;
		bool lostSight = false;
		
		while(!dead && currentState == EnemyState.RunTowardsPlayer) {
			if (timer > extraRunTime && currentState == EnemyState.RunTowardsPlayer){
				SwitchState(EnemyState.Idle);
			}
			if(currentTarget != null) {
				angle = RotateTowardsPosition(currentTarget.position, attackRotateSpeed);
				
				if(Mathf.Abs(angle) > 40.0f) {
					lostSight = true;
				}
				if(lostSight) {
					timer += Time.deltaTime;
				}
			}
			if(TriggerAttackStateCondition() && currentState == EnemyState.RunTowardsPlayer) {
				SwitchState(EnemyState.Attack);
			}
		
			// Moves along the enemy's forward direction, so the path bends only as fast as
			// attackRotateSpeed turns it.
			direction = xForm.TransformDirection(Vector3.forward * attackSpeed);
			characterController.Move(direction * Time.deltaTime);
			
			// Below about 71% of attackSpeed the enemy counts as blocked. A detour runs only if
			// the chosen waypoint is not a player's transform, meaning an obstacle waypoint was
			// found.
			if(characterController.velocity.sqrMagnitude < (attackSpeed * attackSpeed * 0.5f)) {
				if(checkBlocking && lastColliderHit != null && foundObstacle && !goingAroundObstacles) {
					foundObstacle = false;
					
					SelectGoAroundWaypoint();
									
					if(AManager.instance.playerList.NoneOfThePlayersTransformsAreEqualTo(currentWaypoint)) {	
						yield return StartCoroutine("GoAround");
					}
				}
			}
			
			// Below 30% of attackSpeed the enemy counts as stuck: it attacks if it can, otherwise
			// it turns on the spot in TryToMoveIfBlocked.
			if(characterController.velocity.sqrMagnitude < (attackSpeed * attackSpeed * 0.09f) && currentState == EnemyState.RunTowardsPlayer) {
				if(TriggerAttackStateCondition()) {
					SwitchState(EnemyState.Attack);
				} else {
					SwitchState(EnemyState.TryToMoveIfBlocked);
				}
			}
			
			yield return null;
		}
		
		yield break;
	}
	
	/// <summary>
	/// Turns at rotateSpeed until within 10 degrees of the target and at least attackTurnTime has
	/// passed, then picks Attack or RunTowardsPlayer.
	/// </summary>
	IEnumerator TryToMoveIfBlocked() {
		float angle = 180.0f;
		float time = 0.0f;
		
		while(!dead && currentState == EnemyState.TryToMoveIfBlocked && (angle > 10.0f || time < attackTurnTime)) {
			time += Time.deltaTime;
			angle = Mathf.Abs(RotateTowardsPosition(currentTarget.position, rotateSpeed));
			
			// Forward speed shrinks as the angle grows: 45 degrees gives 0.5 of attackSpeed, and
			// 90 degrees or more stops it, so the enemy turns in place before moving.
			float move = Mathf.Clamp01((90.0f - angle) / 90.0f);
			anim[runAnimation].speed = anim[runAnimation].weight = move;
			direction = xForm.TransformDirection(Vector3.forward * attackSpeed * move);
			characterController.Move(direction * Time.deltaTime);
			
			if(characterController.velocity.sqrMagnitude < (attackSpeed * attackSpeed * 0.5f)) {
				if(checkBlocking && lastColliderHit != null && foundObstacle && !goingAroundObstacles) {
					foundObstacle = false;
					
					SelectGoAroundWaypoint();
									
					if(AManager.instance.playerList.NoneOfThePlayersTransformsAreEqualTo(currentWaypoint)) {	
						yield return StartCoroutine("GoAround");
					}
				}
			}
			
			yield return null;
		}
		
		if(currentState == EnemyState.TryToMoveIfBlocked) {
			if((TriggerAttackStateCondition())) {
				SwitchState(EnemyState.Attack);
			} else {
				SwitchState(EnemyState.RunTowardsPlayer);
			}
		}
		
		yield break;
	}
	
	/// <summary>
	/// Returns the signed yaw from the enemy's forward to the target, in degrees, positive to the
	/// right, but turns by at most rotateSpeed times deltaTime per call. At 120 degrees a second
	/// and 60 frames a second that is 2 degrees.
	/// </summary>
	protected float RotateTowardsPosition (Vector3 targetPos, float rotateSpeed) {
		Vector3 relative = xForm.InverseTransformPoint(targetPos);
		float angleToTarget = Mathf.Atan2(relative.x, relative.z) * Mathf.Rad2Deg;
		
		float maxRotation = rotateSpeed * Time.deltaTime;
		float angleClamp = Mathf.Clamp(angleToTarget, -maxRotation, maxRotation);
	
		xForm.Rotate(0.0f, angleClamp, 0.0f);
		
		return angleToTarget;
	}
	
	protected virtual IEnumerator DieCR() {
		yield return null;
	}
		
	/// <summary>
	/// Records the attacker for aggro and wakes an idle enemy into Attack.
	/// </summary>
	public virtual IEnumerator ApplyDamage(AttackerInfo ai) {
		AManager.instance.playerList.AddAggression(ai);
		
		lastAggressor = ai;
		
		if(currentState == EnemyState.Idle) {
			SwitchState(EnemyState.Attack);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Every fire hit also counts as normal damage.
	/// </summary>
	public virtual void ApplyFireDamage(AttackerInfo ai) {
		fireDamage = true;
		StartCoroutine(ApplyDamage(ai));
		fireHitCount++;
		if(fireHitCount > catchFireHitCount) {
			fireHitCount = 0;
			AManager.instance.SetEnemyOnFire(this.transform);
		}
	}
	
	protected virtual IEnumerator SwitchColorDamage() {
		if(childRootWithMaterial) {
			childRootWithMaterial.renderer.material = hurtMaterial;
			yield return new WaitForSeconds(0.1f);
			childRootWithMaterial.renderer.material = normalMaterial;
		}
		yield break;
	}
	
	/// <summary>
	/// Runs until stopped, every 2 seconds. In a network game it sends the target index only when
	/// it changes; since the previous index starts at -1, the first check always sends. Offline it
	/// assigns the target directly.
	/// </summary>
	protected IEnumerator CheckMostAggressivePlayer() {
		int oldCurrentTargetIndex = -1;
		int currentTargetIndex = -1;
		
		while(true) {
			oldCurrentTargetIndex = currentTargetIndex;
			currentTargetIndex = AManager.instance.playerList.GetMostAggressivePlayerIndexCloseToEnemy(xForm.position, attackDistance);
            if (Utils.IsNetworkGame) {
                if (oldCurrentTargetIndex != currentTargetIndex) {
                    levelStatus.networkView.RPC("CS_SynchronizeEnemyCurrentTarget",
                                                RPCMode.All,
                                                NetworkID,
                                                currentTargetIndex);
                }
            }
            else {
                currentTarget = AManager.instance.playerList[currentTargetIndex];
            }

			yield return new WaitForSeconds(2.0f);
		}
	}
    
    public void SetPosition(Vector3 pos) {
        xForm.position = pos;
    }
    
    /// <summary>
    /// Small differences are left alone; larger ones glide to the given position over 0.3 seconds.
    /// </summary>
    public void SetPositionLerped(Vector3 pos) {
        if ((pos - xForm.position).sqrMagnitude > distanceFromServerTolerance) {
            StartCoroutine(LerpToPosition(pos, 0.30f));
        }
    }
    
    private IEnumerator LerpToPosition(Vector3 targetPosition, float timeToLerp) {
        float timer = timeToLerp;
        while (timer > 0.0f) {
            // The weight is the time left as a fraction of timeToLerp, so each frame the position
            // moves further toward targetPosition as the timer runs down.
            xForm.position = Vector3.Lerp(targetPosition, xForm.position, timer / timeToLerp);
            timer -= Time.deltaTime;
            yield return null;
        }
    }
}
