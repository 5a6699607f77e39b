using UnityEngine;

/// <summary>
/// Drives along its own waypoints by direct position changes, ignoring collisions, then hands
/// control to the ExcavatorCanyon behaviour.
/// </summary>
public class ExcavatorWaypoints : MonoBehaviour
{
	public Transform[]		waypoints;  
	public ExcavatorCanyon	excavatorCanyonBehaviour;
		
	public float			damping = 0.1f; 
	public float			rotationDamping = 2.0f;
	public float			speed = 4.1f;	   
	public float			waypointRadius = 1.0f; // Radius in which it checks if it has reached the waypoint
	
	Vector3					targetHeading = Vector3.zero; 
	int						targetwaypoint;
	Transform				xform;


	// Use this for initialization
	protected void Start()
	{
		xform = transform;
		// Problems with the waypoint settings?
		if (waypoints.Length <= 0)
		{
			Debug.Log("No waypoints on " + name);
			enabled = false;
		}
		targetwaypoint = 0;
	} // Start()
	
	
	void Update()
	{
		// the destination we are heading towards
		targetHeading = waypoints[targetwaypoint].position - xform.position;
		targetHeading.Normalize(); // head towards destination

		// move forward
		xform.position += targetHeading * Time.deltaTime * speed;
	 
		// Look at the next waypoint
		Quaternion targetRotation = Quaternion.LookRotation(waypoints[targetwaypoint].position - xform.position);
		xform.rotation = Quaternion.Slerp(xform.rotation, 
		                            targetRotation,
		                            Time.deltaTime * rotationDamping);
		
		// Check if reached a waypoint -> switch to next one
		if ((xform.position - waypoints[targetwaypoint].position).sqrMagnitude <= waypointRadius * waypointRadius)
		{
			// switch to next waypoint
			targetwaypoint++;

			if (targetwaypoint >= waypoints.Length)
			{
				// Handoff: canyon driving only starts once this route is finished.
				excavatorCanyonBehaviour.enabled = true;
				enabled = false;
				// totally STOP moving... (since speed is changeable)
				speed = 0;
			} // if last waypoint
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
