// Stand-in for the Unity engine: Collider, BoxCollider and SphereCollider. Every shape is treated as its world-space
// axis-aligned box; there are no meshes, capsules or contact manifolds.
namespace UnityEngine
{
	/// <summary>
	/// A shape that Physics tests against. Its world box is the local box (center, Size) carried through the
	/// transform, so position, rotation and scale of the object and its parents all count.
	/// </summary>
	public abstract class Collider : Component
	{
		/// <summary>In Unity 3 a Collider is a Component with its own enabled flag.</summary>
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>Local center of the shape (BoxCollider, SphereCollider and CharacterController have one).</summary>
		public Vector3 center;

		/// <summary>The full local size of the shape's box.</summary>
		internal abstract Vector3 Size { get; }

		internal override void OnAddedInternal()
		{
			base.OnAddedInternal();
			Physics.Parts.Add(this);
		}

		/// <summary>World-space axis-aligned bounds.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 min, max;
				GetBox(out min, out max);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>The point of the bounds nearest to the given point (the point itself when inside).</summary>
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Vector3 min, max;
			GetBox(out min, out max);
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}

		/// <summary>The world box: the local box's three half-axes are carried through the transform and summed.</summary>
		internal virtual void GetBox(out Vector3 min, out Vector3 max)
		{
			Transform t = transform;
			Vector3 h = Size * 0.5f;
			Vector3 c = t.TransformPoint(center);
			Vector3 e = Abs(t.TransformPoint(center + new Vector3(h.x, 0, 0)) - c)
				+ Abs(t.TransformPoint(center + new Vector3(0, h.y, 0)) - c)
				+ Abs(t.TransformPoint(center + new Vector3(0, 0, h.z)) - c);
			min = c - e;
			max = c + e;
		}

		static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
		}

		/// <summary>True when the collider is enabled and its object is live (active with all its parents).</summary>
		internal bool Live
		{
			get { return this && enabled && gameObject.IsLive; }
		}
	}

	/// <summary>A box of the given local size.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);

		internal override Vector3 Size
		{
			get { return size; }
		}
	}

	/// <summary>A sphere, tested as the box around it.</summary>
	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override Vector3 Size
		{
			get { return new Vector3(radius, radius, radius) * 2; }
		}
	}
}
