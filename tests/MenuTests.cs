/*
 * Walks the menus the way a player would: splash to main menu, single player, survival, split
 * screen, options, credits and online info. Each test starts from a fresh state, and Menu opens
 * MainMenu and clicks named objects 30 frames apart. The tests then check the scene markers in the
 * screen text and the EPP keys that the menus wrote.
 */
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The menus, as a player goes through them from the first scene.
/// </summary>
[Collection("Engine")]
public class MenuTests
{
	public MenuTests()
	{
		Play.Fresh();
	}

	[Fact]
	public void AKeySkipsTheSplashAndTheMainButtonsShow()
	{
		Play.Start(Scenes.FirstScene);
		// Escape is held for two frames and then released, and the menu gets 30 frames to appear
		// before the look.
		string screen = Play.Do("wait 5", "key down Escape", "wait 2", "key up Escape", "wait 30", "look");
		Assert.Contains("[scene] MainMenu", screen);
		Assert.Contains("[look] buttonSinglePlayer: Single Player", screen);
		Assert.Contains("[look] buttonOptions: Options", screen);
	}

	/// <summary>
	/// A main menu whose leaderboards button is left unassigned: a click on empty space quits nothing.
	/// </summary>
	[Fact]
	public void AClickOnEmptySpaceLeavesTheMainMenuOpen()
	{
		Play.Start("MainMenu");
		Play.Find<MainMenu>().buttonLeaderboards = null;
		// The click lands at (2, 2), near the screen corner, while buttonLeaderboards is null; no
		// quit may be requested.
		Play.Do("wait 30", "mouse 2 2", "mousedown", "wait 1", "mouseup", "wait 30");
		Assert.False(Engine.QuitRequested);
	}

	/// <summary>
	/// MainMenu, then a click on each named object in turn, 30 frames apart.
	/// </summary>
	static void Menu(params string[] clicks)
	{
		Play.Start("MainMenu");
		Play.Do("wait 30");
		foreach (string name in clicks)
		{
			Play.Do("click " + name, "wait 30");
		}
	}

	[Fact]
	public void NewMercenaryGameOnHardPlaysBobsStoryThenLevelSelect()
	{
		// boundsMercenary is clicked twice, and after three loadingScreen clicks the story is
		// still showing; the next assert needs a fourth click to reach LevelSelectMenu.
		Menu("buttonSinglePlayer", "boundsMercenary", "boundsMercenary", "characterBob", "boundsHard", "loadingScreen", "loadingScreen", "loadingScreen");
		Assert.DoesNotContain("[scene] LevelSelectMenu", Play.Screen);
		Assert.Contains("[scene] LevelSelectMenu", Play.Do("click loadingScreen", "wait 5"));
		Assert.Equal(1, EPP.GetInt("PP_Arcade", -1));
		Assert.Equal(0, EPP.GetInt("PP_Character", -1));
		// Hard is expected to store difficulty 1, and the new game starts with 5 lives.
		Assert.Equal(1, EPP.GetInt("PP_Difficulty", -1));
		Assert.Equal(5, EPP.GetInt("PP_Lives", -1));
	}

	[Fact]
	public void WaveAttackStartsGamePlayInSurvival()
	{
		Menu("buttonSinglePlayer", "ArcadeMercenarySurvivalButton", "SurvivalButtonWave", "characterSanta");
		// After 100 frames the survival HUD must be up with a zero score.
		Assert.Contains("[look] scoreText: $000000", Play.Do("wait 100", "look"));
		Assert.Contains("[scene+] LevelSurvival", Play.Screen);
		Assert.Equal(1, EPP.GetInt("PPS_Survival_Mode", -1));
		Assert.Equal(1, EPP.GetInt("PPS_Arcade", -1));
		Assert.Equal(1, EPP.GetInt("PPS_CurrentWave", -1));
		Assert.Equal(6, EPP.GetInt("PPS_Character", -1));
	}

	[Fact]
	public void SplitScreenPlayersDifferAndMoveOnTheirOwnKeys()
	{
		// characterScottish is clicked twice, then characterSanta, and the asserts expect 2 for
		// player one and 6 for player two.
		Menu("buttonMultiPlayer", "buttonSameDevice", "boundsArcade", "boundsArcade", "characterScottish", "characterScottish", "characterSanta", "boundsEasy");
		Assert.Equal(2, EPP.GetInt("PP_Character", -1));
		Assert.Equal(6, EPP.GetInt("PP_Character_P2", -1));
		Assert.Contains("[scene+] Player_Santa", Play.Do("click level1", "wait 150"));
		MainController mc = Play.Find<MainController>();
		Vector3 one = mc.PlayerOneController.Position, two = mc.PlayerTwoController.Position;
		// Player one is driven only on the horizontal axis and player two only on forward, for 20
		// frames, and then both axes are zeroed.
		Play.Do("axis Left and Right P1 1", "axis Forward and Backward P2 1", "wait 20", "axis Left and Right P1 0", "axis Forward and Backward P2 0");
		Vector3 movedOne = mc.PlayerOneController.Position - one, movedTwo = mc.PlayerTwoController.Position - two;
		// Each player must move more than 1 along its own axis and less than 0.1 across it, so
		// neither reads the other's input.
		Assert.True(movedOne.x > 1f && Mathf.Abs(movedOne.z) < 0.1f, "P1 moved " + movedOne);
		Assert.True(movedTwo.z > 1f && Mathf.Abs(movedTwo.x) < 0.1f, "P2 moved " + movedTwo);
	}

	[Fact]
	public void OptionsCreditsOnlineInfoAndQuit()
	{
		// Music and sound effects are each toggled once from their defaults, and both keys are
		// expected to end at 0.
		Menu("buttonOptions", "boundsMusic", "boundsSfx", "boundsCredits");
		Assert.Equal(0, EPP.GetInt("PP_MusicOn", -1));
		Assert.Equal(0, EPP.GetInt("PP_SfxOn", -1));
		// After the third credits page, the options credits button is shown again.
		string credits = Play.Do("look", "click CreditsMenu1Group", "wait 5", "look", "click CreditsMenu2Group", "wait 5", "look", "click CreditsMenu3Group", "wait 30", "look");
		Assert.Contains("[look] CreditsMenu1Group: Credits 1/3", credits);
		Assert.Contains("[look] CreditsMenu3Group: Credits 3/3", credits);
		Assert.Contains("[look] creditsButton: Credits", credits);
		string online = Play.Do("click boundsOptionsBack", "wait 30", "click buttonMultiPlayer", "wait 30", "click buttonOnline", "wait 30", "look");
		Assert.Contains("[look] textMeshAboutWifi: You can join a game using", online);
		// buttonCrystal on the online info screen ends in a quit request.
		Play.Do("click textMeshAboutWifi", "wait 5", "click buttonCrystal", "wait 30");
		Assert.True(Engine.QuitRequested);
	}
}
