using System;
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The player in a level of GamePlay: moving and aiming, shooting, being hurt, losing lives, and the co-op revive.
/// </summary>
[Collection("Engine")]
public class PlayerTests
{
	public PlayerTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// Runs frames until done holds or maxFrames have run; whether it holds.
	/// </summary>
	internal static bool Until(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !done(); i += 5)
		{
			Play.Do("wait 5");
		}
		return done();
	}

	/// <summary>
	/// A one-frame press of a button.
	/// </summary>
	internal static string Press(string button)
	{
		Play.Do("button down " + button, "wait 1", "button up " + button);
		return Play.Do("wait 1");
	}

	[Fact]
	public void PlayerRegistersMovesOnTheKeysAndPadAndAimsWithTheMouse()
	{
		PlayerController p = Play.Level(1);
		MainController m = Play.Find<MainController>();
		Assert.Same(p.transform, AManager.instance.playerList[0]);
		Play.Do("axis Forward and Backward P1 1", "wait 50", "axis Forward and Backward P1 0");
		Assert.Equal(6f, p.Position.z, 0);

		// The 3D cursor goes where the mouse points on the ground, and the armed player turns to it.
		Vector3 aim = p.Position + new Vector3(3f, 0f, 3f);
		Vector3 s = Camera.main.WorldToScreenPoint(aim);
		Play.Do("mouse " + s.x + " " + s.y, "wait 2");
		Assert.True((m.mouseCursor3D.position - aim).magnitude < 1.5f);
		Assert.InRange(p.transform.eulerAngles.y, 35f, 55f);

		m.inputDeviceP1 = MainController.InputDevice.XBox;
		Play.Do("axis Horizontal -1", "wait 50", "axis Horizontal 0");
		Assert.Equal(-6f, p.Position.x, 0);

		m.inputDeviceP1 = MainController.InputDevice.iPhone;
		// A finger held on the right of the left pad walks the player right, moved to the left of it walks him
		// back, lifted stops him.
		Vector3 pad = Camera.main.WorldToScreenPoint(m.LeftControlPad.position);
		float x = p.Position.x;
		Play.Do("touch down 3 " + (pad.x + 10f) + " " + pad.y, "wait 50");
		Assert.Equal(x + 6f, p.Position.x, 0);
		Play.Do("touch move 3 " + (pad.x - 10f) + " " + pad.y, "wait 25", "touch up 3", "wait 25");
		Assert.Equal(x + 3f, p.Position.x, 0);
	}

	[Fact]
	public void ShootingWithEachWeaponKeyKillsAnEnemyAndTheScoreRises()
	{
		EPP.SetInt("PP_AutoAim", 1);
		PlayerController p = Play.Level(1);
		Assert.Equal(new[] { 1, Cnst.W_MACHINEGUN_L1, Cnst.W_ROCKET_LAUNCHER_L1, Cnst.W_FLAME_THROWER_L1 }, new[] { p.CurrentWeapon, p.WeaponA, p.WeaponB, p.WeaponC });
		Press("Player1 Weapon 2");
		Assert.Equal(2, p.CurrentWeapon);
		Assert.Null(Play.Find<GrenadeReact>());
		Play.Do("button down Fire Player 1", "wait 2", "button up Fire Player 1", "wait 1");
		Assert.NotNull(Play.Find<GrenadeReact>());
		Press("Switch Weapon P1");
		Assert.Equal(3, p.CurrentWeapon);
		Press("Switch Weapon P1");
		Assert.Equal(1, p.CurrentWeapon);

		// Auto-aim turns the player to the enemies in sight as he walks up the level firing.
		Play.Do("button down Fire Player 1", "axis Forward and Backward P1 1");
		Assert.True(Until(() => AManager.instance.Score > 0, 1000));
		Assert.Contains("[look] scoreText: " + AManager.instance.Score.ToString("000000"), Play.Do("look"));

		// A pooled enemy that wakes in sight is in the target list twice: once the nearer of two is killed, auto-aim
		// turns to the live one.
		Play.Do("button up Fire Player 1", "axis Forward and Backward P1 0");
		LevelStatus level = Play.Find<LevelStatus>();
		Transform near = level.SpawnEnemyAtPosition(p.Position + new Vector3(-3f, 0f, 8f), BaseDestructable.SpawnEnemyType.EnemyShooting);
		Transform far = level.SpawnEnemyAtPosition(p.Position + new Vector3(4f, 0f, 12f), BaseDestructable.SpawnEnemyType.EnemyShooting);
		Play.Do("wait 15");
		near.SendMessage("ApplyDamage", new AttackerInfo(p.transform, 10000f));
		Assert.True(Until(() => Vector3.Dot(p.transform.forward, (far.position - p.Position).normalized) > 0.99f, 20));
	}

	[Fact]
	public void EnemiesWakeAndHurtThePlayerWhoLosesALifeRespawnsAndAtNoLivesTheGameIsOver()
	{
		EPP.SetInt("PP_Lives", 1);
		EPP.SetFloat("PP_Health", 100f);
		PlayerController p = Play.Level(1);
		PlayerUI ui = Play.Find<MainController>().PlayerOneUI;
		Transform enemy = GameObject.Find("Level1").transform.Find("KamikazeEnemy");
		Vector3 burn = ui.healthTopBurn.localPosition;
		Assert.False(enemy.gameObject.active);
		// Walking up the level 5 m right of its way wakes the kamikaze (within 40 m), which runs at the player at a slant
		// and blows up on him.
		Play.Do("axis Left and Right P1 1", "wait 60", "axis Left and Right P1 0");
		Play.Do("axis Forward and Backward P1 1", "wait 330", "axis Forward and Backward P1 0", "wait 20");
		Assert.True(enemy.gameObject.active);
		Assert.True(enemy.position.z < 60f);
		Assert.True(Until(() => !enemy.gameObject, 500));
		Assert.True(p.Health < 100f);
		// Back on the way the shooter wakes and finishes him.
		Play.Do("axis Left and Right P1 -1", "wait 60", "axis Left and Right P1 0");
		Assert.True(ui.healthTopBurn.localPosition.x < burn.x);
		Assert.True(Until(() => p.Dead, 1000));
		Assert.True(Until(() => !p.Dead, 200));
		Assert.Equal(new Vector3(0f, 0f, 30f), p.Position);
		Assert.Equal(600f, p.Health);
		Assert.Equal(1, EPP.GetInt("PPA_LostALife", 0));
		Assert.Contains("[look] playerLives: 0", Play.Do("look"));
		Assert.True(Until(() => Play.Screen.Contains("[scene] GameOver"), 3000));
	}

	[Fact]
	public void InSplitScreenADownedPlayerCrawlsUntilThePartnerRevivesHimAndBothDownDie()
	{
		EPP.SetInt("PP_Split_Screen", 1);
		PlayerController one = Play.Level(1);
		PlayerController two = Play.Find<MainController>().PlayerTwoController;
		// A hit as the enemies' bullets send it.
		AttackerInfo shot = new AttackerInfo(GameObject.Find("Level1").transform.Find("ShootingEnemy"), 1000f);
		one.ApplyDamage(shot);
		Assert.True(one.Crawling);
		// Crawling at 0.3 of the speed toward the partner, into the reach of the revive.
		float x = one.Position.x;
		Play.Do("axis Left and Right P1 1", "wait 25", "axis Left and Right P1 0");
		Assert.Equal(x + 0.9f, one.Position.x, 1);
		Assert.Contains("[look] CentreText: Tap R to Revive", Play.Do("look"));
		for (int i = 0; i < 9; i++)
		{
			Press("Revive Button P2");
		}
		Assert.False(one.Crawling);
		Assert.Equal(300f, one.Health);

		one.ApplyDamage(shot);
		two.ApplyDamage(shot);
		Assert.True(one.Dead && two.Dead);
		Assert.True(Until(() => Play.Screen.Contains("[scene] GameOver"), 200));
	}
}
