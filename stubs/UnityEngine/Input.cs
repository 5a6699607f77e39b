// Stand-in for the Unity engine: input. There is no device; the host sets the state of keys, buttons, axes, mouse and touches between frames.

using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// The keys the scripts name.
	/// </summary>
	public enum KeyCode
	{
		Escape,
		JoystickButton9,
		JoystickButton13,
		JoystickButton14,
		JoystickButton16,
		JoystickButton17,
		JoystickButton18,
		JoystickButton19
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	/// <summary>
	/// One finger on the screen, in pixels from the bottom left.
	/// </summary>
	public struct Touch
	{
		public int fingerId;

		public TouchPhase phase;

		public Vector2 position;
	}

	/// <summary>
	/// The input state. The host's setters change it between frames; a change of a key, button or mouse button
	/// shows in GetXDown / GetXUp during the next frame only.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

		static readonly HashSet<string> buttons = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();

		static readonly HashSet<int> mouse = new HashSet<int>(), mouseDown = new HashSet<int>(), mouseUp = new HashSet<int>();

		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		static Touch[] touches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }

		/// <summary>
		/// The characters typed this frame.
		/// </summary>
		public static string inputString { get; private set; } = "";

		public static bool anyKey
		{
			get { return keys.Count > 0 || buttons.Count > 0 || mouse.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get { return keysDown.Count > 0 || buttonsDown.Count > 0 || mouseDown.Count > 0; }
		}

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetButton(string name)
		{
			return buttons.Contains(name);
		}

		public static bool GetButtonDown(string name)
		{
			return buttonsDown.Contains(name);
		}

		public static bool GetButtonUp(string name)
		{
			return buttonsUp.Contains(name);
		}

		public static float GetAxis(string name)
		{
			float value;
			return axes.TryGetValue(name, out value) ? value : 0f;
		}

		public static bool GetMouseButton(int button)
		{
			return mouse.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouseDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return mouseUp.Contains(button);
		}

		static void Set<T>(HashSet<T> held, HashSet<T> down, HashSet<T> up, T what, bool pressed)
		{
			if (pressed ? held.Add(what) : held.Remove(what))
			{
				(pressed ? down : up).Add(what);
			}
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			Set(keys, keysDown, keysUp, key, pressed);
		}

		public static void SetButton(string name, bool pressed)
		{
			Set(buttons, buttonsDown, buttonsUp, name, pressed);
		}

		public static void SetMouseButton(int button, bool pressed)
		{
			Set(mouse, mouseDown, mouseUp, button, pressed);
		}

		public static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		public static void SetMousePosition(Vector3 position)
		{
			mousePosition = position;
		}

		public static void SetTouches(Touch[] current)
		{
			touches = current.ToArray();
		}

		/// <summary>
		/// Characters typed before the next frame (GUI.TextField takes them).
		/// </summary>
		public static void AddTyped(string characters)
		{
			inputString += characters;
		}

		/// <summary>
		/// The end of a frame: the down / up changes and the typed characters have been seen.
		/// </summary>
		internal static void EndFrame()
		{
			keysDown.Clear();
			keysUp.Clear();
			buttonsDown.Clear();
			buttonsUp.Clear();
			mouseDown.Clear();
			mouseUp.Clear();
			inputString = "";
		}

		internal static void Clear()
		{
			EndFrame();
			keys.Clear();
			buttons.Clear();
			mouse.Clear();
			axes.Clear();
			touches = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}
}
