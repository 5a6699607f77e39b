/*
 * For fireAreaLifeTime seconds after each Activate, asks AManager to set on fire any enemy-layer
 * or damage-receiver collider that enters, then deactivates itself.
 */
using UnityEngine;
using System.Collections;

public class FireAreaTrigger : MonoBehaviour {

	public float fireAreaLifeTime = 3;

	public void Activate ()
	{
		StopAllCoroutines();
		StartCoroutine(Deactivate());
	}

	IEnumerator Deactivate ()
	{
		yield return new WaitForSeconds(fireAreaLifeTime);
		gameObject.active = false;
	}

	public void OnTriggerEnter (Collider col)
	{
		if (col.gameObject.layer == Cnst.LAYER_ENEMIES || col.gameObject.layer == Cnst.LAYER_DAMAGE_RECEIVER)
		{
			AManager.instance.SetEnemyOnFire(col.transform);
		}
	}
}
