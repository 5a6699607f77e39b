/*
 * Moves a camera to follow one or two target transforms and also fades the music on its
 * AudioSource. Start reads the game mode: split-screen and network games move the camera in Update
 * and need both Target and TargetSecondary set, while single player moves it in LateUpdate from
 * Target alone. In the two-target modes, StartUpdatingCollidersPositions keeps edge collider
 * transforms placed under the viewport corners, and those placements feed the edge checks that
 * decide whether the camera may move. Every mode clamps the goal z between a back limit derived
 * from the respawn point and frontZConstrain, optionally clamps x, and eases each axis with
 * SmoothDamp through the shared velocity field.
 */
using UnityEngine;
using System.Collections;

public class SimpleFollowCamera : MonoBehaviour
{
	public float distance = 4.8f;
	public float height = 6.5f;
	public float smoothLag = 0.2f;
	public float smoothLagZSplitScreen = 0.3f;
	/// <summary>
	/// Extra z smoothing time used in network games while the second target gates forward movement.
	/// </summary>
	public float smoothLagZWiFi = 1;
	public float smoothLagX = 1f;
	public float maxSpeed = 10f;
	public float frontZConstrain = 5000;
	public float currentFrontRespawnZConstrain = 5000;
	public float leftXConstraint = -60f;
	public float rightXConstraint = 60f;
	public float volumeFadeSpeed = 1;
	public bool horizontalRaycastConstrained = true;
	public float horizontalConstrainBuffer = 4;
	public float colliderBackOffset = -1;
	public Camera GUICamera;
	public float currentRespawnPointZ;
	public bool sideConstrained;
	public bool smoothLagHeight;
	public Transform collidersPlayerFront;
	public Transform collidersPlayerBack;
	public Transform collidersPlayerLeft;
	public Transform collidersPlayerRight;
	public Transform radarPointAlive;
	public Transform radarPointDead;

	private float viewPortCoordsMinLeft = 0.15f;
	private float viewPortCoordsMinRight = 0.85f;
	private float viewPortCoordsMinFront = 0.85f;
	private float viewPortCoordsMinBack = 0.15f;
	private Vector3 cameraWantedDirection = Vector3.forward;
	private Vector3 leftColliderDirection = Vector3.forward;
	private Vector3 rightColliderDirection = Vector3.forward;
	private Quaternion initialCameraRotation;
	private Vector2 targetOneViewportCoords;
	private Vector2 targetTwoViewportCoords;
	public enum Direction {Right, Left, Front, Back};
	private Direction wantedForwardDirection = Direction.Front;
	private float cameraBackConstraintBuffer = 5; // this is the distance behind the player when it spawns that the camera will stop at
	/// <summary>
	/// Carried between frames by SmoothDamp; each component belongs to one axis, so the x, y and z
	/// easing stay independent.
	/// </summary>
	private Vector3 velocity = Vector3.zero;
	private bool splitScreen;
	private bool isWifiNetworkGame;
	private Transform targetTwo;
	private RaycastHit rayHit;
	private Transform targetOne;
	private Vector3 targetPosition;
	private Vector3 cameraPosition;
	private Vector3 newTargetPos;
	private Transform xform;
	private Camera thisCamera;
	private float currentDistance;
	private float currentHeight;
	/// <summary>
	/// Extra z smoothing added to smoothLag, recomputed each frame from how low the targets sit on
	/// screen.
	/// </summary>
	private float smoothLagZSplitScreenAverage;

	/// <summary>
	/// GUICamera must be assigned, or this throws after switching the main camera.
	/// </summary>
	public void SetEnabled (bool value)
	{
		camera.enabled = value;
		GUICamera.enabled = value;
	}

	public float ViewPortCoordsMinLeft {get{return viewPortCoordsMinLeft;}}
	public float ViewPortCoordsMinRight {get{return viewPortCoordsMinRight;}}
	public float ViewPortCoordsMinFront {get{return viewPortCoordsMinFront;}}
	public float ViewPortCoordsMinBack {get{return viewPortCoordsMinBack;}}

