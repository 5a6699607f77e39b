/*
 * When the cup's CharacterController touches a layer-16 object, it destroys that object with a
 * debris burst. The destroy sound is throttled so it plays at most once per audioDelay. Objects on
 * the damage-receiver layer get 5000 damage instead.
 */
using UnityEngine;
using System.Collections;

public class ExcavatorCup : MonoBehaviour
{
	public GameObject		debrisParticlesPrefab;
	public AudioClip		destroySound;
	public ParticleEmitter	debrisParticleCup;
	public float			removeExplosionSecs = 1.0f;
	public float			audioDelay = 0.3f;
	/// <summary>
	/// Cleared while the sound is throttled and set back by IncreaseTimer.
	/// </summary>
	bool					audioReady = true;


	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if (hit.gameObject.layer == 16)
		{
			if (audioReady)
			{
				audioReady = false;
				Utils.PlayClipAtPoint(destroySound, transform.position);
				StartCoroutine( IncreaseTimer() );
			}
			DestroyObject(hit.gameObject);
		} // if obj same powerup, blow it up
		else if (hit.gameObject.layer == Cnst.LAYER_DAMAGE_RECEIVER)
		{
			hit.gameObject.SendMessage("ApplyDamage", new AttackerInfo(transform, 5000), SendMessageOptions.DontRequireReceiver);
		} // if cup hits player, blow him up
	} // OnControllerColliderHit()

	IEnumerator IncreaseTimer()
	{
		yield return new WaitForSeconds(audioDelay);
        audioReady = true;
	}
	
	void DestroyObject(GameObject destroyableObject)
	{
		debrisParticleCup.Emit();
		Destroy(destroyableObject.gameObject);
	}
}
