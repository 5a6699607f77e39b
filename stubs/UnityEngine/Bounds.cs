// Stand-in for the Unity engine: the axis-aligned bounding box. Only the members the game and the engine stand-in use.
namespace UnityEngine
{
	/// <summary>
	/// An axis-aligned box given by its center and size.
	/// </summary>
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}
	}
}
