// Stand-in for the Unity engine: the ray (a half line) used by raycasts. Only the members the game and the engine stand-in use.
namespace UnityEngine
{
	/// <summary>
	/// A half line from origin along direction (normalized by the constructor).
	/// </summary>
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}
}
