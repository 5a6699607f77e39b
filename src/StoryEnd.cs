/*
 * Drives an end-of-game sequence of screens that a single next button steps through, ending on a
 * high-score table and a scene change. Awake ranks, saves and draws the easy and hard tables as
 * the single-player table does, except that co-op games, over the network or in split screen, post
 * to separate online leaderboards. Awake then picks the starting screen. Update polls InputGUI
 * each frame and, by menuState, swaps the visible groups or leaves through
 * NextButtonPressedForTheLastTime, which loads the next level directly, loads it over the network
 * as host, or shows a waiting text as a client. CS_LoadLevel is the RPC through which a peer can
 * make this object load a level.
 */
using UnityEngine;
using Rcon;
using System.Collections;

/// <summary>
/// The NetworkView backs networkView, used for level loading and the [RPC] method; the AudioSource
/// backs audio, which plays the click sounds.
/// </summary>
[RequireComponent(typeof (NetworkView))]
[RequireComponent(typeof (AudioSource))]

public class StoryEnd : MonoBehaviour {
	
	public GameObject BobBackground;
	public GameObject StoryGroup;
	public GameObject MinigoreMercyGroup;
	public GameObject MinigoreGuerrillaGroup;
	public GameObject LeaderBoardGroup;
	public GameObject MinigoreGuerrillaBackground;
	

	
	public GameObject MiniGoreGroup;
	public TextMesh easyLeaderBoard;
	public TextMesh hardLeaderBoard;
	public GameObject newHighScoreText;
	public GameObject easyText;
	public GameObject hardText;
	public GameObject johnGoreCharacterUnlockedText;
	public TextMesh mercenaryArcadeMode;
	public bool addNewScore;
	
	
	
	
	
	public Collider nextButton;
	public Collider miniGoreButton;
	
	
	//MenuState
	public enum MenuState {
		MinigoreMercy,
		MinigoreGuerrilla,
		Story,
		Leaderboard,
		MinigoreAd,
		
		MinigoreHighscore
	};//end MenuState
	
	/// <summary>
	/// Given no start value, so it begins at its default, MinigoreMercy, the first member; Awake
	/// moves it to MinigoreHighscore in one case.
	/// </summary>
	private MenuState menuState;
	
	public GUITexture mouseCursor;
	
	
	public TextMesh textMeshWaitingForServer;
	
	public int maxEntryCount = 5;
	private ArrayList EasyScore;
	private ArrayList HardScore;
	private int newHighScoreIndex = -1;
	private	bool hardDifficulty;
	private bool arcadeGameMode = true;
	/// <summary>
	/// Every loop in this class reuses this field as its counter and resets it before use.
	/// </summary>
	private int i;
	private int newHighScore;
	/// <summary>
	/// True for network play or a stored split-screen flag of 1; InsertEntry uses it to choose the
	/// co-op leaderboards.
	/// </summary>
	private bool coOpMode;
	
	/// <summary>
	/// Captured in Awake so NextButtonPressedForTheLastTime can tell a scene that started networked
	/// from one that did not, even after Utils.IsNetworkGame changes.
	/// </summary>
	private bool thisSceneBeganLikeANetworkGame;


	public AudioClip clickSound;

	private Camera CameraRayCaster;

	void Awake() {
		
		Screen.showCursor = false;
		
		thisSceneBeganLikeANetworkGame = Utils.IsNetworkGame;
		
		if(Utils.IsNetworkGame) {

			Network.SetSendingEnabled(Cnst.DEFAULT_NETWORK_GROUP, true);
		}//end if .. then
				
		Utils.SetScreenOrientation(false);
			
		arcadeGameMode = EPP.GetInt("PP_Arcade", 0) == 0;
			
		EasyScore = new ArrayList();
		HardScore = new ArrayList();
		hardDifficulty = EPP.GetInt("PP_Difficulty", 0) == Cnst.HARD;
		

	 	// Must follow list creation and the mode flag, since it clears the lists and picks key
	 	// names by mode.
	 	LoadEntries();
		
		Utils.sfxOn = EPP.GetInt("PP_SfxOn", 1) == 1;
		
		coOpMode = Utils.IsNetworkGame || (EPP.GetInt("PP_Split_Screen", 0) == 1);
		
		CameraRayCaster = Camera.main;
	
		if(arcadeGameMode) {
			mercenaryArcadeMode.text = "街机模式\n高分榜";
			newHighScore = EPP.GetInt("PP_TotalScore", 0);			
		} else {
			mercenaryArcadeMode.text = "雇佣兵模式\n高分榜";
			newHighScore = EPP.GetInt("PP_TotalMoneyEarned", 0);		
		}
		
		if(addNewScore) {
			newHighScoreIndex = InsertEntry (newHighScore);
			if(newHighScoreIndex != -1) {
				SaveEntries();
			}
		}	
	
		// Redrawn after the index is stored, because InsertEntry draws before newHighScoreIndex is
		// assigned, so only this call marks the new row.
		SetupHighScoreTableText();		
		

	  	
	  	// If player one, or player two in a network game, played CHARACTER_GORE, the story screens
	  	// are skipped: the first group is hidden and the score texts are revealed at once.
	  	if(EPP.GetInt("PP_Character", 0) == Cnst.CHARACTER_GORE	||
		(Utils.IsNetworkGame && (EPP.GetInt("PP_Character_P2", 0) == Cnst.CHARACTER_GORE))) {					
	  		menuState = MenuState.MinigoreHighscore;
			
			MinigoreMercyGroup.gameObject.SetActiveRecursively(false);
	  		MinigoreGuerrillaBackground.gameObject.active = true;	
			StartCoroutine(ShowHighScoreTexts());
  	  
	  	}//end if .. then



  	}
	
