/*
 * Plays a non-looping hit sound at its position whenever it receives ApplyDamage.
 */
using UnityEngine;

public class ObjectHit : MonoBehaviour
{
	public AudioClip soundHit;
	
	void ApplyDamage (AttackerInfo ai)
	{
	 	// connect to Audio Manager
    	AManager.instance.PlayClipAtPointNotLooping (soundHit, transform.position);
	}	
}
