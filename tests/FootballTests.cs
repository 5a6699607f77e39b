using System.IO;
using UnityEngine;
using Rcon;
using Xunit;

[Collection("Engine")]
public class FootballTests
{
	public FootballTests()
	{
		Play.Fresh();
	}

	[Fact]
	public void ScratchCoords()
	{
		EPP.SetInt("PPS_Survival_Mode", 1);
		Play.Start("GamePlay");
		Play.Do("wait 100");
		Play.Find<MainController>().ShopSetAvailable();
		Play.Do("key down Escape", "wait 2", "key up Escape", "wait 2");
		string o = "";
		foreach (string n in new[] { "WeaponIcon2", "WeaponIcon4", "WeaponSlotB", "WeaponSlotC", "weaponsBackButton" })
			o += n + " " + Play.Find<MainController>().pauseCamera.WorldToScreenPoint(GameObject.Find("WeaponsShop(Clone)/" + n).transform.position) + "\n";
		File.WriteAllText("/tmp/h21/coords.txt", o);
	}

	[Fact]
	public void ScratchHost()
	{
		File.Copy("/tmp/h21/wave5.prefs", "/tmp/h21/copy.prefs", true);
		PlayerPrefs.Path = "/tmp/h21/copy.prefs";
		Program.Main(new[] { "/tmp/h21/wave7.txt" });
		string e = "";
		foreach (BaseEnemy b in GameObject.Find("LevelSurvival").GetComponentsInChildren<BaseEnemy>()) e += b.name + " " + b.transform.position + " dead " + b.Dead + " hp " + typeof(BaseEnemy).GetField("hitPoints", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(b) + "\n";
		File.WriteAllText("/tmp/h21/hout.txt", Play.Screen + "\n" + e + "player " + Play.Find<PlayerController>().transform.position + "\nkilled " + AManager.TotalKilledEnemies);
	}

	[Fact]
	public void ScratchSurv()
	{
		File.Copy("/tmp/h21/wave5.prefs", "/tmp/h21/copy.prefs", true);
		PlayerPrefs.Path = "/tmp/h21/copy.prefs";
		Play.Start(Scenes.FirstScene);
		Play.Do(File.ReadAllLines("/tmp/h21/start.txt"));
		var sw = new StringWriter();
		sw.WriteLine("aa " + EPP.GetInt("PP_AutoAim", -1) + " arc " + EPP.GetInt("PPS_Arcade", -1) + " hp " + EPP.GetFloat("PPS_Health", -1) + " shootstick " + Play.Find<PlayerController>().ShootStickMode + " diff " + AManager.difficultyLevel + " hard " + AManager.HardDifficulty);
		Play.Do("wait 80", "button down Fire Player 1");
		for (int k = 0; k < 20; k++) { Play.Do("wait 50"); sw.WriteLine("killed " + AManager.TotalKilledEnemies + " shop " + Play.Find<MainController>().ShopAvailable + " pos " + Play.Find<PlayerController>().transform.forward + " ts " + Time.timeScale + " paused " + Play.Find<MainController>().Paused + " ctrl " + Play.Find<PlayerController>().IsControllable + " shooting " + Play.Find<PlayerController>().Shooting + " enemies " + AManager.instance.enemyList.Count + " spawned " + GameObject.Find("LevelSurvival").GetComponentsInChildren<BaseEnemy>().Length + " t " + Time.timeSinceLevelLoad + " player " + Play.Find<PlayerController>().transform.position); }
		File.WriteAllText("/tmp/h21/sout.txt", Play.Screen + "\n----\n" + sw);
	}

	[Fact]
	public void Scratch()
	{
		EPP.SetInt("PP_CurrentLevel", 8);
		Play.Start("GamePlay");
		var sw = new StringWriter();
		Play.Do("wait 2");
		var pc = Play.Find<PlayerController>();
		var john = Play.Find<BossJohnGore>();
		Play.Do("axis Left and Right P1 1", "wait 60");
		john.SendMessage("ApplyDamage", new AttackerInfo(pc.transform, 100000f));
		for (int k = 0; k < 40; k++)
		{
			Play.Do("wait 5");
			var h = GameObject.Find("JohnGore_DeadHead");
			sw.WriteLine(k * 5 + " player " + pc.transform.position + " head " + (h ? h.transform.position + " " + h.rigidbody.velocity : "-"));
		}
		File.WriteAllText("/tmp/h21/fout.txt", Play.Screen + "\n----\n" + sw);
	}
}
