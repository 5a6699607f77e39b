// Stand-in for the Unity engine: the player loop, for the host. Not a Unity type: it is the host's way to build scenes and run frames.

using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Runs the frames (<see cref="Step"/>), loads scenes through the host's <see cref="SceneBuilder"/>, and keeps
	/// the scripts, coroutines, pending destroys and scene loads.
	/// </summary>
	public static class Engine
	{
		/// <summary>
		/// The host's function that creates the objects of the named scene.
		/// </summary>
		public static Action<string> SceneBuilder;

		/// <summary>
		/// Set by Application.Quit.
		/// </summary>
		public static bool QuitRequested;

		internal static int frame;

		/// <summary>
		/// While above zero (a scene being built, an Instantiate under way), new scripts wait to wake until it ends.
		/// </summary>
		internal static int defer;

		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		internal static readonly List<MonoBehaviour> waking = new List<MonoBehaviour>();

		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

		static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();

		internal static readonly List<(string name, bool additive)> loads = new List<(string, bool)>();

		/// <summary>
		/// A GameObject kept out of the scene, as a prefab asset is: never found, woken or run; Instantiate makes
		/// live copies of it. Its children and components are added as usual.
		/// </summary>
		public static GameObject Prefab(string name)
		{
			return new GameObject(name) { prefab = true };
		}

		/// <summary>
		/// Loads a scene at once: destroys the current one and builds the named one.
		/// </summary>
		public static void LoadFirstScene(string name)
		{
			Load(name, false);
		}

		/// <summary>
		/// One frame of 0.02 s: time advances; Start of new scripts; FixedUpdate and physics (not while timeScale
		/// is 0); Update; coroutines; LateUpdate; OnGUI; then the destroys and scene loads asked for, and the
		/// frame's input changes are cleared.
		/// </summary>
		public static void Step()
		{
			frame++;
			Time.Advance();
			foreach (MonoBehaviour m in behaviours.ToArray())
			{
				if (!m.started && m.Runs)
				{
					m.started = true;
					m.Message("Start", null);
				}
			}
			MonoBehaviour[] started = behaviours.Where(m => m.started).ToArray();
			if (Time.timeScale > 0f)
			{
				Pass(started, m => m.fixedUpdate);
				Physics.Simulate(Time.deltaTime);
			}
			Pass(started, m => m.update);
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.done |= c.owner.destroyed;
				if (!c.done && c.frame != frame && c.Ready)
				{
					c.Step();
				}
			}
			coroutines.RemoveAll(c => c.done);
			Pass(started, m => m.lateUpdate);
			GUI.BeginFrame();
			Pass(started, m => m.onGUI);
			EndOfFrame();
		}

		static void Pass(MonoBehaviour[] scripts, Func<MonoBehaviour, Action> message)
		{
			foreach (MonoBehaviour m in scripts)
			{
				Action call = message(m);
				if (!(call is null) && m.Runs)
				{
					MonoBehaviour.Call(call);
				}
			}
		}

		static void EndOfFrame()
		{
			for (var due = Due(); due.Length > 0; due = Due())
			{
				foreach (var d in due)
				{
					DestroyNow(d.obj, true);
				}
			}
			while (loads.Count > 0)
			{
				var load = loads[0];
				loads.RemoveAt(0);
				Load(load.name, load.additive);
			}
			behaviours.RemoveAll(m => m.destroyed);
			Input.EndFrame();
		}

		static (Object obj, float at)[] Due()
		{
			var due = destroys.Where(d => d.at <= Time.time).ToArray();
			destroys.RemoveAll(d => d.at <= Time.time);
			return due;
		}

		/// <summary>
		/// Destroys everything and clears time, input, pending destroys and loads, without calling the scripts (between tests).
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.Everything)
			{
				DestroyNow(go, false);
			}
			behaviours.Clear();
			waking.Clear();
			coroutines.Clear();
			destroys.Clear();
			loads.Clear();
			defer = 0;
			frame = 0;
			QuitRequested = false;
			Time.Clear();
			Input.Clear();
			PlayerPrefs.Reload();
		}

		static void Load(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in GameObject.Everything)
				{
					if (go.transform.parentTransform is null)
					{
						DestroyNow(go, true);
					}
				}
				Time.timeSinceLevelLoad = 0f;
			}
			Console.Out.WriteLine((additive ? "[scene+] " : "[scene] ") + name);
			defer++;
			try
			{
				SceneBuilder?.Invoke(name);
			}
			finally
			{
				EndDefer();
			}
		}

		internal static void Added(MonoBehaviour m)
		{
			behaviours.Add(m);
			m.Hook();
			if (defer > 0)
			{
				waking.Add(m);
			}
			else
			{
				m.Wake();
			}
		}

		/// <summary>
		/// Ends a deferral; at the outermost one, the scripts added meanwhile wake in the order they were added.
		/// </summary>
		internal static void EndDefer()
		{
			if (--defer > 0)
			{
				return;
			}
			MonoBehaviour[] now = waking.ToArray();
			waking.Clear();
			foreach (MonoBehaviour m in now)
			{
				m.Wake();
			}
		}

		internal static void QueueDestroy(Object obj, float at)
		{
			destroys.Add((obj, at));
		}

		/// <summary>
		/// Destroys now: a GameObject with its children (OnDisable and OnDestroy first when callbacks is set), a
		/// component, or an asset.
		/// </summary>
		internal static void DestroyNow(Object obj, bool callbacks)
		{
			if (obj.destroyed || obj is Transform)
			{
				return;
			}
			if (obj is GameObject go)
			{
				if (callbacks)
				{
					Retire(go);
				}
				go.transform.Attach(null);
				Remove(go);
			}
			else
			{
				if (callbacks && obj is MonoBehaviour m)
				{
					m.Retire();
				}
				obj.destroyed = true;
				(obj as Component)?.go.components.Remove((Component)obj);
			}
		}

		static void Retire(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				(c as MonoBehaviour)?.Retire();
			}
			foreach (Transform child in go.transform)
			{
				Retire(child.gameObject);
			}
		}

		static void Remove(GameObject go)
		{
			foreach (Transform child in go.transform)
			{
				Remove(child.gameObject);
			}
			foreach (Component c in go.components)
			{
				c.destroyed = true;
			}
			go.destroyed = true;
			GameObject.Forget(go);
		}
	}
}
