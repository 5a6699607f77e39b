using UnityEngine;

public class ProjectileCatcherTrigger : MonoBehaviour {

	Transform collisionChild;

	public void OnTriggerEnter (Collider col)
	{
		if (col.CompareTag ("ProjectileWeapon") && col.rigidbody)
		{
			// The projectile now passes through colliders instead of bouncing off them.
			col.isTrigger = true;
			// The projectile must have at least one child, or GetChild(0) throws.
			collisionChild = col.transform.GetChild(0);
			if (collisionChild)
			{
				collisionChild.gameObject.active = false; //turn off the collision check, since this disables trigger, double collision is possible(ie hitting TriggerCatcher twice)
			}
			
		}
	}
}
