using System.Linq;
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The follow camera with one and two players, and the camera, music and voice triggers and cut scenes of the
/// levels (host CameraScenes.cs, and the cut scenes that bring in bosses in BossScenes.cs), each reached on foot.
/// </summary>
[Collection("Engine")]
public class CameraTests
{
	public CameraTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// The level started as the level select leaves the prefs; the first player once the level runs.
	/// </summary>
	static PlayerController StartLevel(int level)
	{
		EPP.SetInt("PP_Lives", 9);
		return Play.Level(level);
	}

	/// <summary>
	/// Player one walks sideways (6 m/s) to the lane at x, then ahead for the given frames, and keeps walking.
	/// </summary>
	static void Walk(float x, int frames)
	{
		Play.Do("axis Left and Right P1 " + (x < 0f ? -1 : 1), "wait " + (int)(Mathf.Abs(x) / 0.12f + 0.5f), "axis Left and Right P1 0",
			"axis Forward and Backward P1 1", "wait " + frames);
	}

	/// <summary>
	/// Player one walks to the lane at x, then ahead until a cut scene takes control away.
	/// </summary>
	static void WalkIntoCutScene(PlayerController p, float x)
	{
		Walk(x, 0);
		for (int i = 0; i < 300 && p.IsControllable; i++)
		{
			Play.Do("wait 1");
		}
	}

	[Fact]
	public void FollowCameraTrailsOnePlayer()
	{
		PlayerController p = StartLevel(1);
		Walk(0f, 100);
		Play.Do("axis Forward and Backward P1 0", "wait 100");
		Transform camera = Camera.main.transform;
		Assert.InRange(p.Position.z, 11f, 13f);
		Assert.InRange(camera.position.z, p.Position.z - 9f, p.Position.z - 8.6f);
		Assert.InRange(camera.position.y, 11.9f, 12.1f);
	}

	[Fact]
	public void FollowCameraKeepsTwoPlayersBetweenItsEdges()
	{
		EPP.SetInt("PP_Split_Screen", 1);
		EPP.SetInt("PP_Character_P2", 2);
		StartLevel(1);
		MainController m = Play.Find<MainController>();
		Play.Do("axis Forward and Backward P1 1", "axis Forward and Backward P2 1", "wait 100", "axis Forward and Backward P1 0",
			"axis Forward and Backward P2 0", "axis Left and Right P2 1", "wait 100", "axis Left and Right P2 0", "wait 50");
		Vector3 one = m.PlayerOneController.Position, two = m.PlayerTwoController.Position, camera = Camera.main.transform.position;
		Assert.InRange(camera.z, one.z - 9f, one.z - 8.6f);
		Assert.InRange(camera.x, one.x + 1f, two.x - 1f);
	}

	[Fact]
	public void SwitchCameraCutSceneStopsControlShakesAndGivesControlBack()
	{
		PlayerController p = StartLevel(6);
		WalkIntoCutScene(p, -15f);
		Camera cut = Camera.main;
		Vector3 still = cut.transform.eulerAngles;
		float z = p.Position.z;
		Assert.Equal("SwitchCutSceneCamera", cut.name);
		Assert.False(p.IsControllable);
		Assert.True(GameObject.Find("SwitchCameraBoss").active);
		// An explosion shakes whatever camera is the main one, as ExplosiveObject does.
		Camera.main.SendMessage("ShakeCamera", 3f, SendMessageOptions.DontRequireReceiver);
		Play.Do("wait 2");
		Assert.True(cut.transform.eulerAngles != still);
		Play.Do("wait 20");
		Assert.Equal(still, cut.transform.eulerAngles);
		Assert.Equal(z, p.Position.z);
		Play.Do("wait 200");
		Assert.True(p.IsControllable);
		Assert.Equal("Main Camera", Camera.main.name);
		Assert.True(p.Position.z > z + 1f);
		Assert.False(cut);
	}

	/// <summary>
	/// An end point placed under the trigger, not beside the cut-scene camera: the camera glides to it by their
	/// local positions and the cut scene still ends.
	/// </summary>
	[Fact]
	public void SwitchCameraCutSceneToAnEndPointUnderAnotherParentGivesControlBack()
	{
		PlayerController p = StartLevel(6);
		SwitchCamera cut = Play.Find<SwitchCamera>();
		cut.cameraPointMoveEnd = new GameObject("CameraEnd").transform;
		cut.cameraPointMoveEnd.parent = cut.transform;
		cut.cameraPointMoveEnd.localPosition = new Vector3(0f, 6f, -4f);
		WalkIntoCutScene(p, -15f);
		Assert.False(p.IsControllable);
		Play.Do("wait 200");
		Assert.True(p.IsControllable);
		Assert.Equal("Main Camera", Camera.main.name);
	}

	[Fact]
	public void CameraConstraintsTriggerRaisesAndTiltsTheFollowCamera()
	{
		StartLevel(6);
		Walk(-8f, 80);
		Transform camera = Camera.main.transform;
		Assert.Equal(47f, camera.eulerAngles.x, 3);
		Assert.InRange(camera.position.y, 7.9f, 8.1f);
	}

	[Fact]
	public void CameraAngleCutSceneBringsTheExcavatorAndGivesControlBack()
	{
		PlayerController p = StartLevel(6);
		WalkIntoCutScene(p, 0f);
		Play.Do("wait 5");
		Assert.False(p.IsControllable);
		Assert.False(GameObject.Find("/Main Camera").camera.enabled);
		Assert.True(GameObject.Find("ExcavatorBoss").active);
		Play.Do("wait 80");
		Assert.True(p.IsControllable);
		Assert.Equal("Main Camera", Camera.main.name);
		Assert.InRange(Camera.main.transform.position.y, 7.9f, 8.1f);
	}

	[Fact]
	public void MusicFadesOutAndAVoiceLinePlaysOnTheirTriggers()
	{
		StartLevel(6);
		AudioSource music = Camera.main.audio;
		Assert.True(music.isPlaying);
		Walk(8f, 110);
		Assert.False(music.isPlaying);
		Assert.Contains(Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>(), a => a.clip && a.clip.name == "vfx_lets_do_it_quick");
	}

	[Fact]
	public void FadeToBlackShowsTheBlackScreenThenTheFullVersionDetails()
	{
		StartLevel(6);
		Walk(15f, 330);
		Assert.True(GameObject.Find("BlackScreen").active);
		Assert.Contains("[scene] FullVersionDetails", Play.Do("wait 150"));
	}

	[Fact]
	public void NightBossesCutSceneWakesBothBossesThenGivesControlBack()
	{
		PlayerController p = StartLevel(5);
		WalkIntoCutScene(p, -15f);
		Assert.False(p.IsControllable);
		Assert.True(GameObject.Find("NightBoss").active);
		Assert.Null(GameObject.Find("NightBossChainsaw"));
		Play.Do("wait 60");
		Assert.True(GameObject.Find("NightBossChainsaw").active);
		Play.Do("wait 150");
		Assert.True(p.IsControllable);
		Assert.Equal("Main Camera", Camera.main.name);
	}

	[Fact]
	public void MiniGoreCutSceneBringsGoreAndHisHudHead()
	{
		PlayerController p = StartLevel(7);
		WalkIntoCutScene(p, 0f);
		Assert.False(p.IsControllable);
		string screen = Play.Do("wait 240", "look");
		Assert.True(p.IsControllable);
		Assert.True(GameObject.Find("JohnGore").active);
		Assert.Contains("[look] GUI_SinglePlayerMiniGoreHead: Mini Gore", screen);
		Assert.Equal(47f, Camera.main.transform.eulerAngles.x, 3);
	}
}
