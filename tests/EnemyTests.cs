using UnityEngine;
using Rcon;
using Xunit;

[Collection("Engine")]
public class EnemyTests
{
	public EnemyTests()
	{
		Play.Fresh();
	}

	[Fact]
	public void Probe()
	{
		string zone = System.Environment.GetEnvironmentVariable("ZONE") ?? "Bomber";
		EPP.SetInt("PP_Arcade", 0);
		EPP.SetInt("PP_Lives", 9);
		EPP.SetInt("PP_AutoAim", 1);
		EPP.SetInt("PP_CurrentLevel", 2);
		EPP.SetInt("PP_CurrentRespawn", Scenes.ZoneRespawn(zone));
		Play.Start("GamePlay");
		var log = new System.Text.StringBuilder();
		log.AppendLine(Play.Do("wait 30", "look"));
		var ls0 = Play.Find<LevelStatus>(); log.AppendLine("rp=" + (ls0.GetCurrentRespawnPoint() ? ls0.GetCurrentRespawnPoint().name : "-") + " cr=" + EPP.GetInt("PP_CurrentRespawn", -1) + " zr=" + Scenes.ZoneRespawn(zone) + " lvl=" + (GameObject.Find("Level2") != null) + " z=" + (GameObject.Find("Bomber") != null));
		if (ls0.GetCurrentRespawnPoint().name == "Respawn0") { Play.Find<PlayerController>().TeleportTo(GameObject.Find("Respawn" + zone).transform.position); Play.Find<SimpleFollowCamera>().TeleportTo(GameObject.Find("Respawn" + zone).transform.position); }
		string cmds = System.Environment.GetEnvironmentVariable("CMDS") ?? "";
		foreach (string c in cmds.Split(';')) log.AppendLine(Play.Do(c));
		for (int i = 0; i < 40; i++)
		{
			log.AppendLine(Play.Do("wait 10"));
			var p = Play.Find<PlayerController>();
			log.AppendLine(i + " " + p.Position + " par=" + (p.transform.parent ? p.transform.parent.name : "-") + " h=" + p.Health + " sh=" + p.Shooting + " w=" + p.CurrentWeapon + "/" + p.WeaponA + " eq=" + p.WeaponEquiped + " c=" + p.IsControllable + " fw=" + p.transform.forward + " np=" + Physics.Particles.Count + " " + Probe2());
		}
		log.AppendLine(Play.Do("look"));
		System.IO.File.WriteAllText("/tmp/h10/probe.txt", log.ToString() + "\n=====\n" + Play.Screen);
	}

	static string Probe2()
	{
		string s = "";
		foreach (string n in (System.Environment.GetEnvironmentVariable("OBJS") ?? "").Split(','))
		{
			GameObject g = GameObject.Find(n);
			s += n + (g ? "@" + g.transform.position + (g.active ? "" : "(off)") + (g.GetComponent(typeof(BaseEnemy)) ? ((BaseEnemy)g.GetComponent(typeof(BaseEnemy))).CurrentState.ToString() + " hp=" + typeof(BaseEnemy).GetField("hitPoints", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(g.GetComponent(typeof(BaseEnemy))) : "") : "=gone") + " ";
		}
		return s;
	}
}
