/*
 * Runs the scoreboard of a football minigame in which each round is a scene load. Scores are
 * stored with EPP and read back in Awake, and every goal, out or draw ends by reloading
 * "GamePlay". GetPlayerReferences spawns dead body and head prefabs matching player one's
 * character and hands them to the player controller and BossJohnGore. When either side reaches
 * winningScore, both stored scores are zeroed and the level select scene loads 2 s later.
 */
using UnityEngine;
using Rcon;
using System.Collections;

public class FootballManager : MonoBehaviour 
{
	public AudioSource audioSource;
	public TextMesh Score;	
	public AudioClip soundGoal;
	public AudioClip soundOut;
	public AudioClip soundWin;
	public AudioClip soundLose;				

	public Transform DeadBody_Bob;
	public Transform DeadHead_Bob;
	public Transform DeadBody_Scottish;
	public Transform DeadHead_Scottish;
	public Transform DeadBody_Santa;
	public Transform DeadHead_Santa;

	public Transform DeadHead_JohnGore;

	/// <summary>
	/// Always returns the DeadHead_JohnGore field.
	/// </summary>
	public Transform DeadEnemyHead
	{
		get 
		{
			return DeadHead_JohnGore;	
		}	
	}

	private Transform deadPlayerBody;
	private Transform deadPlayerHead;
	public Transform DeadPlayerHead
	{
		get
		{
			return deadPlayerHead;	
		}	
	}
		
	public BossJohnGore footballEnemyJohnGore;
	public GameObject arrowGUI;	
	
	public int winningScore = 5;
	
	/// <summary>
	/// Restored from stored values in Awake so they survive the reload between rounds.
	/// </summary>
	private int PlayerScore;
	private int EnemyScore;
	
	private LevelStatus levelStateMachine;
	
	public void Awake()
	{		
		PlayerScore = EPP.GetInt("PP_FootballPlayerScore", 0);
		EnemyScore = EPP.GetInt("PP_FootballEnemyScore", 0);
		
		Score.text = PlayerScore+" - "+EnemyScore;

		GetPlayerReferences();
	}
	
	private void GetPlayerReferences()
	{
		var mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
		
		if(!mainController)
		{
			Debug.LogError("mainController not initialized in player controller");
		}	
			
		levelStateMachine = mainController.LevelStateMachine;
		
		// SCOTSMAN and GORE share the Scottish prefabs. Any other character type leaves both
		// references null.
		switch(mainController.PlayerOneController.CharacterType)
		{
			case Cnst.CHARACTER_BOB:
				// Spawned once per scene load at x = -100.
				deadPlayerBody = (Transform) Instantiate(DeadBody_Bob, new Vector3(-100, 0, 0), Quaternion.identity); 
				deadPlayerHead = (Transform) Instantiate(DeadHead_Bob, new Vector3(-100, 0, 0), Quaternion.identity);
				break;
			case Cnst.CHARACTER_SCOTSMAN:
			case Cnst.CHARACTER_GORE:
				deadPlayerBody = (Transform) Instantiate(DeadBody_Scottish, new Vector3(-100, 0, 0), Quaternion.identity); 
				deadPlayerHead = (Transform) Instantiate(DeadHead_Scottish, new Vector3(-100, 0, 0), Quaternion.identity);
				break;
			case Cnst.CHARACTER_SANTA:
				deadPlayerBody = (Transform) Instantiate(DeadBody_Santa, new Vector3(-100, 0, 0), Quaternion.identity); 
				deadPlayerHead = (Transform) Instantiate(DeadHead_Santa, new Vector3(-100, 0, 0), Quaternion.identity);
				break;
		}
		
		mainController.HideLoadingScreen();
		
		//these values are used in PlayerController and BossJohnGore and on FootballManager
		
		mainController.PlayerOneController.DeadPlayerBody = deadPlayerBody;
		mainController.PlayerOneController.DeadPlayerHead = deadPlayerHead;
		mainController.PlayerOneController.FootballEnemyCharacter = footballEnemyJohnGore;
		footballEnemyJohnGore.PlayerDeadHead = deadPlayerHead;
	}

