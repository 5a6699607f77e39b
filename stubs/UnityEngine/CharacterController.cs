// Stand-in for the Unity engine: CharacterController and ControllerColliderHit. The controller is an upright box
// that slides one axis at a time against solid colliders; there are no slopes, steps or skin width.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Moves its transform on Move/SimpleMove, stopped by solid (non-trigger) colliders, and sends
	/// OnControllerColliderHit to its own scripts for each collider it ran into or ends up overlapping.
	/// </summary>
	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		Vector3 lastVelocity;
		/// <summary>SimpleMove's falling speed, reset when something holds the controller up.</summary>
		float fallSpeed;

		internal override Vector3 Size
		{
			get { return new Vector3(radius * 2, Mathf.Max(height, radius * 2), radius * 2); }
		}

		/// <summary>
		/// Upright, as Unity's capsule: the box does not turn with the object, so its footprint is the same whatever
		/// way it faces. The radius takes the larger of the x and z scales.
		/// </summary>
		internal override void GetBox(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			float across = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
			Vector3 e = Vector3.Scale(Size * 0.5f, new Vector3(across, Mathf.Abs(s.y), across));
			Vector3 c = transform.TransformPoint(center);
			min = c - e;
			max = c + e;
		}

		/// <summary>The velocity of the last move: the distance actually moved over that frame's deltaTime.</summary>
		public Vector3 velocity
		{
			get { return lastVelocity; }
		}

		/// <summary>Moves by motion, sliding along what blocks it, and reports the hits.</summary>
		public void Move(Vector3 motion)
		{
			List<Collider> hits = new List<Collider>();
			List<Vector3> normals = new List<Vector3>();
			Vector3 moved = Physics.Slide(this, motion, hits, normals);
			lastVelocity = Time.deltaTime > 0 ? moved / Time.deltaTime : Vector3.zero;
			if (moved.y > motion.y)
			{
				fallSpeed = 0;
			}
			for (int i = 0; i < hits.Count; i++)
			{
				ControllerColliderHit hit = new ControllerColliderHit();
				hit.collider = hits[i];
				hit.point = hits[i].ClosestPointOnBounds(transform.position);
				hit.normal = normals[i];
				gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Moves at speed (units a second, y ignored) for this frame, falling under gravity.</summary>
		public void SimpleMove(Vector3 speed)
		{
			fallSpeed -= Physics.Gravity * Time.deltaTime;
			Move(new Vector3(speed.x, fallSpeed, speed.z) * Time.deltaTime);
		}
	}

	/// <summary>What a CharacterController ran into during Move.</summary>
	public class ControllerColliderHit
	{
		public Collider collider;
		/// <summary>The point of the other collider's bounds nearest the controller.</summary>
		public Vector3 point;
		/// <summary>Faces the controller: opposite the blocked direction of motion.</summary>
		public Vector3 normal;

		public GameObject gameObject
		{
			get { return collider.gameObject; }
		}

		public Transform transform
		{
			get { return collider.transform; }
		}
	}
}
