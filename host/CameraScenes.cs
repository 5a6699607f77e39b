// The camera and cut-scene pieces of the level environments, built in code. Each trigger stands on a lane of its
// own beside the level's straight way (x = 0), so that a player going straight ahead passes it by; a player walks
// sideways to the lane and then ahead into it. A trigger is a 3 m wide box, 2 m deep.
//
// Level 6: SwitchCamera at (-15, 8), whose cut-scene camera is tagged MainCamera and carries ShakeCameraComponent
// (while it shows, explosions shake it, as Camera.main); ChangeCameraConstraints at (-8, 6); TurnDownMusicTrigger at
// (8, 6) and VfxTrigger at (8, 12); FadeToBlackTrigger at (15, 8). Level 5: CameraCutSceneNightBosses at (-15, 8).
// (ChangeCameraAngle and CameraCutSceneMiniGore come with the bosses they bring in: BossScenes.cs.)
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// The camera triggers of level 6 (see the top of this file). The music of the follow camera gets its looping
	/// clip here, so that a player can tell whether it plays.
	/// </summary>
	static void BuildCameraTriggers(Transform root)
	{
		GameObject mainCamera = GameObject.Find("/Main Camera");
		AudioSource music = mainCamera.audio;
		music.clip = new AudioClip { name = "music" };
		music.loop = true;

		GameObject switchCamera = CutSceneCamera("SwitchCutSceneCamera", root, -15f);
		switchCamera.tag = "MainCamera";
		Add<ShakeCameraComponent>(switchCamera);
		GameObject boss = Enemy<ShootingEnemy>(root, "SwitchCameraBoss", new Vector3(-15f, 0f, 24f), 40).gameObject;
		boss.active = false;
		SwitchCamera cut = AddFilled<SwitchCamera>(CameraTrigger("SwitchCamera", root, -15f, 8f), s =>
		{
			s.CutSceneCamera = switchCamera;
			s.boss = boss;
		});
		// No end point to move to: the cut-scene camera holds still for CutSceneTime, then shows the title card.
		Object.DestroyImmediate(cut.cameraPointMoveEnd.gameObject);

		AddFilled<ChangeCameraConstraints>(CameraTrigger("ChangeCameraConstraints", root, -8f, 6f));

		AddFilled<TurnDownMusicTrigger>(CameraTrigger("TurnDownMusicTrigger", root, 8f, 6f));
		AddFilled<VfxTrigger>(CameraTrigger("VfxTrigger", root, 8f, 12f), v => v.vfxToPlay = VfxFixedEvents.vfx_lets_do_it_quick);

		GameObject black = Obj("BlackScreen", root, typeof(GUITexture));
		black.active = false;
		AddFilled<FadeToBlackTrigger>(CameraTrigger("FadeToBlackTrigger", root, 15f, 8f), f => f.blackGUI = black.guiTexture);
	}

	/// <summary>
	/// Level 5's night: the first boss wakes as the cut scene starts, the chainsaw boss a second later, while the
	/// cut-scene camera glides to its end point beside it.
	/// </summary>
	static void BuildNightBossesCutScene(Transform root)
	{
		GameObject boss = Enemy<ShootingEnemy>(root, "NightBoss", new Vector3(-17f, 0f, 24f), 41).gameObject;
		GameObject chainsaw = Enemy<ShootingEnemy>(root, "NightBossChainsaw", new Vector3(-13f, 0f, 24f), 42).gameObject;
		boss.active = false;
		chainsaw.active = false;
		AddFilled<CameraCutSceneNightBosses>(CameraTrigger("CameraCutSceneNightBosses", root, -15f, 8f), c =>
		{
			c.CutSceneCamera = CutSceneCamera("NightCutSceneCamera", root, -15f);
			c.boss1 = boss;
			c.boss_chainsaw = chainsaw;
			c.cameraPointMoveEnd = At("NightCameraEnd", root, -15f, 4f, 12f).transform;
		});
	}

	/// <summary>
	/// A trigger box across a lane at (x, z), 3 m wide and 2 m deep.
	/// </summary>
	static GameObject CameraTrigger(string name, Transform root, float x, float z, params System.Type[] components)
	{
		GameObject go = At(name, root, x, 0f, z, components);
		BoxCollider box = Add<BoxCollider>(go);
		box.isTrigger = true;
		box.size = new Vector3(3f, 4f, 2f);
		box.center = new Vector3(0f, 1f, 0f);
		return go;
	}

	/// <summary>
	/// A cut-scene camera above the lane at x, switched off, with its own AudioListener.
	/// </summary>
	static GameObject CutSceneCamera(string name, Transform root, float x)
	{
		GameObject go = At(name, root, x, 8f, 2f, typeof(Camera), typeof(AudioListener));
		go.transform.rotation = Quaternion.Euler(35f, 0f, 0f);
		go.camera.enabled = false;
		return go;
	}
}
