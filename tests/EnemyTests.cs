using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The enemies beyond the plain ones, each met in its zone of level 2 (host/EnemyScenes.cs).
/// </summary>
[Collection("Engine")]
public class EnemyTests
{
	public EnemyTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// Level 2 of an Arcade game with Bob and auto-aim, resumed at the checkpoint of a zone; returns the player.
	/// </summary>
	internal static PlayerController StartAt(string zone)
	{
		EPP.SetInt("PP_Arcade", 0);
		EPP.SetInt("PP_Lives", 9);
		EPP.SetInt("PP_AutoAim", 1);
		EPP.SetInt("PP_CurrentRespawn", Scenes.ZoneRespawn(zone));
		return Play.Level(2);
	}

	[Fact]
	public void BomberThrowsABombAtThePlayerAndDiesUnderFire()
	{
		PlayerController player = StartAt("Bomber");
		Play.Do("wait 300");
		Assert.True(player.Health < 600f);
		string screen = Play.Do("button down Fire Player 1", "wait 150", "look");
		Assert.Null(GameObject.Find("BomberEnemy"));
		Assert.Contains("[look] scoreText: 000010", screen);
	}

	/// <summary>
	/// The server's switch to Idle reaching the bomber in its wind-up, as it reaches a client's copy in a network
	/// game: no bomb is thrown then, but the bomber keeps it and throws it at its next attack.
	/// </summary>
	[Fact]
	public void BomberCutShortInItsWindUpThrowsAtItsNextAttack()
	{
		PlayerController player = StartAt("Bomber");
		BomberEnemy bomber = Play.Find<BomberEnemy>();
		Assert.True(PlayerTests.Until(() => bomber.CurrentState == BaseEnemy.EnemyState.Attack, 300));
		Play.Do("wait 5");
		Play.Find<LevelStatus>().networkView.RPC("CS_SynchronizeEnemyState", RPCMode.All, 100, (int)BaseEnemy.EnemyState.Idle);
		Play.Do("wait 100");
		Assert.Equal(600f, player.Health);
		Play.Do("wait 300");
		Assert.True(player.Health < 600f);
	}

	[Fact]
	public void FlamerSetsThePlayerOnFire()
	{
		PlayerController player = StartAt("Flamer");
		Play.Do("wait 60");
		Assert.True(player.Health < 600f);
		string screen = Play.Do("button down Fire Player 1", "wait 150", "look");
		Assert.Null(GameObject.Find("FlamerEnemy"));
		Assert.Contains("[look] scoreText: 000010", screen);
	}

	[Fact]
	public void FastKamikazeShotDownBeforeItReachesThePlayerScores()
	{
		PlayerController player = StartAt("Kamikaze");
		string screen = Play.Do("button down Fire Player 1", "wait 150", "look");
		Assert.Null(GameObject.Find("KamikazeFast"));
		Assert.Equal(600f, player.Health);
		Assert.Contains("[look] scoreText: 000010", screen);
	}

	[Fact]
	public void SurvivalKamikazeBlowsUpOnThePlayerForNoPointsAndFreesItsPoolSlot()
	{
		PlayerController player = StartAt("SpawnHouse");
		Play.Do("wait 60");
		SurvivalKamikaze kamikaze = Play.Find<SurvivalKamikaze>();
		string screen = Play.Do("wait 130", "look");
		Assert.True(player.Health < 600f);
		Assert.False(kamikaze.gameObject.active);
		Assert.Contains("[look] scoreText: 000000", screen);
	}

	[Fact]
	public void SpawnHouseSendsKamikazesUntilItIsShotDown()
	{
		StartAt("SpawnHouse");
		Play.Do("button down Fire Player 1", "wait 200", "button up Fire Player 1");
		Assert.Null(Play.Find<SpawnHouse>());
		Assert.True(GameObject.Find("Ruin").active);
		Play.Do("wait 400");
		Assert.Null(Play.Find<SurvivalKamikaze>());
	}

	[Fact]
	public void SentryGunShootsBurstsAtThePlayerAndIsShotDown()
	{
		PlayerController player = StartAt("Sentry");
		Play.Do("wait 100");
		Assert.True(player.Health < 600f);
		string screen = Play.Do("button down Fire Player 1", "wait 100", "look");
		Assert.Null(GameObject.Find("SentryGun"));
		Assert.Contains("[look] scoreText: 000010", screen);
	}

	[Fact]
	public void RiverTurretShootsThePlayerOnTheRaftAndIsShotDown()
	{
		PlayerController player = StartAt("Raft");
		Play.Do("axis Forward and Backward P1 1", "wait 20", "axis Forward and Backward P1 0", "wait 100");
		Assert.True(player.Health < 600f);
		string screen = Play.Do("button down Fire Player 1", "wait 100", "look");
		Assert.Null(GameObject.Find("SentryGunRiver"));
		Assert.Contains("[look] scoreText: 000010", screen);
	}
}
