/*
 * Fires three copies of newBullet one unit above this object: one straight and two turned by -20
 * and +20 degrees of yaw. It fires at most once per reloadTime. Collisions are disabled between
 * each bullet and the shooter's root collider, and between each pair of bullets.
 */
using UnityEngine;

public class ShootBullet : MonoBehaviour {
	
	public Transform newBullet;
	
	public float reloadTime = 0.1f;
	/// <summary>
	/// Starting at -10 lets the first call fire right away.
	/// </summary>
	private float lastShot = -10.0f;
	
	public void FireBullets()
	{
		if(Time.time > reloadTime+lastShot)
		{
			Transform newBullet1 = (Transform)Instantiate(newBullet, transform.position + Vector3.up , transform.rotation);
			Transform newBullet2 = (Transform)Instantiate(newBullet, transform.position + Vector3.up , transform.rotation);
			Transform newBullet3 = (Transform)Instantiate(newBullet, transform.position + Vector3.up , transform.rotation);
			
			newBullet2.Rotate(0,-20,0);
			newBullet3.Rotate(0,20,0);

			Physics.IgnoreCollision(newBullet1.collider, transform.root.collider);
			Physics.IgnoreCollision(newBullet2.collider, transform.root.collider);
			Physics.IgnoreCollision(newBullet3.collider, transform.root.collider);

			Physics.IgnoreCollision(newBullet1.collider, newBullet2.collider);
			Physics.IgnoreCollision(newBullet2.collider, newBullet3.collider);
			Physics.IgnoreCollision(newBullet3.collider, newBullet1.collider);

			lastShot = Time.time;
		}
	}
}
