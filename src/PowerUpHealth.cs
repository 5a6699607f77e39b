using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(SphereCollider))]

public class PowerUpHealth : BaseTrigger {

	/******************************  public variables  ******************************/

	public float amount = 800;
	public AudioClip soundPickup;

	/******************************  private variables  ******************************/

	private PlayerController playerOneController;

	/******************************  private methods  ******************************/

	// This method get triggered when two player co-op is used
#region PlayerTwo
	private IEnumerator GetPlayerTwoReference()
	{
		//Wait until we actually have a player two controller in our scene
		while (!mainController.PlayerTwoController)
		{
			// Checks again once per frame until the second controller exists, then stores it and
			// ends.
			yield return null;
		}

		this.playerTwoController = mainController.PlayerTwoController;
	}
#endregion

	// Use this for initialization
	protected override void Start()
	{
		// The co-op type is set after base.Start, so it replaces any value the base assigned.
		base.Start();

		// This trigger can only be activated by player one
		triggerCOOPType = TriggerType.OnePlayer;

		// Add the gameobject stats
		mainController.AddTotalPowerUpStats();

		// Get own player controller reference
		playerOneController = mainController.PlayerOneController;

		// If we have two players enter this level as a player: Initialize
		if (AManager.instance.SplitScreen || Utils.IsNetworkGame)
		{
			// First we need to get the player two controller reference, because
			// othewise we would get a null object reference exception at this point
			if (mainController.PlayerTwoController)
				playerTwoController = mainController.PlayerTwoController;
			else
				StartCoroutine(GetPlayerTwoReference());
		}
	}

	// Called when ever a trigger gets activated by the player.
	protected override void TriggerEntered()
	{
		/* If this gets triggered by player 2 over the network, we do 
		 * not need to heal player two, only the other player- that's 
		 * why we need no execution of the remaining algorithm */
		if (Utils.IsNetworkGame && this.ActivatedByPlayerTwo)
		{
			// Apply the next type, we always want player one to pick the health up
			this.ActivatedByPlayerTwo = false;
			// Returning here leaves the pickup in place: nothing is healed, counted, played or
			// destroyed on this path.
			return;
		}

		// Apply the health for the trigering player- it has to be a player to get to this point
		if (ActivatedByPlayerOne)
		{
			// A crawling player returns before the base handling, sound and destruction, so the
			// pickup stays for a later touch.
			if(playerOneController.Crawling) return;
			
			playerOneController.AddPowerUpStats();
			playerOneController.AddHealth(amount);
		}else if(ActivatedByPlayerTwo)
		{
			// Player two may still be unset while GetPlayerTwoReference is waiting; then no health
			// is given, but the pickup is still used up below.
			if (playerTwoController)
			{
				if(playerTwoController.Crawling) return;
				
				playerTwoController.AddPowerUpStats();
				playerTwoController.AddHealth(amount);
			}
			else
				Debug.LogError("pickup picked by player two, but not applied right");
		}

		base.TriggerEntered();

		// Play the sound pickup clip
		Utils.PlayClipAtPoint(soundPickup, transform.position);

		// Play the end animation (should be this object) and destory the trigger
		// We kill off the animation if we do not have one
		if(animation && animation.clip)
		{
			animation.Play();
			// The parent and this object are both destroyed after the clip length, so the pickup
			// animation can finish first.
			Destroy(gameObject.transform.parent.gameObject, animation.clip.length);
			Destroy(gameObject, animation.clip.length);
		}		
		else
		{
			Destroy(gameObject.transform.parent.gameObject);
			Destroy(gameObject);
		}
	}

	// Reset event for this powerup pickup- gets called by editor
	// to reset this component
	void Reset()
	{
		// Only adds a BoxCollider when none is present, so an existing collider keeps its shape
		// and is only made a trigger.
		if (collider == null)
			gameObject.AddComponent(typeof(BoxCollider));

		// Set the collider as a trigger
		collider.isTrigger = true;
	}
}
