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
			case "Level1": BuildTutorial(root); break;
			case "Level2": BuildLevel2(root); BuildPickups(root); break;
			case "Level3": BuildChainSawBoss(root); break;
			case "Level4": BuildRocketBoss(root); break;
			case "Level6": BuildCameraTriggers(root); BuildExcavatorBoss(root); break;
			case "Level5": BuildNightBossesCutScene(root); BuildMachineGunBoss(root); break;
			case "Level7": BuildJohnGoreBoss(root); break;
			case "Level8": BuildFootballField(root); break;
		}
	}
}
