// Stand-in for the Unity engine: network views, RPCs and state streams, for a single device. An RPC to All runs here;
// one to Others, the Server or another player reaches no one. Nothing is sent over the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The network identity of an object, through which RPCs are called. Everything here is this device's own.
	/// </summary>
	public class NetworkView : Behaviour
	{
		public bool isMine
		{
			get { return true; }
		}

		/// <summary>
		/// To All: runs the method now on every MonoBehaviour of this object that has it. To Others or Server: no one hears.
		/// </summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode == RPCMode.All)
			{
				Call(name, args);
			}
		}

		/// <summary>
		/// Runs the method here only if the target is this device.
		/// </summary>
		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target.Equals(Network.player))
			{
				Call(name, args);
			}
		}

		/// <summary>
		/// Calls the method of that name taking that many arguments, at any access level, on each MonoBehaviour of the object;
		/// logs an error, as Unity does, when none has it.
		/// </summary>
		void Call(string name, object[] args)
		{
			bool found = false;
			foreach (MonoBehaviour c in gameObject.components.OfType<MonoBehaviour>().ToArray())
			{
				for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
					if (m != null)
					{
						m.Invoke(c, args);
						found = true;
						break;
					}
				}
			}
			if (!found)
			{
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
			}
		}
	}

	public enum RPCMode
	{
		Server,
		Others,
		All
	}

	/// <summary>
	/// The values of a state update. While isWriting, Serialize stores each value; once isWriting is cleared, Serialize
	/// gives them back in the same order. Nothing is sent.
	/// </summary>
	public class BitStream
	{
		Queue<object> values = new Queue<object>();

		public bool isWriting { get; set; }

		public void Serialize(ref bool value)
		{
			Pass(ref value);
		}

		public void Serialize(ref float value)
		{
			Pass(ref value);
		}

		public void Serialize(ref Vector3 value)
		{
			Pass(ref value);
		}

		void Pass<T>(ref T value)
		{
			if (isWriting)
			{
				values.Enqueue(value);
			}
			else
			{
				value = (T)values.Dequeue();
			}
		}
	}
}
