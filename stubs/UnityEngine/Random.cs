// Stand-in for the Unity engine: UnityEngine.Random, the shared random number source. Only the members the game uses.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Random numbers from one generator shared by the whole game.
	/// </summary>
	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		/// <summary>
		/// A number from 0 to 1, both included.
		/// </summary>
		public static float value
		{
			get { return (float)(generator.Next(0x1000001) / (double)0x1000000); }
		}

		/// <summary>
		/// A number from min to max, both included.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>
		/// A whole number from min included to max excluded; min when the range is empty.
		/// </summary>
		public static int Range(int min, int max)
		{
			return max > min ? min + generator.Next(max - min) : min;
		}

		/// <summary>
		/// A point inside the sphere of radius 1, every point as likely.
		/// </summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 p;
				do
				{
					p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (p.sqrMagnitude > 1f);
				return p;
			}
		}
	}
}
