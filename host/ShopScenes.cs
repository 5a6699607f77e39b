// The weapons shop of survival, built in code: the prefab that MainController instantiates in front of the pause
// camera when the shop opens between waves.
//
// The shop lies on the plane of its root, seen by the pause camera 10 units behind it, all on the shop's layer:
// the ten weapon icons (box colliders, "WeaponIcon1" to "WeaponIcon10") on the right, the loadout slots
// "WeaponSlotA" to "WeaponSlotC" (and the second player's "_P2" row) below on the left, the weapon bubble (name,
// the speed, power and range circles, cost and the buy button "WeaponBubbleBuy") above them, the money at the
// top and "weaponsBackButton" at the bottom right. An icon is bought by clicking it, then the buy button; it is
// equipped by dragging it (mouse down on the icon, mouse moved, mouse up on a slot).
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// The shop prefab, kept out of the scene: WeaponsShop with an AudioSource, every reference its code reads
	/// in place (25 icon textures, index 0 the empty slot; icons 1 to 10; seven circles of each stat, each with
	/// its full circle as child 0).
	/// </summary>
	static GameObject BuildWeaponsShopPrefab()
	{
		GameObject go = Engine.Prefab("WeaponsShop");
		Add<AudioSource>(go);
		Transform root = go.transform;
		System.Func<string, Transform, float, float, GameObject> button = (name, parent, x, y) =>
		{
			GameObject b = At(name, parent, x, y, 0f, typeof(MeshRenderer));
			Add<BoxCollider>(b).size = new Vector3(1.4f, 1.4f, 0.2f);
			return b;
		};
		System.Func<string, Transform, float, float, string, TextMesh> label = (name, parent, x, y, text) =>
		{
			TextMesh t = Text(name, parent, text);
			t.transform.localPosition = new Vector3(x, y, 0f);
			return t;
		};
		WeaponsShop shop = AddFilled<WeaponsShop>(go, s =>
		{
			s.WeaponIconTextures = new Texture[25];
			for (int i = 0; i < s.WeaponIconTextures.Length; i++)
			{
				s.WeaponIconTextures[i] = new Texture2D(64, 64) { name = "WeaponIcon" + i };
			}
			s.WeaponIconSlots = new Collider[11];
			for (int i = 1; i <= 10; i++)
			{
				s.WeaponIconSlots[i] = button("WeaponIcon" + i, root, -0.5f + 1.6f * ((i - 1) % 5), 3f - 1.6f * ((i - 1) / 5)).collider;
			}
			s.WeaponSlotA = button("WeaponSlotA", root, -6f, -2.5f).collider;
			s.WeaponSlotB = button("WeaponSlotB", root, -4.4f, -2.5f).collider;
			s.WeaponSlotC = button("WeaponSlotC", root, -2.8f, -2.5f).collider;
			s.WeaponSlotA_P2 = button("WeaponSlotA_P2", root, -6f, -4.1f).collider;
			s.WeaponSlotB_P2 = button("WeaponSlotB_P2", root, -4.4f, -4.1f).collider;
			s.WeaponSlotC_P2 = button("WeaponSlotC_P2", root, -2.8f, -4.1f).collider;
			s.weaponsBackButton = button("weaponsBackButton", root, 6.5f, -4f).collider;
			Text("BackLabel", s.weaponsBackButton.transform, "Back");
			s.AvailableMoneyText = label("AvailableMoneyText", root, 5f, 4.5f, "");

			s.WeaponBubbleGroup = At("WeaponBubbleGroup", root, -5f, 1.5f, 0f);
			Transform bubble = s.WeaponBubbleGroup.transform;
			s.WeaponNameText = label("WeaponNameText", bubble, 0f, 2f, "");
			s.SpeedCircleEmpty = Circles("Speed", bubble, 1.2f);
			s.PowerCircleEmpty = Circles("Power", bubble, 0.8f);
			s.RangeCircleEmpty = Circles("Range", bubble, 0.4f);
			s.WeaponCostText = label("WeaponCostText", bubble, 0f, -0.4f, "");
			s.WeaponBubbleBuy = button("WeaponBubbleBuy", bubble, 0f, -1.6f);
			s.UpgradeText = Text("UpgradeText", s.WeaponBubbleBuy.transform, "");
			s.waitingToFinishTab = label("waitingToFinishTab", root, 0f, -4f, "Waiting for the other player").gameObject;
			s.WeaponDragging = Obj("WeaponDragging", root, typeof(MeshRenderer));
		});
		// MainController gives the shop the pause camera; a placeholder camera would only stand in its way.
		Object.DestroyImmediate(shop.CameraRayCaster.gameObject);
		SetLayer(root, Cnst.LAYER_GUI_WEAPONS_SHOP);
		return go;
	}

	/// <summary>
	/// Seven empty circles in a row of the bubble, each with its full circle as child 0.
	/// </summary>
	static GameObject[] Circles(string stat, Transform bubble, float y)
	{
		GameObject[] circles = new GameObject[7];
		for (int i = 0; i < circles.Length; i++)
		{
			circles[i] = At(stat + "CircleEmpty" + i, bubble, -1.2f + 0.4f * i, y, 0f, typeof(MeshRenderer));
			Obj(stat + "CircleFull" + i, circles[i].transform, typeof(MeshRenderer));
		}
		return circles;
	}
}
