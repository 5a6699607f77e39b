// Stand-in for the Unity engine: Rigidbody, ForceMode and Collision. A body of mass 1 that flies by its velocity and
// gravity and stops on the axes where it runs into a solid collider; it neither spins nor bounces.
namespace UnityEngine
{
	/// <summary>How AddForce changes the velocity (mass is 1): Force is per second, the others at once.</summary>
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2
	}

	/// <summary>
	/// Moved by Physics.Simulate. With a collider on its object it is stopped by solid colliders, and
	/// OnCollisionEnter goes to both objects when it comes to touch one.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		/// <summary>Not set by the game's scripts; the host turns it off for bodies that fly straight (bullets, rockets).</summary>
		public bool useGravity = true;
		public bool freezeRotation;
		/// <summary>Kept for callers; rotation is not simulated.</summary>
		public float maxAngularVelocity = 7;

		internal override void OnAddedInternal()
		{
			base.OnAddedInternal();
			Physics.Parts.Add(this);
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity += mode == ForceMode.Force ? force * Time.fixedDeltaTime : force;
		}

		/// <summary>As AddForce; the torque the offset would cause is not simulated.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
		}

		/// <summary>Does nothing: rotation is not simulated.</summary>
		public void AddTorque(Vector3 torque)
		{
		}

		/// <summary>
		/// Pushes away from the explosion point, lowered by upwardsModifier, with a force falling linearly to
		/// zero at radius.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 away = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
			float falloff = 1 - Mathf.Clamp01((transform.position - explosionPosition).magnitude / explosionRadius);
			AddForce(away.normalized * explosionForce * falloff);
		}
	}

	/// <summary>What OnCollisionEnter receives: the other collider, and the velocity of the two bodies relative to each other.</summary>
	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;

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