	void Awake()
	{
		thisCamera = camera;
		xform = transform;
		// Rest rotation that ShakeCamera restores afterwards.
		initialCameraRotation = xform.rotation;
	}

	void Start ()
	{
		splitScreen = AManager.instance.SplitScreen;
		isWifiNetworkGame = Utils.IsNetworkGame;
		// Seeds the cached values so UpdateCollidersPosition recomputes only after distance or
		// height later change.
		if(splitScreen || isWifiNetworkGame)
		{
			currentDistance = distance;
			currentHeight = height;
		}

		// Outside split-screen the side and back colliders are removed; a network game keeps only
		// the front collider, minus its first child. Destroy is deferred to the end of the frame,
		// so GetChild still works after the parent is queued.
		if(!splitScreen)
		{
			if(!isWifiNetworkGame)
				Destroy(collidersPlayerFront.gameObject);
			Destroy(collidersPlayerFront.GetChild(0).gameObject);
			Destroy(collidersPlayerBack.gameObject);
			Destroy(collidersPlayerLeft.gameObject);
			Destroy(collidersPlayerRight.gameObject);
		}
	}


	/// <summary>
	/// Casts rays through the four viewport corners onto layer 22 within 10000 units and places
	/// collider transforms at edge midpoints, each turned to face along its edge. A missed ray
	/// falls back to the world origin. In a network game only the top corners are cast, so the side
	/// direction fields keep their Vector3.forward defaults.
	/// </summary>
	private void SetCollidersPosition ()
	{
		Vector3 pointFL;
		Vector3 pointFR;
		
		Ray rayFL = thisCamera.ViewportPointToRay (new Vector3 (0, 1, 0));
		RaycastHit hit;
		if (Physics.Raycast (rayFL, out hit, 10000f, 1 << 22))
			pointFL = hit.point;
		else {
			Debug.Log ("pointFL raycast failed");
			pointFL = Vector3.zero;
		}

		Ray rayFR = thisCamera.ViewportPointToRay (new Vector3 (1, 1, 0));
		if (Physics.Raycast (rayFR, out hit, 10000f, 1 << 22))
			pointFR = hit.point;
		else {
			Debug.Log ("pointFR raycast failed");
			pointFR = Vector3.zero;
		}
		if (!isWifiNetworkGame) {
			Vector3 pointBL;
			Vector3 pointBR;
			
			Ray rayBL = thisCamera.ViewportPointToRay (new Vector3 (0, 0, 0));
			if (Physics.Raycast (rayBL, out hit, 10000f, 1 << 22))
				pointBL = hit.point;
			else {
				Debug.Log ("pointBL raycast failed");
				pointBL = Vector3.zero;
			}

			Ray rayBR = thisCamera.ViewportPointToRay(new Vector3(1, 0, 0));
			if (Physics.Raycast (rayBR, out hit, 10000f, 1 << 22))
				pointBR = hit.point;
			else {
				Debug.Log ("pointFR raycast failed");
				pointBR = Vector3.zero;
			}
			// colliderBackOffset shifts the back collider along world z; the default -1 moves it
			// one unit farther back.
			collidersPlayerBack.position = (pointBR + pointBL) / 2 + Vector3.forward * colliderBackOffset;
			collidersPlayerLeft.position = (pointFL + pointBL) / 2;
			collidersPlayerRight.position = (pointFR + pointBR) / 2;
			collidersPlayerLeft.rotation = Quaternion.LookRotation (pointFL - pointBL);
			collidersPlayerRight.rotation = Quaternion.LookRotation (pointFR - pointBR);
			collidersPlayerBack.rotation = Quaternion.LookRotation (pointBR - pointBL);
			// These edge directions feed the cross-product side tests in CameraShouldBeMoving.
			leftColliderDirection = pointFL - pointBL;
			rightColliderDirection = pointFR - pointBR;
		}
		collidersPlayerFront.position = (pointFR + pointFL) / 2;
		collidersPlayerFront.rotation = Quaternion.LookRotation (pointFR - pointFL);

	}

