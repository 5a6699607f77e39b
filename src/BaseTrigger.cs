/*
 * A reusable trigger volume that decides when one or both players have entered it and then runs
 * TriggerEntered a single time. Start registers network-synced triggers in a shared dictionary by
 * networkID and caches the player colliders from the main controller, waiting in a coroutine for
 * player two when needed. OnTriggerEnter and OnTriggerExit record which player touched it through
 * the ActivatedByPlayer properties, and FireTriggeredEvent applies the TriggerType rule.
 * Subclasses override TriggerEntered, whose base version sets triggerUsed so later contacts are
 * ignored.
 */
using UnityEngine;
using System.Collections;

public class BaseTrigger : MonoBehaviour {

	protected Collider playerOneCollider;
	protected Collider playerTwoCollider;

	/// <summary>
	/// OnePlayer needs either flag set; COOP and COOPBothOnTriggerAtSameTime need both flags, but
	/// only the latter clears a flag on exit; COOPBothShouldBeInFrontOfTrigger also needs the z
	/// comparison from FireTriggeredEvent.
	/// </summary>
	public enum TriggerType {
		OnePlayer,
		COOP,
		COOPBothOnTriggerAtSameTime,
		COOPBothShouldBeInFrontOfTrigger
	}
	public TriggerType triggerCOOPType = BaseTrigger.TriggerType.OnePlayer;
	protected PlayerController playerTwoController;

	public bool shouldSyncOnNetwork = false;
	/// <summary>
	/// Key into LevelStatusSingleton.TriggersDictionary; a second synced trigger with the same ID
	/// is logged and left unregistered.
	/// </summary>
	public int networkID = 0;
	
	protected bool triggerUsed = false;
	protected bool activatedByPlayerOne = false;
	protected bool activatedByPlayerTwo = false;
	
	protected MainController mainController;
	/// <summary>
	/// Until this is true, network-game entries and FireTriggeredEvent do nothing.
	/// </summary>
	protected bool characterReferencesInitialized = false;

	protected virtual void Start () {
		if (shouldSyncOnNetwork && Utils.IsNetworkGame) {
			if (!Utils.LevelStatusSingleton.TriggersDictionary.ContainsKey(networkID)) {
				Utils.LevelStatusSingleton.TriggersDictionary.Add(networkID, this);
			} else {
				Debug.LogError("Network IDs not assigned right on trigger: " + this.name);
			}
		}

		mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
		if (!mainController) {
			Debug.LogError("mainController not initialized in BaseTrigger");
		}

		if (mainController.PlayerOneTransform) {
			playerOneCollider = mainController.PlayerOneTransform.collider;
		}

		// Single-player games need only player one, so references count as ready at once; split
		// screen and network games need player two, who may appear later, so the coroutine waits
		// for it.
		if (AManager.instance.SplitScreen || Utils.IsNetworkGame) {
			if (mainController.PlayerTwoTransform) {
				playerTwoCollider = mainController.PlayerTwoTransform.collider;
				characterReferencesInitialized = true;
			} else {
				StartCoroutine(GetPlayerTwoReference());
			}
		} else {
			characterReferencesInitialized = true;
		}
	}

	/// <summary>
	/// Writes the raw fields, not the properties, so no RPC is sent; true re-evaluates the trigger
	/// rule with this player as the last triggerer, false only clears the flag.
	/// </summary>
	public void SetActivatedByPlayer(int playerNumber, bool value) {
		if (playerNumber == 1) {
			activatedByPlayerOne = value;
			if (value == true) {
				FireTriggeredEvent(1);
			} else {
			}
		} else {
			activatedByPlayerTwo = value;
			if (value == true) {
				FireTriggeredEvent(2);
			} else {
			}
		}
	}

	protected bool ActivatedByPlayerOne {
		get {
			return activatedByPlayerOne;
		}
		// In a synced network game the local field is not written here; the RPC goes to all peers,
		// using the server or client variant by role.
		set {
			if (shouldSyncOnNetwork && Utils.IsNetworkGame) {
				if (Network.isServer) {
					Utils.LevelStatusSingleton.networkView.RPC("CS_TriggerActivatedByServer", RPCMode.All, networkID, value);
				} else {
					Utils.LevelStatusSingleton.networkView.RPC("CS_TriggerActivatedByClient", RPCMode.All, networkID, value);
				}
			} else {
				activatedByPlayerOne = value;
			}
		} 
	}

	protected bool ActivatedByPlayerTwo {
		get {
			return activatedByPlayerTwo;
		}
		set {
			if (shouldSyncOnNetwork && Utils.IsNetworkGame) {
			} else {
				activatedByPlayerTwo = value;
			}
		}
	}

