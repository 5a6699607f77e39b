// Stand-in for the Unity engine: the screen-space GUI elements (GUIText, GUITexture). They keep their values; nothing is drawn.

namespace UnityEngine
{
	/// <summary>
	/// Base of the elements drawn flat on the screen.
	/// </summary>
	public class GUIElement : Behaviour
	{
	}

	/// <summary>
	/// A line of screen text; its text is what the host's `look` prints.
	/// </summary>
	public class GUIText : GUIElement
	{
		Material shared;

		public string text = "";

		/// <summary>
		/// This element's own material, made on the first read.
		/// </summary>
		public Material material
		{
			get { return Material.Instance(ref shared, this); }
			set { shared = value; }
		}
	}

	/// <summary>
	/// A tinted image at a pixel rectangle of the screen.
	/// </summary>
	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		public Rect pixelInset;
	}
}
