/*
 * Builds and shows the local top-score tables for the easy and hard difficulties of the mode,
 * arcade or mercenary, that the saved prefs select. Awake loads both lists from EPP and can rank
 * the last game's score into the list for the saved difficulty, posting it online first. If the
 * score places, Awake saves that list, then writes both TextMesh tables and starts a coroutine
 * that reveals the texts one at a time. The lists, the mode and difficulty flags and the marked
 * row index are fields that all the methods share, and each method reuses the field i as its loop
 * counter.
 */
using UnityEngine;
using Rcon;
using System.Collections;

public class LocalHighScore : MonoBehaviour {

	public TextMesh easyLeaderBoard;
	public TextMesh hardLeaderBoard;
	public GameObject newHighScoreText;
	public GameObject easyText;
	public GameObject hardText;
	public TextMesh mercenaryArcadeMode;
	/// <summary>
	/// When true, Awake ranks and saves the score of the game just played; when false the tables
	/// are only shown.
	/// </summary>
	public bool addNewScore;
	
	public int maxEntryCount = 5;
	private ArrayList EasyScore;
	private ArrayList HardScore;
	/// <summary>
	/// Row of the new score in the list for the current difficulty, or -1 when it did not place;
	/// SetupHighScoreTableText marks this row.
	/// </summary>
	private int newHighScoreIndex = -1;
	private	bool hardDifficulty;
	private bool arcadeGameMode = true;
	private int i;
	private int newHighScore;
	
	
	public LevelThankYou levelGameOverController;

	void Awake() {
		Utils.SetScreenOrientation(false);
			
		// Arcade mode is the default: a stored PP_Arcade of 0, or no stored value, selects it.
		arcadeGameMode = EPP.GetInt("PP_Arcade", 0) == 0;
			
		EasyScore = new ArrayList();
		HardScore = new ArrayList();
		hardDifficulty = EPP.GetInt("PP_Difficulty", 0) == Cnst.HARD;
		
	 	// Must run after the lists are created and the mode is known, since it clears the lists
	 	// and picks key names by mode.
	 	LoadEntries();
		
		if(arcadeGameMode) {
			mercenaryArcadeMode.text = "街机模式\n高分榜";
			// Arcade ranks the total score; mercenary ranks total money earned.
			newHighScore = EPP.GetInt("PP_TotalScore", 0);	
		} else {
			mercenaryArcadeMode.text = "雇佣兵模式\n高分榜";
			newHighScore = EPP.GetInt("PP_TotalMoneyEarned", 0);
		}
		
		if(addNewScore) {
			newHighScoreIndex = InsertEntry(newHighScore);
			if(newHighScoreIndex != -1) {
				SaveEntries();
			}
		}
	
		// Redrawn here because InsertEntry draws the tables before newHighScoreIndex is assigned,
		// so only this call puts the marker on the new row.
		SetupHighScoreTableText();	
		
		StartCoroutine(ShowHighScoreTexts());
	}
	


	/// <summary>
	/// Staggers the reveal: the title after 1 s, the easy label and table 0.1 s apart, the hard
	/// label 0.5 s later, then its table, then the new-score text only if the score placed; about
	/// 1.8 s in all, or 1.9 s with that text.
	/// </summary>
	IEnumerator ShowHighScoreTexts(){
		yield return new WaitForSeconds(1.0f);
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
		
		// Tells an assigned controller the reveal is done; when none is assigned the flag is
		// skipped.
		if(levelGameOverController) {
			levelGameOverController.finishedShowingLeaderboard = true;
		}
	}

	/// <summary>
	/// Posts the score online when Utils.isAppGenuine allows, whether or not it places locally. It
	/// then inserts the score before the first stored score it strictly beats and trims the list to
	/// maxEntryCount. Example: an easy list of 500,400,300,200,100 and a score of 350 inserts at
	/// index 2, the 100 drops off and 2 is returned. A score equal to or below every entry, such as
	/// 0 against a table of zeros, is not added and -1 is returned.
	/// </summary>
	int InsertEntry(int score) {
		int index = -1;
	
		if(!hardDifficulty) {
			if(Utils.isAppGenuine()) {
			   if(arcadeGameMode) {
				   Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeEasy, score);
			   } else {
				   Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryEasy, score);
			   }//end if .. then .. else				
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
			   if(arcadeGameMode) {
				   Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeHard, score);
			   } else {
				   Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryHard, score);
			   }//end if .. then .. else		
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
	/// Reads maxEntryCount entries per difficulty and reads missing keys as 0, so each list always
	/// holds exactly maxEntryCount values, which SetupHighScoreTableText indexes without checks.
	/// Arcade and mercenary use separate key families.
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
	/// Writes back only the list for the current difficulty, under the same key names that
	/// LoadEntries reads for the mode.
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
	/// Rebuilds both tables with one "rank. value" line per row, and mercenary values get a "$"
	/// prefix. The marked row of the current difficulty's table shows "&lt;." in place of its rank:
	/// arcade row 2 holding 350 reads "3. 350", or "&lt;. 350" when marked.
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
	/// Zeroes the arcade easy and hard keys, then reloads the lists and redraws the tables from the
	/// stored values.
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
