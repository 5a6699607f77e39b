// Stand-in for the Unity engine: Transform, the place of a GameObject in the hierarchy and in the world. World values are the parent's matrix times the local ones.

using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Position, rotation and scale relative to the parent, and the children. Enumerating it gives the children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;

		readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get { return parentTransform is null ? localPosition : parentTransform.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
			set { localPosition = parentTransform is null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform is null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentTransform is null ? local : parentTransform.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		/// <summary>
		/// The scale in the world, as the product of the local scales (rotations ignored).
		/// </summary>
		public Vector3 lossyScale
		{
			get { return parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		/// <summary>
		/// Setting it keeps the world position, rotation and scale.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				Attach(value);
				position = p;
				rotation = r;
				Vector3 ps = parentTransform is null ? Vector3.one : parentTransform.lossyScale;
				localScale = new Vector3(ps.x != 0 ? s.x / ps.x : s.x, ps.y != 0 ? s.y / ps.y : s.y, ps.z != 0 ? s.z / ps.z : s.z);
			}
		}

		/// <summary>
		/// Moves under the new parent keeping the local values.
		/// </summary>
		internal void Attach(Transform newParent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = newParent is null || newParent.destroyed ? null : newParent;
			parentTransform?.children.Add(this);
		}

		public Transform root
		{
			get { return parentTransform is null ? this : parentTransform.root; }
		}

		public int childCount { get { return children.Count; } }

		public int GetChildCount()
		{
			return children.Count;
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// The descendant at a path of child names separated by "/", active or not.
		/// </summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t is null)
				{
					return null;
				}
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return localToWorldMatrix.MultiplyPoint3x4(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(point);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(direction);
			}
		}

		/// <summary>
		/// Turns by Euler angles about the object's own axes.
		/// </summary>
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		/// <summary>
		/// Turns about an axis given in the object's own space.
		/// </summary>
		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}

		/// <summary>
		/// Turns about a world axis through a world point, moving and rotating.
		/// </summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
