/*
 * A pickup that reports to the BossJohnGore controller and removes itself when the right collider
 * enters its trigger. Player one always counts. Player two counts in split screen, or in a network
 * game once its reference is known. The boss's own collider counts in every mode. Start caches the
 * colliders, and if player two does not exist yet, a coroutine polls for it. The used flag lets
 * only the first qualifying entry count.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class Clover : MonoBehaviour
{
	public AudioClip soundPickup;
	
	public BossJohnGore johnMainController;
	
	/// <summary>
	/// Set in Disappear so further triggers are ignored while the pickup animation plays before
	/// destruction.
	/// </summary>
	private bool used = false;
	
	private Collider playerOneCollider;
	private Collider playerTwoCollider;
	private Collider johnCollider;
	private MainController mainController;
	
	/// <summary>
	/// In a network game, player two can score only after this becomes true. Until then, the else
	/// branch checks player one alone.
	/// </summary>
	private bool characterReferencesInitialized = false;
	
	void Start () 
	{
		mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
		if(!mainController)
		{
			Debug.LogError("mainController not initialized in BaseTrigger");
		}
		
		if(mainController.PlayerOneTransform)
		{
			playerOneCollider = mainController.PlayerOneTransform.collider;
		}
		
		//in coop mode the second player's collider is needed as well
		if(AManager.instance.SplitScreen || Utils.IsNetworkGame)
		{
			if(mainController.PlayerTwoTransform)
			{
				playerTwoCollider = mainController.PlayerTwoTransform.collider;
				characterReferencesInitialized = true;
			}
			else
			{
				StartCoroutine(GetPlayerTwoReference());
			}
		}
		else
		{
			//a fullscreen interaction won't need the reference
			characterReferencesInitialized = true;
		}
		
		if(!johnMainController)
		{
			johnMainController = (BossJohnGore) Object.FindObjectOfType(typeof(BossJohnGore));
		}
		
		if(!johnMainController)
		{
			Debug.Log ("Clover: ERROR! NO john gore SCRIPT FOUND.");
		}
		
		johnCollider = johnMainController.collider;
	}
	
	/// <summary>
	/// Polls once per frame until player two exists, then caches its collider.
	/// </summary>
	IEnumerator GetPlayerTwoReference()
	{
		while(!mainController.PlayerTwoTransform)
		{
			yield return null;	
		}
			
		playerTwoCollider = mainController.PlayerTwoTransform.collider;
		characterReferencesInitialized = true;
	}
	
	/// <summary>
	/// If an animation clip exists, it plays and the object is destroyed after the clip's length.
	/// Otherwise the object is destroyed at once.
	/// </summary>
	public void Disappear()
	{
		Utils.PlayClipAtPoint(soundPickup, transform.position);
		used = true;
		
		if(animation && animation.clip)
		{
			animation.Play();
			Destroy (gameObject, animation.clip.length);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void OnTriggerEnter( Collider col )
	{
		if (!used)
		{
			//coop can be displayed as splitscreen or as network
			if(AManager.instance.SplitScreen || (Utils.IsNetworkGame && characterReferencesInitialized))
			{
				if( col == playerOneCollider )
				{
					if( johnMainController )
					{
						johnMainController.AddCloverPlayerOne();
					}
					
					Disappear();
				}
				else if( col == playerTwoCollider )
				{
					if( johnMainController )
					{
						johnMainController.AddCloverPlayerTwo();
					}
					
					Disappear();
				}
			}
			else
			{
				if( col == playerOneCollider )
				{
					if( johnMainController )
					{
						johnMainController.AddCloverPlayerOne();
					}
					Disappear();
				}	
			}
			
			// The boss check runs in every mode, after the player checks.
			if( col == johnCollider )
			{
				if( johnMainController == null)
				{
					return;
				}
				if( johnMainController )
				{
					johnMainController.AddClover();
				}
				
				Disappear();
			}
		}
	}
}
