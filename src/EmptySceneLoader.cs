/*
 * On Awake, sets the screen orientation through Utils and then loads the scene chosen by
 * levelToLoad, which defaults to LevelSelectMenu.
 */
using UnityEngine;

public class EmptySceneLoader : MonoBehaviour {
	
	public enum LevelToLoad { LevelSelectMenu, GamePlay, MainMenu };
	public LevelToLoad levelToLoad = LevelToLoad.LevelSelectMenu;
	
	public Transform[] tips;
	
    void Awake () {
		
		Utils.SetScreenOrientation(false);
		
		// Each enum value loads the scene whose name matches it.
		switch(levelToLoad) {
			case LevelToLoad.GamePlay:
				Application.LoadLevel("GamePlay");
				break;
			
			case LevelToLoad.LevelSelectMenu:
				Application.LoadLevel("LevelSelectMenu");
				break;
			
			case LevelToLoad.MainMenu:
				Application.LoadLevel("MainMenu");
				break;
		}
	}
}
