// Stand-in for the Unity engine: ParticleEmitter. Its particles are invisible points; nothing is drawn. They fly
// straight along the emitter's forward direction at a fixed speed for a fixed time.
namespace UnityEngine
{
	/// <summary>
	/// Emits points from its position along its forward direction. While emit is true it emits Rate particles a
	/// second. A particle that reaches a solid collider sends OnParticleCollision(that collider's GameObject) to the
	/// emitter's own scripts and dies (Physics.Simulate moves them).
	/// </summary>
	public class ParticleEmitter : Component
	{
		internal const float Speed = 20f, Energy = 1f, Rate = 10f;

		/// <summary>False by default, so an emitter a scene adds stays quiet until a script turns it on.</summary>
		public bool emit;
		/// <summary>Part of a particle owed by continuous emission.</summary>
		internal float owed;

		internal override void OnAddedInternal()
		{
			base.OnAddedInternal();
			Physics.Parts.Add(this);
		}

		/// <summary>Emits one particle.</summary>
		public void Emit()
		{
			Emit(1);
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Physics.Particles.Add(new Physics.Particle { emitter = this, position = transform.position, velocity = transform.forward * Speed, energy = Energy });
			}
		}
	}
}
