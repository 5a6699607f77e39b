// Stand-in for the Unity engine: Component and Behaviour, the parts attached to a GameObject. They pass everything on to their GameObject.

using System;

namespace UnityEngine
{
	/// <summary>
	/// A part of a GameObject, created only by AddComponent (constructors take no arguments).
	/// </summary>
	public class Component : Object
	{
		internal GameObject go;

		/// <summary>
		/// Called right after the component is attached (gameObject and transform are set).
		/// </summary>
		internal virtual void OnAddedInternal()
		{
		}

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public Renderer renderer { get { return go.renderer; } }

		public AudioSource audio { get { return go.audio; } }

		public Animation animation { get { return go.animation; } }

		public Collider collider { get { return go.collider; } }

		public Rigidbody rigidbody { get { return go.rigidbody; } }

		public Camera camera { get { return go.camera; } }

		public NetworkView networkView { get { return go.networkView; } }

		public GUIText guiText { get { return go.guiText; } }

		public GUITexture guiTexture { get { return go.guiTexture; } }

		public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }

		public bool CompareTag(string tag)
		{
			return go.CompareTag(tag);
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return go.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return go.GetComponent<T>();
		}

		public Component GetComponentInChildren(Type type)
		{
			return go.GetComponentInChildren(type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return go.GetComponentInChildren<T>();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return go.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return go.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName, object value)
		{
			go.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			go.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			go.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			go.SendMessageUpwards(methodName, value, options);
		}
	}

	/// <summary>
	/// A component that can be switched on and off.
	/// </summary>
	public class Behaviour : Component
	{
		internal bool enabledSelf = true;

		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				if (enabledSelf != value)
				{
					enabledSelf = value;
					EnabledChanged();
				}
			}
		}

		/// <summary>
		/// Called after <see cref="enabled"/> changed (scripts run OnEnable / OnDisable).
		/// </summary>
		internal virtual void EnabledChanged()
		{
		}
	}
}
