using System.Globalization;
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The boss fights of levels 3 to 7 (BossScenes.cs), played as a player would: walk up, aim with the mouse, shoot.
/// </summary>
[Collection("Engine")]
public class BossTests
{
	const string Ahead = "axis Forward and Backward P1 ";
	const string Right = "axis Left and Right P1 ";
	const string Fire = "button down Fire Player 1";

	public BossTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// A new Arcade game with Bob at the start of the level, aiming straight ahead; then the commands.
	/// </summary>
	static string Fight(int level, params string[] commands)
	{
		EPP.SetInt("PP_Arcade", 0);
		EPP.SetInt("PP_Lives", 9);
		Play.Level(level);
		Play.Do("mouse 245 320");
		return Play.Do(commands);
	}

	static float Health
	{
		get { return Play.Find<PlayerController>().Health; }
	}

	[Fact]
	public void ChainSawBossWakesChopsThePlayerAndItsDeathWinsTheLevel()
	{
		string screen = Fight(3, Ahead + "1", "wait 100", Ahead + "0", Fire, "wait 500", "look");
		Assert.Null(GameObject.Find("BossChainSaw"));
		Assert.True(Health < 600f);
		Assert.Contains("[look] statsLevelClearTexture: Level Clear", screen);
	}

	/// <summary>
	/// A player standing in the chainsaw's reach is chopped for about chopTime (1 s), then the boss takes a breather.
	/// </summary>
	[Fact]
	public void ChainSawBurstLastsAboutChopTimeThenTheBossRests()
	{
		Fight(3, Ahead + "1", "wait 100", Ahead + "0");
		for (int i = 0; i < 500 && Health == 600f; i++)
		{
			Play.Do("wait 1");
		}
		Assert.True(Health < 600f);
		Play.Do("wait 80");
		float afterBurst = Health;
		Play.Do("wait 25");
		Assert.Equal(afterBurst, Health);
	}

	[Fact]
	public void RocketBossFiresRocketsAndItsDeathWinsTheLevel()
	{
		string screen = Fight(4, Ahead + "1", "wait 170", Ahead + "0", Fire, "wait 500", "look");
		Assert.Null(GameObject.Find("BossRocket"));
		Assert.True(Health < 600f);
		Assert.Contains("[look] statsLevelClearTexture: Level Clear", screen);
	}

	[Fact]
	public void MachineGunBossShootsThePlayerAndDiesWithoutEndingTheLevel()
	{
		string screen = Fight(5, Ahead + "1", "wait 100", Ahead + "0", Fire, "wait 300", "look");
		Assert.Null(GameObject.Find("BossMachineGun"));
		Assert.True(Health < 600f);
		Assert.Contains("[look] scoreText: 001000", screen);
		Assert.DoesNotContain("Level Clear", screen);
	}

	/// <summary>
	/// The end-boss trigger at z 10 brings the excavator in to z 20; it idles while the player keeps 19 m off, and
	/// shrugs off the fire from the front, but from its side it goes down, and the rocket boss jumps off it.
	/// </summary>
	[Fact]
	public void ExcavatorTakesHitsOnlyFromTheSideAndDropsTheRocketBoss()
	{
		Fight(6, Ahead + "1", "wait 100", Ahead + "0", "wait 75", Ahead + "-1", "wait 65", Ahead + "0", Fire, "wait 250",
			"button up Fire Player 1", Right + "1", "wait 160", Right + "0", Ahead + "1", "wait 160", Ahead + "0");
		Assert.NotNull(GameObject.Find("ExcavatorBoss"));
		string screen = Play.Do("mouse 0 180", Fire, "wait 200", "look");
		Assert.Null(GameObject.Find("ExcavatorBoss"));
		Assert.NotNull(GameObject.Find("BossRocket"));
		Assert.Contains("[look] scoreText: 001000", screen);
	}

	/// <summary>
	/// The cut scene at z 8 brings in the mini Gore; the player stands where the clovers come, and each three open
	/// a window of full damage. His head, kicked, wins the level.
	/// </summary>
	[Fact]
	public void MiniGoreFallsToCloverPowerAndAKickToHisHeadWinsTheLevel()
	{
		string fight = Fight(7, Ahead + "1", "wait 80", Ahead + "0", "wait 250", Ahead + "1", "wait 40", Ahead + "0", Fire, "wait 300", "look");
		Assert.Contains("[look] GUI_SinglePlayerMiniGoreHead: Mini Gore", fight);
		Assert.Contains("[look] SinglePlayerCloverPlayerOne1: Bob clover", fight);
		Play.Do("wait 700", "button up Fire Player 1");
		Assert.Null(GameObject.Find("JohnGore"));
		Vector3 to = (GameObject.Find("JohnGore_DeadHead").transform.position - Play.Find<PlayerController>().Position).normalized;
		string screen = Play.Do(Right + to.x.ToString(CultureInfo.InvariantCulture), Ahead + to.z.ToString(CultureInfo.InvariantCulture), "wait 100", "look");
		Assert.DoesNotContain("Mini Gore", screen);
		Assert.Contains("[look] statsLevelClearTexture: Level Clear", Play.Do("wait 300", "look"));
	}

	/// <summary>
	/// On its own lane at x 30 of level 3: the bombers on the fort bomb a player within 12 m; the fort falls to
	/// the player's fire and takes its bombers and walls with it, leaving its ruin.
	/// </summary>
	[Fact]
	public void FortFallsAndTakesItsBombersWithIt()
	{
		Fight(3, Right + "1", "wait 250", Right + "0", Ahead + "1", "wait 108", Ahead + "0", "wait 150", Fire, "wait 200");
		Assert.True(Health < 600f);
		Assert.Null(GameObject.Find("Fort"));
		Assert.Null(GameObject.Find("FortWalls"));
		Assert.Null(GameObject.Find("FortBomber1"));
		Assert.NotNull(GameObject.Find("FortRuins"));
	}
}
