/*
 * Acts as a destructible target that shows the boss health bar and loses hit points through
 * AddDamage. When the hit points reach zero, it stops the timer, plays an explosion and sends
 * falloff damage to every collider within 6 units.
 */
using UnityEngine;

public class SandbagCenter : MonoBehaviour
{
	public AudioClip		soundHit, soundExplode;
	public float			hitPoints = 1000;
	float					totalHealth;
	BottleHealth			healthBar;
	public Transform		explosionPrefab;

	bool dead = false;
	public Timer timerGUI;

	void Start()
	{
		totalHealth = hitPoints;
		if( healthBar == null ) { healthBar = AManager.instance.BossBottleHealth; }
		if( !healthBar ) Debug.LogError( "healthBar not set right on Boss" );

		healthBar.gameObject.active = true;
		healthBar.ResetHealthBar();
	} // Start()


	public void AddDamage(float damage)
	{
		// The dead flag makes the explosion run once; later calls do nothing.
		if (!dead)
		{
			Utils.PlaySoundClip(audio, soundHit);
			hitPoints -= damage;
			healthBar.UpdateHealthBar(hitPoints / totalHealth);

			if (!dead && (hitPoints <= 0))
			{
				Vector3 position = transform.position;
				healthBar.gameObject.active = false;
				dead = true;

				timerGUI.StopTimer();

				Utils.PlayClipAtPoint(soundExplode, position);
				if (explosionPrefab)
				{
					Transform explosionEffect = (Transform)Instantiate(explosionPrefab, position, Quaternion.identity);
					Destroy(explosionEffect.gameObject, 3.0f);
				}

				Collider[] colliders = Physics.OverlapSphere(position, 6.0f);
				foreach (Collider hit in colliders)
				{
					Vector3 closestPoint = hit.ClosestPointOnBounds(position);
					float distance = Vector3.Distance(closestPoint, position);
					// Damage falls off linearly with distance to the collider's bounds. A collider
					// 3 units away gets 0.5 × 50000 = 25000.
					float damagePercent = 1.0f - Mathf.Clamp01(distance / 6.0f);

					damage = damagePercent * 50000.0f;
					hit.SendMessage("ApplyDamage", new AttackerInfo (transform, damage), SendMessageOptions.DontRequireReceiver);
				} // for each sphere collider
			} // if boss has died
		} // if not dead
	} // AddDamage()
}
