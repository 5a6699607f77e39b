// Stand-in for the Unity engine: the clocks. Every frame is 0.02 s of real time (Engine.Step); nothing waits for the wall clock.

namespace UnityEngine
{
	/// <summary>
	/// Game time (scaled by timeScale) and real time, advanced by <see cref="Engine.Step"/>.
	/// </summary>
	public static class Time
	{
		/// <summary>
		/// The real length of a frame.
		/// </summary>
		internal const float Frame = 0.02f;

		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		/// <summary>
		/// Kept as set; the frame length does not follow it.
		/// </summary>
		public static float fixedDeltaTime { get; set; } = Frame;

		public static float timeScale { get; set; } = 1f;

		public static float realtimeSinceStartup { get; internal set; }

		public static float timeSinceLevelLoad { get; internal set; }

		internal static void Advance()
		{
			deltaTime = Frame * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			realtimeSinceStartup += Frame;
		}

		internal static void Clear()
		{
			time = deltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			fixedDeltaTime = Frame;
			timeScale = 1f;
		}
	}
}
