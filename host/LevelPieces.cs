using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// What a level environment holds beyond the plain one: the level's own pieces (bosses, triggers,
	/// cut scenes, ...) by scene name, placed before the level starts.
	/// </summary>
	static void LevelPieces(string sceneName, Transform root)
	{
		switch (sceneName)
		{
		}
	}
}
