/*
 * On start, plays a voice line, waits four seconds and plays soundSpeak at the main camera. If
 * ArrowFootball is set, it waits ArrowFootballAppearDelay and then blinks the object on and off at
 * 0.1 second steps, leaving it visible.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class JohnGoreHeadSpeaking : MonoBehaviour
{
	public AudioClip		soundSpeak;
	public GameObject		ArrowFootball;
	public float			ArrowFootballAppearDelay = 1.0f;			
	

	void Start()
	{
		StartCoroutine(Speak());
	}

	IEnumerator Speak()
	{
		// PLAY VOICE
		VoiceManager.instance.PlayFixedAction(VfxFixedEvents.vfx_im_not_over_with_you);
		yield return new WaitForSeconds(4.0f);
		if(Camera.main)
			Utils.PlayClipAtPoint( soundSpeak, Camera.main.transform.position );

		if (ArrowFootball)
		{
  			yield return new WaitForSeconds(ArrowFootballAppearDelay);
			ArrowFootball.gameObject.active = true;
			yield return new WaitForSeconds(0.1f);
			ArrowFootball.gameObject.active = false;
			yield return new WaitForSeconds(0.1f);
			ArrowFootball.gameObject.active = true;
			yield return new WaitForSeconds(0.1f);
			ArrowFootball.gameObject.active = false;
			yield return new WaitForSeconds(0.1f);
			ArrowFootball.gameObject.active = true;
		}
	}
}
