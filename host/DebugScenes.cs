// The debug tools, built in code into whatever scene is being built: no scene of the game loads them by name,
// a developer adds them to one. A test (or a developer's start) chains BuildDebugTools after the scene's own
// builder.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The root "DebugTools": "FPS" (the frame-rate GUIText), "TransformsShow" with two children (one tagged
	/// Waypoint), "AnimationDebug" with the states "run" and "idle", when the scene has MainController a
	/// "DebugButtonArea" + area name (a GUITexture) for each of its touch areas, and "UDPSearcher" with its
	/// LanBroadcastService announcing on this machine (BroadcastAddress).
	/// </summary>
	public static void BuildDebugTools()
	{
		Transform root = Obj("DebugTools", null).transform;
		Add<FPS>(Obj("FPS", root));
		GameObject shown = Obj("TransformsShow", root);
		Obj("Waypoint0", shown.transform).tag = "Waypoint";
		Obj("Point1", shown.transform);
		AddFilled<TransformsShow>(shown);
		Animation anim = Add<Animation>(Obj("AnimationDebug", root));
		anim.Play("run");
		anim["idle"].weight = 0.5f;
		AddFilled<AnimationDebug>(anim.gameObject, a => a.animationTarget = anim);
		if (GameObject.FindWithTag("MainController"))
		{
			// The script's class is not public: added by name, its type set by reflection.
			for (int i = 0; i < 3; i++)
			{
				Component area = Obj("DebugButtonArea", root).AddComponent("DebugButtonArea");
				FieldInfo type = area.GetType().GetField("guiDebugType");
				type.SetValue(area, Enum.ToObject(type.FieldType, i));
				area.name += type.GetValue(area);
			}
		}
		LanBroadcastService lan = AddFilled<LanBroadcastService>(Obj("LanBroadcastService", root), l => l.broadcastAddress = BroadcastAddress);
		AddFilled<UDPSearcher>(Obj("UDPSearcher", root), u => u.lanBroadcastService = lan);
	}
}
