/*
 * Tells the owning player's controller whether a revive is possible while another collider on the
 * player layer overlaps this trigger. The ThisPlayerController setter must run first, because both
 * handlers ignore contacts until the player's collider is set.
 */
using UnityEngine;

public class ReviveTrigger : MonoBehaviour {
	
	PlayerController thisPlayerController;
	Collider thisPlayerCollider;
	
	/// <summary>
	/// Pairs each enter with one exit, so repeated or overlapping contacts don't toggle revive more
	/// than once.
	/// </summary>
	bool	reviveActivated	= false;
	
	public PlayerController ThisPlayerController {
		set {
			thisPlayerController = value;
			thisPlayerCollider = value.collider;
		}
	}
	
	void OnTriggerEnter(Collider col) {
		if (thisPlayerCollider && col != thisPlayerCollider && col.gameObject.layer == Cnst.LAYER_PLAYER && !reviveActivated) {
			reviveActivated = true;
			
			if (Utils.IsNetworkGame) {
				if (thisPlayerController.isRemote)
					thisPlayerController.SetRevivePossible(true);
			}
			else
				thisPlayerController.SetRevivePossible(true);
		}
	}
	
	void OnTriggerExit(Collider col) {
		if (thisPlayerCollider && reviveActivated && col != thisPlayerCollider && col.gameObject.layer == Cnst.LAYER_PLAYER) {
			reviveActivated = false;
			thisPlayerController.SetRevivePossible(false);
		}
	}
}
