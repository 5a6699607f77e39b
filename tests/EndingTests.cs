using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The ends of a campaign run: the GameOver scene at 0 lives and StoryEnd after level 7,
/// each with this run's Arcade score of 500 against a table holding 900.
/// </summary>
[Collection("Engine")]
public class EndingTests
{
	public EndingTests()
	{
		Play.Fresh();
		EPP.SetInt("PP_Arcade", 0);
		EPP.SetInt("PP_Difficulty", 0);
		EPP.SetInt("PP_HighScore_Easy0", 900);
		EPP.SetInt("PP_TotalScore", 500);
	}

	[Theory]
	[InlineData("yesButton", "LevelSelectMenu", 9, 0)]
	[InlineData("noButton", "MainMenu", 0, 500)]
	public void GameOverTablesTheScoreThenContinuesOrQuits(string button, string scene, int lives, int totalScore)
	{
		Play.Start("GameOver");
		string screen = Play.Do("wait 120", "look", "mousedown", "mouseup", "wait 20", "click " + button, "wait 5");
		Assert.Contains("[look] easyLeaderBoard: 1. 900 | <. 500 | 3. 0", screen);
		Assert.Contains("[look] newHighScoreText: NEW HIGH SCORE", screen);
		Assert.Equal(500, EPP.GetInt("PP_HighScore_Easy1", 0));
		Assert.Contains("[scene] " + scene, screen);
		Assert.Equal(lives, EPP.GetInt("PP_Lives", 0));
		Assert.Equal(totalScore, EPP.GetInt("PP_TotalScore", 0));
	}

	[Fact]
	public void StoryEndUnlocksJohnGoreShowsTheTablesAndReturnsToLevelSelect()
	{
		Play.Start("StoryEnd");
		string screen = Play.Do("look", "click nextButton", "wait 2", "look", "click nextButton", "wait 2", "look",
			"click nextButton", "wait 60", "look", "click nextButton", "wait 5");
		Assert.Contains("[look] MinigoreMercyGroup: The End: mercy", screen);
		Assert.Contains("[look] johnGoreCharacterUnlockedText: John Gore unlocked", screen);
		Assert.Contains("[look] StoryGroup: The End: story", screen);
		Assert.Contains("[look] easyLeaderBoard: 1. 900 | <. 500 | 3. 0", screen);
		Assert.Equal(1, EPP.GetInt("PP_JohnGoreUnlocked", 0));
		Assert.Equal(500, EPP.GetInt("PP_HighScore_Easy1", 0));
		Assert.Contains("[scene] LevelSelectMenu", screen);
	}

	/// <summary>
	/// John Gore's player goes straight to the tables; a scene that began as a LAN game whose network is
	/// gone leaves for MainMenu.
	/// </summary>
	[Fact]
	public void StoryEndOfALostNetworkGameReturnsToTheMainMenu()
	{
		EPP.SetInt("PP_Character", 1);
		Network.InitializeServer(1, 25000, false);
		Play.Start("StoryEnd");
		Network.Disconnect();
		string screen = Play.Do("wait 60", "look", "click nextButton", "wait 5");
		Assert.DoesNotContain("The End", screen);
		Assert.Contains("[look] easyLeaderBoard: 1. 900 | <. 500 | 3. 0", screen);
		Assert.Contains("[scene] MainMenu", screen);
	}
}
