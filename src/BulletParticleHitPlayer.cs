/*
 * Sends a fixed hitPoints ApplyDamage message, naming this transform as attacker, to player-layer
 * objects that this object's particles hit.
 */
using UnityEngine;

public class BulletParticleHitPlayer : MonoBehaviour {
	public float hitPoints = 30;

	private void OnParticleCollision (GameObject objectHit)
	{
		//PartHitPlayer (layer 12)
		if (objectHit.layer == Cnst.LAYER_PLAYER)
		{
			objectHit.transform.SendMessage("ApplyDamage", new AttackerInfo(transform, hitPoints),
			                                SendMessageOptions.DontRequireReceiver);
		}
	}
}
