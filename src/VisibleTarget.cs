/*
 * Removes the parent transform from the shared enemy list when this object leaves every camera's
 * view or is disabled.
 */
using UnityEngine;

[AddComponentMenu("Target AutoAim/VisibleTarget")]
public class VisibleTarget : MonoBehaviour {

	public BaseEnemy parentEnemyBehaviour;
	
	void OnBecameInvisible () {
	if( AManager.instance != null )
		{
			AManager.instance.enemyList.Remove(transform.parent);
		}
	}
	
	void OnDisable () {
	
		if( AManager.instance != null )
		{
			AManager.instance.enemyList.Remove(transform.parent);
		}
			
	}
}