	/// <summary>
	/// Sets pitch only, with zero yaw and roll, and makes it the new rest rotation.
	/// </summary>
	public void ChangeCameraXAngle(float newAngle)
	{
		xform.eulerAngles = new Vector3(newAngle, 0, 0);
		initialCameraRotation = xform.rotation;
	}

	/// <summary>
	/// Runs once per frame forever; each StartUpdatingCollidersPositions call starts another copy.
	/// </summary>
	private IEnumerator UpdateCollidersPosition ()
	{
		SetCollidersPosition ();
		while (true) {
			if (currentDistance != distance || currentHeight != height) {
				currentDistance = distance;
				currentHeight = height;
				initialCameraRotation = xform.rotation;
				SetCollidersPosition ();
			}
			yield return null;
		}
	}

	public void StartUpdatingCollidersPositions()
	{
		StartCoroutine (UpdateCollidersPosition ());
	}


	public Transform Target
	{
		set{targetOne = value;}
	}

	public Transform TargetSecondary
	{
		set{targetTwo = value;}
	}

	/// <summary>
	/// Snaps with no smoothing and clamps z on both sides. Example: target z 100 and distance 4.8
	/// give 95.2, kept within [currentRespawnPointZ, frontZConstrain]. The velocity field is left
	/// as it is.
	/// </summary>
	public void TeleportTo(Vector3 targetPosition)
	{
		newTargetPos = targetPosition - Vector3.forward * distance;
		if(sideConstrained)
			newTargetPos.x = Mathf.Clamp (newTargetPos.x, leftXConstraint, rightXConstraint);
		newTargetPos.z = Mathf.Clamp(newTargetPos.z, currentRespawnPointZ, frontZConstrain);
		newTargetPos.y = targetPosition.y + height;
		xform.position = newTargetPos;
	}

	public void SetCameraZBackConstraint(float respawnPositionZ)
	{
		// Example: respawn z 50 leaves the camera's back limit at 45.
		currentRespawnPointZ = respawnPositionZ - cameraBackConstraintBuffer;
	}

	public void StartMusic()
	{
		audio.Play();
	}

	public void TurnDownVolume(float fadeTime)
	{
		StartCoroutine (TurnDownVolumeCR(fadeTime));
	}
	
	public void TurnUpVolume(float fadeTime)
	{
		StartCoroutine (TurnUpVolumeCR(fadeTime));
	}
	
	/// <summary>
	/// fadeTime is a rate in volume units per second, so 0.5 fades from 1 in about two seconds.
	/// Restoring the old volume after Stop lets the next Play start at full level.
	/// </summary>
	private IEnumerator TurnDownVolumeCR(float fadeTime)
	{
		float audioVolume = audio.volume;
		while (audio.volume > 0)
		{
			audio.volume = audio.volume - Time.deltaTime * fadeTime;
			yield return null;
		}
		audio.Stop();
		audio.volume = audioVolume;
	}
	
	/// <summary>
	/// Rises from 0 back to whatever volume the source had when called.
	/// </summary>
	private IEnumerator TurnUpVolumeCR(float fadeTime)
	{
		float audioVolume = audio.volume;
		audio.volume = 0;
		audio.Play();
		while (audio.volume < audioVolume)
		{
			audio.volume = audio.volume + Time.deltaTime * fadeTime;
			yield return null;
		}
	}

	public void StopMusic()
	{
		audio.Stop ();
	}
 
