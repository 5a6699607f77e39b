// Level 2's pieces: raft ride, canyon chase, teleport, projectile catcher, fire area, explosive barrel, sandbags.
using UnityEngine;

public static partial class Scenes
{
	static void BuildPieces(Transform root)
	{
	}
}
