using UnityEngine;

/// <summary>
/// Barrel-style destructable that flashes when hit, explodes at zero hit points, damages and pushes
/// everything in its radius, then swaps in a wreck.
/// </summary>
[RequireComponent(typeof (SwitchEmissiveColor))]
[RequireComponent(typeof (AudioSource))]

public class ExplosiveObject : BaseDestructable
{
	public float explosionRadius = 3.1f;
	public float explosionPower = 10;
	public float explosionDamage = 100;
	public float explosionTimeout = 2;
	public Transform explosion;
	public GameObject hitExplosionPrefab;
	public float hitPoints = 100;
	public float removeExplosionSecs = 1;
	public float removeHitExplosionSecs = 0.3f;
	public Transform deadReplacement;
	public int scorePoints = 4;
	SwitchEmissiveColor switchEmissiveColor;
	public AudioClip soundHit;
	public AudioClip soundExplode;
	public bool shakeCamera = true;
	LevelStatus levelStateMachine;
	int fireHitCount = 0;
	/// <summary>
	/// The check is "greater than", so the sixth fire hit sets the object on fire and the count
	/// starts over.
	/// </summary>
	int catchFireHitCount = 5;
	AttackerInfo lastAggressor;

	// Use this for initialization
	void Start ()
	{
		Initialize();
		SetActive();
		switchEmissiveColor = (SwitchEmissiveColor) GetComponent (typeof(SwitchEmissiveColor));
		levelStateMachine = (LevelStatus) GameObject.Find ("/Level").GetComponent ("LevelStatus");
		if (!levelStateMachine) {
			Debug.Log ("ExplosiveObject: ERROR! NO LEVEL STATUS SCRIPT FOUND.");
		}
		AManager.instance.AddDamageReceiver();
	}
		
	/// <summary>
	/// Every fire hit does normal damage; only the count decides when the burning effect starts.
	/// </summary>
	void ApplyFireDamage (AttackerInfo ai)
	{
		ApplyDamage (ai);
		fireHitCount ++;
		if (fireHitCount > catchFireHitCount) {
			fireHitCount = 0;
			AManager.instance.SetEnemyOnFire(transform);
		}
	}

	void ApplyDamage (AttackerInfo ai)
	{	
		// hold on to it just in case we need to give score
		lastAggressor = ai;
		
		float damagePoints = ai.Damage;
		// return if already dead
		if (hitPoints <= 0) {
		    return;
		}
		hitPoints -= damagePoints;
		// check if this explosion will blow up the object
		if (hitPoints <= 0) {
			                
			ParticleEmitter fuseSparks = (ParticleEmitter) GetComponentInChildren (typeof(ParticleEmitter));
			if (fuseSparks) {
				fuseSparks.emit = true;
			}
			
			// In a network game the kill goes through KillOnNetwork instead of calling Die here.
			if (Utils.IsNetworkGame) {
				KillOnNetwork();
			} else {
				Die ();
			}
		} else {
			Utils.PlayClipAtPoint (soundHit, transform.position);
			switchEmissiveColor.SwitchEmissiveColorMethod();
			if (hitExplosionPrefab) {
				// Instantiate the hit explosion at the object's position
				GameObject hitExplosionGO = (GameObject)Instantiate (hitExplosionPrefab, transform.position, Quaternion.identity);
				Destroy (hitExplosionGO, removeHitExplosionSecs);
			}
		}
	}

	protected override void Die ()
	{
		// The dead flag makes Die run once, even if it is reached more than once.
		if (!dead) {
			
			dead = true;

			// removes itself from the enemy list
			RemoveFromEnemyList();
			RemoveFromDestructablesList ();

			Utils.PlayClipAtPoint (soundExplode, transform.position);

			if (shakeCamera) {
				if (Camera.main) {
					Camera.main.SendMessage("ShakeCamera", 3.0f,  SendMessageOptions.DontRequireReceiver);	
				}
			}
			
			// Score for destroying this object is only given in arcade mode.
			if (AManager.ArcadeMode) {
				AManager.instance.ScoreAdd(scorePoints, lastAggressor);
			}
			Vector3 position = transform.position;
			// Apply damage in radius 
			Collider[] enemies = Physics.OverlapSphere (transform.position, explosionRadius);
	                
			// First pass for hitting enemies, so they don't hit each other
			foreach (Collider combatant in enemies) {
				// Calculate distance from the explosion position to the closest point on the enemy
				Vector3 closestPoint = combatant.ClosestPointOnBounds (position);
				float distance = Vector3.Distance (closestPoint, position);

				// The hurt amount is highest in the middle (looks better) and decreases towards the borders.
				float hurtAmount = 1 - Mathf.Clamp01 (distance / explosionRadius);
				hurtAmount *= explosionDamage;

				// Give the enemy points of damage
				combatant.SendMessageUpwards ("ApplyDamage", new AttackerInfo(transform, hurtAmount), SendMessageOptions.DontRequireReceiver);
	                
			}
					
			// Second pass for knocking away things/objects
			foreach (Collider touched in enemies) {
				if (touched.rigidbody) {
					// The last argument (3.0) lifts the push point, so objects are thrown upward
					// as well as outward.
					touched.rigidbody.AddExplosionForce (explosionPower, position, explosionRadius, 3.0f);
				}
			}
	                
			// Destroy takes effect at the end of the frame, so the transform and child lookups
			// below still work.
			Destroy (gameObject);
			AManager.instance.KilledDamageReceivers++;

			if (explosion) {
				// Instantiate the explosion at the object's position
				Transform explosionGO = (Transform)Instantiate (explosion, position, Quaternion.identity);
				Destroy (explosionGO.gameObject, removeExplosionSecs);
			}
			// Instantiate a damaged, burned or rusted object
			if (deadReplacement) {
				Instantiate (deadReplacement, position, transform.rotation);
			}

			// stop and detach particle effects
			ParticleEmitter fuseSparks2 = (ParticleEmitter) GetComponentInChildren (typeof(ParticleEmitter));
			if (fuseSparks2) {
				fuseSparks2.emit = false;
				// Unparenting keeps the sparks alive after this object is destroyed.
				fuseSparks2.transform.parent = null;
			}

		}
	}
	
}
