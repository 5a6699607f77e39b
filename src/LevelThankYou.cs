/*
 * Runs an end-of-game screen. Once the leaderboard is flagged finished, the next input hides it
 * and shows a continue prompt whose yes and no buttons appear 0.1 s apart. After that, yes resets
 * the stored run values and lives and loads LevelSelectMenu, and no loads MainMenu.
 */
using UnityEngine;
using Rcon;
using System.Collections;

public class LevelThankYou : MonoBehaviour
{
	/// <summary>
	/// Lives stored on continue: 9 in easy mode, 5 otherwise.
	/// </summary>
	private int livesEasy = 9;
	private int livesHard = 5;
	
	
 	public Collider yesButton;
	public Collider noButton;
	public GameObject gameOverText;
	public GameObject continueText;
	private GameObject loadingScreen;
	private bool arcadeMode;
	private bool easyMode;
	public GameObject LeaderBoardGroup;
	/// <summary>
	/// Set elsewhere. The first input while it is true swaps the leaderboard for the continue menu,
	/// and clearing it stops that from repeating.
	/// </summary>
	public bool finishedShowingLeaderboard;
	
	private bool continueMenu;
	private Camera CameraRayCaster;
	public GUITexture mouseCursor;
	

	void  Start()
	{
		Screen.showCursor = false;
		
		CameraRayCaster = Camera.main;
		// True when PP_Arcade is 0 or unset; PP_TotalMoneyEarned is reset on continue only when
		// this is false.
		arcadeMode = EPP.GetInt("PP_Arcade",0) == 0;
		easyMode = EPP.GetInt("PP_Difficulty",0) == Cnst.EASY;
	}
	
	IEnumerator ShowContinueMenu()
	{
		continueText.gameObject.active = true;
		gameOverText.gameObject.active = false;
		
		yield return new WaitForSeconds(0.1f);
		
		yesButton.gameObject.SetActiveRecursively (true);

		yield return new WaitForSeconds(0.1f);
		
		noButton.gameObject.SetActiveRecursively (true);
		
		// Set last, so clicks are ignored until both buttons are showing.
		continueMenu = true;
	}
		
	void Update()
	{
		Utils.SetScreenOrientation(true);
		// Update mouse cursor location
		InputGUI.UpdateMouseCursorGUITexture (mouseCursor);
		// Check for input
		InputGUI.CheckForInputActivity(CameraRayCaster);
		if (InputGUI.inputActivity)
		{
			Collider hitCollider = InputGUI.hitCollider;
	
			if (finishedShowingLeaderboard == true)
			{
				LeaderBoardGroup.gameObject.SetActiveRecursively(false);
				finishedShowingLeaderboard = false;
				StartCoroutine(ShowContinueMenu());
			}
			// The input that closed the leaderboard can't press a button, because continueMenu
			// turns true only after the coroutine's delays.
			if (continueMenu == true)
			{
				if (yesButton == hitCollider)
				{
					// Reset total score
					EPP.SetInt("PP_TotalScore", 0);
					if (!arcadeMode)
					{
						EPP.SetInt("PP_TotalMoneyEarned",0);
					}
					// Reset Score
					EPP.SetInt("PP_Score", 0);
					// Reset the CurrentRespawn
					EPP.SetInt("PP_CurrentRespawn", 0);
					// Reset currentTime
					EPP.SetFloat("PP_TimeLevel" , 0f);
					// Reset the DamageDone
					EPP.SetInt("PP_DamageDone", 0);
					// Reset the Extra Spawned Enemies
					EPP.SetInt("PP_ExtraSpawnedEnemies", 0);
					
					// Reset the Score Multiplier
					EPP.SetInt("PP_ScoreMultiplierNew", 1);
					// Reset Lives
					if (easyMode)
					{
						EPP.SetInt("PP_Lives", livesEasy);
					}
					else
					{
						EPP.SetInt("PP_Lives", livesHard);
					}
					
					Application.LoadLevel("LevelSelectMenu");
				}
				else if (noButton == hitCollider)
				{
					Application.LoadLevel("MainMenu");
				} 
			}
		}
		InputGUI.HandleMouseHoveringEvents(CameraRayCaster, this);
	}
}
