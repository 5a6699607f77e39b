/*
 * Sticky explosive that follows a parent transform and explodes at the first of three triggers:
 * the fuse started by Explode, the parent being destroyed, or an ApplyDamage message. The shared
 * exploded flag lets only the first trigger run StartExplosion. The blast sends distance-scaled
 * ApplyDamage to nearby colliders, skipping the player layer and its own collider. It then places
 * a pooled explosion effect and deactivates the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class ArrowStickyReact : MonoBehaviour {

	private bool exploded = false;
	public float stickyExplosionSecs = 1;
	public float explosionRadius = 3.8f;
	/// <summary>
	/// If the explosion is triggered before Explode has run, this initial 100 is the damage used.
	/// </summary>
	private float explosionDamage = 100; //set using explosionDamageParam from Explode()

	public AudioClip soundExplode;
	public AudioClip soundFuse;
	
	private Vector3 transformPosition;
	private Transform xForm;
	
	private Transform arrowShooter;

	private AttackerInfo attackerInfo;
	
	#region Mono Methods
	void Awake()
	{
		xForm = transform;
		// One AttackerInfo is kept, and its Damage and Transform are rewritten before each
		// target's message.
		attackerInfo = new AttackerInfo(xForm);
	}
	#endregion
	
	//arrowShooter has to be set using <ArrowSticky>.arrowStickyReact.ArrowShooter = transform;
	public Transform ArrowShooter
	{
		set
		{
			arrowShooter = value;
		}
	}

	#region Public Methods
	public void SetParent(Transform parentObjectTransform)
	{
		StartCoroutine(SetParentCR(parentObjectTransform));
	}
	
	IEnumerator SetParentCR(Transform parentObjectTransform)
	{
		exploded = false;
		// The offset is taken once, so position but not rotation is followed. With the parent at
		// (5,0,0) and the arrow at (4,1,0), the offset is (1,-1,0); when the parent moves to
		// (8,0,0), the arrow goes to (7,1,0).
		Vector3 positionOffset = parentObjectTransform.position - xForm.position;
		// A destroyed parent converts to false, which ends the loop and sets off the explosion
		// below.
		while (!exploded && parentObjectTransform)
		{
			xForm.position = parentObjectTransform.position - positionOffset;
			yield return null;
		}

		if (!exploded)
		{
			StartExplosion ();
		}

	}
	
	public void Explode(float explosionDamageParam)
	{
		StartCoroutine(ExplodeCR(explosionDamageParam));
	}
	
	IEnumerator ExplodeCR(float explosionDamageParam)
	{
		explosionDamage = explosionDamageParam;
		exploded = false;
		Utils.PlaySoundClip(audio, soundFuse);
		yield return new WaitForSeconds(stickyExplosionSecs);

		if (!exploded)
		{
			StartExplosion ();
		}
	}
	
	void ApplyDamage(AttackerInfo ai)
	{
		if (!exploded)
		{
			StartExplosion ();
		}
	}

	void StartExplosion()
	{
		exploded = true;
		transformPosition = xForm.position;
		Utils.PlayClipAtPoint(soundExplode, transformPosition);
		Collider[] checkColliders = Physics.OverlapSphere(transformPosition, explosionRadius);
		
		foreach (Collider col in checkColliders)
		{
			if (col.gameObject.layer != Cnst.LAYER_PLAYER && col != collider) // not layer 12 PlayerCharacter
			{
				Vector3 positionOnBoundingBox = col.ClosestPointOnBounds(transformPosition);
				
				float distanceFromBoundingBox = Vector3.Distance(positionOnBoundingBox, transformPosition);
				// Distance is measured to the collider's bounds. With radius 3.8 and distance 1.9,
				// the factor is 0.5, so 100 damage gives 50; inside the bounds it is full damage,
				// and at 3.8 or more it is 0.
				float distanceNormalized = 1 - Mathf.Clamp01(distanceFromBoundingBox / explosionRadius);
				distanceNormalized *= explosionDamage;
				
				attackerInfo.Damage = distanceNormalized;
				if (arrowShooter)
				{
					attackerInfo.Transform = arrowShooter; //shows shooter weapon blood
				}
				else
				{
					attackerInfo.Transform = xForm; //itself - ie shows up where the explosion is
				}
				
				col.SendMessage ("ApplyDamage", attackerInfo, SendMessageOptions.DontRequireReceiver);
			}
		}

		//start explosion effect through poolmanager
		arrowShooter = null;
		Transform newXform = AManager.instance.GetPoolObject(AManager.PoolObjectType.ExplosionRocket);
		if (newXform)
		{
			newXform.position = transformPosition;
			newXform.rotation = xForm.rotation;
			newXform.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}

		//disable itself
		gameObject.SetActiveRecursively(false);
	}
	#endregion
}
