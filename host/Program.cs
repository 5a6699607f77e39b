using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start of the game, playing the Unity player's part: builds the first scene, then reads input commands,
/// one a line, from the file given as argument or from standard input, and runs the frames. What it prints
/// (scene loads, Debug.Log lines and `look`) is the screen.
/// </summary>
public static class Program
{
	/// <summary>
	/// When true each frame takes its real 20 ms (set by --broadcast: LAN play between two processes needs
	/// real time); otherwise frames run as fast as they can.
	/// </summary>
	public static bool RealTime;

	/// <summary>
	/// Usage: Host.exe [FILE] [--broadcast ADDRESS] [--input Keys|XBox|iPhone] [--debug-tools]. --input is the
	/// input device of the platform's GamePlay scene; --debug-tools adds the debug tools to each scene loaded in
	/// place of the others. The end of the input quits as `quit` does.
	/// </summary>
	public static int Main(string[] args)
	{
		TextReader input = Console.In;
		bool debugTools = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--broadcast" && i + 1 < args.Length)
			{
				Scenes.BroadcastAddress = args[++i];
				RealTime = true;
			}
			else if (args[i] == "--input" && i + 1 < args.Length)
			{
				Scenes.InputDevice = (MainController.InputDevice)Enum.Parse(typeof(MainController.InputDevice), args[++i], true);
			}
			else if (args[i] == "--debug-tools")
			{
				debugTools = true;
			}
			else
			{
				input = File.OpenText(args[i]);
			}
		}
		Engine.SceneBuilder = Scenes.Build;
		if (debugTools)
		{
			Engine.SceneBuilder = name =>
			{
				Scenes.Build(name);
				if (Scenes.Current == name)
				{
					Scenes.BuildDebugTools();
				}
			};
		}
		Engine.LoadFirstScene(Scenes.FirstScene);
		string line;
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
		{
			Run(line);
		}
		if (!Engine.QuitRequested)
		{
			Application.Quit();
		}
		return 0;
	}

	/// <summary>
	/// Runs one input command: key down|up KEYCODE, button down|up NAME, axis NAME VALUE, mouse X Y, mousedown,
	/// mouseup, click NAME, touch down|move ID X Y, touch up ID, type TEXT, wait N, look, quit. Blank lines and
	/// lines starting with # are skipped. Only click, type and wait run frames. A line it cannot read is reported
	/// and skipped.
	/// </summary>
	public static void Run(string line)
	{
		try
		{
			Command(line.Trim());
		}
		catch (FormatException)
		{
			Console.WriteLine("[host] bad command: " + line);
		}
	}

	static void Command(string line)
	{
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return;
		}
		string[] w = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = w.Length > 1 ? w[1].Trim() : "";
		string[] p = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "key":
				KeyCode key;
				if (!Enum.TryParse(Arg(p, 1), true, out key))
				{
					throw new FormatException();
				}
				Input.SetKey(key, Down(p[0]));
				break;
			case "button":
				Arg(p, 1);
				Input.SetButton(rest.Substring(rest.IndexOf(' ') + 1).Trim(), Down(p[0]));
				break;
			case "axis":
				Arg(p, 1);
				Input.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')).Trim(), Number(p[p.Length - 1]));
				break;
			case "mouse":
				Input.SetMousePosition(new Vector3(Number(Arg(p, 0)), Number(Arg(p, 1)), 0));
				break;
			case "mousedown":
			case "mouseup":
				Input.SetMouseButton(0, w[0] == "mousedown");
				break;
			case "click":
				Click(rest);
				break;
			case "touch":
				Finger(p);
				break;
			case "type":
				Input.AddTyped(rest);
				Frames(1);
				break;
			case "wait":
				Frames(int.Parse(Arg(p, 0)));
				break;
			case "look":
				Look();
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("[host] bad command: " + line);
				break;
		}
	}

	/// <summary>
	/// Runs n frames, or fewer if the game quits.
	/// </summary>
	public static void Frames(int n)
	{
		for (int i = 0; i < n && !Engine.QuitRequested; i++)
		{
			Stopwatch clock = Stopwatch.StartNew();
			Engine.Step();
			HoldFingers();
			int rest = 20 - (int)clock.ElapsedMilliseconds;
			if (RealTime && rest > 0)
			{
				Thread.Sleep(rest);
			}
		}
	}

	/// <summary>
	/// A user's click on the named live object: the mouse moves to where it is on screen, presses for one frame
	/// and releases for one frame.
	/// </summary>
	static void Click(string name)
	{
		GameObject go = GameObject.Find(name);
		if (!go)
		{
			Console.WriteLine("[host] no object " + name);
			return;
		}
		Vector3 p = go.collider ? go.collider.bounds.center : go.transform.position;
		Camera cam = CameraFor(go, p);
		if (!cam)
		{
			Console.WriteLine("[host] no camera shows " + name);
			return;
		}
		Vector3 s = cam.WorldToScreenPoint(p);
		Input.SetMousePosition(new Vector3(s.x, s.y, 0));
		Input.SetMouseButton(0, true);
		Frames(1);
		Input.SetMouseButton(0, false);
		Frames(1);
	}

	/// <summary>
	/// The camera that renders the object's layer with the point in view; else Camera.main; else the first
	/// camera with the point in view.
	/// </summary>
	static Camera CameraFor(GameObject go, Vector3 p)
	{
		Camera seen = null;
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
		{
			Vector3 v = cam.WorldToViewportPoint(p);
			if (!cam.enabled || v.z <= 0 || v.x < 0 || v.x > 1 || v.y < 0 || v.y > 1)
			{
				continue;
			}
			if ((cam.cullingMask & (1 << go.layer)) != 0)
			{
				return cam;
			}
			if (!seen)
			{
				seen = cam;
			}
		}
		return Camera.main ? Camera.main : seen;
	}

	/// <summary>
	/// A finger on the screen: touch down ID X Y puts it there (Began in the next frame), touch move ID X Y moves
	/// it (Moved), touch up ID lifts it (Ended in the next frame). The fingers are the touches of Input.
	/// </summary>
	static void Finger(string[] p)
	{
		int id = int.Parse(Arg(p, 1));
		List<Touch> touches = new List<Touch>();
		for (int i = 0; i < Input.touchCount; i++)
		{
			touches.Add(Input.GetTouch(i));
		}
		int at = touches.FindIndex(t => t.fingerId == id);
		Touch touch = at < 0 ? new Touch { fingerId = id } : touches[at];
		switch (p[0])
		{
			case "down":
				touch.phase = TouchPhase.Began;
				touch.position = new Vector2(Number(Arg(p, 2)), Number(Arg(p, 3)));
				break;
			case "move":
				if (touch.phase != TouchPhase.Began)
				{
					touch.phase = TouchPhase.Moved;
				}
				touch.position = new Vector2(Number(Arg(p, 2)), Number(Arg(p, 3)));
				break;
			case "up":
				touch.phase = TouchPhase.Ended;
				break;
			default:
				throw new FormatException();
		}
		if (at < 0)
		{
			touches.Add(touch);
		}
		else
		{
			touches[at] = touch;
		}
		Input.SetTouches(touches.ToArray());
	}

	/// <summary>
	/// After a frame the fingers that began or moved are held still (Stationary) and the lifted ones are gone.
	/// </summary>
	static void HoldFingers()
	{
		List<Touch> held = new List<Touch>();
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			if (t.phase != TouchPhase.Ended)
			{
				t.phase = TouchPhase.Stationary;
				held.Add(t);
			}
		}
		Input.SetTouches(held.ToArray());
	}

	/// <summary>
	/// Prints the scene name, every shown TextMesh and GUIText text (newlines shown as " | "), each player's
	/// position and health and each live enemy's position.
	/// </summary>
	static void Look()
	{
		Console.WriteLine("[look] scene " + Scenes.Current);
		foreach (TextMesh t in Object.FindObjectsOfType(typeof(TextMesh)))
		{
			if (t.text != "" && (!t.renderer || t.renderer.enabled) && CameraOn(t.transform))
			{
				Console.WriteLine("[look] " + t.name + ": " + t.text.TrimEnd('\n').Replace("\n", " | "));
			}
		}
		foreach (GUIText t in Object.FindObjectsOfType(typeof(GUIText)))
		{
			if (t.text != "" && t.enabled)
			{
				Console.WriteLine("[look] " + t.name + ": " + t.text.TrimEnd('\n').Replace("\n", " | "));
			}
		}
		foreach (PlayerController p in Object.FindObjectsOfType(typeof(PlayerController)))
		{
			Console.WriteLine("[look] player " + p.name + ": " + p.Position + " health " + p.Health);
		}
		foreach (BaseEnemy e in Object.FindObjectsOfType(typeof(BaseEnemy)))
		{
			if (!e.Dead)
			{
				Console.WriteLine("[look] enemy " + e.name + ": " + e.transform.position);
			}
		}
	}

	/// <summary>
	/// Whether the camera that a text stands under, if any, is on (the revive button stands under the GUI camera).
	/// </summary>
	static bool CameraOn(Transform t)
	{
		for (; t; t = t.parent)
		{
			if (t.camera)
			{
				return t.camera.enabled;
			}
		}
		return true;
	}

	/// <summary>
	/// The i-th word of a command's arguments; a missing one makes the line unreadable.
	/// </summary>
	static string Arg(string[] p, int i)
	{
		if (i >= p.Length)
		{
			throw new FormatException();
		}
		return p[i];
	}

	static bool Down(string s)
	{
		if (s != "down" && s != "up")
		{
			throw new FormatException();
		}
		return s == "down";
	}

	static float Number(string s)
	{
		return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
	}
}
