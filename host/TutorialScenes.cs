// Level 1's tutorial, built in code: the pop-ups (TutorialPopups), the shooting range (ShootingRangeStatus with
// its four ShootingRangeTarget) and the auto-aim question that follows the range. The prompts and the question
// stand in front of the tutorial camera, far off at x = TutorialX on the GUI layer, each button a box collider as
// in the menus. The range lies right of the level's start: a machine gun to pick up at x 3, then four targets in a
// row at z 0, x 6 to 9, and the range's gates at x 11.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Where the tutorial camera and its screen stand, out of the other cameras' sight.
	/// </summary>
	const float TutorialX = 3000f;

	/// <summary>
	/// The tutorial pieces of level 1 (see the top of this file); the prompts' texts are the tutorial's own words.
	/// </summary>
	static void BuildTutorial(Transform root)
	{
		GameObject cam = At("TutorialCamera", root, TutorialX, 0f, -10f, typeof(Camera));
		cam.camera.cullingMask = 1 << Cnst.LAYER_GUI_MAIN;
		cam.camera.enabled = false;
		Transform screen = At("TutorialScreen", root, TutorialX, 0f, 0f).transform;
		AddFilled<TutorialPopups>(Obj("TutorialPopups", root), t =>
		{
			t.tutorialCamera = cam.camera;
			t.textMoveP1 = TutorialText("textMoveP1", screen, -3f, 3f, "移动");
			t.textMoveP2 = TutorialText("textMoveP2", screen, 3f, 3f, "移动");
			t.textShootSinglePlayer = TutorialText("textShootSinglePlayer", screen, 0f, 3f, "射击");
			t.textShootP1 = TutorialText("textShootP1", screen, -3f, 2f, "射击");
			t.textShootP2 = TutorialText("textShootP2", screen, 3f, 2f, "射击");
			t.FingersTextLeft = TutorialText("FingersTextLeft", screen, -3f, -3f, "");
			t.FingersTextRight = TutorialText("FingersTextRight", screen, 3f, -3f, "");
		});

		// The first weapon of a new game, on the way to the range: the shoot prompt waits for it.
		PickupObject(At("MachineGunPickup", root, 3f, 0f, 0f).transform, Pickup.PickupType.MachineGun, false).center = new Vector3(0f, 1f, 0f);
		GameObject gates = At("RangeGates", root, 11f, 0f, 0f, typeof(BoxCollider), typeof(Animation));
		gates.animation.clip = new AnimationClip { name = "open" };
		gates.animation.wrapMode = WrapMode.ClampForever;
		// The targets from index 1: the range counts them 1 to 4.
		ShootingRangeTarget[] targets = new ShootingRangeTarget[5];
		for (int i = 1; i < targets.Length; i++)
		{
			GameObject target = At("RangeTarget" + i, root, 5f + i, 0f, 0f, typeof(Animation));
			BoxCollider box = Add<BoxCollider>(target);
			box.size = new Vector3(0.5f, 2f, 3f);
			box.center = new Vector3(0f, 1f, 0f);
			target.animation.clip = new AnimationClip { name = "down" };
			target.animation.wrapMode = WrapMode.ClampForever;
			targets[i] = AddFilled<ShootingRangeTarget>(target);
		}
		cell = 0;
		GameObject menu = Obj("AutoAimMenuGroup", screen);
		TutorialText("AutoAimQuestion", menu.transform, 0f, 1f, "Auto Aim?");
		Collider yes = Button("AutoAimButtonYes", menu.transform, "Yes");
		Collider no = Button("AutoAimButtonNo", menu.transform, "No");
		foreach (Collider b in new[] { yes, no })
		{
			b.transform.position += new Vector3(TutorialX, 0f, 0f);
		}
		GameObject background = Obj("PauseBlackBackground", screen);
		SetLayer(screen, Cnst.LAYER_GUI_MAIN);
		menu.SetActiveRecursively(false);
		background.active = false;
		AddFilled<ShootingRangeStatus>(Obj("ShootingRangeStatus", root, typeof(AudioSource)), s =>
		{
			s.gatesOpen = gates.transform;
			s.ShootSigns = targets;
			s.AutoAimButtonYes = yes;
			s.AutoAimButtonNo = no;
			s.AutoAimMenuGroup = menu;
			s.PauseBlackBackground = background;
			s.TutorialCamera = cam.camera;
			s.audioSource = s.audio;
		});
	}

	/// <summary>
	/// A text of the tutorial screen at (x, y) on it.
	/// </summary>
	static TextMesh TutorialText(string name, Transform screen, float x, float y, string text)
	{
		TextMesh t = Text(name, screen, text);
		t.transform.localPosition = new Vector3(x, y, 0f);
		return t;
	}
}
