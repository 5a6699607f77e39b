using UnityEngine;

/// <summary>
/// Moves a dropped item by its own velocity and gravity each frame, and stops it at the first
/// collisionMask surface on its path.
/// </summary>
public class PowerUpDrop : MonoBehaviour
{
	public LayerMask collisionMask;
	public float gravity = 10f;

	private Vector3 position;
	private Vector3 moveThisFrame;
	private float distanceThisFrame;

	private Vector3 velocity = Vector3.zero;

	public void Bounce(Vector3 force)
	{
		position = this.transform.position;
		this.velocity = force;
	}

	private void Update ()
	{
		//Apply gravity
		velocity.y -= gravity * Time.deltaTime;
		
		//Move object according to the velocity
		moveThisFrame = velocity * Time.deltaTime;

		//Calcluate the distance that's going to be moved this frame
		distanceThisFrame = moveThisFrame.magnitude;
		
		//Check for collisions
		if (Physics.Raycast(position, moveThisFrame, distanceThisFrame, collisionMask))
		{
			enabled = false;
		}		
		else
		{
			position += moveThisFrame;
			// The 0.15 lift is only visual; the raycast keeps using the unlifted position, so the
			// lift never builds up.
			transform.position = new Vector3(position.x, position.y + 0.15f, position.z);
		}
	}
}
