/*
 * Reports an out or a goal the first time either dead head collider, taken from the
 * FootballManager in Start, enters this trigger; later entries of either head are ignored.
 */
using UnityEngine;

public class FootballTrigger : MonoBehaviour {
	public bool outTrigger = true;
	public bool playerNet = true;
	
	public FootballManager footballManager;
	Collider playerHeadCollider;
	Collider enemyHeadCollider;
	BossJohnGore bossJohnGore;
	
	bool triggerUsed;
	
	void Start () {
		playerHeadCollider = footballManager.DeadPlayerHead.collider;
		enemyHeadCollider = footballManager.DeadEnemyHead.collider;
		bossJohnGore = footballManager.footballEnemyJohnGore;
	}
	
	void OnTriggerEnter (Collider col) {
		if (!triggerUsed) {
			if (col == playerHeadCollider) {
				triggerUsed = true;
				if (outTrigger) {
					footballManager.ShowOutMessage ();
				} else {
					// For the player head the first argument is false and the second is the
					// negation of playerNet; the enemy-head branch passes true and playerNet
					// unchanged.
					footballManager.ShowGoalMessage (false, !playerNet);	
				}
				// Only the player head stops the boss kicking, and only when the manager has a
				// boss assigned.
				if (bossJohnGore) {
					bossJohnGore.StopKickingPlayerHead();
				}
			} else if (col == enemyHeadCollider) {
				triggerUsed = true;
				if (outTrigger) {
					footballManager.ShowOutMessage ();
				} else {
					footballManager.ShowGoalMessage (true, playerNet);	
				}
			}
		}
	}
}
