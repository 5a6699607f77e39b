using System;
using System.IO;
using UnityEngine;
using Rcon;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game the way the host does, for the tests: an empty engine and empty saved data, the host's
/// scene builders, its input commands, and what it prints.
/// </summary>
public static class Play
{
	static StringWriter screen = new StringWriter();

	/// <summary>
	/// An empty engine and empty saved data in a file of the tests' own.
	/// </summary>
	public static void Fresh()
	{
		Engine.Reset();
		Network.Disconnect();
		Time.timeScale = 1f;
		PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), "shooter-tests-prefs.txt");
		PlayerPrefs.DeleteAll();
		Engine.SceneBuilder = Scenes.Build;
		screen = new StringWriter();
		Console.SetOut(screen);
	}

	/// <summary>
	/// Loads the named scene with the host's builders.
	/// </summary>
	public static void Start(string scene)
	{
		Engine.LoadFirstScene(scene);
	}

	/// <summary>
	/// Starts the level with the prefs set so far, as LevelSelectMenu does (an Arcade game with Bob unless set),
	/// lets it load, and returns the first player.
	/// </summary>
	public static PlayerController Level(int level)
	{
		EPP.SetInt("PP_CurrentLevel", level);
		Start("GamePlay");
		Do("wait 30");
		return Find<MainController>().PlayerOneController;
	}

	/// <summary>
	/// Runs the host's input commands, one a line, and returns what was printed meanwhile.
	/// </summary>
	public static string Do(params string[] commands)
	{
		int from = screen.GetStringBuilder().Length;
		foreach (string command in commands)
		{
			Program.Run(command);
		}
		return screen.ToString().Substring(from);
	}

	/// <summary>
	/// Everything printed since Fresh.
	/// </summary>
	public static string Screen
	{
		get { return screen.ToString(); }
	}

	/// <summary>
	/// The first live component of that type.
	/// </summary>
	public static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}
}
