using System;
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// A level through the host's GamePlay scene and LevelStatus: the start, the checkpoints, the pause menu and the
/// results.
/// </summary>
[Collection("Engine")]
public class LevelTests
{
	public LevelTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// Starts the level of an Arcade game with 9 lives, a machine gun and a rocket launcher at the given checkpoint
	/// (0 as LevelSelectMenu starts a level, more for a resumed autosave); returns what was shown on the first frame
	/// and 30 frames later.
	/// </summary>
	static string StartLevel(int level, int respawn = 0)
	{
		EPP.SetInt("PP_Arcade", 0);
		EPP.SetInt("PP_Lives", 9);
		EPP.SetInt("PP_WeaponA", Cnst.W_MACHINEGUN_L1);
		EPP.SetInt("PP_WeaponB", Cnst.W_ROCKET_LAUNCHER_L1);
		EPP.SetInt("PP_WeaponC", 0);
		EPP.SetInt("PP_CurrentLevel", level);
		EPP.SetInt("PP_CurrentRespawn", respawn);
		Play.Start("GamePlay");
		return Play.Do("look", "wait 30", "look");
	}

	/// <summary>
	/// The player's death, as any hit that takes all of its health.
	/// </summary>
	static void Die()
	{
		PlayerController player = Play.Find<PlayerController>();
		player.ApplyDamage(new AttackerInfo(null, player.MaxHealth));
	}

	[Fact]
	public void LevelStartsAtTheRespawnPointWithTheHud()
	{
		string screen = StartLevel(1, 1);
		int loaded = screen.IndexOf("[scene+] Level1");
		PlayerUI hud = Play.Find<MainController>().PlayerOneUI;
		Assert.Contains("[look] LoadingText: Loading...", screen.Substring(0, loaded));
		Assert.DoesNotContain("Loading...", screen.Substring(loaded));
		Assert.Equal(new Vector3(0f, 0f, 30f), Play.Find<PlayerController>().Position);
		Assert.Contains("[look] playerLives: 9", screen);
		Assert.Contains("[look] scoreText: 000000", screen);
		Assert.True(hud.healthCigar.gameObject.active);
		Assert.True(hud.WeaponSlotA.gameObject.active && hud.WeaponSlotB.gameObject.active);
		Assert.False(hud.WeaponSlotC.gameObject.active);
	}

	[Fact]
	public void CheckpointSavesAndTheNextLifeStartsThere()
	{
		StartLevel(1);
		Assert.DoesNotContain("GO!", Play.Do("axis Forward and Backward P1 1", "wait 150", "look"));
		Assert.Contains("[look] CentreText: GO!", Play.Do("wait 120", "axis Forward and Backward P1 0", "wait 20", "look"));
		Assert.Equal(1, EPP.GetInt("PP_CurrentRespawn", 0));
		Assert.InRange(EPP.GetFloat("PP_TimeLevel", 0f), 5f, 6f);
		Die();
		Assert.Contains("[look] playerLives: 8", Play.Do("wait 120", "look"));
		Assert.Equal(new Vector3(0f, 0f, 30f), Play.Find<PlayerController>().Position);
	}

