using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The level pieces of level 2 (host/PieceScenes.cs), each met in its zone: raft, canyon chase, teleport,
/// projectile catcher, fire area, explosive barrel, and the sandbag challenge with its timer.
/// </summary>
[Collection("Engine")]
public class LevelPieceTests
{
	public LevelPieceTests()
	{
		Play.Fresh();
	}

	const string Walk = "axis Forward and Backward P1 1", Stop = "axis Forward and Backward P1 0";

	[Fact]
	public void RaftCarriesThePlayerDownTheRiverAndLetsHimOffAtTheEnd()
	{
		PlayerController player = EnemyTests.StartAt("Raft");
		GameObject bridge = GameObject.Find("BridgeEnd");
		Play.Do(Walk, "wait 20", Stop);
		Assert.Equal("Raft", player.transform.parent.name);
		Play.Do("wait 320");
		Assert.Null(player.transform.parent);
		Assert.InRange(player.Position.z, -55f, -53f);
		Assert.False(bridge.active);
		Play.Do(Walk, "wait 20", Stop);
		Assert.True(player.Position.z > -52f);
	}

	[Fact]
	public void ExcavatorInTheCanyonHitsTheLaggingPlayerIntoARockAndSweepsDebris()
	{
		PlayerController player = EnemyTests.StartAt("Canyon");
		Play.Do(Walk, "wait 35", Stop, "wait 400");
		Assert.True(player.Health <= 540f);
		Assert.Null(GameObject.Find("Rock"));
		Assert.Null(GameObject.Find("Debris"));
	}

	/// <summary>
	/// In split screen the excavator hits player one, whose shove passes close by player two: player two is
	/// shoved on too, but takes none of the excavator's damage for it.
	/// </summary>
	[Fact]
	public void InSplitScreenThePartnerShovedByTheExcavatorHitPlayerTakesNoDamage()
	{
		EPP.SetInt("PP_Split_Screen", 1);
		PlayerController one = EnemyTests.StartAt("Canyon");
		PlayerController two = Play.Find<MainController>().PlayerTwoController;
		Play.Do(Walk, "axis Forward and Backward P2 1", "wait 35", Stop, "axis Forward and Backward P2 0");
		PlayerTests.Until(() => one.IsControllable, 300);
		// Both step aside of the rock, player two to a metre beside and a metre ahead of player one.
		Play.Do("axis Left and Right P1 -1", "axis Left and Right P2 -1", "wait 25", "axis Left and Right P1 0", "wait 8",
			"axis Left and Right P2 0", "axis Forward and Backward P2 1", "wait 8", "axis Forward and Backward P2 0");
		float z = two.Position.z;
		Assert.True(PlayerTests.Until(() => one.Health < 600f, 100));
		Play.Do("wait 20");
		Assert.True(two.Position.z > z + 3f);
		Assert.Equal(600f, two.Health);
	}

	[Fact]
	public void TeleportTriggerMovesThePlayerToItsDestination()
	{
		PlayerController player = EnemyTests.StartAt("Teleport");
		Play.Do(Walk, "wait 40", Stop);
		Assert.True(player.Position.z > 135f);
	}

	[Fact]
	public void ProjectileCatcherLetsARocketThroughTheWallBehindIt()
	{
		EnemyTests.StartAt("Catcher");
		Play.Do("button down Player1 Weapon 2", "wait 1", "button up Player1 Weapon 2", "button down Fire Player 1", "wait 2", "button up Fire Player 1", "wait 20");
		Assert.True(Play.Find<GrenadeReact>().transform.position.z > GameObject.Find("Wall").transform.position.z);
	}

	[Fact]
	public void MolotovFireAreaSetsOnFireTheEnemyThatRunsIn()
	{
		EPP.SetInt("PP_WeaponC", Cnst.W_MOLOTOV);
		EnemyTests.StartAt("FireArea");
		Play.Do("button down Player1 Weapon 3", "wait 1", "button up Player1 Weapon 3", "button down Fire Player 1", "wait 2", "button up Fire Player 1", "wait 30");
		KamikazeFast kamikaze = Play.Find<KamikazeFast>();
		Assert.False(AManager.instance.EnemyIsOnFire(kamikaze.transform));
		Play.Do("wait 100");
		Assert.True(AManager.instance.EnemyIsOnFire(kamikaze.transform));
	}

	[Fact]
	public void ShotBarrelExplodesAndTakesTheTurretBesideItAlong()
	{
		EnemyTests.StartAt("Explosive");
		Play.Do("button down Fire Player 1", "wait 100");
		Assert.Null(GameObject.Find("ExplosiveObject"));
		Assert.Null(GameObject.Find("SentryGun"));
		Assert.Equal(2, AManager.instance.KilledDamageReceivers);
	}

	[Fact]
	public void SandbagChallengeTimerRunsAndStopsWhenTheSandbagsAreDestroyed()
	{
		// A minute played in the level before the autosave it resumes.
		EPP.SetFloat("PP_TimeLevel", 60f);
		EnemyTests.StartAt("Sandbags");
		Assert.Contains("[look] ChallengeTimer: 01:01", Play.Do("wait 50", "look"));
		string screen = Play.Do("button down Fire Player 1", "wait 150", "button up Fire Player 1", "look");
		Assert.Contains("CrystalUnityBasic: challenge result", screen);
		string stopped = screen.Substring(screen.IndexOf("[look] ChallengeTimer"));
		Assert.Contains(stopped.Split('\n')[0], Play.Do("wait 100", "look"));
	}
}
