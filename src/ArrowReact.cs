using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]

public class ArrowReact : MonoBehaviour {
	
	/******************************  public variables  ******************************/
	
	//This arrow type
	public GrenadeReact.GrenadeType arrowType = GrenadeReact.GrenadeType.ArrowL1;
	
	//Number of seconds till explosion
	public float explodeSecs = 1.0f;
	
	//radius (meters) of area damage
	public float explosionRadius = 3.8f;
	
	//What amount of damage do we do?
	public float explosionDamage = 100;

	public AudioClip soundExplode;

	/******************************  private variables  ******************************/
	
	//Cached rootObject / transform attribute
	private Transform xForm;

	//Did we explode? Lock variable
	private bool exploded;

	/******************************  public variables  ******************************/

	public Transform arrowShooter;

	/******************************  private methods  ******************************/

	void Awake()
	{
		xForm = transform;
		
		// Arrow levels 1 and 2 replace the inspector damage here; other types keep the serialized
		// value.
		switch(arrowType)
		{
			case GrenadeReact.GrenadeType.ArrowL1:
				explosionDamage = DamageTable.DAMAGE_STICKY_BOW_L1;
				break;
			case GrenadeReact.GrenadeType.ArrowL2:
				explosionDamage = DamageTable.DAMAGE_STICKY_BOW_L2;
				break;
		}
	}
	
	/**
	 * Coroutine that delays the destroy explosion for x seconds
	 */
	IEnumerator DelayExplode(float seconds)
	{
		// After the delay, DestroyNow does nothing if a hit already happened.
		yield return new WaitForSeconds(seconds);
		
		DestroyNow();
	}

	/// <summary>
	/// Runs each time the pooled arrow is reactivated, so the lock resets and the timer restarts;
	/// explodeSecs of -1 or less starts no timer.
	/// </summary>
	void OnEnable()
	{
		exploded = false;

		//Delay explosion??
		if(explodeSecs > -1)
		 	StartCoroutine(DelayExplode(explodeSecs));
	}

	/**
	 * Gets called by unity.
	 * Replaces the arrow with a sticky arrow from the pool that explodes
	 */
	void OnCollisionEnter(Collision collision)
	{	
		// Set first so a pending DelayExplode does nothing once the arrow has hit.
		exploded = true;
	
		Utils.PlayClipAtPoint(soundExplode, xForm.position);
	
		// If the pool returns null, the sound still plays and this arrow is still deactivated, but
		// no explosion follows.
		Transform arrowStickyObj = AManager.instance.GetPoolObject(AManager.PoolObjectType.StickyArrow);
		
		//Instantiate normal explosion
		if (arrowStickyObj != null) 
		{
			arrowStickyObj.position = xForm.position;
			arrowStickyObj.rotation = xForm.rotation;

			// Re-Activate the gameObject
			arrowStickyObj.gameObject.SetActiveRecursively(true);

			ArrowStickyReact stickyReact = (ArrowStickyReact) arrowStickyObj.GetComponent(typeof(ArrowStickyReact));

			if (stickyReact)
			{
				// Setup the arrow shooter
				if(arrowShooter)
					stickyReact.ArrowShooter = arrowShooter;

				// Only attach if we hit an enemy
				if(collision.gameObject.layer == Cnst.LAYER_ENEMIES)
					stickyReact.SetParent(collision.transform);

				stickyReact.Explode(explosionDamage);
			}
		}
		
		// Kill original object (deactivate==kill because pool was used)
		this.gameObject.SetActiveRecursively(false);
	}
	
	 /**
      * Function to destroy rigidbody
      */
	void DestroyNow()
	{	
		//Exploded already? We don't need to do anything (explosion has been performed because we collidet with some enemy)
		//We just return
		if(exploded) return;
		
		//Add down force to destroy the object now
		rigidbody.AddForce(Vector3.down*5, ForceMode.Impulse);
	}
}
