/*
 * Spawns collisionSoundPrefab at this object when a collision's relative speed exceeds
 * triggerMagnitude, optionally parenting it so it follows the object.
 */
using UnityEngine;

public class OnCollideSound : MonoBehaviour
{
	public GameObject collisionSoundPrefab;
	public float triggerMagnitude = 2;
	public bool attachToMe = true;
	
	void OnCollisionEnter (Collision collision)
	{
		if (collision.relativeVelocity.magnitude > triggerMagnitude) {
			GameObject sound =  (GameObject) Instantiate (collisionSoundPrefab, transform.position, transform.rotation);
			if (attachToMe) {
				sound.transform.parent = transform;
			}
		}	
	}
}
