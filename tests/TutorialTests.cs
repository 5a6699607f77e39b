using UnityEngine;
using Rcon;
using Xunit;

[Collection("Engine")]
public class TutorialTests
{
	public TutorialTests()
	{
		Play.Fresh();
	}

	[Fact]
	public void Probe()
	{
		EPP.SetInt("PP_Lives", 9);
		EPP.SetInt("PP_CurrentLevel", 1);
		Play.Start("GamePlay");
		var log = new System.Text.StringBuilder();
		log.AppendLine(Play.Do("wait 30", "look"));
		var p = Play.Find<PlayerController>();
		log.AppendLine("weq=" + p.WeaponEquiped + " cw=" + p.CurrentWeapon + " gui=" + GameObject.Find("GUICamera").camera.enabled);
		log.AppendLine(Play.Do("axis Forward and Backward P1 1", "wait 5", "axis Forward and Backward P1 0", "wait 10", "look"));
		log.AppendLine("weq=" + p.WeaponEquiped + " cw=" + p.CurrentWeapon + " gui=" + GameObject.Find("GUICamera").camera.enabled);
		Vector3 s = Camera.main.WorldToScreenPoint(p.Position);
		log.AppendLine("screen " + s + " pos " + p.Position);
		log.AppendLine(Play.Do("mouse 470 " + s.y, "wait 5", "button down Fire Player 1", "wait 60"));
		for (int i = 1; i <= 4; i++) { var t = GameObject.Find("RangeTarget" + i); log.AppendLine(i + " " + t.collider.enabled + " " + t.collider.bounds.center + " " + t.collider.bounds.size); }
		log.AppendLine("fwd " + p.transform.forward + " look " + p.LookingDirection + " shooting " + p.Shooting);
		foreach (ParticleEmitter e in Object.FindObjectsOfType(typeof(ParticleEmitter))) log.AppendLine(e.name + " " + e.emit + " " + e.transform.position + " " + e.transform.forward);
		log.AppendLine(Play.Do("wait 100", "button up Fire Player 1", "wait 10", "look"));
		for (int i = 1; i <= 4; i++) { var t = GameObject.Find("RangeTarget" + i); log.AppendLine(i + " " + t.collider.enabled); }
		log.AppendLine("gates " + GameObject.Find("RangeGates").animation.IsPlaying("open") + " ctl " + p.IsControllable);
		log.AppendLine(Play.Do("click AutoAimButtonYes", "wait 5", "look"));
		log.AppendLine("aa " + EPP.GetInt("PP_AutoAim", -1) + " ctl " + p.IsControllable + " cam " + (GameObject.Find("TutorialCamera") != null));
		System.IO.File.WriteAllText("/tmp/t18/tut.txt", log.ToString() + "\n=====\n" + Play.Screen);
	}
}