	/// <summary>
	/// Reveals the title at once, then the easy label and table 0.1 s apart, the hard label 0.5 s
	/// later, then its table, and the new-score text only when the score placed.
	/// </summary>
	IEnumerator ShowHighScoreTexts() {

		mercenaryArcadeMode.gameObject.active = true;
		
		yield return new WaitForSeconds(0.1f);
		easyText.active = true;
		
		yield return new WaitForSeconds(0.1f);
		easyLeaderBoard.gameObject.active = true;

		
		yield return new WaitForSeconds(0.5f);
		hardText.active = true;
		
		yield return new WaitForSeconds(0.1f);
		hardLeaderBoard.gameObject.active = true;


		
		if(newHighScoreIndex != -1) {
			yield return new WaitForSeconds(0.1f);
			newHighScoreText.active = true;
		}//end if .. then

		
	}

	void Update() {
		
		Utils.SetScreenOrientation(true);
		
		InputGUI.UpdateMouseCursorGUITexture(mouseCursor);
		// Must run before the switch below, which reads InputGUI.inputActivity and
		// InputGUI.hitCollider.
		InputGUI.CheckForInputActivity(CameraRayCaster);
		
		
		// Each state reacts only to a hit on its own buttons; any other hit is ignored.
		if(InputGUI.inputActivity) {
		
			var hitCollider = InputGUI.hitCollider;		
			
			switch(menuState) {
			
				case MenuState.MinigoreHighscore:
					if(nextButton == hitCollider) {
						Utils.PlaySoundClip(audio, clickSound);
						NextButtonPressedForTheLastTime();
					}
					break;
			
				// Moves to the next screen. On the first pass it also stores the unlock flag and
				// shows the unlock text; later passes find the flag already set and show nothing.
				case MenuState.MinigoreMercy:
					if(nextButton == hitCollider) {
						Utils.PlaySoundClip(audio, clickSound);
						
						menuState = MenuState.MinigoreGuerrilla;
										
						MinigoreMercyGroup.gameObject.SetActiveRecursively(false);
						MinigoreGuerrillaGroup.gameObject.SetActiveRecursively(true);
						
						if(EPP.GetInt("PP_JohnGoreUnlocked", 0) == 0) {
							EPP.SetInt("PP_JohnGoreUnlocked", 1);
							johnGoreCharacterUnlockedText.gameObject.active = true;
						}//end if .. then
						
					}//end if .. then
					
					break;
					
					
					// Opens the story screen and hides the unlock text that the previous state may
					// have shown.
					case MenuState.MinigoreGuerrilla:
						
						if(nextButton == hitCollider) {
							Utils.PlaySoundClip(audio, clickSound);
							
							menuState = MenuState.Story;	
							
														
							MinigoreGuerrillaGroup.gameObject.SetActiveRecursively(false);
				  	  		StoryGroup.gameObject.SetActiveRecursively(true);
				  	  		
				  	  		BobBackground.gameObject.active = true;
				  	  		johnGoreCharacterUnlockedText.gameObject.active = false;
				  	  		


							
						}//end if .. then
						
						break;
						
					// The next button leaves the scene; the other button opens an external URL and
					// keeps this state.
					case MenuState.MinigoreAd:
						
						if(nextButton == hitCollider) {
							Utils.PlaySoundClip(audio, clickSound);
							
							NextButtonPressedForTheLastTime();

							
						} else if(miniGoreButton == hitCollider) {	
							Utils.PlaySoundClip(audio, clickSound);			
							Application.OpenURL("http://itunes.com/apps/minigore");
						}//end if .. then .. else
						break;
					
					// Leaving the story starts the score reveal and moves to the Leaderboard
					// state, whose next press leaves the scene.
					case MenuState.Story:
				
				  	  if(nextButton == hitCollider) {
				  	  		Utils.PlaySoundClip(audio, clickSound);
				  	  		
				  	  		StoryGroup.gameObject.SetActiveRecursively(false);			  	
			  	  			StartCoroutine(ShowHighScoreTexts());
			  	  			menuState = MenuState.Leaderboard;
							
				  	  }//end if .. then
				  	  
				  	  break;
				  	  
				  case MenuState.Leaderboard:
				  	  if(nextButton == hitCollider) {
				  	  	Utils.PlaySoundClip(audio, clickSound);
				  	  	NextButtonPressedForTheLastTime();

				  	  }//end if .. then
				  	  
				  	  break;
				  	  

				}//end switch

		}//end if .. then
				
			
		// Runs every frame, whether or not there was input.
		InputGUI.HandleMouseHoveringEvents(CameraRayCaster, this);		

				
	}//end Update()
	
