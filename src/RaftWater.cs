/*
 * Moves the raft toward each waypoint in order at a constant speed while turning it gradually to
 * face the current one, advancing when it comes within waypointRadius. After the last waypoint it
 * removes the back collider, unparents the players, turns off the bridge end collider and disables
 * itself. Other scripts read the current heading through getRaftDirection.
 */
using UnityEngine;

public class RaftWater : MonoBehaviour
{
	/// <summary>
	/// Raft speed in Unity units
	/// </summary>
	public float		speed				= 2f;
	
	public float		damping				= .1f;
	
	public float		rotationDamping		= .5f;
	
	public float		waypointRadius		= .5f;
	
	public GameObject raftColliderBack;
	
	/// <summary>
	/// The raft waypoints where raft changes onto. 
	/// </summary>
	public Transform[]	waypoints;
	
	public GameObject bridgeEndCollider;
	
	/// <summary>
	/// Unit vector toward the current waypoint, recomputed each Update; the river sentry gun adds
	/// it to the player position when aiming.
	/// </summary>
	Vector3				targetHeading;
	
	int					targetwaypoint;
	
	Transform			xform;
	
	public Vector3 getRaftDirection()
	{
		return targetHeading;
	}
	
	protected void Start ()
	{
		xform = transform;
		
		if ( waypoints.Length <= 0 )
		{
			Debug.Log ("No waypoints on " + name);
			// Disabling here stops Update from indexing an empty array.
			enabled = false;
		}
		
		targetwaypoint = 0;
	}
	
	void Update ()
	{
		targetHeading = waypoints[targetwaypoint].position - xform.position;
		
		targetHeading.Normalize ();
		
		// The heading is unit length, so speed is units per second: speed 2 over a 0.02 s frame
		// moves 0.04 units.
		xform.position += targetHeading * Time.deltaTime * speed;
		
		Quaternion dir = Quaternion.LookRotation(waypoints[targetwaypoint].position - xform.position);
		xform.rotation = Quaternion.Slerp(xform.rotation, dir, Time.deltaTime * rotationDamping);			
		
		// Squared distances avoid a square root: radius 0.5 compares against 0.25.
		if( ( xform.position - waypoints[targetwaypoint].position ).sqrMagnitude <= waypointRadius * waypointRadius )
		{
			targetwaypoint++;
			
			if ( targetwaypoint >= waypoints.Length )
			{
				Destroy(raftColliderBack.gameObject); 
				
				MainController mainController = (MainController) GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
				if (!mainController) 
				{
					Debug.LogError("mainController not initialized in AManager");
				}
				
				// Players ride as children of the raft; clearing the parent leaves them in place
				// once it stops.
				mainController.PlayerOneTransform.parent = null;
			
				if(AManager.instance.SplitScreen || Utils.IsNetworkGame )
				{
					if(mainController.PlayerTwoTransform)
					{
						mainController.PlayerTwoTransform.parent = null;
					}
					else
					{
						Debug.LogError(" mainController.PlayerTwoTransform not initialized in RaftWater");
					}

				}
				
				if(bridgeEndCollider)
				{
					bridgeEndCollider.active = false;
				}
				
				// Disabling stops Update, so the past-the-end index is never used on waypoints.
				enabled = false;
				speed = 0;
			}
		}
	}
	
	// Draw waypoints
	public void OnDrawGizmos ()
	{
		Gizmos.color = Color.red;
		for ( int i = 0; i < waypoints.Length; i++ )
		{
			Vector3 pos = waypoints[i].position;
			if ( i > 0 )
			{
				Vector3 prev = waypoints[i-1].position;
				Gizmos.DrawLine ( prev, pos);
			}
		}
	}
}
