/*
 * Drops an object under gravity through its CharacterController; Bounce replaces the velocity, and
 * once y falls below yOffset the component disables itself.
 */
using UnityEngine;

public class DroppableMover : MonoBehaviour {
	
	CharacterController enemyController;
	public float gravity = 10;
	Vector3 velocity = Vector3.zero;
	public float yOffset = 0.2f;
    
	void Start()
	{
        enemyController = (CharacterController)GetComponent("CharacterController");
	}

	public void Bounce(Vector3 force)
	{
        velocity = force;
    }    
    
	void Update(){
    
        // Add gravity
        velocity.y -= gravity * Time.deltaTime;
    
        // Apply gravity
        Vector3 motion = velocity;
        motion *= Time.deltaTime;
       
        // Checked after gravity is added but before moving, so the frame that crosses yOffset
        // applies no motion.
        if (transform.position.y < yOffset)
        {
            enabled = false;
            return; 
        }

        // Move the controller
        enemyController.Move(motion);
	}

}
