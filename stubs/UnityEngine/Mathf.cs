// Stand-in for the Unity engine: Mathf, float math helpers. Only the members the game and the engine stand-in use.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Float versions of the math functions, angles in radians, plus clamping, interpolation and smoothing.
	/// </summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }

		/// <summary>
		/// From a to b by t, t clamped to [0, 1].
		/// </summary>
		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		/// <summary>
		/// From a to b by t, eased in and out (3t² - 2t³), t clamped to [0, 1].
		/// </summary>
		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			return Lerp(from, to, t * t * (3f - 2f * t));
		}

		/// <summary>
		/// One Time.deltaTime step of a critically damped spring from current towards target, reaching it in about
		/// smoothTime; velocity carries the spring's speed between calls; the distance it pulls on is capped at
		/// maxSpeed * smoothTime. It never overshoots the target.
		/// </summary>
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
		{
			float dt = Time.deltaTime;
			float omega = 2f / Max(0.0001f, smoothTime);
			float limit = maxSpeed * smoothTime;
			float offset = Clamp(current - target, -limit, limit);
			// Exact solution of x'' = -2w x' - w² x over dt, x being the offset from the (capped) target.
			float decay = (float)Math.Exp(-omega * dt);
			float k = (currentVelocity + omega * offset) * dt;
			float result = current - offset + (offset + k) * decay;
			currentVelocity = (currentVelocity - omega * k) * decay;
			if ((target - current) * (result - target) > 0f)
			{
				currentVelocity = 0f;
				return target;
			}
			return result;
		}
	}
}
