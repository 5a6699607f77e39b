/*
 * Runs the shooting-range gate. Each TargetDestroyed call counts remainingTargets down and opens
 * the gate when it reaches zero. Each call also starts a timer that, after checkTime seconds,
 * opens the gate if it is still shut and auto-kills signs 1 to 4. gatesNotOpened makes the gate
 * step happen once, whichever path arrives first. Outside split screen, that step shows a paused
 * auto-aim yes/no menu; in split screen, it drops the tutorial camera. A nonzero saved respawn
 * index skips all of this at start.
 */
using UnityEngine;
using Rcon;
using System.Collections;

public class ShootingRangeStatus : MonoBehaviour {
	public	float				checkTime 		= 15.0f;
	
	public	int					remainingTargets 		= 4;
	
	public	Transform			gatesOpen;
	public	ShootingRangeTarget[]	ShootSigns;
	
   	private bool 				gatesNotOpened 	= true;
	
	public	Collider			AutoAimButtonYes;
	public	Collider			AutoAimButtonNo;
	
	public  GameObject			PauseBlackBackground;
	public  GameObject			AutoAimMenuGroup;
	public	Camera				TutorialCamera;
	
		
	private	MainController		    mainController;
	public	bool					debugMouseMode = true;	
	private bool					autoAimOn;
	
	public AudioSource audioSource;
	public AudioClip soundPopOut;
	
	void Start() {
		if(!gatesOpen) {
			Debug.LogError("no gate set in the targets check");
		}

		int CurrentRespawn = EPP.GetInt("PP_CurrentRespawn", 0);
		
		if(CurrentRespawn!=0) {
			if(gatesOpen) {
				gatesNotOpened = false;
				gatesOpen.gameObject.animation.Play();
			}
			// Only indices 1 through 4 are used, so ShootSigns needs at least five entries;
			// element 0 is never touched.
			for(int i = 1; i<=4; i++) {
				if(ShootSigns[i]) {
					ShootSigns[i].AutoKill();						
				}
			}
			Destroy(gameObject);
			enabled = false;
		}
		else {
			mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
			if(!mainController) {
				Debug.LogError("no mainController set on Shooting Range Status");
			}
		}
	}
	
	public void TargetDestroyed() {
		remainingTargets--;
		// Every hit starts its own timer, so checkTime seconds after the first hit the gate opens
		// even if targets remain.
		StartCoroutine(CheckItems());
		// Example: starting from 4, the fourth hit brings remainingTargets to 0 and opens the gate
		// at once.
		if(remainingTargets == 0 && gatesNotOpened) {
		    gatesOpen.gameObject.animation.Play();
			if(!AManager.instance.SplitScreen) {
				StartCoroutine(AutoAimMenuCheck());
			}
			else {
				if(TutorialCamera) {
				  Destroy(TutorialCamera.gameObject);
				}		
			}
			gatesNotOpened = false;
		}
	}
	
	
	IEnumerator AutoAimMenuCheck() {
		
		if(audioSource) {
			Utils.PlaySoundClip(audioSource,soundPopOut);
		}
		
		PauseBlackBackground.active = true;
		AutoAimMenuGroup.SetActiveRecursively(true);
		
		mainController.mouseCursor.gameObject.active = true;
		
		mainController.Paused = true;
		
		// Reads the saved auto-aim setting so that each button toggles the mode only when the
		// choice differs from it.
		autoAimOn = EPP.GetInt("PP_AutoAim", 0) == 1;

		mainController.StopControllingPlayers();
		mainController.SwitchGUIPauseButtonActive(false);

		while(true) {
	
			// Polls input every frame through the tutorial camera until one of the two buttons is
			// hit.
			InputGUI.CheckForInputActivity(TutorialCamera);
			
			if(InputGUI.inputActivity) {
			
				if(InputGUI.hitCollider == AutoAimButtonYes) {
					if(audioSource) {
						Utils.PlaySoundClip(audioSource,soundPopOut);
					}
					
					// set AutoAim bool for PPer
					if(!autoAimOn)
					{
						mainController.SwitchAutoAimMode();
					}
	
					PauseBlackBackground.active = false;
					AutoAimMenuGroup.SetActiveRecursively(false);

					if(TutorialCamera) {
					  Destroy(TutorialCamera.gameObject);
					}
					
					mainController.SwitchGUIPauseButtonActive(true);
					
					mainController.ResumeControllingPlayers();
					if(Utils.IsNetworkGame) {
						Utils.LevelStatusSingleton.networkView.RPC("ResumeControllingRemoteRPC",Utils.OtherNetworkPlayer,new object[0]);			
					}
					break;
				}

				if(InputGUI.hitCollider == AutoAimButtonNo) {
					if(audioSource) {
						Utils.PlaySoundClip(audioSource,soundPopOut);
					}
					// set AutoAim bool for PPer, only if switch has beeen already done before
					if(autoAimOn)
					{
						mainController.SwitchAutoAimMode();
					}
	
					PauseBlackBackground.active = false;
					AutoAimMenuGroup.SetActiveRecursively(false);
					
					// Choosing No leaves the cursor visible only if player one uses shoot-stick
					// mode.
					mainController.mouseCursor.gameObject.active = mainController.PlayerOneController.ShootStickMode;
					
					if(TutorialCamera) {
					  Destroy(TutorialCamera.gameObject);
					}
					
					mainController.SwitchGUIPauseButtonActive(true);
					
					mainController.ResumeControllingPlayers();
					if(Utils.IsNetworkGame) {
						Utils.LevelStatusSingleton.networkView.RPC("ResumeControllingRemoteRPC",Utils.OtherNetworkPlayer,new object[0]);			
					}
					break;
				}
			}
			
			InputGUI.HandleMouseHoveringEvents(TutorialCamera,this);

			yield return null;
		}
		// Unpauses only after a button press breaks the loop.
		mainController.Paused = false;
	}
	
	IEnumerator CheckItems() {
		yield return new WaitForSeconds(checkTime);
		
		if(gatesNotOpened) {
		    gatesOpen.gameObject.animation.Play();
			
			if(!AManager.instance.SplitScreen) {
				StartCoroutine(AutoAimMenuCheck());
			}
			else {
				if(TutorialCamera) {
				  Destroy(TutorialCamera.gameObject);
				}
			}
			
			gatesNotOpened = false;
		}
		
			// Uses the same index range as Start: signs 1 to 4.
			int i = 1;
			while(i<=4) 
			{
				if(ShootSigns[i]) {
					ShootSigns[i].AutoKill();
				}
				i++;
			}	
	}
}
