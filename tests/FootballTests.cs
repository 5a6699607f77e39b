using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The football field of level 8: a fallen player's or John Gore's head is the ball; goals and outs are counted
/// across the round restarts, and the first to 5 wins.
/// </summary>
[Collection("Engine")]
public class FootballTests
{
	public FootballTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// Level 8 picked from LevelSelectMenu, with this tally saved from the earlier rounds.
	/// </summary>
	static void StartField(int playerScore)
	{
		EPP.SetInt("PP_CurrentLevel", 8);
		EPP.SetInt("PP_FootballPlayerScore", playerScore);
		Play.Start("GamePlay");
		Play.Do("wait 60");
	}

	/// <summary>
	/// A deadly hit on the player (John's bullets) or on John (the player's), as a bullet sends it.
	/// </summary>
	static void Hit(Component target, Component attacker)
	{
		target.SendMessage("ApplyDamage", new AttackerInfo(attacker.transform, 100000f));
	}

	[Fact]
	public void JohnKicksTheFallenPlayersHeadInAndTheNextRoundKeepsTheTally()
	{
		StartField(0);
		Hit(Play.Find<PlayerController>(), Play.Find<BossJohnGore>());
		string screen = Play.Do("wait 250", "look", "wait 300", "look");
		Assert.Contains("CentreText: Goal!", screen);
		Assert.Contains("[scene] GamePlay", screen);
		Assert.Contains("FootballScore: 0 - 1", screen);
	}

	[Fact]
	public void AHeadOverTheSideLineIsOutAndScoresNothing()
	{
		StartField(0);
		Play.Do("axis Forward and Backward P1 1", "wait 58", "axis Forward and Backward P1 0");
		Hit(Play.Find<PlayerController>(), Play.Find<BossJohnGore>());
		string screen = Play.Do("wait 20", "look", "wait 150", "look");
		Assert.Contains("CentreText: Out!", screen);
		Assert.Contains("[scene] GamePlay", screen);
		Assert.Contains("FootballScore: 0 - 0", screen);
	}

	[Fact]
	public void TheFifthGoalWinsAndTheTallyStartsOver()
	{
		StartField(4);
		// A step down the field, so that John's head goes into the net at a slant.
		Play.Do("axis Forward and Backward P1 -1", "wait 30", "axis Forward and Backward P1 0");
		Hit(Play.Find<BossJohnGore>(), Play.Find<PlayerController>());
		string screen = Play.Do("wait 10", "look", "wait 300", "look", "wait 150", "look");
		Assert.Contains("CentreText: Kick the head!", screen);
		Assert.Contains("CentreText: You Win!", screen);
		Assert.Contains("FootballScore: 5 - 0", screen);
		Assert.Contains("[scene] LevelSelectMenu", screen);
		Assert.Equal(0, EPP.GetInt("PP_FootballPlayerScore", -1));
	}
}