	/// <summary>
	/// Four jolts of alternating sign, each a random 1 to maxIntensity degrees about three world
	/// axes through the target, 0.05 s apart. RotateAround also moves the camera; only rotation is
	/// reset here, and the follow methods overwrite the position.
	/// </summary>
	private IEnumerator ShakeCamera (float maxIntensity)
	{
		if(targetOne)
		{
			float sign = -1;
			targetPosition = targetOne.position;
			for (int i = 0; i < 4; i++)
			{
				float rotateAngle = Random.Range(1,maxIntensity) * sign;
				sign = sign * -1;
				// do the rotation
				xform.RotateAround(targetPosition, Vector3.up, rotateAngle);
				xform.RotateAround(targetPosition, Vector3.forward, rotateAngle);
				xform.RotateAround(targetPosition, Vector3.right, rotateAngle);
				yield return new WaitForSeconds (0.05f);
			}
			//restart rotation
			xform.rotation = initialCameraRotation;
		}
	}

	/// <summary>
	/// cameraWantedDirection.z below 0 means the goal lies behind the camera. Backward moves need
	/// both targets clear of the top edge, forward moves clear of the bottom edge. The y sign of
	/// the cross product with an edge direction tells which side the move heads toward, and that
	/// side must also be clear.
	/// </summary>
	private bool CameraShouldBeMoving()
	{
		if(cameraWantedDirection.z < 0)
		{
			if (CharactersNotOnEdge(Direction.Front))
			{
				if(Vector3.Cross (cameraWantedDirection, leftColliderDirection).y < 0)
				{
					if(CharactersNotOnEdge(Direction.Left))
						return true;
					else
						return false;
				}
				else if(Vector3.Cross (cameraWantedDirection, rightColliderDirection).y > 0)
				{
					if(CharactersNotOnEdge(Direction.Right))
						return true;
					else
						return false;
				}
				else 
					return true;
			}
			else
				return false;
		}
		else
		{
			if(CharactersNotOnEdge(Direction.Back))
			{
				if(Vector3.Cross (cameraWantedDirection, leftColliderDirection).y > 0)
				{
					if(CharactersNotOnEdge(Direction.Right))
						return true;
					else
						return false;
				}
				else if(Vector3.Cross (cameraWantedDirection, rightColliderDirection).y < 0)
				{
					if(CharactersNotOnEdge(Direction.Left))
						return true;
					else
						return false;
				}
				else if(CharactersNotOnEdge(Direction.Left) && CharactersNotOnEdge(Direction.Right))
					return true;
				else 
					return false;

			}
			else
				return false;	
		}
	}

	/// <summary>
	/// Both targets must be inside the threshold; x is tested for left and right, y for front and
	/// back. Example: either target at x 0.9 fails Right against 0.85.
	/// </summary>
	private bool CharactersNotOnEdge(Direction direction)
	{
		switch(direction)
		{
		case Direction.Right:
			if(targetOneViewportCoords.x < viewPortCoordsMinRight && targetTwoViewportCoords.x < viewPortCoordsMinRight)
				return true;
			break;
		case Direction.Left:
			if(targetOneViewportCoords.x > viewPortCoordsMinLeft && targetTwoViewportCoords.x > viewPortCoordsMinLeft)
				return true;
			break;
		case Direction.Front:
			if(targetOneViewportCoords.y < viewPortCoordsMinFront && targetTwoViewportCoords.y < viewPortCoordsMinFront)
				return true;
			break;
		case Direction.Back:
			if(targetOneViewportCoords.y > viewPortCoordsMinBack && targetTwoViewportCoords.y > viewPortCoordsMinBack)
				return true;
			break;
		}
		return false;
	}

