/*
 * Plays the loading screen's movie with its audio clip, then loads MainMenu when the movie ends or
 * input arrives.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour 
{
	public AudioClip movieAudio; // make sure the audio clip matches the movie
	public Renderer loadingScreen;
	
	IEnumerator Start()
	{
	   	Utils.SetScreenOrientation(false);
		yield return null;
		
	    var mt = loadingScreen.material.mainTexture as MovieTexture;
		var cmra = this.camera;
 
		mt.Play();
		Utils.PlaySoundClip(loadingScreen.gameObject.audio, movieAudio);

		// Input is polled each frame, and any InputGUI activity or key press skips the rest of the
		// movie.
		while(mt.isPlaying && !InputGUI.inputActivity && !Input.anyKey)
		{
			InputGUI.CheckForInputActivity(cmra);	
			yield return null;
		}
		loadingScreen.gameObject.audio.volume = 0;
		loadingScreen.gameObject.audio.Stop();
		yield return null;

		Application.LoadLevel("MainMenu"); // Load next level
	}	
}