	/// <summary>
	/// An autoGoal credits the side opposite the shooter. Example: the player shooting into their
	/// own goal adds 1 to EnemyScore. A normal goal credits the shooter.
	/// </summary>
	public void ShowGoalMessage(bool playerShooting, bool autoGoal)
	{
		StartCoroutine(ShowGoalMessageCR(playerShooting, autoGoal));
	}
	
	IEnumerator ShowGoalMessageCR(bool playerShooting, bool autoGoal)
	{
		if(playerShooting)
		{
			if(autoGoal)
			{
				Utils.PlaySoundClip(audioSource, soundOut);
				EnemyScore += 1;
			}
			else
			{
				Utils.PlaySoundClip(audioSource, soundGoal);
				PlayerScore += 1;
			}
		}
		else
		{
			if(autoGoal) 
			{
				Utils.PlaySoundClip(audioSource, soundGoal);
				PlayerScore += 1;
			}
			else
			{
				Utils.PlaySoundClip(audioSource, soundOut);
				EnemyScore += 1;	
			}
		}
		
		// Stored before the 4 s wait, so the score persists even if the scene changes during the
		// wait.
		EPP.SetInt("PP_FootballPlayerScore", PlayerScore);
		EPP.SetInt("PP_FootballEnemyScore", EnemyScore);
		
		if(!autoGoal)
		{
			levelStateMachine.ShowText("Goal!");		
		}
		else
		{
			levelStateMachine.ShowText("AutoGoal!");		
		}
		
		yield return new WaitForSeconds(4f);

		// The visible score updates only after the message delay.
		Score.text = PlayerScore+" - "+EnemyScore;
		// The win check comes before the loss check. ShowWinGame and ShowLoseGame zero the stored
		// scores right away when started, because their bodies run synchronously up to the first
		// yield.
		if(PlayerScore >= winningScore)
		{
			StartCoroutine( ShowWinGame() );
			Utils.PostAchievement(Utils.Achievement.WorldCupWinner);
			yield return new WaitForSeconds(2);
			Application.LoadLevel("LevelSelectMenu");
		}
		else if(EnemyScore >= winningScore)
		{
			StartCoroutine(ShowLoseGame());
			yield return new WaitForSeconds(2);
			Application.LoadLevel("LevelSelectMenu");
		}
		else
		{
			ResetRound();
		}
	}
	
	public void ShowOutMessage()
	{
		StartCoroutine(ShowOutMessageCR());
	}
	
	/// <summary>
	/// Shows the arrow. Draw, win and lose each hide it.
	/// </summary>
	public void ShowShootHeadMessage()
	{
		levelStateMachine.ShowText("Kick the head!");	
		arrowGUI.active = true;
	}
	
	IEnumerator ShowOutMessageCR()
	{
		Utils.PlaySoundClip(audioSource, soundOut);
		levelStateMachine.ShowText("Out!");		
		yield return new WaitForSeconds(2f);
		
		ResetRound();
	}

	public void ShowDrawMessage()
	{
		StartCoroutine(ShowDrawMessageCR());
	}
	
	private IEnumerator ShowDrawMessageCR()
	{
		arrowGUI.active = false;
		Utils.PlaySoundClip(audioSource, soundOut);
		levelStateMachine.ShowText("Draw!");					
		yield return new WaitForSeconds(2f);
		
		ResetRound();
	}
	
	private IEnumerator ShowWinGame()
	{
		arrowGUI.active = false;
		Utils.PlaySoundClip(audioSource, soundWin);
		levelStateMachine.ShowText("You Win!");	
		
		EPP.SetInt("PP_FootballPlayerScore", 0);
		EPP.SetInt("PP_FootballEnemyScore", 0);
			
		yield return null;
	}
	
	private IEnumerator ShowLoseGame()
	{		
		arrowGUI.active = false;
		Utils.PlaySoundClip(audioSource, soundLose);
		levelStateMachine.ShowText("You Lose!");	
		
		EPP.SetInt("PP_FootballPlayerScore", 0);
		EPP.SetInt("PP_FootballEnemyScore", 0);
		
		yield return null;
	}
	
	/// <summary>
	/// Reloading the scene resets everything. Awake then reads the stored scores again.
	/// </summary>
	public void ResetRound()
	{
		Application.LoadLevel("GamePlay");		
	}
}
