using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every test starts from: an empty engine and empty saved data in a file of its own.
/// </summary>
public static class Play
{
	public static void Fresh()
	{
		Engine.Reset();
		PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), "shooter-tests-prefs.txt");
		PlayerPrefs.DeleteAll();
	}
}
