/*
 * Enemy rocket that explodes on its first collision and sends distance-scaled ApplyDamage only to
 * player-layer colliders within explosionRadius. It then places a pooled explosion effect and
 * deactivates itself. If nothing is hit, the timer started in OnEnable calls DestroyNow, which
 * shows the effect without dealing damage.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class RocketEnemyReact : MonoBehaviour {

	private bool exploded = false;
	public float explodeSecs = 1;
	public float explosionRadius = 3.8f;
	public float explosionDamage = 100;
	
	public AudioClip soundExplode;

	private Vector3 transformPosition;
	private Transform xForm;
	
	#region Mono Methods

	void Awake()
	{
		xForm = transform;
	}
	
	IEnumerator DelayExplode (float seconds)
	{
		yield return new WaitForSeconds (seconds);
		DestroyNow ();
	}
	
	void OnEnable () 
	{
		exploded = false;
		// An explodeSecs of -1 or less disables the timer, so the rocket lasts until it collides.
		if (explodeSecs > -1)
		{
			StartCoroutine(DelayExplode (explodeSecs));
		}
		// Orientation resets on every enable, and the explosion effect later copies this rotation.
		xForm.rotation = Quaternion.identity;
	}
	
	void OnCollisionEnter (Collision collision)
	{
		transformPosition = xForm.position;
		
		Utils.PlayClipAtPoint(soundExplode, transformPosition);
		
		//find nearby colliders, between explode radius
		Collider[] checkColliders = Physics.OverlapSphere(transformPosition, explosionRadius);
		
		//test each nearby collider
		foreach (Collider col in checkColliders)
		{
			if (col.gameObject.layer == Cnst.LAYER_PLAYER) // PlayerCharacter
			{
				Vector3 positionOnBoundingBox = col.ClosestPointOnBounds(transformPosition);
				
				float distanceFromBoundingBox = Vector3.Distance(positionOnBoundingBox, transformPosition);
				// Damage is full at distance 0 from the bounds and falls linearly to 0 at
				// explosionRadius. For example, 0.95 out of 3.8 gives 0.75 × 100 = 75.
				float distanceNormalized = 1 - Mathf.Clamp01(distanceFromBoundingBox / explosionRadius);
				distanceNormalized *= explosionDamage;
				
				col.SendMessage ("ApplyDamage", new AttackerInfo(transform, distanceNormalized),
				                 SendMessageOptions.DontRequireReceiver);
			}
		}
		
		//explode rocket
		Transform newXform = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionRocket);
		if (newXform)
		{
			newXform.position = transformPosition;
			newXform.rotation = xForm.rotation;
			newXform.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
		// Deactivating the object below also stops its coroutines, so the pending DelayExplode
		// never fires after a hit.
		exploded = true;

		//turn off this object
		gameObject.SetActiveRecursively(false);
	}
	#endregion
	
	void DestroyNow () {
		
		// Skips the effect when a collision has already produced one.
		if (!exploded)
		{
			Utils.PlayClipAtPoint(soundExplode, xForm.position);

			Transform newXform = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionRocket);
			if (newXform)
			{
				newXform.position = xForm.position;
				newXform.rotation = xForm.rotation;
				newXform.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
			}
		}
		gameObject.SetActiveRecursively(false);
	}
}
