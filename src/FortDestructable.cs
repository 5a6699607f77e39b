/*
 * Tracks a fort's hit points on the shared boss health bar and, when they run out, destroys the
 * fort and its walls, pushes and kills both bomber rigidbodies, adds score and an extra kill, and
 * activates a replacement. Start must run before ApplyDamage because it fetches the health bar
 * from AManager; the first hit then shows and resets the bar and records the starting hit points.
 * In network games the death goes through KillOnNetwork instead of calling Die directly.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof (AudioSource))]
public class FortDestructable : BaseDestructable
{
	public float hitPoints = 100;
	public float removeExplosionSecs = 1;
	public Transform FortWalls;
	public Transform explosion;
	public Transform deadReplacement;
	public int scorePoints = 3;
	public Rigidbody EnemyBomber1;
	public Rigidbody EnemyBomber2;
	public float bombersThrowMultiplier =3;
	public AudioClip soundHit;
	public AudioClip soundExplode;
	BottleHealth healthBar;
	bool healthBarNotActivated = true;
	Color originalColor;
	float totalHealth;
	LevelStatus levelStateMachine;
	AttackerInfo lastAggressor;
	int fireHitCount = 0;
	int catchFireHitCount = 5;

	// Use this for initialization
	void Start ()
	{
		Initialize ();
		SetActive();
		originalColor = renderer.material.GetColor ("_Color");
		levelStateMachine = (LevelStatus) GameObject.Find ("/Level").GetComponent ("LevelStatus");
		if (!levelStateMachine) {
			Debug.Log ("DamageReceiver: ERROR! NO LEVEL STATUS SCRIPT FOUND.");
		}
		AManager.instance.AddDamageReceiver ();
		if (healthBar == null) {
			healthBar = AManager.instance.BossBottleHealth;	
		}
	    if (!healthBar) {
	    	Debug.LogError("healthBar not set right on Boss");
		}
	}
	
	IEnumerator SwitchColorDamage()
	{
		renderer.material.SetColor("_Color", Color.red);
		yield return new WaitForSeconds (0.1f);
		renderer.material.SetColor("_Color", originalColor);
	}	
	
	void ApplyDamage (AttackerInfo ai)
	{
		// Runs once, on the first hit; totalHealth captured here is the divisor for the bar
		// fraction, so any change to hitPoints before the first hit becomes the full-bar value.
		if (healthBarNotActivated) {
			healthBarNotActivated = false;
			healthBar.renderer.enabled = true;
			healthBar.ResetHealthBar();
			totalHealth = hitPoints;
		}
		// hold on to it just in case we need to give score
		lastAggressor = ai;
		
		float damagePoints = ai.Damage;
		// return if already dead
		if (hitPoints <= 0) {
		    // Hits after death still reach this point, updating only lastAggressor.
		    return;
		}
		hitPoints -= damagePoints;
		// Fraction of starting health left: 100 total after 30 damage gives 0.7; the killing hit
		// can push it below zero.
		healthBar.UpdateHealthBar(hitPoints / totalHealth);
		if (hitPoints <= 0) {			
			if (Utils.IsNetworkGame) {
				KillOnNetwork();
			} else {
				Die ();
			}
		} else {
			if (soundHit) {
				Utils.PlaySoundClip (this.audio, soundHit);
			}
			StartCoroutine (SwitchColorDamage ());
		}
	}

	void ApplyFireDamage (AttackerInfo ai)
	{
		ApplyDamage (ai);
		fireHitCount ++;
		// Every sixth fire hit sets the fort on fire, since the counter must exceed 5 before it
		// resets to 0.
		if (fireHitCount > catchFireHitCount) {
			fireHitCount = 0;
			AManager.instance.SetEnemyOnFire(transform);
		}
	}

	protected override void Die ()
	{
		// The dead flag keeps the death sequence to a single run even if Die is reached again.
		if (!dead) {
			
			dead = true;
	
			// removes itself from the enemy list
			RemoveFromEnemyList();
			RemoveFromDestructablesList ();
			
			Vector3 position = transform.position;

			healthBar.HideHealthBar();
			if (Camera.main) {
				Camera.main.SendMessage("ShakeCamera", 5.0f,  SendMessageOptions.DontRequireReceiver);	
			}
		

			if (EnemyBomber1) {
				// Each bomber gets an instant velocity change along the fort's local down axis
				// scaled by bombersThrowMultiplier, then 30000 damage by message.
				EnemyBomber1.AddForceAtPosition (transform.TransformDirection (
					Vector3.down * bombersThrowMultiplier), position, ForceMode.VelocityChange);
				// kill him
				EnemyBomber1.SendMessage("ApplyDamage", new AttackerInfo(transform, 30000), SendMessageOptions.DontRequireReceiver);
			}
			if (EnemyBomber2) {
				EnemyBomber2.AddForceAtPosition (transform.TransformDirection (
					Vector3.down * bombersThrowMultiplier), position, ForceMode.VelocityChange);
				// kill him
				EnemyBomber2.SendMessage("ApplyDamage", new AttackerInfo(transform, 30000), SendMessageOptions.DontRequireReceiver);	
			}
			
			if (soundExplode) {
				Utils.PlayClipAtPoint (soundExplode, position);
			}
			
			// Score is added in every mode here, using the attacker from the last ApplyDamage
			// call.
			AManager.instance.ScoreAdd(scorePoints, lastAggressor);
				
			// extra kill (enemy bombers are in the array)
			levelStateMachine.AddKilledDamageReceiver ();
			
			// destroy walls
			Destroy (FortWalls.gameObject);
			
			// destroy yourself
			Destroy (gameObject);

			// Uses the position saved before Destroy; Unity defers the destruction to the end of
			// the frame, so the steps below still run.
			if (explosion) {
				// Instantiate the explosion at the fort's position
				Transform explosionGO = (Transform)Instantiate (explosion, position, Quaternion.identity);
				Destroy (explosionGO.gameObject, removeExplosionSecs);
			}
			
			Utils.PostAchievement (Utils.Achievement.Juggernaut);
			
			// Activate a damaged, burned or rusted object
			if (deadReplacement) {
				// The replacement is an existing scene object that is switched on, not
				// instantiated.
				deadReplacement.gameObject.active = true;
            }
			
		}
	}
	
}
