/*
 * After a trigger entry, waits StartFadeOutTime seconds, fades a black GUI texture in over
 * FadeOutTime seconds, then loads the FullVersionDetails scene.
 */
using UnityEngine;
using System.Collections;

public class FadeToBlackTrigger : BaseTrigger
{
	public GUITexture blackGUI;
	public float StartFadeOutTime = 5.0f;
	public float FadeOutTime = 3.0f;
	
	#region Protected Members
	
	protected override void TriggerEntered ()
	{
		base.TriggerEntered ();
		StartCoroutine (FadeToBlack ());
	}
	
	#endregion
	
	#region Private Methods
	
	IEnumerator FadeToBlack ()
	{
		yield return new WaitForSeconds(StartFadeOutTime);
		float timer = FadeOutTime;
		float alphaIncrement = 0.005f;
		
		blackGUI.color = new Color(0,0,0,0);
		blackGUI.gameObject.active = true;
		// Alpha rises by a fixed 0.005 per frame, not per second, so a 3 second fade at 60 frames
		// per second ends near 0.9 alpha.
		while (timer > 0) {
			blackGUI.color = new Color (0,0,0,blackGUI.color.a + alphaIncrement);
			timer -= Time.deltaTime;
			yield return null;
		}
		
		Application.LoadLevel ("FullVersionDetails");
	}
	#endregion
}
