using UnityEngine;
using System.Collections;

/// <summary>
/// Gives the player the excavator hit (damage plus a forward shove) and lets it smash "Destroyable"
/// colliders while that shove lasts.
/// </summary>
public class PlayerHitRocks : MonoBehaviour 
{
	#region Variables
	public GameObject debrisParticlesPrefab;
	public AudioClip destroySound;
	public AudioClip excavatorHitSound;
	public bool achievementWasHitByExcavator = false;
	
	private bool hitByExcavator = false;
	private CharacterController characterController;
	private PlayerController playerController;
	private Transform excavatorCup;
	public float removeExplosionSecs = 1.0f, jumpHitSpeed = 12.0f, jumpHitTime = 0.3f, 
		excavatorCupAttackDistance = 4.0f, damageHitByExcavator = 40.0f, damageSmashRock = 20.0f;
	private float minDistanceBetweenPlayersToGetHit = 1.35f;
	private Transform otherPlayerTransform;
	private MainController mainController;
 
	public bool checkExcavator = true;
	
	#endregion
 
	#region Properties

	public Transform ExcavatorCup
	{
		set{excavatorCup = value;}
	}
	#endregion

	#region Methods

	private void Start()
	{
		// componet reference
		characterController = (CharacterController)GetComponent("CharacterController");
		playerController = (PlayerController)GetComponent("PlayerController");
		// start coroutines
		StartCoroutine("CheckExcavatorDistance");
		// get the other player reference if in split screen
		if((AManager.instance.SplitScreen) || (Utils.IsNetworkGame))
		{
			mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
			if(mainController.PlayerTwoTransform){InitializeOtherPlayerTransform();}
			else
			{
				StartCoroutine(GetPlayerTwoReference());
			}
		}
	}
	
	// Called when character controller hits a collider
	private void OnControllerColliderHit (ControllerColliderHit hit) 
	{
		// Rocks break only during a shove, and each one also costs damageSmashRock health.
		if (hitByExcavator && hit.collider.CompareTag("Destroyable"))
		{
			playerController.ApplyDamage(new AttackerInfo(transform, damageSmashRock));
			
			// play sound
			Utils.PlayClipAtPoint(destroySound, transform.position);
			
			DestroyObject (hit.gameObject);
		}
	}
	#endregion
	
	#region Coroutines

	// Coroutine, if player gets close to the excavata cup head, it gets squahed
	private IEnumerator CheckExcavatorDistance()
	{
		while (checkExcavator)
		{
			if (hitByExcavator == false)
			{
				// Only the z gap is tested, so a player at any x counts once the cup is within
				// excavatorCupAttackDistance; with the default 4, z 10 against a cup at z 7
				// triggers. A player behind the cup gives a negative gap and is always hit.
				if(transform.position.z - excavatorCup.position.z < excavatorCupAttackDistance)
				{	
					// The coroutine is started by name so it can be stopped by name first; this
					// keeps two shoves from running at once.
					StopCoroutine("ApplyExcavatorHit");
					StartCoroutine("ApplyExcavatorHit",true);
				}
			}
			// Checking every third frame keeps the cost down; the hit can come up to two frames
			// late.
			yield return null;
			yield return null;
			yield return null;
			
		}
	}
	// A players hits by excavator automatically makes the other one jump forward when hit by excavator.
	public void HitJumpForward ()
	{
		// Being shoved by the other player never restarts a shove already in progress, which keeps
		// two close players from sending the hit back and forth; the shove does no damage.
		if(!hitByExcavator){
			StopCoroutine("ApplyExcavatorHit");
			StartCoroutine("ApplyExcavatorHit", false);
		}
	}
	
	// Applies the excavator hit
	private IEnumerator ApplyExcavatorHit(bool takeDamage)
	{
		achievementWasHitByExcavator = true;
		hitByExcavator = true;

		float timer = 0;
		// casues damage and plays sound
		if(takeDamage)
		{
			playerController.ApplyDamage(new AttackerInfo(transform, damageHitByExcavator));
			
			// play sound
			Utils.PlayClipAtPoint(excavatorHitSound, transform.position);
		}
		while (timer < jumpHitTime)
		{
			characterController.Move(Vector3.forward * jumpHitSpeed * Time.deltaTime);
			if(otherPlayerTransform)
			{
				// The squared distances are compared to avoid a square root: 1.35 squared is about
				// 1.82.
				if ( (transform.position - otherPlayerTransform.position).sqrMagnitude < minDistanceBetweenPlayersToGetHit*minDistanceBetweenPlayersToGetHit)
				{
					// The other player is shoved forward too, without the excavator's damage.
					otherPlayerTransform.SendMessage("HitJumpForward", SendMessageOptions.DontRequireReceiver);
				}
			}
			timer += Time.deltaTime;
			yield return null;
		}
		// Clearing this flag lets CheckExcavatorDistance fire again on its next pass, so a player
		// still near the cup gets hit again.
		hitByExcavator = false;
		
		yield return null;
	}
	#endregion
	
	#region Functions
	
	// Destroys an object using the debris particle prefab
	private void DestroyObject( GameObject destroyableObject )
	{
		// Instantiate the debrie particle object
		GameObject go = (GameObject)Instantiate( debrisParticlesPrefab, destroyableObject.transform.position, Quaternion.identity );
		
		// Destroy the debris particle after some time
		Destroy( go.gameObject, removeExplosionSecs );
		
		// Destroy the object
		Destroy( destroyableObject.gameObject );
	}

	/// <summary>
	/// A transform that is neither player one nor player two leaves otherTransform unset, and then
	/// no chain shove happens.
	/// </summary>
	private void InitializeOtherPlayerTransform()
	{
		if(transform == mainController.PlayerOneTransform)
		{
			if(mainController.PlayerTwoTransform)
			{
				otherPlayerTransform = mainController.PlayerTwoTransform;
			}
			else
			{
				Debug.Log ("main controller player two transform not yet set");
			}
		}
		else if(transform == mainController.PlayerTwoTransform)
		{
			if(mainController.PlayerOneTransform)
			{
				otherPlayerTransform = mainController.PlayerOneTransform;
			}
			else
			{
				Debug.Log ("main controller player one transform not yet set");
			}
		}
	}
	/// <summary>
	/// Player two can appear after Start, so this waits one frame at a time until the main
	/// controller has it.
	/// </summary>
	IEnumerator GetPlayerTwoReference()
	{
		while(!mainController.PlayerTwoTransform)
		{
			yield return null;
		}
		InitializeOtherPlayerTransform();
	}
	#endregion
}
