// Stand-in for the Unity engine: 3D text. It keeps its text for the host's `look`; nothing is drawn.

namespace UnityEngine
{
	/// <summary>
	/// Text shown in the scene by the MeshRenderer beside it.
	/// </summary>
	public class TextMesh : Component
	{
		public string text = "";
	}
}
