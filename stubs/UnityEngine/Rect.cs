// Stand-in for the Unity engine: the screen rectangle. Only the members the game uses.
namespace UnityEngine
{
	/// <summary>
	/// A rectangle from (x, y) with the given width and height.
	/// </summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin { get { return x; } }
		public float yMin { get { return y; } }

		/// <summary>
		/// Whether the point lies inside: the min edges belong to it, the max edges don't.
		/// </summary>
		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}
}
