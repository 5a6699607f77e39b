/*
 * Moves a player who enters this trigger, either to the position of the trigger's first child or
 * to a point found by casting a ray from the main camera through a spot near one edge of the
 * screen. Awake copies the edge offset for the chosen mode from the camera's follow script once,
 * and OnTriggerEnter uses it to build the viewport ray and place the player where that ray hits.
 */
using UnityEngine;


public class TeleportPlayerTrigger : MonoBehaviour {

	/// <summary>
	/// Front and Back keep the player's horizontal viewport position and replace the vertical one
	/// with the offset; Left and Right keep the vertical one and replace the horizontal.
	/// </summary>
	public enum TeleportTriggerType
	{
		TeleportCameraFront,
		TeleportCameraBack,
		TeleportCameraLeft,
		TeleportCameraRight,
		TeleportToChildPosition
	}

	/******************************  public variables  ******************************/

	public TeleportTriggerType teleportTriggerType = TeleportTriggerType.TeleportToChildPosition;

	/******************************  private variables  ******************************/

	private float sideOffsetInViewPortCoords = 0.1f;

	/******************************  private methods  ******************************/

	void Awake()
	{
		// Retrieve the viewport coords
		switch(teleportTriggerType)
		{
			// TeleportToChildPosition has no case here and keeps the 0.1 default, which that mode
			// never reads.
			case TeleportTriggerType.TeleportCameraBack:
				sideOffsetInViewPortCoords = Camera.main.GetComponent<SimpleFollowCamera>().ViewPortCoordsMinBack;				
				break;
			case TeleportTriggerType.TeleportCameraFront:
				sideOffsetInViewPortCoords = Camera.main.GetComponent<SimpleFollowCamera>().ViewPortCoordsMinFront;
				break;
			case TeleportTriggerType.TeleportCameraLeft:
				sideOffsetInViewPortCoords = Camera.main.GetComponent<SimpleFollowCamera>().ViewPortCoordsMinLeft;
				break;
			case TeleportTriggerType.TeleportCameraRight:
				sideOffsetInViewPortCoords = Camera.main.GetComponent<SimpleFollowCamera>().ViewPortCoordsMinRight;
				break;
		}
	}

	public void OnTriggerEnter (Collider col)
	{	
		// Any collider that is not on the player layer is ignored.
		if(col.gameObject.layer == Cnst.LAYER_PLAYER)
		{	
			switch(teleportTriggerType)
			{
				// The trigger needs at least one child for GetChild(0); the message goes to the
				// entering collider's object and is dropped if nothing there handles TeleportTo.
				case TeleportTriggerType.TeleportToChildPosition:
					// Tell the player he can teleport to the children position
					col.SendMessage("TeleportTo", this.transform.GetChild(0).position, SendMessageOptions.DontRequireReceiver);
					break;
				case TeleportTriggerType.TeleportCameraBack:
					// Nothing happens when no camera is tagged as main.
					if(Camera.main)
					{
						Ray ray;
						RaycastHit hit;
						Vector3 pos = Camera.main.WorldToViewportPoint(col.transform.position);
						// Example: a player at viewport (0.7, 0.4) with an offset of 0.05 gives a
						// ray through (0.7, 0.05), at the same horizontal screen position close to
						// the bottom edge.
						ray = Camera.main.ViewportPointToRay(new Vector3(pos.x, sideOffsetInViewPortCoords, 0));
						// The mask 1 << 22 limits hits to layer 22 within 10000 units; the player
						// takes the hit's x and z at height 0, and stays put if nothing is hit.
						if (Physics.Raycast(ray, out hit, 10000f, 1 << 22)) 
							col.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
						else
							Debug.Log("Tried to teleport the player when he entered the trigger, but failed");
					}
					break;
				case TeleportTriggerType.TeleportCameraFront:
					if(Camera.main)
					{
						Ray ray;
						RaycastHit hit;
						Vector3 pos = Camera.main.WorldToViewportPoint(col.transform.position);
						ray = Camera.main.ViewportPointToRay(new Vector3(pos.x, sideOffsetInViewPortCoords, 0));
						if (Physics.Raycast(ray, out hit, 10000f, 1 << 22)) 
							col.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
						else
							Debug.Log("Tried to teleport the player when he entered the trigger, but failed");
					}
					break;
				case TeleportTriggerType.TeleportCameraLeft:
					if(Camera.main)
					{
						Ray ray;
						RaycastHit hit;
						Vector3 pos = Camera.main.WorldToViewportPoint(col.transform.position);
						// The ray passes through the offset's horizontal position at the player's
						// own height on screen.
						ray = Camera.main.ViewportPointToRay(new Vector3(sideOffsetInViewPortCoords, pos.y, 0));
						if (Physics.Raycast(ray, out hit, 10000f, 1 << 22)) 
							col.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
						else
							Debug.Log("Tried to teleport the player when he entered the trigger, but failed");
					}
					break;
				case TeleportTriggerType.TeleportCameraRight:
					if(Camera.main)
					{
						Ray ray;
						RaycastHit hit;
						Vector3 pos = Camera.main.WorldToViewportPoint(col.transform.position);
						ray = Camera.main.ViewportPointToRay(new Vector3(sideOffsetInViewPortCoords, pos.y, 0));
						if (Physics.Raycast(ray, out hit, 10000f, 1 << 22)) 
							col.transform.position = new Vector3(hit.point.x, 0, hit.point.z);
						else
							Debug.Log("Tried to teleport the player when he entered the trigger, but failed");
					}
					break;
			}
		}
	}
}