	/// <summary>
	/// Hides the cursor, then picks the exit. A network host with Wi-Fi loads LevelSelectMenu for
	/// all peers through networkView, a host without Wi-Fi loads MainMenu locally, and a client
	/// only shows the waiting text and stays. Outside a network game, a scene that began networked
	/// goes to MainMenu and one that did not goes to LevelSelectMenu.
	/// </summary>
	void NextButtonPressedForTheLastTime() {
		mouseCursor.gameObject.active = false;
		
		if(Utils.IsNetworkGame) {
			if(Network.isServer) {
				if(Utils.IsWifiAvailable) {
					Utils.NetworkLoadLevel(networkView, "LevelSelectMenu");
				} else {
					Application.LoadLevel("MainMenu");
				}
			} else {
				textMeshWaitingForServer.gameObject.active = true;
				textMeshWaitingForServer.text = "等待主机"; //"WAITING FOR HOST";
			}//end if .. then .. else
			
		} else {
			if(thisSceneBeganLikeANetworkGame) {
				Application.LoadLevel("MainMenu");
			} else {
				Application.LoadLevel("LevelSelectMenu");
			}//end if .. then .. else
		}//end if .. then .. else		
	}//end NextButtonPressedForTheLastTime()
	
	/// <summary>
	/// The [RPC] attribute lets peers call this through the NetworkView; it clears
	/// LevelStatus.otherPlayerFinishedLoading so the flag starts false for the level being loaded.
	/// </summary>
	[RPC]
	public void CS_LoadLevel(string aLevel) 
	{
		
		Debug.Log("CS_LoadLevel in StoryEnd");
		
		LevelStatus.otherPlayerFinishedLoading = false;
		Application.LoadLevel(aLevel);
	}

	
		/// <summary>
		/// Ranks the score as the single-player table does, but the online board depends on three
		/// flags: difficulty, co-op and mode. A co-op mercenary game on hard, for example, posts to
		/// CoOpMercenaryHard. The score is posted even when it does not place locally, and -1 is
		/// returned when it beats no stored entry.
		/// </summary>
		int InsertEntry(int score) {
		int index = -1;
	
		if(!hardDifficulty) {
			if(Utils.isAppGenuine()) {
			   if(coOpMode) {
				   if(arcadeGameMode) {
					   Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpArcadeEasy, score);
				   } else {
					   Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpMercenaryEasy, score);
				   }//end if .. then .. else
				} else {
				   if(arcadeGameMode) {
					   Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeEasy, score);
				   } else {
					   Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryEasy, score);
				   }//end if .. then .. else				   
			   }//end if .. then				  
			}//end if .. then				
			
			for (i=0 ; i<EasyScore.Count; i++) {
					if (score > (int)EasyScore[i]) {
						EasyScore.Insert (i, score);
						index = i;
						break;
					}
				}
			if (EasyScore.Count > maxEntryCount) {
					EasyScore.RemoveRange (maxEntryCount, EasyScore.Count - maxEntryCount);
				}
					
		} else {
			if(Utils.isAppGenuine()) {
			   if(coOpMode) {
				   if(arcadeGameMode) {
					   Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpArcadeHard, score);
				   } else {
					   Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpMercenaryHard, score);
				   }//end if .. then .. else
				} else {
				   if(arcadeGameMode) {
					   Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeHard, score);
				   } else {
					   Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryHard, score);
				   }//end if .. then .. else		
			   }//end if .. then		
			}//end if .. then
			
			for (i=0 ; i<HardScore.Count; i++) {
					if (score > (int)HardScore[i]) {
						HardScore.Insert (i, score);
						index = i;
						break;
					}
				}
			
			if (HardScore.Count > maxEntryCount) {
					HardScore.RemoveRange (maxEntryCount, HardScore.Count - maxEntryCount);
					
				}				
		}//end if .. then .. else
		
		SetupHighScoreTableText();
		return index;
	}
	
	/// <summary>
	/// Fills each list with exactly maxEntryCount values, 0 for missing keys, which
	/// SetupHighScoreTableText relies on when it indexes both lists.
	/// </summary>
	void LoadEntries() {
		EasyScore.Clear();
		HardScore.Clear();
		
		int score = 0;
		if(arcadeGameMode) {
			for (i=0 ; i<maxEntryCount ; i++)  {
				score = EPP.GetInt("PP_HighScore_Easy"+i, 0);				
				EasyScore.Add(score);
			}			
			
					
			for (i=0 ; i<maxEntryCount ; i++)  {
				score = EPP.GetInt("PP_HighScore_Hard"+i, 0);				
				
				HardScore.Add(score);
			}			
		} else {
			for (i=0 ; i<maxEntryCount ; i++)  {
				score = EPP.GetInt("PP_HighScoreMerc_Easy"+i, 0);				
				EasyScore.Add(score);
			}			
			
					
			for (i=0 ; i<maxEntryCount ; i++)  {
				score = EPP.GetInt("PP_HighScoreMerc_Hard"+i, 0);				
				
				HardScore.Add(score);
			}			
		}//end if .. then .. else
	}
	
	/// <summary>
	/// Saves only the current difficulty's list, under the key family for the mode that LoadEntries
	/// reads.
	/// </summary>
	void SaveEntries() {
		if(arcadeGameMode) {
			if (!hardDifficulty) {
				for (i=0 ; i<EasyScore.Count ; i++) {					
					EPP.SetInt("PP_HighScore_Easy"+i, (int)EasyScore[i]);
				}
	
			} else {
				for (i=0 ; i<HardScore.Count ; i++) {
					EPP.SetInt("PP_HighScore_Hard"+i, (int)HardScore[i]);
				}			
			}			
		} else {
		if (!hardDifficulty) {
			for (i=0 ; i<EasyScore.Count ; i++) {					
				EPP.SetInt("PP_HighScoreMerc_Easy"+i, (int)EasyScore[i]);
			}

		} else {
			for (i=0 ; i<HardScore.Count ; i++) {
				EPP.SetInt("PP_HighScoreMerc_Hard"+i, (int)HardScore[i]);
			}			
		}
				
		}//end if .. then .. else
	}
	
	/// <summary>
	/// Writes one "rank. value" line per row, with "$" before mercenary values; the new row in the
	/// current difficulty's table shows "&lt;." in place of its rank, e.g. "&lt;. $350" instead of
	/// "3. $350".
	/// </summary>
	void SetupHighScoreTableText() {
		easyLeaderBoard.text = string.Empty;	
		hardLeaderBoard.text = string.Empty;	

		string robotDollarSign = "$";
		if(arcadeGameMode) {
			robotDollarSign = string.Empty;
		} else {
			robotDollarSign = "$";
		}//end if .. then .. else
		
		for (i=0; i<maxEntryCount; i++) {
			if(i== newHighScoreIndex) {
				if (!hardDifficulty) {
					easyLeaderBoard.text += "<. "+robotDollarSign + (int)EasyScore[i] + "\n";
					hardLeaderBoard.text += (i+1) +". "+ robotDollarSign + (int)HardScore[i] + "\n";
				} else {
					easyLeaderBoard.text += (i+1) +". "+ robotDollarSign + (int)EasyScore[i] + "\n";
					hardLeaderBoard.text += "<. "+robotDollarSign + (int)HardScore[i] + "\n";
				}
			} else {
				easyLeaderBoard.text += (i+1) +". "+ robotDollarSign + (int)EasyScore[i] + "\n";
				hardLeaderBoard.text += (i+1) +". "+ robotDollarSign + (int)HardScore[i] + "\n";
			}//end if .. then .. else
		}	
	}
	

	/// <summary>
	/// Writes 0 to the arcade easy and hard keys, then reloads the lists and redraws the tables.
	/// </summary>
	void WipeoutPrefs() {
		
		for (i=0 ; i<maxEntryCount ; i++) {
			EPP.SetInt("PP_HighScore_Easy"+i, 0);
			EPP.SetInt("PP_HighScore_Hard"+i, 0);
		}
		LoadEntries();
		
		SetupHighScoreTableText();	
	}

}
