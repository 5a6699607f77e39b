using UnityEngine;

/// <summary>
/// Excavator that drives a fixed waypoint route and cannot be destroyed because Die does nothing.
/// </summary>
public class ExcavatorCanyon : BaseDestructable
{
	public AudioClip	soundEngineMove, soundEngineStart;

	public Transform	excavatorTracks;
	public Transform	roadBlocksExplode1, roadBlocksExplode2;
	public Transform[]	waypoints;
	public Collider		invisibleWallBeforeCanyon;


	public float		moveSpeed = 4.1f;
	public float		tracksSpeedMultiplier = -0.1f;
	public float		damping = 0.1f; 
	public float		rotationDamping = 2.0f;
	public float		waypointRadius = 1.0f; // Radius in which it checks if it has reached the waypoint

	Vector3				targetHeading = Vector3.zero;
	int					targetwaypoint;
	Transform			xform;
	CharacterController excavatorController;


	void Awake()
	{
		excavatorController = (CharacterController)GetComponent( "CharacterController" );
	}

	override protected void Die()
	{
	}


	// Use this for initialization
	void Start()
	{
		Utils.PlayLoopingSound(audio, soundEngineMove);

		xform = transform;
		// Problems with the waypoint settings?
		if (waypoints.Length <= 0)
		{
			Debug.Log("No waypoints on " + name);
			enabled = false;
		}
		targetwaypoint = 0;
		if (invisibleWallBeforeCanyon.gameObject.active)
		{
			// Lets the excavator pass through the invisible wall that still blocks players.
			Physics.IgnoreCollision(invisibleWallBeforeCanyon, excavatorController.collider);
		}
	}


	public void PlaySoundEngineStart()
	{
		Utils.StopLoopingSound(audio, soundEngineMove);
		Utils.PlaySoundClip(audio, soundEngineStart);
	}


	void Update()
	{
		excavatorTracks.renderer.material.SetTextureOffset ("_MainTex", new Vector2(0, Time.time*tracksSpeedMultiplier*moveSpeed));

		// The last waypoint is not steered toward; the excavator keeps its previous heading until
		// it comes within range of it.
		if(targetwaypoint < waypoints.Length - 1)
		{
			// Look at the next waypoint
			targetHeading = waypoints[targetwaypoint].position - xform.position;
			targetHeading.Normalize();
			excavatorController.Move(targetHeading * moveSpeed * Time.deltaTime);
			Quaternion targetRotation = Quaternion.LookRotation(waypoints[targetwaypoint].position - xform.position);
			xform.rotation = Quaternion.Slerp(xform.rotation, targetRotation, Time.deltaTime * rotationDamping);

		} // if got wanted waypoint
		else
		{
			// move forward, dont look back
			excavatorController.Move(targetHeading * moveSpeed * Time.deltaTime);
		} // else keep going forward

		// Check if reached a waypoint -> switch to next one
		if ((xform.position - waypoints[targetwaypoint].position).sqrMagnitude <= waypointRadius * waypointRadius)
		{
			// switch to next waypoint
			targetwaypoint++;

			if (targetwaypoint >= waypoints.Length)
			{
				enabled = false;
				moveSpeed = 0;
			} // if last waypoint
			else
			if (targetwaypoint == 2)
			{
				StartLerpingOnNetwork();
				// blow up road blocks
				AttackerInfo ai = new AttackerInfo(transform, 5000);

				if (roadBlocksExplode1)
					roadBlocksExplode1.SendMessage("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);

				if (roadBlocksExplode2)
					roadBlocksExplode2.SendMessage("ApplyDamage", ai, SendMessageOptions.DontRequireReceiver);
			} // if activate road blocks
			else
			if (targetwaypoint == 12) // speedup on hard difficulty for stuck spot. "it doesn't pass"
			{
				if (AManager.HardDifficulty)
					moveSpeed+=0.3f;
			} // if (hard diff)
		} // if close to current waypoint
	} // Update()


	// Draw the lines between the waypoints inside the editor
	public void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		for (int i = 0; i < waypoints.Length; i++)
		{
			Vector3 pos = waypoints[i].position;
			if (i > 0)
			{
				Vector3 prev = waypoints[i - 1].position;
				Gizmos.DrawLine(prev, pos);
			} // if not first waypoint
		} // for all waypoints
	} // OnDrawGizmos()
}
