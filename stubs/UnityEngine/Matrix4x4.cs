// Stand-in for the Unity engine: the 4x4 transform matrix. Only the members the game and the engine stand-in use.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A 4x4 matrix acting on column vectors (points have w = 1). Made only by TRS, identity, * and inverse,
	/// so its cells never change once made; the default value is the zero matrix.
	/// </summary>
	public struct Matrix4x4
	{
		float[] cells;

		Matrix4x4(float[] cells)
		{
			this.cells = cells;
		}

		public float this[int row, int column]
		{
			get { return cells == null ? 0f : cells[row * 4 + column]; }
		}

		public static Matrix4x4 identity
		{
			get { return new Matrix4x4(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); }
		}

		/// <summary>
		/// Scales by s, then rotates by q, then moves by pos.
		/// </summary>
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 r = q * new Vector3(s.x, 0f, 0f);
			Vector3 u = q * new Vector3(0f, s.y, 0f);
			Vector3 f = q * new Vector3(0f, 0f, s.z);
			return new Matrix4x4(new float[] { r.x, u.x, f.x, pos.x, r.y, u.y, f.y, pos.y, r.z, u.z, f.z, pos.z, 0, 0, 0, 1 });
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			float[] c = new float[16];
			for (int i = 0; i < 16; i++)
			{
				for (int k = 0; k < 4; k++)
				{
					c[i] += a[i / 4, k] * b[k, i % 4];
				}
			}
			return new Matrix4x4(c);
		}

		/// <summary>
		/// The point p moved by an affine matrix (the bottom row is taken as 0 0 0 1).
		/// </summary>
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return MultiplyVector(p) + new Vector3(this[0, 3], this[1, 3], this[2, 3]);
		}

		/// <summary>
		/// The direction v turned and scaled by the matrix, without its translation.
		/// </summary>
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				this[0, 0] * v.x + this[0, 1] * v.y + this[0, 2] * v.z,
				this[1, 0] * v.x + this[1, 1] * v.y + this[1, 2] * v.z,
				this[2, 0] * v.x + this[2, 1] * v.y + this[2, 2] * v.z);
		}

		/// <summary>
		/// The inverse by Gauss-Jordan elimination with partial pivoting; the zero matrix when there is none.
		/// </summary>
		public Matrix4x4 inverse
		{
			get
			{
				float[] a = new float[16];
				float[] inv = identity.cells;
				for (int i = 0; i < 16; i++)
				{
					a[i] = this[i / 4, i % 4];
				}
				for (int col = 0; col < 4; col++)
				{
					int pivot = col;
					for (int row = col + 1; row < 4; row++)
					{
						if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col]))
						{
							pivot = row;
						}
					}
					if (Math.Abs(a[pivot * 4 + col]) < 1e-12f)
					{
						return new Matrix4x4(new float[16]);
					}
					for (int k = 0; k < 4; k++)
					{
						Swap(a, pivot * 4 + k, col * 4 + k);
						Swap(inv, pivot * 4 + k, col * 4 + k);
					}
					float d = a[col * 4 + col];
					for (int k = 0; k < 4; k++)
					{
						a[col * 4 + k] /= d;
						inv[col * 4 + k] /= d;
					}
					for (int row = 0; row < 4; row++)
					{
						float f = a[row * 4 + col];
						if (row == col || f == 0f)
						{
							continue;
						}
						for (int k = 0; k < 4; k++)
						{
							a[row * 4 + k] -= f * a[col * 4 + k];
							inv[row * 4 + k] -= f * inv[col * 4 + k];
						}
					}
				}
				return new Matrix4x4(inv);
			}
		}

		static void Swap(float[] a, int i, int j)
		{
			float t = a[i];
			a[i] = a[j];
			a[j] = t;
		}
	}
}
