using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// Level 1's tutorial on the level's first respawn (host TutorialScenes.cs): the pop-ups that follow the player's
/// input, the shooting range whose targets open its gates, and the auto-aim question that follows.
/// </summary>
[Collection("Engine")]
public class TutorialTests
{
	public TutorialTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// Level 1 of a new game (no weapon yet) started from the given respawn point; the player once the level runs.
	/// </summary>
	static PlayerController StartLevel1(int respawn)
	{
		EPP.SetInt("PP_Lives", 9);
		foreach (string slot in new[] { "A", "B", "C" })
		{
			EPP.SetInt("PP_Weapon" + slot, 0);
		}
		EPP.SetInt("PP_CurrentLevel", 1);
		EPP.SetInt("PP_CurrentRespawn", respawn);
		Play.Start("GamePlay");
		Play.Do("wait 30");
		return Play.Find<MainController>().PlayerOneController;
	}

	[Fact]
	public void PopUpsFollowThePlayersInput()
	{
		StartLevel1(0);
		string start = Play.Do("look");
		string moved = Play.Do("axis Left and Right P1 1", "wait 5", "axis Left and Right P1 0", "wait 10", "look");
		string armed = Play.Do("axis Left and Right P1 1", "wait 25", "axis Left and Right P1 0", "wait 10", "look");
		string shot = Play.Do("button down Fire Player 1", "wait 10", "button up Fire Player 1", "wait 10", "look");
		Assert.Contains("[look] textMoveP1: 移动", start);
		Assert.DoesNotContain("射击", start);
		Assert.DoesNotContain("移动", moved);
		Assert.DoesNotContain("射击", moved);
		Assert.Contains("[look] textShootSinglePlayer: 射击", armed);
		Assert.DoesNotContain("射击", shot);
	}

	[Fact]
	public void ALaterRespawnSkipsTheTutorialAndOpensTheRange()
	{
		StartLevel1(1);
		Assert.DoesNotContain("移动", Play.Do("look"));
		Assert.True(GameObject.Find("RangeGates").animation.IsPlaying("open"));
		Assert.False(GameObject.Find("RangeTarget4").collider.enabled);
	}

	[Fact]
	public void ShootingAllTargetsOpensTheGatesAndTheAutoAimAnswerIsSaved()
	{
		PlayerController p = StartLevel1(0);
		// The player walks right to the gun; the mouse goes right of the player, level with it on screen: the
		// player aims along the row of targets.
		Play.Do("axis Left and Right P1 1", "wait 30", "axis Left and Right P1 0", "wait 30");
		int y = (int)Camera.main.WorldToScreenPoint(p.Position).y;
		Play.Do("mouse 470 " + y, "button down Fire Player 1", "wait 100", "button up Fire Player 1");
		Assert.True(GameObject.Find("RangeGates").animation.IsPlaying("open"));
		Assert.Contains("[look] AutoAimQuestion: Auto Aim?", Play.Do("look"));
		Assert.False(p.IsControllable);
		string after = Play.Do("click AutoAimButtonYes", "wait 5", "look");
		Assert.Equal(1, EPP.GetInt("PP_AutoAim", 0));
		Assert.True(p.IsControllable);
		Assert.DoesNotContain("Auto Aim?", after);
	}
}
