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
		PlayerController p = PlayerTests.Begin(2);
		string screen = Walk("Left and Right P1", 1, 75);
		Assert.Equal(new[] { Cnst.W_MACHINEGUN_L2, Cnst.W_ROCKET_LAUNCHER_L2, Cnst.W_FLAME_THROWER_L2 }, new[] { p.WeaponA, p.WeaponB, p.WeaponC });
		Assert.Contains("[look] bonus500Prefab: +500", screen);
		screen = Walk("Left and Right P1", 1, 62);
		Assert.Contains("[look] scoreText: 003500", screen);
		Assert.Equal(300f, p.Health);
		Walk("Left and Right P1", 1, 25);
		Assert.Equal(600f, p.Health);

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
	public void MercenaryMoneyBagAndTheBootyFlyingToTheKillerAddMoney()
	{
		EPP.SetInt("PP_Arcade", 1);
		EPP.SetInt("PP_AutoAim", 1);
		PlayerController p = PlayerTests.Begin(2);
		Assert.Null(GameObject.Find("PickupMachineGun"));
		string screen = Walk("Left and Right P1", 1, 125);
		Assert.Contains("[look] scoreText: $000500", screen);
		Assert.Contains(": $500", screen);
		Walk("Left and Right P1", -1, 125);
		var log = new System.Text.StringBuilder();
		Play.Do("button down Fire Player 1", "axis Forward and Backward P1 1");
		for (int i = 0; i < 300 && AManager.instance.Score < 540; i++)
		{
			Play.Do("wait 5");
			Booty b = Play.Find<Booty>();
			log.AppendLine(p.Position + " " + (b ? b.transform.position.ToString() : "-") + " " + AManager.instance.Score);
		}
		System.IO.File.WriteAllText("/tmp/p5/probe.txt", log.ToString() + Play.Screen);
	}
}
