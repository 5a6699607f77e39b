// Stand-in for the Unity engine: the log. It writes to standard output; there is no console window.

using System;

namespace UnityEngine
{
	/// <summary>
	/// Writes each message as a line (its ToString()) to standard output.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message is null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Log(message);
		}

		public static void LogError(object message)
		{
			Log(message);
		}
	}
}
