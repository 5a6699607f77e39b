/*
 * Tests survival mode: each test sets saved prefs, starts the GamePlay scene through
 * StartSurvival, then drives frames, input and clicks through Play and checks the printed "look"
 * output and the prefs. The constructor's Play.Fresh wipes the engine and prefs first, so only
 * prefs set in the test before StartSurvival are read when the scene loads. Spawned finds the
 * enemies taken out of the pools under LevelSurvival, so tests can kill them directly with
 * ApplyDamage messages.
 */
using System.Linq;
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// Survival: the waves drawn from the environment's enemy pools, the weapons shop between waves, the results
/// table at death.
/// </summary>
[Collection("Engine")]
public class SurvivalTests
{
	public SurvivalTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// A new survival game as MainMenu starts it (PPS_Arcade 1 is Wave Attack, 0 Classic) with this much money.
	/// </summary>
	static void StartSurvival(int arcade, int money)
	{
		EPP.SetInt("PPS_Survival_Mode", 1);
		EPP.SetInt("PPS_Arcade", arcade);
		// The money lives in the score pref; the shop test later reads it back as the "$" score
		// text.
		EPP.SetInt("PPS_Score", money);
		EPP.SetInt("PPWS_Weapon1", 1);
		Play.Start("GamePlay");
		// The 100 frames let the first wave spawn before tests call Spawned.
		Play.Do("wait 100");
	}

	/// <summary>
	/// The spawned enemies now out of the pools.
	/// </summary>
	static BaseEnemy[] Spawned()
	{
		// Unity's GetComponentsInChildren skips inactive objects, so enemies still parked in a
		// pool are left out, and the Spawnable filter drops enemies placed in the level by hand.
		return GameObject.Find("LevelSurvival").GetComponentsInChildren<BaseEnemy>().Where(e => e.spawnMode == BaseEnemy.SpawnMode.Spawnable).ToArray();
	}

	[Fact]
	public void WaveAttackSpawnsFromThePoolsAndTheShopOpensOnceTheWaveIsDown()
	{
		StartSurvival(1, 0);
		Assert.NotEmpty(Spawned());
		string screen = "";
		// At most 40 rounds of 25 frames, 1000 frames in all. Output is gathered every round
		// because "Wave cleared!" may be shown only briefly.
		for (int i = 0; i < 40 && !Play.Find<MainController>().ShopAvailable; i++)
		{
			foreach (BaseEnemy e in Spawned())
			{
				e.SendMessage("ApplyDamage", new AttackerInfo(Play.Find<PlayerController>().transform, 10000f));
			}
			screen += Play.Do("wait 25", "look");
		}
		Assert.Contains("CentreText: Wave cleared!", screen);
		Assert.Contains("ShopEnterButton: Shop", screen);
		Assert.Contains("CentreText: Wave 2", Play.Do("wait 300", "look"));
	}

	[Fact]
	public void AKilledEnemyDropsAPowerUpWhenItsDrawIsBelowTheChance()
	{
		StartSurvival(0, 0);
		PlayerController player = Play.Find<PlayerController>();
		// Seed 1 draws 43691/131071 next, seed 0 draws 1/131071; the chance is 0.08.
		foreach (int seed in new[] { 1, 0 })
		{
			// The second pass's empty check shows that seed 1's draw of about 0.33 dropped
			// nothing. Seed 0's draw of about 0.0000076 is below 0.08, so that pass drops the
			// single power-up.
			Assert.Empty(Object.FindObjectsOfType(typeof(PowerUpDrop)));
			BaseEnemy enemy = Spawned()[0];
			enemy.PersonalRandomNumber.seed = seed;
			enemy.SendMessage("ApplyDamage", new AttackerInfo(player.transform, 10000f));
			Play.Do("wait 200");
		}
		Assert.Single(Object.FindObjectsOfType(typeof(PowerUpDrop)));
	}

