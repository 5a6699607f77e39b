// Stand-in for the Unity engine: GameObject, its components, tags, layers, active state, messages and the scene searches. It draws nothing.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Whether SendMessage complains when no script has the method.
	/// </summary>
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	/// <summary>
	/// An object of the scene: a Transform and components. As in Unity 3, its <see cref="active"/> flag is its own:
	/// deactivating a parent leaves the children as they are (SetActiveRecursively does the whole hierarchy).
	/// </summary>
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> objects = new List<GameObject>();

		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		/// <summary>
		/// The components in the order they were added; the Transform is first.
		/// </summary>
		internal readonly List<Component> components = new List<Component>();

		internal bool activeSelf = true;

		/// <summary>
		/// Set on a prefab's root (<see cref="Engine.Prefab"/>): its hierarchy is not part of the scene.
		/// </summary>
		internal bool prefab;

		public Transform transform { get; private set; }

		public GameObject gameObject { get { return this; } }

		public int layer { get; set; }

		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			objects.Add(this);
		}

		/// <summary>
		/// Every existing GameObject of the scene, active or not (prefabs left out).
		/// </summary>
		internal static IEnumerable<GameObject> All
		{
			get { return objects.Where(g => !g.destroyed && !g.transform.root.gameObject.prefab).ToArray(); }
		}

		/// <summary>
		/// Every existing GameObject, prefabs included (for scene unloads).
		/// </summary>
		internal static GameObject[] Everything
		{
			get { return objects.ToArray(); }
		}

		internal static void Forget(GameObject go)
		{
			objects.Remove(go);
		}

		/// <summary>
		/// Whether the object takes part in the frame: active, not destroyed, and in the scene.
		/// </summary>
		internal bool IsLive
		{
			get { return activeSelf && !destroyed && !transform.root.gameObject.prefab; }
		}

		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (activeSelf != value)
				{
					bool was = IsLive;
					activeSelf = value;
					LiveChanged(was);
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform)
			{
				child.gameObject.SetActiveRecursively(state);
			}
		}

		/// <summary>
		/// Wakes (Awake, OnEnable) or puts to sleep (OnDisable, coroutines stopped) the scripts when the object
		/// comes into or goes out of the frame.
		/// </summary>
		internal void LiveChanged(bool was)
		{
			bool now = IsLive;
			if (was == now)
			{
				return;
			}
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour m)
				{
					if (now)
					{
						// A script added while a scene is built wakes once, when the build ends.
						if (!Engine.waking.Contains(m))
						{
							m.Wake();
						}
					}
					else
					{
						m.Sleep();
					}
				}
			}
		}

		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }

		public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }

		public Animation animation { get { return GetComponent(typeof(Animation)) as Animation; } }

		public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }

		public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }

		public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }

		public NetworkView networkView { get { return GetComponent(typeof(NetworkView)) as NetworkView; } }

		public GUIText guiText { get { return GetComponent(typeof(GUIText)) as GUIText; } }

		public GUITexture guiTexture { get { return GetComponent(typeof(GUITexture)) as GUITexture; } }

		public ParticleEmitter particleEmitter { get { return GetComponent(typeof(ParticleEmitter)) as ParticleEmitter; } }

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// The component whose class has this name.
		/// </summary>
		public Component GetComponent(string type)
		{
			Type t = TypeNamed(type);
			return t is null ? null : GetComponent(t);
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		/// <summary>
		/// The first component of the type on this object or, depth first, its active descendants.
		/// </summary>
		public Component GetComponentInChildren(Type type)
		{
			Component[] found = GetComponentsInChildren(type);
			return found.Length > 0 ? found[0] : null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentInChildren(typeof(T)) as T;
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren(typeof(T)).Cast<T>().ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (IsLive || includeInactive && !destroyed)
			{
				found.AddRange(components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
			}
			foreach (Transform child in transform)
			{
				child.gameObject.CollectInChildren(type, includeInactive, found);
			}
		}

		/// <summary>
		/// Adds a component, first adding those its [RequireComponent] attributes name that are missing.
		/// </summary>
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type needed = r.type;
				if (typeof(Component).IsAssignableFrom(needed) && !needed.IsAbstract && !GetComponent(needed))
				{
					AddComponent(needed);
				}
			}
			return Attach(type);
		}

		public Component AddComponent(string className)
		{
			return AddComponent(TypeNamed(className));
		}

		/// <summary>
		/// Creates and attaches a component; a script wakes now if the object is live (or when the scene load or
		/// Instantiate under way ends).
		/// </summary>
		internal Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			c.OnAddedInternal();
			if (c is MonoBehaviour m)
			{
				Engine.Added(m);
			}
			return c;
		}

		/// <summary>
		/// The Component class with this name, from any loaded assembly.
		/// </summary>
		internal static Type TypeNamed(string name)
		{
			Type found;
			if (!typesByName.TryGetValue(name, out found))
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try
					{
						types = a.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types.Where(t => t != null).ToArray();
					}
					found = found ?? types.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
				}
				typesByName[name] = found;
			}
			return found;
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>
		/// Calls the method of that name (any access level) on every script of this object, enabled or not; a
		/// method that returns IEnumerator runs as a coroutine.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Receive(methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transform; !(t is null); t = t.parentTransform)
			{
				received |= t.gameObject.Receive(methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		bool Receive(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour m && !m.destroyed)
				{
					received |= m.Message(methodName, value);
				}
			}
			return received;
		}

		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			string path = rootOnly ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in All)
			{
				if (go.name == first && (!rootOnly || go.transform.parentTransform is null))
				{
					Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
					if (t && t.gameObject.IsLive)
					{
						return t.gameObject;
					}
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return All.FirstOrDefault(go => go.IsLive && go.tag == tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}
	}
}
