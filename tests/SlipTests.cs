using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The plain slips mended on the jobs' paths.
/// </summary>
[Collection("Engine")]
public class SlipTests
{
	public SlipTests()
	{
		Play.Fresh();
	}

	[Fact]
	public void LevelTimerShowsTimePlayedInTheLevelPlusTheSavedTime()
	{
		EPP.SetFloat("PP_TimeLevel", 60f);
		Timer timer = null;
		Engine.SceneBuilder = name =>
		{
			GameObject go = new GameObject("Timer");
			go.AddComponent(typeof(GUIText));
			timer = (Timer)go.AddComponent(typeof(Timer));
		};
		for (int i = 0; i < 100; i++)
		{
			Engine.Step();
		}
		Application.LoadLevel("Sandbags");
		Engine.Step();
		for (int i = 0; i < 100; i++)
		{
			Engine.Step();
		}
		Assert.Equal("01:02", timer.guiText.text);
	}
}
