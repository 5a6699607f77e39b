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
	public void Scratch()
	{
		EPP.SetInt("PP_CurrentLevel", 8);
		Play.Start("GamePlay");
		var sw = new StringWriter();
		Play.Do("wait 2");
		var pc = Play.Find<PlayerController>();
		var john = Play.Find<BossJohnGore>();
		for (int k = 0; k < 40; k++)
		{
			Play.Do("wait 20");
			sw.WriteLine(k * 20 + " john " + john.transform.position + " hp " + pc.Health);
		}
		File.WriteAllText("/tmp/h21/fout.txt", Play.Screen + "\n----\n" + sw);
	}
}
