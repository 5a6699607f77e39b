// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts, with its life cycle messages and coroutines. Messages are found by name through reflection.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// A script. The engine calls its messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI,
	/// OnDisable, OnDestroy and those sent by name) at any access level; see <see cref="Engine.Step"/> for the order.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		internal bool awoken;

		internal bool started;

		internal Action update;

		internal Action lateUpdate;

		internal Action fixedUpdate;

		internal Action onGUI;

		/// <summary>
		/// Whether the frame calls this script: awake, enabled, and its object live.
		/// </summary>
		internal bool Runs
		{
			get { return awoken && enabledSelf && !destroyed && go.IsLive; }
		}

		/// <summary>
		/// Finds the per-frame messages once, as delegates.
		/// </summary>
		internal void Hook()
		{
			update = Hook("Update");
			lateUpdate = Hook("LateUpdate");
			fixedUpdate = Hook("FixedUpdate");
			onGUI = Hook("OnGUI");
		}

		Action Hook(string name)
		{
			MethodInfo m = Method(GetType(), name, null);
			return m is null || m.ReturnType != typeof(void) || m.GetParameters().Length > 0 ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, m);
		}

		/// <summary>
		/// The method of that name declared by the script's class or a base class above MonoBehaviour: with no
		/// value, one without parameters first; with a value, one whose parameter takes it first.
		/// </summary>
		static MethodInfo Method(Type type, string name, object value)
		{
			MethodInfo[] found;
			if (!methods.TryGetValue((type, name), out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && m.GetParameters().Length <= 1)
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				methods[(type, name)] = found;
			}
			return found.OrderByDescending(m => Fit(m, value)).FirstOrDefault();
		}

		static int Fit(MethodInfo m, object value)
		{
			ParameterInfo[] p = m.GetParameters();
			return value is null ? 1 - p.Length : p.Length == 0 ? 1 : p[0].ParameterType.IsInstanceOfType(value) ? 2 : 0;
		}

		/// <summary>
		/// Calls a message if the script has it; a returned IEnumerator runs as a coroutine. Exceptions are logged,
		/// as Unity does, and the frame goes on.
		/// </summary>
		internal bool Message(string name, object value)
		{
			MethodInfo m = Method(GetType(), name, value);
			if (m is null)
			{
				return false;
			}
			object result = null;
			try
			{
				result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogError(e);
			}
			if (result is IEnumerator routine)
			{
				StartCoroutine(routine);
			}
			return true;
		}

		internal static void Call(Action message)
		{
			try
			{
				message();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// Awake on first activation, then OnEnable if enabled.
		/// </summary>
		internal void Wake()
		{
			if (destroyed || !go.IsLive)
			{
				return;
			}
			if (!awoken)
			{
				awoken = true;
				Message("Awake", null);
			}
			if (enabledSelf && !destroyed)
			{
				Message("OnEnable", null);
			}
		}

		/// <summary>
		/// The object left the frame: OnDisable, and its coroutines stop.
		/// </summary>
		internal void Sleep()
		{
			if (awoken && enabledSelf)
			{
				Message("OnDisable", null);
			}
			StopAllCoroutines();
		}

		/// <summary>
		/// Being destroyed: OnDisable if it was running, then OnDestroy, for a script that woke.
		/// </summary>
		internal void Retire()
		{
			if (awoken && !destroyed)
			{
				if (enabledSelf && go.IsLive)
				{
					Message("OnDisable", null);
				}
				Message("OnDestroy", null);
			}
		}

		internal override void EnabledChanged()
		{
			if (awoken && !destroyed && go.IsLive)
			{
				Message(enabledSelf ? "OnEnable" : "OnDisable", null);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		/// <summary>
		/// Starts the coroutine method of that name; only such coroutines can be stopped by name.
		/// </summary>
		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Method(GetType(), methodName, value);
			IEnumerator routine = null;
			try
			{
				routine = m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			if (routine is null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return new Coroutine { done = true };
			}
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = this, routine = routine, method = methodName };
			if (destroyed || !go.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				c.done = true;
				return c;
			}
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines)
			{
				if (ReferenceEquals(c.owner, this) && c.method == methodName)
				{
					c.done = true;
				}
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines)
			{
				if (ReferenceEquals(c.owner, this))
				{
					c.done = true;
				}
			}
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
