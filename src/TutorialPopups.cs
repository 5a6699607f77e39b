/*
 * Runs the opening tutorial. On the first spawn, which is a zero PP_CurrentRespawn value, it
 * removes the overlays for the layout not in use and turns off the main GUI camera. A coroutine
 * then hides each prompt once it is satisfied: moving first, then the shoot prompt after a weapon
 * is equipped. Split-screen tracks both players separately, while single-player steps through a
 * small state machine for player one. Each coroutine turns the GUI camera back on and destroys
 * this object when it finishes. On a later respawn everything is destroyed at once.
 */
using UnityEngine;
using Rcon;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class TutorialPopups : MonoBehaviour
{
	public TextMesh textMoveP1;
	public TextMesh textMoveP2;
	public TextMesh textShootSinglePlayer;
	public TextMesh textShootP1;
	public TextMesh textShootP2;
	public GameObject MoveTutorialGUIRight;
	public GameObject ShootTutorialGUILeft;
	public GameObject PS_Buttons;
	public GameObject MoveTutorialGUI;
	public GameObject ShootTutorialGUI;
	public Camera tutorialCamera;
	public AudioClip soundPopup;
	
	public GameObject FingersLeft;
	public GameObject FingersRight;
	public TextMesh FingersTextLeft;
	public TextMesh FingersTextRight;
	
	private SimpleFollowCamera MainCamera;
	
	/// <summary>
	/// These three flags form the single-player state machine in CheckInputActivity: the move
	/// prompt shows first, the shoot prompt shows once a weapon is equipped, and the tutorial is
	/// done after the first shot.
	/// </summary>
	private bool moveVisible = true;
	private bool shootVisible = false;
	
	private bool tutorialActive = true;

	//Pointer to Main player
	PlayerController playerMainController;
	//Pointer to mainController
	MainController mainController;
	
	/// <summary>
	/// MoveTutorialGUI, ShootTutorialGUI and textMoveP1 are shared by both layouts, so they are
	/// removed here only when SplitScreen is off.
	/// </summary>
	private void DestroySinglePlayerTutorial()
	{
		if (MoveTutorialGUI && !AManager.instance.SplitScreen)
			Destroy(MoveTutorialGUI);
		
		if (ShootTutorialGUI && !AManager.instance.SplitScreen)
			Destroy(ShootTutorialGUI);
		
		if (PS_Buttons)
			Destroy(PS_Buttons);
		
		if (textShootSinglePlayer)
			Destroy(textShootSinglePlayer.gameObject);
		
		if (!AManager.instance.SplitScreen && textMoveP1)
			Destroy(textMoveP1.gameObject);
	}
	
	/// <summary>
	/// The SplitScreen checks on the shared objects are the inverse of those in
	/// DestroySinglePlayerTutorial, so each shared object is destroyed by exactly one of the two
	/// methods.
	/// </summary>
	void DestroySplitScreenTutorial()
	{
		if (FingersLeft)
			Destroy(FingersLeft);
		
		if (FingersRight)
			Destroy(FingersRight);
		
		if (FingersTextLeft)
			Destroy(FingersTextLeft.gameObject);
		
		if (FingersTextRight)
			Destroy(FingersTextRight.gameObject);
		
		if (AManager.instance.SplitScreen && textMoveP1)
			Destroy(textMoveP1.gameObject);
		
		if (textMoveP2)
	        Destroy(textMoveP2.gameObject);
	    if (textShootP1)
	        Destroy(textShootP1.gameObject);
	    if (textShootP2)
	        Destroy(textShootP2.gameObject);
	    if (MoveTutorialGUIRight)
	        Destroy(MoveTutorialGUIRight.gameObject);
	    if (ShootTutorialGUILeft)
	        Destroy(ShootTutorialGUILeft.gameObject);
	    
		if (MoveTutorialGUI && AManager.instance.SplitScreen)
			Destroy(MoveTutorialGUI);
		
		if (ShootTutorialGUI && AManager.instance.SplitScreen)
			Destroy(ShootTutorialGUI);
	}
	
	void Start()
	{
        // Any nonzero value skips the tutorial: both layouts, this object and the tutorial camera
        // are destroyed, and no coroutine is started.
        if (EPP.GetInt("PP_CurrentRespawn", 0) != 0)
        {
            DestroySinglePlayerTutorial();
            DestroySplitScreenTutorial();
            Destroy(gameObject);
	        Destroy(tutorialCamera.gameObject);
            enabled = false;
        }
        else
        {
            if (AManager.instance.SplitScreen)
                DestroySinglePlayerTutorial();
            else
                DestroySplitScreenTutorial();

            // Only player one's controller is kept; the split-screen flow reads both players
            // through mainController instead.
            if (!mainController)
            {
                //found the main controller
                mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
                playerMainController = mainController.PlayerOneController;
            }
            if (!playerMainController)
                Debug.Log("tutorial: ERROR! NO playerMainController SCRIPT FOUND.");
            if (!mainController)
                Debug.Log("tutorial: ERROR! NO mainController SCRIPT FOUND.");

            // The tutorial camera takes over from the main GUI camera while prompts are shown;
            // each coroutine re-enables GUICamera when it finishes.
            tutorialCamera.enabled = true;

            MainCamera = (SimpleFollowCamera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(SimpleFollowCamera));
            if (MainCamera)
            {
                if (MainCamera.GUICamera)
                    MainCamera.GUICamera.enabled = false;
            }
            else
                Debug.LogError("no main camera found");

            if (AManager.instance.SplitScreen)
                StartCoroutine(ShowPCTutorialSplitScreen());
            else
            {
                // Single-player starts with only the move prompt visible, and CheckInputActivity
                // reveals the shoot prompt later.
                if (MoveTutorialGUI)
                    MoveTutorialGUI.SetActiveRecursively(true);
                if (textMoveP1)
                    textMoveP1.gameObject.active = true;
                if (ShootTutorialGUI)
                    ShootTutorialGUI.SetActiveRecursively(false);
                if (textShootSinglePlayer)
                    textShootSinglePlayer.gameObject.active = false;

                StartCoroutine(CheckInputActivity());
            }
        }
	}
	
	/// <summary>
	/// Runs in three phases. Each player clears their own move prompt by moving; then it waits
	/// until either player equips a weapon; then each player clears their own shoot prompt by
	/// shooting.
	/// </summary>
	IEnumerator ShowPCTutorialSplitScreen()
	{
		bool player1Understood = false;
		bool player2Understood = false;
		
		textMoveP1.gameObject.active = true;
        textMoveP2.gameObject.active = true;
        MoveTutorialGUI.gameObject.SetActiveRecursively(true);
	    MoveTutorialGUIRight.gameObject.SetActiveRecursively(true);
		
		// Polls once per frame. The Understood flags make each prompt hide only once, and the loop
		// ends only after both players have moved.
		while (!player1Understood || !player2Understood)
		{
			if (!player1Understood && mainController.PlayerOneController.MovementDirection != Vector2.zero)
			{
				player1Understood = true;
	            textMoveP1.gameObject.active = false;
                MoveTutorialGUI.gameObject.SetActiveRecursively(false);
			}
			if (!player2Understood && mainController.PlayerTwoController.MovementDirection != Vector2.zero)
			{
				player2Understood = true;
	            textMoveP2.gameObject.active = false;
            	MoveTutorialGUIRight.gameObject.SetActiveRecursively(false);
			}
			yield return null;
		}
		// Ends as soon as either player has a weapon, not both.
		while (!mainController.PlayerOneController.WeaponEquiped && !mainController.PlayerTwoController.WeaponEquiped)
		{
			yield return null;
		}
		
        textShootP1.gameObject.active = true;
	    textShootP2.gameObject.active = true;
        ShootTutorialGUI.gameObject.SetActiveRecursively(true);
        ShootTutorialGUILeft.gameObject.SetActiveRecursively(true);
		
		player1Understood = false;
		player2Understood = false;
		
		
		while (!player1Understood || !player2Understood)
		{
			// Player one's shot hides ShootTutorialGUILeft and player two's hides
			// ShootTutorialGUI, which is the reverse of how the move overlays are paired.
			if (!player1Understood && mainController.PlayerOneController.Shooting)
			{
				player1Understood = true;
				textShootP1.gameObject.active = false;
				ShootTutorialGUILeft.gameObject.SetActiveRecursively(false);
			}
			if (!player2Understood && mainController.PlayerTwoController.Shooting)
			{
				player2Understood = true;
				textShootP2.gameObject.active = false;
				ShootTutorialGUI.gameObject.SetActiveRecursively(false);
			}
			yield return null;
		}
		
		//End
        MainCamera.GUICamera.enabled = true;
        // Destroy takes effect at the end of the frame, so the lines below and the final yield
        // still run.
        DestroySplitScreenTutorial();
        Destroy(gameObject);
        enabled = false;
		
		yield return null;
	}
	
	IEnumerator ShowFingersAnimation()
	{
		FingersLeft.gameObject.SetActiveRecursively(true);
	    FingersRight.gameObject.SetActiveRecursively(true);
		
		FingersTextLeft.gameObject.active = false;
		FingersTextRight.gameObject.active = false;
		
		yield return new WaitForSeconds(1.3333334f);
		
		FingersTextLeft.gameObject.active = true;
		FingersTextRight.gameObject.active = true;
		
		FingersTextLeft.text = "移动";
		FingersTextRight.text = "移动";
		
		yield return new WaitForSeconds(3.5f);
		
		FingersTextLeft.gameObject.active = false;
		FingersTextRight.gameObject.active = false;
		
		yield return new WaitForSeconds(0.5f);
		
		FingersTextLeft.gameObject.active = true;
		FingersTextRight.gameObject.active = true;
		
		FingersTextLeft.text = "射击";
		FingersTextRight.text = "射击";
		
		yield return new WaitForSeconds(1.1666666f);
		
		FingersTextLeft.gameObject.active = false;
		FingersTextRight.gameObject.active = false;
		
		yield return new WaitForSeconds(0.26666668f);
		
		FingersTextLeft.gameObject.active = true;
		FingersTextRight.gameObject.active = true;
		
		FingersTextLeft.text = "移动射击";
		FingersTextRight.text = "移动射击";
		
		yield return new WaitForSeconds(3.2333333f);
		
		FingersTextLeft.gameObject.active = false;
		FingersTextRight.gameObject.active = false;
		
		yield return new WaitForSeconds(0.33333334f);
		
		//Tutorial end
        MainCamera.GUICamera.enabled = true;
        DestroySplitScreenTutorial();
        Destroy(gameObject);
        enabled = false;
		
		yield return null;
	}
	
	/// <summary>
	/// Each pass yields three times, so input is checked once every three frames, and input that
	/// lasts fewer frames may fall between checks.
	/// </summary>
	IEnumerator CheckInputActivity()
	{
		while (tutorialActive)
		{
			// Only one branch runs per pass: movement must be done before a weapon equip is
			// considered, and a shot counts only after the shoot prompt has been shown.
			if (moveVisible)
			{
				if (playerMainController.MovementDirection != Vector2.zero)
				{
					Utils.PlaySoundClip(audio, soundPopup);
				    if (MoveTutorialGUI)
				        Destroy(MoveTutorialGUI);
				    if (textMoveP1)
				        Destroy(textMoveP1.gameObject);
	
					moveVisible = false;
				}
			}
			else if (shootVisible)
			{
				if (playerMainController.Shooting)
				{
					Utils.PlaySoundClip(audio, soundPopup);
					if (ShootTutorialGUI)
						Destroy(ShootTutorialGUI);
					if (textShootSinglePlayer)
						Destroy(textShootSinglePlayer.gameObject);
					shootVisible = false;
					
					tutorialActive = false;
				}
			}
			else if (playerMainController.WeaponEquiped)
			{
				shootVisible = true;
				if (ShootTutorialGUI)
					ShootTutorialGUI.SetActiveRecursively(true);
				if (textShootSinglePlayer)
					textShootSinglePlayer.gameObject.active = true;
				
				// The GUI camera and touch pads come back as soon as the shoot prompt appears,
				// before the tutorial ends.
				MainCamera.GUICamera.enabled = true;
				//Turn the touchPad render on
				mainController.ShowPads();
			}
			yield return null;
			yield return null;
			yield return null;
		}
		
		// Reached after the first shot clears tutorialActive.
		MainCamera.GUICamera.enabled = true;
		Destroy(gameObject);
		enabled = false;
	}
}
