// Stand-in for the Unity engine: Physics queries and the per-frame simulation, and RaycastHit. Every collider is its
// world-space axis-aligned box; there is no friction, bouncing, spinning or layer collision matrix.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>What a ray hit.</summary>
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	/// <summary>
	/// Ray, line and sphere queries against the colliders' boxes, and Simulate, which the core runs once a frame
	/// to move rigidbodies and particles and to send the trigger and collision messages.
	/// </summary>
	public static class Physics
	{
		/// <summary>Unity's default: every layer but 2 (Ignore Raycast).</summary>
		const int DefaultRaycastLayers = ~(1 << 2);
		internal const float Gravity = 9.81f;

		/// <summary>A flying particle of a ParticleEmitter.</summary>
		internal struct Particle
		{
			public ParticleEmitter emitter;
			public Vector3 position, velocity;
			public float energy;
		}

		/// <summary>Every collider, rigidbody, particle emitter and camera ever added, in creation order; destroyed ones drop out in Simulate.</summary>
		internal static readonly List<Component> Parts = new List<Component>();
		internal static readonly List<Particle> Particles = new List<Particle>();
		static readonly HashSet<KeyValuePair<Collider, Collider>> ignored = new HashSet<KeyValuePair<Collider, Collider>>();
		/// <summary>Pairs (with a trigger) whose boxes overlapped at the last step.</summary>
		static HashSet<KeyValuePair<Collider, Collider>> triggerPairs = new HashSet<KeyValuePair<Collider, Collider>>();
		/// <summary>Pairs (rigidbody's collider, other) that touched at the last step.</summary>
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, distance, OnLayers(layerMask), false, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Cast(origin, direction, distance, OnLayers(layerMask), false, out hit);
		}

		/// <summary>True when a collider lies on the segment from start to end.</summary>
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Cast(start, end - start, (end - start).magnitude, OnLayers(layerMask), false, out hit);
		}

		/// <summary>The colliders (triggers too) whose boxes come within radius of position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return OnLayers(layerMask).Where(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		/// <summary>From now on the two colliders pass through each other and send each other no messages.</summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			ignored.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
			ignored.Add(new KeyValuePair<Collider, Collider>(collider2, collider1));
		}

		/// <summary>The live, enabled colliders now.</summary>
		static List<Collider> Colliders()
		{
			return Parts.OfType<Collider>().Where(c => c.Live).ToList();
		}

		static IEnumerable<Collider> OnLayers(int layerMask)
		{
			return Colliders().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0);
		}

		/// <summary>
		/// The nearest of the colliders that the ray enters within distance (a slab test against its box). One the
		/// ray starts inside counts, at distance 0, only when inside is true.
		/// </summary>
		static bool Cast(Vector3 origin, Vector3 direction, float distance, IEnumerable<Collider> colliders, bool inside, out RaycastHit hit)
		{
			hit = new RaycastHit();
			hit.distance = float.MaxValue;
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0)
			{
				return false;
			}
			foreach (Collider c in colliders)
			{
				Vector3 min, max;
				c.GetBox(out min, out max);
				float enter = float.MinValue, exit = float.MaxValue;
				Vector3 normal = Vector3.zero;
				for (int k = 0; k < 3 && enter <= exit; k++)
				{
					float o = Get(origin, k), v = Get(d, k), lo = Get(min, k), hi = Get(max, k);
					if (v == 0)
					{
						if (o < lo || o > hi)
						{
							exit = float.MinValue;
						}
						continue;
					}
					float t1 = (lo - o) / v, t2 = (hi - o) / v;
					if (Mathf.Min(t1, t2) > enter)
					{
						enter = Mathf.Min(t1, t2);
						normal = Unit(k) * (v > 0 ? -1 : 1);
					}
					exit = Mathf.Min(exit, Mathf.Max(t1, t2));
				}
				if (inside && enter < 0 && exit >= 0)
				{
					enter = 0;
				}
				if (enter <= exit && enter >= 0 && enter <= distance && enter < hit.distance)
				{
					hit.distance = enter;
					hit.point = origin + d * enter;
					hit.normal = normal;
					hit.collider = c;
				}
			}
			return hit.collider != null;
		}

		static float Get(Vector3 v, int k)
		{
			return k == 0 ? v.x : k == 1 ? v.y : v.z;
		}

		static Vector3 Unit(int k)
		{
			return k == 0 ? Vector3.right : k == 1 ? Vector3.up : Vector3.forward;
		}

		/// <summary>How far the boxes (amin, amax) and (bmin, bmax) overlap along axis k (negative when apart).</summary>
		static float Depth(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, int k)
		{
			return Mathf.Min(Get(amax, k), Get(bmax, k)) - Mathf.Max(Get(amin, k), Get(bmin, k));
		}

		static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
		{
			return Depth(amin, amax, bmin, bmax, 0) > 0 && Depth(amin, amax, bmin, bmax, 1) > 0 && Depth(amin, amax, bmin, bmax, 2) > 0;
		}

		/// <summary>Whether a and b may touch: different objects, not ignored.</summary>
		static bool Pairable(Collider a, Collider b)
		{
			return a.gameObject != b.gameObject && !ignored.Contains(new KeyValuePair<Collider, Collider>(a, b));
		}

		/// <summary>
		/// Moves mover's transform by motion one axis at a time. A step that would push the mover deeper into a solid
		/// collider along that axis stops at the collider's face; that collider goes into hits with a normal against
		/// the step. Solid colliders the mover overlaps after the move go into hits too. Returns the motion made.
		/// </summary>
		internal static Vector3 Slide(Collider mover, Vector3 motion, List<Collider> hits, List<Vector3> normals)
		{
			Transform t = mover.transform;
			Vector3 moved = Vector3.zero, amin, amax, bmin, bmax;
			List<Collider> solids = Colliders().Where(c => !c.isTrigger && Pairable(mover, c)).ToList();
			Vector3[] lo = new Vector3[solids.Count], hi = new Vector3[solids.Count];
			for (int i = 0; i < solids.Count; i++)
			{
				solids[i].GetBox(out lo[i], out hi[i]);
			}
			for (int k = 0; k < 3; k++)
			{
				float step = Get(motion, k);
				if (step == 0)
				{
					continue;
				}
				Vector3 before = t.position;
				mover.GetBox(out amin, out amax);
				t.position = before + Unit(k) * step;
				mover.GetBox(out bmin, out bmax);
				float allowed = step;
				for (int i = 0; i < solids.Count; i++)
				{
					if (Overlap(bmin, bmax, lo[i], hi[i]) && Depth(bmin, bmax, lo[i], hi[i], k) > Depth(amin, amax, lo[i], hi[i], k))
					{
						// Go only as far as the blocker's face (not at all when already into it).
						allowed = step > 0 ? Mathf.Min(allowed, Mathf.Max(Get(lo[i], k) - Get(amax, k), 0)) : Mathf.Max(allowed, Mathf.Min(Get(hi[i], k) - Get(amin, k), 0));
						if (!hits.Contains(solids[i]))
						{
							hits.Add(solids[i]);
							normals.Add(step > 0 ? -Unit(k) : Unit(k));
						}
					}
				}
				t.position = before + Unit(k) * allowed;
				moved += Unit(k) * allowed;
			}
			mover.GetBox(out amin, out amax);
			for (int i = 0; i < solids.Count; i++)
			{
				if (!hits.Contains(solids[i]) && Overlap(amin, amax, lo[i], hi[i]))
				{
					hits.Add(solids[i]);
					normals.Add(-motion.normalized);
				}
			}
			return moved;
		}

		/// <summary>
		/// One physics step, run by the core each frame: rigidbodies fly by velocity and gravity (OnCollisionEnter
		/// to both objects when one comes to touch a solid collider), particles fly and hit, and trigger pairs whose
		/// boxes came to overlap or stopped overlapping get OnTriggerEnter / OnTriggerExit both ways. As in Unity, a
		/// pair counts only when one of the two is a CharacterController or has a Rigidbody on its object.
		/// </summary>
		internal static void Simulate(float dt)
		{
			Parts.RemoveAll(p => !p);
			MoveBodies(dt);
			MoveParticles(dt);
			List<Collider> live = Colliders();
			Vector3[] lo = new Vector3[live.Count], hi = new Vector3[live.Count];
			bool[] moving = new bool[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				live[i].GetBox(out lo[i], out hi[i]);
				moving[i] = live[i] is CharacterController || live[i].GetComponent(typeof(Rigidbody));
			}
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if ((a.isTrigger || b.isTrigger) && (moving[i] || moving[j]) && Overlap(lo[i], hi[i], lo[j], hi[j]) && Pairable(a, b))
					{
						now.Add(new KeyValuePair<Collider, Collider>(a, b));
					}
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in now)
			{
				if (!triggerPairs.Contains(pair))
				{
					pair.Key.gameObject.SendMessage("OnTriggerEnter", pair.Value, SendMessageOptions.DontRequireReceiver);
					pair.Value.gameObject.SendMessage("OnTriggerEnter", pair.Key, SendMessageOptions.DontRequireReceiver);
				}
			}
			// Pairs that left because a collider was destroyed, disabled or deactivated get no exit, as in Unity 3.
			foreach (KeyValuePair<Collider, Collider> pair in triggerPairs)
			{
				if (!now.Contains(pair) && pair.Key.Live && pair.Value.Live)
				{
					pair.Key.gameObject.SendMessage("OnTriggerExit", pair.Value, SendMessageOptions.DontRequireReceiver);
					pair.Value.gameObject.SendMessage("OnTriggerExit", pair.Key, SendMessageOptions.DontRequireReceiver);
				}
			}
			triggerPairs = now;
		}

		static void MoveBodies(float dt)
		{
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Component part in Parts.ToArray())
			{
				Rigidbody body = part as Rigidbody;
				if (!body || !body.gameObject.IsLive || dt == 0)
				{
					continue;
				}
				if (body.useGravity)
				{
					body.velocity += Vector3.down * Gravity * dt;
				}
				Collider own = body.collider;
				if (!own || !own.Live || own.isTrigger)
				{
					body.transform.position += body.velocity * dt;
					continue;
				}
				Vector3 velocity = body.velocity;
				List<Collider> hits = new List<Collider>();
				List<Vector3> normals = new List<Vector3>();
				Vector3 moved = Slide(own, velocity * dt, hits, normals);
				// Stop along each axis where the move was cut short.
				Vector3 wanted = velocity * dt;
				body.velocity = new Vector3(moved.x == wanted.x ? velocity.x : 0, moved.y == wanted.y ? velocity.y : 0, moved.z == wanted.z ? velocity.z : 0);
				foreach (Collider other in hits)
				{
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(own, other);
					now.Add(pair);
					if (!touching.Contains(pair))
					{
						Rigidbody otherBody = other.GetComponent(typeof(Rigidbody)) as Rigidbody;
						Vector3 relative = velocity - (otherBody ? otherBody.velocity : Vector3.zero);
						body.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = other, relativeVelocity = relative }, SendMessageOptions.DontRequireReceiver);
						other.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = own, relativeVelocity = -relative }, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			if (dt > 0)
			{
				touching = now;
			}
		}

		/// <summary>Emits what live emitters owe, then moves each particle; one that meets a solid collider reports it and dies.</summary>
		static void MoveParticles(float dt)
		{
			foreach (Component part in Parts.ToArray())
			{
				ParticleEmitter emitter = part as ParticleEmitter;
				if (emitter && emitter.emit && emitter.gameObject.IsLive)
				{
					emitter.owed += ParticleEmitter.Rate * dt;
					emitter.Emit((int)emitter.owed);
					emitter.owed -= (int)emitter.owed;
				}
			}
			Particle[] flying = Particles.ToArray();
			Particles.Clear();
			List<Collider> solids = Colliders().Where(c => !c.isTrigger).ToList();
			foreach (Particle p in flying)
			{
				if (!p.emitter)
				{
					continue;
				}
				Vector3 step = p.velocity * dt;
				RaycastHit hit;
				if (Cast(p.position, step, step.magnitude, solids.Where(c => !IsAncestor(c.transform, p.emitter.transform)), true, out hit))
				{
					p.emitter.gameObject.SendMessage("OnParticleCollision", hit.collider.gameObject, SendMessageOptions.DontRequireReceiver);
				}
				else if (p.energy > dt)
				{
					Particles.Add(new Particle { emitter = p.emitter, position = p.position + step, velocity = p.velocity, energy = p.energy - dt });
				}
			}
		}

		/// <summary>True when a is t or one of t's parents: particles pass through the objects that carry their emitter.</summary>
		static bool IsAncestor(Transform a, Transform t)
		{
			for (; t; t = t.parent)
			{
				if (t == a)
				{
					return true;
				}
			}
			return false;
		}
	}
}
