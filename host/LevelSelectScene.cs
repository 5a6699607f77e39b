// The LevelSelectMenu scene, built in code on the menu grid of MenuScenes.cs: the buttons of levels 1 to 8 on the
// first row, the save slots 1 to 4 and Back on the second; the script writes their labels but the football field's.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// LevelSelectMenu: the script with its NetworkView and LanBroadcastService on "LevelSelectMenu", buttons
	/// level1 to level8, saveSlot1 to saveSlot4 and backButton.
	/// </summary>
	static void BuildLevelSelectMenuScene()
	{
		Camera cam = MenuCamera();
		GameObject root = Obj("LevelSelectMenu", null, typeof(NetworkView));
		Transform r = root.transform;
		LanBroadcastService lan = Add<LanBroadcastService>(root);
		lan.broadcastAddress = BroadcastAddress;
		AddFilled<LevelSelectMenu>(root, m =>
		{
			m.lanBroadcastService = lan;
			m.menuCamera = cam;
			m.levelButtons = new Collider[Cnst.TOTAL_LEVELS + 1];
			for (int i = 0; i < m.levelButtons.Length; i++)
			{
				m.levelButtons[i] = Button("level" + (i + 1), r, i < Cnst.TOTAL_LEVELS ? "" : Cnst.LEVEL_NAMES[i]);
			}
			m.saveSlotButtons = new Collider[4];
			for (int i = 0; i < m.saveSlotButtons.Length; i++)
			{
				m.saveSlotButtons[i] = Button("saveSlot" + (i + 1), r, "");
			}
			m.backButton = Button("backButton", r, "Back");
		});
	}
}