	/// <summary>
	/// Polls once per frame until player two exists; unlike the direct path in Start, it also
	/// caches playerTwoController.
	/// </summary>
	IEnumerator GetPlayerTwoReference() {
		while (mainController.PlayerTwoTransform == null) {
			yield return null;
		}
		playerTwoCollider = mainController.PlayerTwoTransform.collider;
		playerTwoController = mainController.PlayerTwoController;
		characterReferencesInitialized = true;
	}

	/// <summary>
	/// Raises the trigger exit event, used for coop triggers to set the different players to false again
	/// </summary>
	/// <param name="col"></param>
	void OnTriggerExit(Collider col) {
		// A player who leaves before the partner arrives loses their flag and must re-enter.
		if (!triggerUsed && triggerCOOPType == BaseTrigger.TriggerType.COOPBothOnTriggerAtSameTime) {
			if (AManager.instance.SplitScreen || Utils.IsNetworkGame) {
				if (col == playerOneCollider) {
					ActivatedByPlayerOne = false;
				}
				if (playerTwoCollider && col == playerTwoCollider) {
					ActivatedByPlayerTwo = false;
				}
			}
		}
	}

	public void OnTriggerEnter(Collider col) {
		if (!triggerUsed) {
			// Split screen always takes the two-player path; network games take it only once
			// references are ready, and single-player games fall to the else branch.
			if (AManager.instance.SplitScreen || (characterReferencesInitialized && Utils.IsNetworkGame)) {

				int triggeredFromPlayer = 0;

				if (col == playerOneCollider) {
					triggeredFromPlayer = 1;
					ActivatedByPlayerOne = true;
				}

				if (!playerTwoCollider) {
					Debug.LogError("playerTwo reference not set in trigger: " + this.gameObject.name);
				}

				if (col == playerTwoCollider) {
					triggeredFromPlayer = 2;
					ActivatedByPlayerTwo = true;
				}

				// Synced network games skip evaluation here; in this class SetActivatedByPlayer is
				// the other route into FireTriggeredEvent.
				if (AManager.instance.SplitScreen || !shouldSyncOnNetwork) {
					FireTriggeredEvent(triggeredFromPlayer);
				}

			} else if (characterReferencesInitialized) {
				if (col == playerOneCollider) {
					ActivatedByPlayerOne = true;
					TriggerEntered();
				}
				else if (col.gameObject.layer == Cnst.LAYER_PLAYER) {
					ActivatedByPlayerOne = false;
					TriggerEntered();
				}
			}
		}
	}

	protected void FireTriggeredEvent(int playerWhoLastTriggered) {
		if (characterReferencesInitialized) {
			
			// True when the player who did not just trigger has z greater than or equal to the
			// triggerer's; e.g. player two triggers at z=5 while player one stands at z=8, so 8>=5
			// sets it true.
			bool playerTwoIsInFrontOfPlayerOne = false;
			
			if (playerWhoLastTriggered == 1) {
				if (playerTwoCollider.transform.position.z >= playerOneCollider.transform.position.z) {
					playerTwoIsInFrontOfPlayerOne = true;
				}
			}

			if (!playerTwoCollider) {
				Debug.LogError("playerTwo reference not set in trigger: " + this.gameObject.name);
			}
			
			if (playerWhoLastTriggered == 2) {
				if (playerOneCollider.transform.position.z >= playerTwoCollider.transform.position.z) {
					playerTwoIsInFrontOfPlayerOne = true;
				}
			}
			
			switch (triggerCOOPType) {
			case BaseTrigger.TriggerType.OnePlayer:
				if (ActivatedByPlayerOne || ActivatedByPlayerTwo) {
					TriggerEntered();
				}
				break;

			case BaseTrigger.TriggerType.COOP:
			case BaseTrigger.TriggerType.COOPBothOnTriggerAtSameTime:
				if (ActivatedByPlayerOne && ActivatedByPlayerTwo) {
					TriggerEntered();
				}
				break;

			case BaseTrigger.TriggerType.COOPBothShouldBeInFrontOfTrigger:
				if (ActivatedByPlayerOne && ActivatedByPlayerTwo && playerTwoIsInFrontOfPlayerOne == true) {
					TriggerEntered();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Overrides must call this base so the dictionary entry is removed and triggerUsed blocks
	/// every later OnTriggerEnter and OnTriggerExit.
	/// </summary>
	protected virtual void TriggerEntered() {
		if (shouldSyncOnNetwork && Utils.IsNetworkGame) {
			if (Utils.LevelStatusSingleton.TriggersDictionary.ContainsKey(networkID)) {
				Utils.LevelStatusSingleton.TriggersDictionary.Remove(networkID);
			} else {
				Debug.LogError("TriggersDictionary didn't have the trigger: " + this.name);
			}
		}
		triggerUsed = true;
	}
}