	[Fact]
	public void AMedalPickedUpInSurvivalAddsATenthOfItsCampaignBonus()
	{
		StartSurvival(0, 0);
		// A dropped gold medal, as LevelStatus.DropPowerUpAtPosition shows it, just ahead of the player.
		Transform medal = GameObject.Find("LevelSurvival").transform.Find("powerUpMedalGold");
		medal.position = Play.Find<PlayerController>().Position + new Vector3(0f, 0f, 2f);
		medal.gameObject.SetActiveRecursively(true);
		string screen = Play.Do("axis Forward and Backward P1 1", "wait 20", "axis Forward and Backward P1 0", "look");
		Assert.Contains("[look] bonus2000Prefab: Bonus", screen);
		// Money starts at 0, so 000200 is a tenth of the 2000 bonus.
		Assert.Contains("[look] scoreText: 000200", screen);
	}

	[Fact]
	public void ShopBuysUpgradesAndEquipsByDragWithTheMoney()
	{
		EPP.SetInt("PPWS_Weapon4", 1);
		EPP.SetInt("PPS_WeaponC", 4);
		StartSurvival(1, 10000);
		// As LevelStatus does once a wave is down.
		Play.Find<MainController>().ShopSetAvailable();
		string shop = "WeaponsShop(Clone)/", buy = "click " + shop + "WeaponBubbleGroup/WeaponBubbleBuy";
		Play.Do("key down Escape", "wait 2", "key up Escape", "click " + shop + "WeaponIcon2");
		// The first buy of weapon 2 costs 1900 (10000 to 8100) and sets PPS_WeaponB to 12.
		Assert.Contains("AvailableMoneyText: $8100", Play.Do(buy, "wait 30", "look"));
		Assert.Equal(12, EPP.GetInt("PPS_WeaponB", 0));
		// The second buy upgrades slot B to 13, then weapon 4 is selected and bought.
		Play.Do(buy, "wait 30", "click " + shop + "WeaponIcon4", buy, "wait 30");
		Camera pause = Play.Find<MainController>().pauseCamera;
		Vector3 from = pause.WorldToScreenPoint(GameObject.Find(shop + "WeaponIcon4").transform.position);
		Vector3 to = pause.WorldToScreenPoint(GameObject.Find(shop + "WeaponSlotC").transform.position);
		// Mouse down, move and up each get their own frames so the shop sees a drag from the icon
		// to slot C.
		string screen = Play.Do("mouse " + from.x + " " + from.y, "mousedown", "wait 2", "mouse " + to.x + " " + to.y, "wait 2", "mouseup", "wait 2", "look");
		// The upgrade and weapon 4 together cost 6300 (8100 to 1800).
		Assert.Contains("AvailableMoneyText: $1800", screen);
		Assert.Contains("WeaponNameText: 霰弹枪 一级", screen);
		Assert.Equal(13, EPP.GetInt("PPS_WeaponB", 0));
		Assert.Equal(17, EPP.GetInt("PPS_WeaponC", 0));
		Assert.Contains("scoreText: $001800", Play.Do("click " + shop + "weaponsBackButton", "wait 2", "look"));
		Assert.False(Play.Find<MainController>().Paused);
	}

	/// <summary>
	/// In split screen the shop, opened the first time, takes the size of the two-player placeholder.
	/// </summary>
	[Fact]
	public void SplitScreenShopTakesTheTwoPlayerPlaceholdersScale()
	{
		EPP.SetInt("PP_Split_Screen", 1);
		StartSurvival(1, 0);
		MainController m = Play.Find<MainController>();
		m.weaponsShopPosition_2P.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		m.ShopSetAvailable();
		Play.Do("key down Escape", "wait 2", "key up Escape");
		Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), GameObject.Find("WeaponsShop(Clone)").transform.localScale);
	}

	[Fact]
	public void ClassicSurvivalEndsWithTheResultsTableAtDeath()
	{
		EPP.SetInt("PP_HighScore_Survival0", 300);
		StartSurvival(0, 500);
		Assert.NotEmpty(Spawned());
		PlayerController player = Play.Find<PlayerController>();
		player.SendMessage("ApplyDamage", new AttackerInfo(Spawned()[0].transform, 100000f));
		string screen = Play.Do("wait 300", "look");
		Assert.Contains("statsSurvivalEndText: Survived for: 00:0", screen);
		// The new 500 ranks above the old 300 and replaces the saved high score.
		Assert.Contains("new high score! |  | <. 500 | 2. 300 | 3. 0", screen);
		Assert.Contains("buttonSurvivalRetry: Retry", screen);
		Assert.Equal(500, EPP.GetInt("PP_HighScore_Survival0", 0));
	}
}
