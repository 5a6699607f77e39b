// Stand-in for the Unity engine: the base of every engine object, with Destroy, Instantiate and the scene-wide searches. There are no asset files behind it.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Base of everything the engine owns. A destroyed object compares equal to null.
	/// </summary>
	public class Object
	{
		string objectName = "";

		/// <summary>
		/// True once the object has been destroyed (at the end of the frame of the Destroy call).
		/// </summary>
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed;
			bool bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !(o == null);
		}

		/// <summary>
		/// Destroys the object (a GameObject with its children, or one component) at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>
		/// Destroys the object at the end of the frame in which t seconds of game time have passed.
		/// </summary>
		public static void Destroy(Object obj, float t)
		{
			if (obj)
			{
				Engine.QueueDestroy(obj, Time.time + t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj)
			{
				Engine.DestroyNow(obj, true);
			}
		}

		/// <summary>
		/// A copy of a GameObject's hierarchy (or of the hierarchy of a component's GameObject, returning the copied
		/// component), placed at the root of the scene. See <see cref="Copy"/>.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Copy(original, position, rotation);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// The components of the given type on active GameObjects, or the active GameObjects themselves.
		/// </summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.All)
			{
				if (!go.IsLive)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c) && !c.destroyed)
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// Instantiate: new GameObjects with new components whose fields are copied from the original's. References
		/// to objects inside the copied hierarchy point at their copies; values, strings, engine objects outside it,
		/// and arrays and lists of those are copied; other class instances keep the fresh component's own value.
		/// The copies wake (Awake, OnEnable) once all fields are in place.
		/// </summary>
		static Object Copy(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is GameObject g ? g : original is Component c ? c.gameObject : null;
			if (source is null)
			{
				Object o = (Object)original.MemberwiseClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Engine.defer++;
			try
			{
				GameObject copy = CopyObject(source, map);
				copy.name = source.name + "(Clone)";
				copy.transform.localPosition = position;
				copy.transform.localRotation = rotation;
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component from && !(from is Transform))
					{
						CopyFields(from, (Component)pair.Value, map);
					}
				}
				return map[original];
			}
			finally
			{
				Engine.EndDefer();
			}
		}

		static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.activeSelf = source.activeSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					map[c] = copy.Attach(c.GetType());
				}
			}
			foreach (Transform child in source.transform)
			{
				CopyObject(child.gameObject, map).transform.Attach(copy.transform);
			}
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value;
					if (CopyValue(f.GetValue(from), map, out value))
					{
						f.SetValue(to, value);
					}
				}
			}
			if (from is Behaviour b)
			{
				((Behaviour)to).enabledSelf = b.enabledSelf;
			}
		}

		static bool CopyValue(object value, Dictionary<Object, Object> map, out object copy)
		{
			copy = value;
			if (value is Object o)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped))
				{
					copy = mapped;
				}
				return true;
			}
			if (value is null || value is string || value is ValueType)
			{
				return true;
			}
			if (value is Array a && a.Rank == 1)
			{
				Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object item;
					CopyValue(a.GetValue(i), map, out item);
					array.SetValue(item, i);
				}
				copy = array;
				return true;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object element in (IList)value)
				{
					object item;
					CopyValue(element, map, out item);
					list.Add(item);
				}
				copy = list;
				return true;
			}
			return false;
		}
	}
}
