/*
 * Applies one of twelve pickup kinds to whichever player enters the trigger, then plays an
 * animation and, after 0.7 seconds, either hides the parent for reuse in survival mode or destroys
 * the pickup and its parent. Start discards weapon and medal pickups outside arcade mode and money
 * bags inside it, counting the rest toward the total power-up stats. Droppable pickups are reused
 * through OnEnable, which restarts their drop behaviour and an auto-disable timer. Survival mode
 * raises the matching power-up available flag on AManager when a pickup is taken or expires.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof (SphereCollider))]
[RequireComponent(typeof (AudioSource))]

[AddComponentMenu("Third Person Props/Pickup")]
public class Pickup : BaseTrigger {
	public enum PickupType {
		MachineGun,
		RocketLauncher,
		FlameThrower,
		MedalBronze,
		MedalSilver,
		MedalGold,
		Damage,
		Defense,
		Speed,
		MoneyBag,
		Health,
		MiniHealth
	};
	public PickupType pickupType;
	public AudioClip soundWeapon;
	public AudioClip soundMedal;
	public AudioClip soundStats;
	public AudioClip soundPop;
	public float healthPoints = 500;
	public float miniHealthPoints = 200;
	public bool droppable = false;
	public float autoDisableSeconds = 30;
	PlayerController playerOneController;
	PowerUpDrop powerUpDropBehaviour;
	
	/// <summary>
	/// For droppable pickups, any pending timer is stopped before a new one starts so only one
	/// AutoDisable counts down, and the pick clip is put on layer 2 above idle. Clearing
	/// triggerUsed lets a reactivated pickup be taken again.
	/// </summary>
	void OnEnable ()
	{
		if (droppable) {
			StopCoroutine ("AutoDisable");
			Utils.PlaySoundClip (this.audio, soundPop);
			animation.Play ("idle");
			animation["pick"].layer = 2;
			if (!powerUpDropBehaviour) {
				// Requires the parent to carry a PowerUpDrop; the lookup is cached after the first
				// enable.
				powerUpDropBehaviour = (PowerUpDrop) transform.parent.GetComponent (typeof (PowerUpDrop));
			}
			powerUpDropBehaviour.enabled = true;
			StartCoroutine ("AutoDisable");
		}
		triggerUsed = false;
	}
	
	/// <summary>
	/// Polls once per frame until the main controller has a second player, for split-screen or
	/// network games where it appears after this Start.
	/// </summary>
	IEnumerator GetPlayerTwoReference ()
	{
		while (!mainController.PlayerTwoController) {
			yield return null;
		}
		playerTwoController = mainController.PlayerTwoController;
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
		// Overrides whatever triggerCOOPType the base Start or the inspector set.
		triggerCOOPType = TriggerType.OnePlayer;
		playerOneController = mainController.PlayerOneController;
		if (AManager.instance.SplitScreen || Utils.IsNetworkGame) {
			if (mainController.PlayerTwoController) {
				playerTwoController = mainController.PlayerTwoController;
			}
			else {
				StartCoroutine (GetPlayerTwoReference());
			}
		}
		// Weapons and medals exist only in arcade mode and money bags only outside it; a discarded
		// pickup destroys its parent and itself and is not counted. Health, mini health and stat
		// pickups are counted in every mode.
		switch (pickupType) {
		case PickupType.MachineGun:
		case PickupType.RocketLauncher:
		case PickupType.FlameThrower:
		case PickupType.MedalBronze:
		case PickupType.MedalSilver:
		case PickupType.MedalGold:
			if (!AManager.ArcadeMode) {
				Destroy (gameObject.transform.parent.gameObject);
				Destroy (gameObject);
			} else {
				mainController.AddTotalPowerUpStats();
			}
			break;
		case PickupType.MoneyBag:
			if (AManager.ArcadeMode) {
				Destroy (gameObject.transform.parent.gameObject);
				Destroy (gameObject);
			} else {
				mainController.AddTotalPowerUpStats();
			}
			break;
		default:
			mainController.AddTotalPowerUpStats();
			break;
		}			
	}
	
	/// <summary>
	/// Returns false with no effect while the player crawls; otherwise plays the kind's sound,
	/// applies its effect and, in survival mode, raises its available flag. Power-up stats are
	/// recorded only outside survival mode.
	/// </summary>
	bool ApplyPickup (PlayerController playerMainController)
	{
		if (playerMainController.Crawling) {
			return false;
		}
		if (!AManager.instance.SurvivalMode) {
			playerMainController.AddPowerUpStats();
		}
		switch (pickupType) {
		case PickupType.MachineGun:
			if (soundWeapon) {
				Utils.PlayClipAtPoint (soundWeapon, transform.position);
			}
			playerMainController.UpgradeMachineGun();
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpMachineGunAvailable  = true;
			}
			break;
		case PickupType.RocketLauncher:
			if (soundWeapon) {
				Utils.PlayClipAtPoint (soundWeapon, transform.position);
			}
			playerMainController.UpgradeRocketLauncher();	
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpRocketLauncherAvailable = true;
			}
			break;
		case PickupType.FlameThrower:
			if (soundWeapon) {
				Utils.PlayClipAtPoint (soundWeapon, transform.position);
			}
			playerMainController.UpgradeFlameThrower();	
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpFlameThrowerAvailable = true;
			}
			break;
		case PickupType.MedalBronze:
			if (soundMedal) {
				Utils.PlayClipAtPoint (soundMedal, transform.position);
			}
			playerMainController.Bonus500();	
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpMedalBronzeAvailable  = true;
			}
			break;
		case PickupType.MedalGold:
			if (soundMedal) {
				Utils.PlayClipAtPoint (soundMedal, transform.position);
			}
			playerMainController.Bonus2000();	
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpMedalGoldAvailable = true;
			}
			break;
		case PickupType.MedalSilver:
			if (soundMedal) {
				Utils.PlayClipAtPoint (soundMedal, transform.position);
			}
			playerMainController.Bonus1000();	
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpMedalSilverAvailable = true;
			}
			break;
		case PickupType.Damage:
			if (soundStats) {
				Utils.PlayClipAtPoint (soundStats, transform.position);
			}
			playerMainController.DamagePowerUp();	
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpDamageAvailable = true;
			}
			break;
		case PickupType.Defense:
			if (soundStats) {
				Utils.PlayClipAtPoint (soundStats, transform.position);
			}
			playerMainController.DefensePowerUp();	
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpDefenseAvailable = true;
			}
			break;
		case PickupType.Speed:
			if (soundStats) {
				Utils.PlayClipAtPoint (soundStats, transform.position);
			}
			playerMainController.SpeedPowerUp();
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpSpeedAvailable = true;
			}
			break;
		// Money bags raise no survival flag and are handed straight to AManager with the pickup's
		// position.
		case PickupType.MoneyBag:
			if (soundMedal) {
				Utils.PlayClipAtPoint (soundMedal, transform.position);
			}
			AManager.instance.AddMoneyBag (transform.position);
			break;
		case PickupType.Health:
			if (soundStats) {
				Utils.PlayClipAtPoint (soundStats, transform.position);
			}
			playerMainController.AddHealth(healthPoints);
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpHealthAvailable = true;
			}
			break;
		case PickupType.MiniHealth:
			if (soundStats) {
				Utils.PlayClipAtPoint (soundStats, transform.position);
			}
			playerMainController.AddHealth(miniHealthPoints);
			if (AManager.instance.SurvivalMode) {
				AManager.instance.powerUpMiniHealthAvailable = true;
			}
			break;
		}
		return true;
	}

	/// <summary>
	/// When ApplyPickup refuses, the method returns before triggerUsed is set, so the same player
	/// can take the pickup once no longer crawling.
	/// </summary>
	protected override void TriggerEntered ()
	{
		if (ActivatedByPlayerOne) {
			if (!ApplyPickup (playerOneController)) {
				return;
			}
		} else if (ActivatedByPlayerTwo) {
			if (playerTwoController) {
				if (!ApplyPickup (playerTwoController)) {
					return;
				}
			} else {
				Debug.LogError ("pickup picked by player two, but not applied right");
			}
		}	
		// Cleared again by OnEnable or by the survival branch of DeactivatePowerUp.
		triggerUsed = true;
		// Survival mode plays the named pick clip; otherwise the default clip plays only if an
		// Animation with a clip exists.
		if (AManager.instance.SurvivalMode) {
			animation.Play ("pick");
		} else if (animation && animation.clip) {
			animation.Play ();
		}
		// hide for enough time for the animation to finish
		StartCoroutine (DeactivatePowerUp ());
	}
	
	/// <summary>
	/// The 0.7 second wait gives the animation time to play. Survival pickups stop animating, reset
	/// triggerUsed and deactivate the whole parent hierarchy for reuse; others run the base trigger
	/// handling and destroy the parent and this object.
	/// </summary>
	IEnumerator DeactivatePowerUp ()
	{
		yield return new WaitForSeconds (0.7f);
		if (AManager.instance.SurvivalMode) {
			animation.Stop ();
			triggerUsed = false;
			transform.parent.gameObject.SetActiveRecursively(false);	
		} else {
			// destroy pickup
			base.TriggerEntered ();
			Destroy (gameObject.transform.parent.gameObject);
			Destroy (gameObject);
		}
	}
	
	/// <summary>
	/// Editor reset: adds a BoxCollider if there is none, then makes the collider a trigger.
	/// </summary>
	void Reset ()
	{
		// Add a missing collider
		if (collider == null)
		{
			// adding a box collider seems the most useful default
			gameObject.AddComponent (typeof(BoxCollider));
		}
		
		// The trigger is fixed to only detect player
		collider.isTrigger = true;
	}
	
	/// <summary>
	/// Started only for droppable pickups by OnEnable; after autoDisableSeconds the type's
	/// available flag is raised and the parent hierarchy is deactivated. Deactivating or destroying
	/// the object stops the coroutine, so a pickup taken in time does not reach this. Money bags
	/// have no flag and are only hidden.
	/// </summary>
	IEnumerator AutoDisable ()
	{
		yield return new WaitForSeconds (autoDisableSeconds);
		switch (pickupType) {
		case PickupType.MachineGun:
			AManager.instance.powerUpMachineGunAvailable = true;
			break;
		case PickupType.RocketLauncher:
			AManager.instance.powerUpRocketLauncherAvailable = true;
			break;
		case PickupType.FlameThrower:
			AManager.instance.powerUpFlameThrowerAvailable = true;
			break;
		case PickupType.MedalBronze:
			AManager.instance.powerUpMedalBronzeAvailable  = true;
			break;
		case PickupType.MedalGold:
			AManager.instance.powerUpMedalGoldAvailable = true;
			break;
		case PickupType.MedalSilver:
			AManager.instance.powerUpMedalSilverAvailable = true;
			break;
		case PickupType.Damage:
			AManager.instance.powerUpDamageAvailable = true;
			break;
		case PickupType.Defense:
			AManager.instance.powerUpDefenseAvailable = true;
			break;
		case PickupType.Speed:
			AManager.instance.powerUpSpeedAvailable = true;
			break;
		case PickupType.Health:
			AManager.instance.powerUpHealthAvailable = true;
			break;
		case PickupType.MiniHealth:
			AManager.instance.powerUpMiniHealthAvailable = true;
			break;
		}
		transform.parent.gameObject.SetActiveRecursively(false);
		
	}
}
