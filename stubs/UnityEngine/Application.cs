// Stand-in for the Unity engine: the application. Scene loads go to the host's scene builder (Engine.SceneBuilder); URLs are only logged.

using System;

namespace UnityEngine
{
	/// <summary>
	/// The platforms the scripts ask about.
	/// </summary>
	public enum RuntimePlatform
	{
		IPhonePlayer,
		LinuxPlayer
	}

	/// <summary>
	/// Scene loads, quitting and the platform.
	/// </summary>
	public static class Application
	{
		public static bool isEditor { get { return false; } }

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>
		/// At the end of the frame, destroys the scene and builds the named one.
		/// </summary>
		public static void LoadLevel(string name)
		{
			Engine.loads.Add((name, false));
		}

		/// <summary>
		/// At the end of the frame, builds the named scene beside the current one.
		/// </summary>
		public static void LoadLevelAdditive(string name)
		{
			Engine.loads.Add((name, true));
		}

		/// <summary>
		/// Sends OnApplicationQuit to the scripts and asks the host to stop (Engine.QuitRequested).
		/// </summary>
		public static void Quit()
		{
			Engine.QuitRequested = true;
			foreach (GameObject go in GameObject.All)
			{
				if (go.IsLive)
				{
					go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("[url] " + url);
		}
	}
}
