// The scenes, built in code: the table of builders by scene name and the helpers every builder uses.
//
// In Unity every inspector reference of a scene object is set before the object's Awake runs. Builders run only
// inside a scene load (Engine.LoadFirstScene, Application.LoadLevel[Additive]), during which the stand-in holds
// back every Awake until the whole scene is built, as Unity does. So a builder adds a game script with
// AddFilled: the script is added, the builder's setup sets the references it knows (it may call Fill first to
// get the placeholders and arrange them), and Fill gives every reference still null a blank placeholder; the
// scripts wake after the builder returns, with all of their references in place. Tests build a scene the same
// way: Engine.SceneBuilder = Scenes.Build, then Engine.LoadFirstScene(name), never Scenes.Build directly.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the objects of each scene that the game's scripts load by name (Engine.SceneBuilder).
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The scene the game starts with: the one holding SplashScreen (no script loads it by name).
	/// </summary>
	public const string FirstScene = "SplashScreen";

	/// <summary>
	/// Where the LanBroadcastServices of MainMenu and LevelSelectMenu send their announcements (the host's --broadcast).
	/// </summary>
	public static string BroadcastAddress = "127.255.255.255";

	/// <summary>
	/// The input device that the platform's build of GamePlay gives MainController for both players (the
	/// host's --input).
	/// </summary>
	public static MainController.InputDevice InputDevice = MainController.InputDevice.Keys;

	/// <summary>
	/// The scene last loaded in place of the others (additive loads leave it), for `look`.
	/// </summary>
	public static string Current;

	/// <summary>
	/// Depth of placeholder scripts that Fill fills in turn.
	/// </summary>
	const int FillDepth = 3;

	static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
	{
		{ FirstScene, BuildSplashScreen },
		{ Cnst.LEVEL_MAIN_MENU, BuildMainMenu },
		{ Cnst.LEVEL_LEVEL_SELECT_MENU, BuildLevelSelectMenuScene },
		{ Cnst.LEVEL_STORY_END, BuildStoryEnd },
		{ Cnst.LEVEL_GAME_OVER, BuildGameOver },
		{ "FullVersionDetails", () => { } },
		{ Cnst.LEVEL_GAMEPLAY, BuildGamePlay },
		{ "Player_Bob", () => BuildPlayer("Player_Bob") },
		{ "Player_John", () => BuildPlayer("Player_John") },
		{ "Player_Scotish", () => BuildPlayer("Player_Scotish") },
		{ "Player_Santa", () => BuildPlayer("Player_Santa") },
	};

	/// <summary>
	/// Creates the objects of the named scene; the level environments are the names IsLevelScene accepts.
	/// </summary>
	public static void Build(string name)
	{
		Action build;
		if (builders.TryGetValue(name, out build))
		{
			if (!name.StartsWith("Player_"))
			{
				Current = name;
			}
			build();
		}
		else if (IsLevelScene(name))
		{
			BuildLevel(name);
		}
		else
		{
			Console.WriteLine("[host] no scene " + name);
		}
	}

	/// <summary>
	/// A new GameObject under parent (at its origin), carrying the given components.
	/// </summary>
	public static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
		}
		foreach (Type t in components)
		{
			go.AddComponent(t);
		}
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return (T)go.AddComponent(typeof(T));
	}

	/// <summary>
	/// Adds a game script with its references in place before its Awake (see the top of this file).
	/// </summary>
	public static T AddFilled<T>(GameObject go, Action<T> setup = null) where T : Component
	{
		T c = Add<T>(go);
		if (setup != null)
		{
			setup(c);
		}
		Fill(c);
		return c;
	}

	/// <summary>
	/// Text shown in the scene: a TextMesh with the MeshRenderer that Unity gives it.
	/// </summary>
	public static TextMesh Text(string name, Transform parent, string text)
	{
		TextMesh t = Add<TextMesh>(Obj(name, parent, typeof(MeshRenderer)));
		t.text = text;
		return t;
	}

	/// <summary>
	/// Gives every inspector reference of c (public instance fields of a UnityEngine.Object type, not
	/// HideInInspector) that is null a blank placeholder: a child object named after the field carrying the
	/// component type, an empty object for GameObject and Transform, a new blank asset otherwise. Arrays that
	/// are null become empty; builders fill the arrays that the code indexes.
	/// </summary>
	public static void Fill(Component c)
	{
		Fill(c, 0);
	}

	static void Fill(Component c, int depth)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if (f.GetValue(c) != null || f.IsDefined(typeof(HideInInspector), true) || IsEngine(f.DeclaringType))
			{
				continue;
			}
			if (t.IsArray && typeof(Object).IsAssignableFrom(t.GetElementType()))
			{
				f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
			}
			else if (typeof(Object).IsAssignableFrom(t))
			{
				f.SetValue(c, Blank(t, f.Name, c.transform, depth + 1));
			}
		}
	}

	/// <summary>
	/// A blank object of type t named name: a component on a new child of parent (a game script on it
	/// filled in turn), an empty GameObject or Transform, or a new asset. Null for types it cannot make.
	/// </summary>
	static Object Blank(Type t, string name, Transform parent, int depth)
	{
		if (t == typeof(GameObject))
		{
			return Obj(name, parent);
		}
		if (t == typeof(Transform))
		{
			return Obj(name, parent).transform;
		}
		if (typeof(Component).IsAssignableFrom(t))
		{
			if (t == typeof(Collider))
			{
				t = typeof(BoxCollider);
			}
			else if (t == typeof(Renderer))
			{
				t = typeof(MeshRenderer);
			}
			if (t.IsAbstract)
			{
				return null;
			}
			GameObject go = Obj(name, parent);
			if (t == typeof(TextMesh))
			{
				Add<MeshRenderer>(go);
			}
			Component c = go.AddComponent(t);
			if (!IsEngine(t) && depth < FillDepth)
			{
				Fill(c, depth);
			}
			return c;
		}
		if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null)
		{
			return null;
		}
		Object asset = (Object)Activator.CreateInstance(t);
		asset.name = name;
		return asset;
	}

	/// <summary>
	/// Whether t is the engine's own (stand-in) type rather than a game script.
	/// </summary>
	static bool IsEngine(Type t)
	{
		return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
	}
}
