// Stand-in for the Unity engine: static batching. There is no drawing to speed up, so it does nothing.

namespace UnityEngine
{
	/// <summary>
	/// Would merge the static meshes under a root for drawing.
	/// </summary>
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot)
		{
		}
	}
}
