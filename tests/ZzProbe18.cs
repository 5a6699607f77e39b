using UnityEngine;
using Rcon;
using Xunit;
[Collection("Engine")]
public class ZzProbe18
{
	public ZzProbe18() { Play.Fresh(); }
	[Fact]
	public void P()
	{
		EPP.SetInt("PP_Lives", 9);
		foreach (string slot in new[] { "A", "B", "C" }) EPP.SetInt("PP_Weapon" + slot, 0);
		EPP.SetInt("PP_CurrentLevel", 1);
		Play.Start("GamePlay");
		var log = new System.Text.StringBuilder();
		log.AppendLine(Play.Do("wait 30"));
		var p = Play.Find<MainController>().PlayerOneController;
		var g = GameObject.Find("MachineGunPickup");
		log.AppendLine("eq " + p.WeaponEquiped + " " + p.WeaponA + " " + p.WeaponB + " cw " + p.CurrentWeapon + " gun " + (g ? g.transform.GetChild(0).collider.bounds.center + " " + g.transform.GetChild(0).collider.bounds.size : "-") + " " + p.collider.bounds.size);
		log.AppendLine(Play.Do("look", "axis Left and Right P1 1", "wait 5", "axis Left and Right P1 0", "wait 10", "look"));
		log.AppendLine(Play.Do("axis Left and Right P1 1", "wait 25", "axis Left and Right P1 0", "wait 10", "look"));
		log.AppendLine(p.Position + " eq " + p.WeaponEquiped + " ctl " + p.IsControllable);
		log.AppendLine(Play.Do("button down Fire Player 1", "wait 3"));
		log.AppendLine(p.Position + " shooting " + p.Shooting + " eq " + p.WeaponEquiped + " ctl " + p.IsControllable);
		log.AppendLine(Play.Do("wait 7", "button up Fire Player 1", "wait 10", "look"));
		System.IO.File.WriteAllText("/tmp/t18/gun.txt", log.ToString() + "\n=====\n" + Play.Screen);
	}
}
