using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The campaign loop: picking a level in LevelSelectMenu, saving to a slot and loading it back,
/// resuming the autosave.
/// </summary>
[Collection("Engine")]
public class CampaignTests
{
	public CampaignTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// A new Arcade game with Bob, as the menus leave it, at LevelSelectMenu.
	/// </summary>
	static void NewGameAtLevelSelect()
	{
		SaveManager.ResetPrefsForNewGame(false, true, false);
		EPP.SetInt("PP_Lives", 9);
		Play.Start("LevelSelectMenu");
	}

	[Fact]
	public void ANewArcadeGameOpensOnlyTheFirstLevelAndPicksIt()
	{
		NewGameAtLevelSelect();
		string screen = Play.Do("wait 5", "look");
		Assert.Contains("[look] level1: " + Cnst.LEVEL_NAMES[0] + "\n", screen);
		for (int level = 2; level <= 7; level++)
		{
			Assert.Contains("[look] level" + level + ": " + Cnst.LEVEL_NAMES[level - 1] + " | Locked", screen);
		}
		// What a checkpoint of an earlier level saved does not carry into a level started from its beginning.
		EPP.SetInt("PP_Score", 10);
		EPP.SetFloat("PP_Health", 527f);
		screen = Play.Do("click level2", "wait 5", "click level1", "wait 100", "look");
		Assert.Contains("[look] scoreText: 000000", screen);
		Assert.Equal(Play.Find<PlayerController>().MaxHealth, Play.Find<PlayerController>().Health);
		Assert.Contains("[scene] GamePlay", screen);
		Assert.Contains("[scene+] Level1", screen);
		Assert.DoesNotContain("Level2", screen);
		Assert.Equal(1, EPP.GetInt("PP_GameInProgress", 0));
	}

	[Fact]
	public void ASlotSavedInLevelSelectLoadsBackFromTheMainMenu()
	{
		NewGameAtLevelSelect();
		EPP.SetInt("PP_RankLevel2", 4);
		EPP.SetInt("PP_TotalScore", 1500);
		Play.Do("click saveSlot1", "wait 2");
		EPP.SetInt("PP_RankLevel2", 5);
		EPP.SetInt("PP_TotalScore", 0);
		string screen = Play.Do("click backButton", "wait 30", "click buttonSinglePlayer", "wait 20", "click buttonLoadGame", "wait 20", "look",
			"click saveSlotRectangle1", "wait 60", "look");
		Assert.Contains("[look] saveSlotHeaderText1: " + Cnst.LEVEL_NAMES[1], screen);
		Assert.Contains("9 Lives | 001500", screen);
		Assert.Contains("[scene] LevelSelectMenu", screen);
		Assert.Contains("[look] level2: " + Cnst.LEVEL_NAMES[1] + "\n", screen);
		Assert.Equal(1500, EPP.GetInt("PP_TotalScore", 0));
	}

	[Fact]
	public void TheAutosaveAfterACheckpointResumesTheLevel()
	{
		NewGameAtLevelSelect();
		Play.Do("click level1", "wait 100", "axis Forward and Backward P1 1", "wait 300", "axis Forward and Backward P1 0");
		Play.Start("MainMenu");
		string screen = Play.Do("wait 30", "click buttonSinglePlayer", "wait 20", "click buttonLoadGame", "wait 20", "look",
			"click autosaveSlotStoryRectangle", "wait 100");
		Assert.Contains("[look] autosaveSlotStoryHeaderText: " + Cnst.LEVEL_NAMES[0] + " - AutoSave", screen);
		Assert.Contains("[scene+] Level1", screen);
		Assert.Equal(30f, Play.Find<PlayerController>().transform.position.z, 0);
	}
}