	private void MoveCameraSplitScreen()
	{
		// Two-target modes follow the midpoint of the targets.
		targetPosition = (targetOne.position + targetTwo.position)/2f;
		cameraPosition = xform.position;
		cameraWantedDirection = targetPosition - cameraPosition;
		// Offset from the current position to the goal position (0, height, -distance) from the
		// midpoint.
		cameraWantedDirection = cameraWantedDirection + new Vector3(0,height, -distance);

		// Viewport z is dropped when stored into Vector2.
		targetOneViewportCoords = thisCamera.WorldToViewportPoint(targetOne.position);
		targetTwoViewportCoords = thisCamera.WorldToViewportPoint(targetTwo.position);

		// we don't want the transition to be too abrupt or too fast if the player happens to be too far off, so we are lerping between
		// the desired lerp factor and 0 based on bow far off the player is.
		smoothLagZSplitScreenAverage = Mathf.Lerp(0, smoothLagZSplitScreen, (0.4f - Mathf.Min(targetOneViewportCoords.y, targetTwoViewportCoords.y))/0.3f);

		// Lerp clamps its factor: the lower target at y 0.1 gives factor 1 and the full extra lag,
		// while y 0.4 or higher gives none. When movement is blocked, x and z keep last frame's
		// goal.
		if(CameraShouldBeMoving())
		{
			newTargetPos.x = targetPosition.x;
			newTargetPos.z = targetPosition.z - distance;
		}
		if(sideConstrained)
			newTargetPos.x = Mathf.Clamp (newTargetPos.x, leftXConstraint, rightXConstraint);
		// Only the limit in the direction of travel is applied.
		if(cameraWantedDirection.z > 0)
		{
			if(newTargetPos.z > frontZConstrain)
				newTargetPos.z = frontZConstrain;
		}
		else
		{
			if(newTargetPos.z < currentRespawnPointZ)
				newTargetPos.z = currentRespawnPointZ;
		}

		if(smoothLagHeight)
			newTargetPos.y = Mathf.SmoothDamp(cameraPosition.y, targetPosition.y + height, ref velocity.y, smoothLag, maxSpeed);
		else
			newTargetPos.y = targetPosition.y + height;

		newTargetPos.x = Mathf.SmoothDamp(cameraPosition.x,
		                                  newTargetPos.x, ref velocity.x, smoothLagX, maxSpeed);
		// The z smoothing time is lengthened by the extra lag computed above.
		newTargetPos.z = Mathf.SmoothDamp(cameraPosition.z,
		                                  newTargetPos.z, ref velocity.z, smoothLag + smoothLagZSplitScreenAverage, maxSpeed);
		xform.position = newTargetPos;
	}

	/// <summary>
	/// Follows the first target alone; the second only gates forward movement beyond
	/// currentFrontRespawnZConstrain.
	/// </summary>
	private void MoveCameraWiFi()
	{
		targetPosition = targetOne.position;
		cameraPosition = xform.position;
		cameraWantedDirection = targetPosition - cameraPosition;
		cameraWantedDirection = cameraWantedDirection + new Vector3(0,height, -distance);
		if(cameraWantedDirection.z > 0)
		{
			// Once the goal has passed that point, and it sits more than 0.5 below
			// frontZConstrain, the camera advances only if the second target shows above the
			// bottom threshold and is within 20 units (400 is 20 squared); otherwise the goal z is
			// kept.
			if((currentFrontRespawnZConstrain + 0.5f) < frontZConstrain && newTargetPos.z > currentFrontRespawnZConstrain)
			{
				// With the camera disabled the goal z stays unchanged.
				if(thisCamera.enabled)
				{
					targetTwoViewportCoords = thisCamera.WorldToViewportPoint(targetTwo.position);
					
					// we don't want the transition to be too abrupt or too fast if the player happens to be too far off, so we are lerping between
					// the desired lerp factor and 0 based on bow far off the player is.
					smoothLagZSplitScreenAverage = Mathf.Lerp(0, smoothLagZWiFi, (0.4f - targetTwoViewportCoords.y)/0.3f);
					// Example: smoothLagZWiFi 1 and the second target at viewport y 0.25 give
					// factor 0.5, so 0.5 extra lag.
					if(targetTwoViewportCoords.y > viewPortCoordsMinBack)
					{
						if((targetTwo.position - targetPosition).sqrMagnitude < 400f)
							newTargetPos.z = targetPosition.z - distance;
					}
				}
			}
			else
			{
				// No gating here, so no extra lag either.
				newTargetPos.z = targetPosition.z - distance;
				smoothLagZSplitScreenAverage = 0;
			}
			if(newTargetPos.z > frontZConstrain)
				newTargetPos.z = frontZConstrain;
		}
		else
		{
			newTargetPos.z = targetPosition.z - distance;
			if(newTargetPos.z < currentRespawnPointZ)
				newTargetPos.z = currentRespawnPointZ;
		}
		newTargetPos.x = targetPosition.x;
		if(sideConstrained)
			newTargetPos.x = Mathf.Clamp (newTargetPos.x, leftXConstraint, rightXConstraint);
		
		if(smoothLagHeight)
			newTargetPos.y = Mathf.SmoothDamp(cameraPosition.y, targetPosition.y + height, ref velocity.y, smoothLag, maxSpeed);
		else
			newTargetPos.y = targetPosition.y + height;

		newTargetPos.x = Mathf.SmoothDamp(cameraPosition.x,
		                                  newTargetPos.x, ref velocity.x, smoothLagX, maxSpeed);
		newTargetPos.z = Mathf.SmoothDamp(cameraPosition.z,
		                                  newTargetPos.z, ref velocity.z, smoothLag + smoothLagZSplitScreenAverage, maxSpeed);
		xform.position = newTargetPos;
	}

