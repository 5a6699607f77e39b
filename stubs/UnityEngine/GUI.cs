// Stand-in for the Unity engine: the immediate-mode GUI. Buttons and text fields read the input; nothing is drawn.

namespace UnityEngine
{
	/// <summary>
	/// Controls drawn from OnGUI. GUI rectangles are in pixels with y going down from the top of the screen.
	/// </summary>
	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();

		/// <summary>
		/// Where the left mouse button last went down, in GUI coordinates.
		/// </summary>
		static Vector2 pressedAt;

		/// <summary>
		/// Called by the engine before each OnGUI pass: notes where a press begins.
		/// </summary>
		internal static void BeginFrame()
		{
			if (Input.GetMouseButtonDown(0))
			{
				pressedAt = MouseInGUI();
			}
		}

		/// <summary>
		/// True in the frame the left mouse button comes up over the button, the press having begun on it.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			return Input.GetMouseButtonUp(0) && position.Contains(pressedAt) && position.Contains(MouseInGUI());
		}

		static Vector2 MouseInGUI()
		{
			Vector3 mouse = Input.mousePosition;
			return new Vector2(mouse.x, Screen.height - mouse.y);
		}

		public static void Label(Rect position, string text)
		{
		}

		/// <summary>
		/// The text with this frame's typed characters added (up to maxLength); a backspace removes the last one.
		/// </summary>
		public static string TextField(Rect position, string text, int maxLength)
		{
			foreach (char c in Input.inputString)
			{
				if (c == '\b')
				{
					text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
				}
				else if (c >= ' ' && text.Length < maxLength)
				{
					text += c;
				}
			}
			return text;
		}
	}

	/// <summary>
	/// The look of the GUI controls; only its font is kept.
	/// </summary>
	public class GUISkin : Object
	{
		public Font font;
	}

	/// <summary>
	/// A font asset; it holds no glyphs.
	/// </summary>
	public class Font : Object
	{
	}
}
