/*
 * Holds three kill sound clips and a hit-point value, and can play one randomly chosen clip
 * through the object's audio source.
 */
using UnityEngine;

public class JohnGoreBeastHitEnemies : MonoBehaviour
{
	public AudioClip soundBeastKill1;
	public AudioClip soundBeastKill2;
	public AudioClip soundBeastKill3;
	public float hitPoints = 200.0f;

	private void PlayHitSound()
	{
		// Integer Random.Range excludes its upper bound, so this yields 1, 2 or 3.
		int randIndex = Random.Range(1, 4);
		if (randIndex == 1)
			Utils.PlaySoundClip(audio, soundBeastKill1);
		else if (randIndex == 2)
			Utils.PlaySoundClip(audio, soundBeastKill2);
		else
			Utils.PlaySoundClip(audio, soundBeastKill3);
	}
}
