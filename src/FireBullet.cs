using UnityEngine;

/// <summary>
/// Spawns bullets at most once per reloadTime; lastShot starts at -10 so the first shot is never
/// blocked.
/// </summary>
public class FireBullet : MonoBehaviour {

	public float bulletSpeed = 2f;
	public float reloadTime = 0.5f;
	public Transform newBullet;
	 
	 float lastShot = -10;
	
	// we use this function instead of update, because this way we can set the fire
	// rate externally
	public void Fire()
	{
		if(Time.time > reloadTime + lastShot)
		{
 			Transform bulletinstance;
			bulletinstance = (Transform)Instantiate(newBullet, transform.position,transform.rotation);
			// The new bullet ignores the shooter's collider so it doesn't hit it on spawn.
			Physics.IgnoreCollision(bulletinstance.collider, transform.collider);
			lastShot = Time.time;			
		}
	}

	public void Fire (Vector3 shootPosition)
	{
		if(Time.time > reloadTime + lastShot)
		{
 			Transform bulletinstance;
			bulletinstance = (Transform)Instantiate(newBullet, shootPosition, transform.rotation);
			Physics.IgnoreCollision(bulletinstance.collider, transform.collider);
			lastShot = Time.time;			
		}
	}
}
