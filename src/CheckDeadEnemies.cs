using UnityEngine;
using System.Collections;

public class CheckDeadEnemies : BaseTrigger {
	public  GameObject[]			checkList;
	        int						checkListLength;
	public  float					checkTime 		= 2.0f;

    private bool 					remainingItems  = true;
	
	protected override void Start() {
		base.Start();
		triggerCOOPType		= TriggerType.OnePlayer;
		// The length is cached here, so the loop assumes checkList is not resized after Start.
		checkListLength 	= checkList.Length;
	}
	
	protected override void TriggerEntered() {
		base.TriggerEntered();
		StartCoroutine(CheckItems());
	}
	
	IEnumerator CheckItems() {
		while(remainingItems) {
			int remainingCount = 0;
			if(checkList.Length == 0) {
				Debug.LogError("no items set in the endLevel checkList");
			}
			else {
				// check the whole list to see if any of them are there
				for(int i = 0; i<checkListLength; i++) {
					// A destroyed GameObject compares equal to null in Unity, so this counts only
					// enemies still alive.
					if(checkList[i] != null) {
						remainingCount++;
					}
				}
				// if when we finish checking there are no items left, everything is destroyed, end the level and give scores
				if(remainingCount == 0 ) {
					// Clearing the flag ends the loop after this pass, so this coroutine starts
					// the win only once.
					remainingItems = false;
					mainController.StartWinLevelCoroutine();
				}
			}
			// how often will the list be checked
			yield return new WaitForSeconds(checkTime);
		}
	}
}