	/// <summary>
	/// Two-target modes wait until both targets are assigned.
	/// </summary>
	void Update ()
	{
		if(splitScreen)
		{
			if(targetOne && targetTwo)
				MoveCameraSplitScreen();
		}
		else if(isWifiNetworkGame)
		{
			if(targetOne && targetTwo)
				MoveCameraWiFi();
		}
	}

	/// <summary>
	/// No viewport gating here. Example: target z 20, distance 4.8 and camera z 10 give 15.2 - 10
	/// &gt; 0, so Front, and the goal is capped by frontZConstrain.
	/// </summary>
	private void MoveCameraSinglePlayer()
	{

		targetPosition = targetOne.position;
		cameraPosition = xform.position;
		if(targetPosition.z - distance - cameraPosition.z > 0)
		{
			wantedForwardDirection = Direction.Front;
		}
		else
		{
			wantedForwardDirection = Direction.Back;
		}

		newTargetPos = targetPosition - Vector3.forward * distance;

		if(sideConstrained)
			newTargetPos.x = Mathf.Clamp (newTargetPos.x, leftXConstraint, rightXConstraint);

		// Applies the same limits as sideConstrained, so either flag enables the x clamp.
		if(horizontalRaycastConstrained)
			newTargetPos.x = Mathf.Clamp(newTargetPos.x, leftXConstraint, rightXConstraint);

		switch(wantedForwardDirection)
		{
		case Direction.Front:
			if(newTargetPos.z > frontZConstrain)
				newTargetPos.z = frontZConstrain;
			break;
		case Direction.Back:
			if(newTargetPos.z < currentRespawnPointZ)
				newTargetPos.z = currentRespawnPointZ;
			break;
		}

		if(smoothLagHeight)
			newTargetPos.y = Mathf.SmoothDamp(cameraPosition.y, targetPosition.y + height, ref velocity.y, smoothLag, maxSpeed);
		else
			newTargetPos.y = targetPosition.y + height;

		newTargetPos.x = Mathf.SmoothDamp(cameraPosition.x,
		                                  newTargetPos.x, ref velocity.x, smoothLagX, maxSpeed);
		newTargetPos.z = Mathf.SmoothDamp(cameraPosition.z,
		                                  newTargetPos.z, ref velocity.z, smoothLag, maxSpeed);

		xform.position = newTargetPos;
	}

	/// <summary>
	/// LateUpdate runs after all Update calls, so the camera uses the target's position for this
	/// frame.
	/// </summary>
	void LateUpdate ()
	{
		if(!splitScreen && !isWifiNetworkGame && targetOne)
		{
			MoveCameraSinglePlayer();
		}
	}
}
