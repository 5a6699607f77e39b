using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// Pick-ups, power-ups, money and the score multiplier, on the pieces of level 2 (host/PickupScenes.cs).
/// </summary>
[Collection("Engine")]
public class PickupTests
{
	public PickupTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// Holds an axis at value for the frames, then looks.
	/// </summary>
	static string Walk(string axis, int value, int frames)
	{
		return Play.Do("axis " + axis + " " + value, "wait " + frames, "axis " + axis + " 0", "look");
	}

	[Fact]
	public void PickupsUpgradeWeaponsScoreMedalsHealAndBoostForAWhile()
	{
		EPP.SetFloat("PP_Health", 100f);
		PlayerController p = Play.Level(2);
		// Right of the start: the three weapons, the medals, the money bag (gone in Arcade), mini health, PowerUpHealth.
		string screen = Walk("Left and Right P1", 1, 75);
		Assert.Equal(new[] { Cnst.W_MACHINEGUN_L2, Cnst.W_ROCKET_LAUNCHER_L2, Cnst.W_FLAME_THROWER_L2 }, new[] { p.WeaponA, p.WeaponB, p.WeaponC });
		Assert.Contains("[look] bonus500Prefab: Bonus", screen);
		screen = Walk("Left and Right P1", 1, 62);
		Assert.Contains("[look] scoreText: 003500", screen);
		Assert.Equal(300f, p.Health);
		Walk("Left and Right P1", 1, 25);
		Assert.Equal(600f, p.Health);

		// Left of it the damage, defence and speed boosts: the last label shows, and 1.5 times the speed for 15 s.
		screen = Walk("Left and Right P1", -1, 215);
		Assert.Contains("[look] boostSpeedPrefab: Speed", screen);
		Assert.Equal(11, p.FoundPowerUps);
		float x = p.Position.x;
		Walk("Left and Right P1", 1, 50);
		Assert.Equal(x + 9f, p.Position.x, 1);
		screen = Play.Do("wait 750", "look");
		Assert.DoesNotContain("Speed", screen);
		x = p.Position.x;
		Walk("Left and Right P1", 1, 50);
		Assert.Equal(x + 6f, p.Position.x, 1);
	}

	[Fact]
	public void InMercenaryTheMoneyBagAndTheBootyOfAKillAddMoney()
	{
		EPP.SetInt("PP_Arcade", 1);
		EPP.SetInt("PP_AutoAim", 1);
		PlayerController p = Play.Level(2);
		Assert.Null(GameObject.Find("PickupMachineGun"));
		string screen = Walk("Left and Right P1", 1, 125);
		Assert.Contains("[look] scoreText: $000500", screen);
		Assert.Contains("[look] poolScoreTextParent0: $500", screen);
		// The first kamikaze of the squad is shot down ahead; its booty flies to the player who walks up to it.
		Walk("Left and Right P1", -1, 125);
		Play.Do("button down Fire Player 1", "axis Forward and Backward P1 1");
		Assert.True(PlayerTests.Until(() => Play.Find<Booty>() != null, 500));
		Booty booty = Play.Find<Booty>();
		Assert.True((booty.transform.position - p.Position).magnitude > 3f);
		Assert.True(PlayerTests.Until(() => !booty.gameObject.active, 300));
		Assert.True((booty.transform.position - p.Position).magnitude < 1f);
		Assert.Contains("[look] scoreText: $000510", Play.Do("look"));
	}

	[Fact]
	public void EveryThirdKillRaisesTheMultiplierBadgeAndAHitResetsIt()
	{
		EPP.SetInt("PP_AutoAim", 1);
		Play.Level(2);
		Play.Do("button down Fire Player 1");
		string screen = "";
		// Each walk wakes the next kamikaze of the squad, which charges and is shot down at a distance.
		foreach (int frames in new[] { 25, 50, 37 })
		{
			int score = AManager.instance.Score;
			Walk("Forward and Backward P1", 1, frames);
			Assert.True(PlayerTests.Until(() => AManager.instance.Score > score, 1000));
			screen = Play.Do("look");
		}
		Assert.Contains("[look] scoreText: 000040", screen);
		Assert.Contains("[look] scoreMultiplier2X: 2X", screen);
		Assert.Contains("[look] poolScoreTextParent2: 20", screen);
		Play.Do("button up Fire Player 1", "axis Forward and Backward P1 1");
		Assert.True(PlayerTests.Until(() => AManager.instance.ScoreMultiplier == 1, 1000));
		screen = Play.Do("look");
		Assert.DoesNotContain("2X", screen);
		Assert.DoesNotContain("poolScoreTextParent", screen);
	}

	[Fact]
	public void ADroppedPowerUpFallsToTheGroundAndUpgradesAWeaponOfWhoPicksItUp()
	{
		PlayerController p = Play.Level(2);
		// A boss's weapon drop, as the server sends it in a network game.
		Play.Find<LevelStatus>().networkView.RPC("DropPowerUpAtPosition", RPCMode.All, (int)AManager.PoolObjectType.PowerUpWeapon, new Vector3(0f, 1.5f, 4f), Vector3.up, 0f);
		PowerUpDrop drop = Play.Find<PowerUpDrop>();
		Assert.True(PlayerTests.Until(() => !drop.enabled, 100));
		Assert.InRange(drop.transform.position.y, 0f, 0.5f);
		Walk("Forward and Backward P1", 1, 50);
		// The rocket launcher or the flame thrower, one level up.
		Assert.Equal(Cnst.W_ROCKET_LAUNCHER_L1 + Cnst.W_FLAME_THROWER_L1 + 1, p.WeaponB + p.WeaponC);
	}

	/// <summary>
	/// A wall on the power-up layer just beside the bomber of level 2, far from the world's origin: the power-up
	/// it drops (as a boss's death drops its weapon) is thrown along a way clear of the wall for 3 m.
	/// </summary>
	[Fact]
	public void ADropIsThrownClearOfAWallBesideTheEnemy()
	{
		EnemyTests.StartAt("Bomber");
		BomberEnemy bomber = Play.Find<BomberEnemy>();
		Vector3 hand = bomber.Position + Vector3.up * 1.5f;
		GameObject wall = new GameObject("Wall");
		wall.AddComponent(typeof(BoxCollider));
		((BoxCollider)wall.collider).size = new Vector3(2f, 10f, 10f);
		wall.transform.position = hand + new Vector3(2f, 0f, 0f);
		wall.layer = Cnst.LAYER_ENVIRONMENT;
		bomber.DropPowerUp(AManager.PoolObjectType.PowerUpWeapon);
		Vector3 thrown = Play.Find<PowerUpDrop>().transform.position - hand;
		Assert.False(Physics.Raycast(hand, thrown, 3f, 1 << Cnst.LAYER_ENVIRONMENT));
	}

	/// <summary>
	/// The enemies' generator, which decides their drops, from its default seed: every state
	/// stays in 0 to 131070.
	/// </summary>
	[Fact]
	public void TheDropGeneratorsStatesStayInItsRange()
	{
		PersonalRNG rng = new PersonalRNG();
		for (int i = 0; i < 1000; i++)
		{
			Assert.InRange(rng.value, 0f, 1f);
			Assert.InRange(rng.seed, 0, 131070);
		}
	}
}