	/// <summary>
	/// Played as John Gore (character 1), level 7's TriggerWinLevel before the plain end wins it and unlocks football.
	/// </summary>
	[Theory]
	[InlineData(1, 0, "LevelSelectMenu")]
	[InlineData(7, 0, "StoryEnd")]
	[InlineData(7, 1, "StoryEnd")]
	public void WalkingIntoTheEndWithTheEnemiesDeadRanksAndUnlocksTheNext(int level, int character, string next)
	{
		EPP.SetInt("PP_Character", character);
		StartLevel(level, 1);
		PlayerController player = Play.Find<PlayerController>();
		GameObject.Find("ShootingEnemy").SendMessage("ApplyDamage", new AttackerInfo(player.transform, 10000f));
		GameObject.Find("KamikazeEnemy").SendMessage("ApplyDamage", new AttackerInfo(player.transform, 10000f));
		// CheckDeadEnemies, 50 m ahead.
		string screen = Play.Do("axis Forward and Backward P1 1", "wait 420", "axis Forward and Backward P1 0", "wait 300", "look");
		MainController mc = Play.Find<MainController>();
		Assert.Contains("[look] statsLevelClearTexture: Level Clear", screen);
		// Rank A (all killed, no damage, well within the par time) brings two extra lives.
		Assert.Contains("[look] statsExtraLife2Texture: +1 Life", screen);
		Assert.Contains("[look] playerLives: 11", screen);
		// Each label of the left column stands on its value's row.
		string[] left = mc.statsTextLeft.text.Split('\n'), middle = mc.statsTextMiddle.text.Split('\n');
		Assert.Equal(mc.statsTextRight.text.Split('\n').Length, left.Length);
		Assert.Equal("Rank", left[Array.IndexOf(middle, "A")]);
		Assert.Equal(1, EPP.GetInt("PP_RankLevel" + level, 0));
		Assert.Equal(4, EPP.GetInt("PP_RankLevel" + (level + 1), 0));
		Assert.Equal(character, EPP.GetInt("PP_FootballLevelUnlocked", 0));
		Assert.Contains("[scene] " + next, Play.Do("click statsTextLeft", "wait 2"));
	}

	[Fact]
	public void PauseMenuStopsTimeTakesTheOptionsAndQuits()
	{
		StartLevel(1);
		Assert.Contains("[look] resumeButton: Resume", Play.Do("key down Escape", "wait 1", "key up Escape", "wait 1", "look"));
		Assert.Equal(0f, Time.timeScale);
		Play.Do("click optionsButton", "click autoAimButton", "click musicButton", "click vfxButton", "click sfxButton");
		Assert.Equal(new[] { 1, 0, 0, 0 }, new[] { EPP.GetInt("PP_AutoAim", 0), EPP.GetInt("PP_MusicOn", 1), EPP.GetInt("PP_VfxOn", 1), EPP.GetInt("PP_SfxOn", 1) });
		// The sensitivity knob starts at the left (1); dragged right, it is saved on resuming.
		Play.Do("mouse 227 53", "mousedown", "wait 1", "mouse 250 53", "wait 1", "mouseup", "wait 1");
		Assert.DoesNotContain("resumeButton", Play.Do("click optionsBackButton", "click resumeButton", "wait 1", "look"));
		Assert.Equal(1f, Time.timeScale);
		Assert.InRange(EPP.GetFloat("PP_MouseSensitivity", 0f), 2.5f, 3f);
		Play.Do("key down Escape", "wait 1", "key up Escape", "click quitButton");
		Assert.Contains("[scene] MainMenu", Play.Do("click buttonYesConfirm", "wait 2"));
	}

	[Fact]
	public void RestartGoesBackToTheLivesAndWeaponsTheLevelStartedWith()
	{
		StartLevel(1);
		Die();
		Assert.Contains("[look] playerLives: 8", Play.Do("wait 120", "look"));
		// The score a checkpoint saved.
		EPP.SetInt("PP_Score", 3500);
		Play.Do("key down Escape", "wait 1", "key up Escape", "click restartButton");
		string screen = Play.Do("click buttonYesConfirm", "wait 40", "look");
		Assert.Contains("[scene] GamePlay", screen);
		Assert.Contains("[look] playerLives: 9", screen);
		Assert.Contains("[look] scoreText: 000000", screen);
		PlayerController player = Play.Find<PlayerController>();
		Assert.Equal(new[] { Cnst.W_MACHINEGUN_L1, Cnst.W_ROCKET_LAUNCHER_L1, 0 }, new[] { player.WeaponA, player.WeaponB, player.WeaponC });
	}
}
