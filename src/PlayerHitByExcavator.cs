/*
 * Damages and knocks back the player on entering this trigger. A coroutine sends ApplyDamage with
 * this object as the source, plays the hit sound and pushes the player via ImpactMove. After 0.3
 * seconds it allows the next hit.
 */
using UnityEngine;
using System.Collections;

public class PlayerHitByExcavator : MonoBehaviour 
{
	public AudioClip excavatorHitSound;
	/// <summary>
	/// Blocks repeat hits until the 0.3-second window in ApplyExcavatorHit ends.
	/// </summary>
	bool hitByExcavator;
	
	public float jumpHitSpeed = 12;
	public float excavatorCupAttackDistance = 4.0f;
	public bool checkExcavator = true;
	public float damageHitByExcavator = 40.0f;

	void OnTriggerEnter(Collider col)
    {
		if (!hitByExcavator && col.gameObject.layer == Cnst.LAYER_PLAYER)
        {
			// excavator!
			StartCoroutine(ApplyExcavatorHit(col));
		}
	}
	
	IEnumerator ApplyExcavatorHit(Collider colliderHit)
    {
		hitByExcavator = true;
		colliderHit.SendMessage("ApplyDamage", new AttackerInfo(transform, damageHitByExcavator), SendMessageOptions.DontRequireReceiver);
		Utils.PlayClipAtPoint(excavatorHitSound, transform.position);
		// The push goes along world forward, not away from this object.
		colliderHit.SendMessage("ImpactMove", Vector3.forward * jumpHitSpeed, SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(0.3f);
		hitByExcavator = false;
		yield return null;
	}
}
