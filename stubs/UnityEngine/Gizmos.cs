// Stand-in for the Unity engine: editor gizmos. Nothing is drawn.

namespace UnityEngine
{
	/// <summary>
	/// Editor-only debug drawing.
	/// </summary>
	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}
}
