/*
 * Burning effect tied to a target: LateUpdate keeps it at the target's position, and BurnTarget
 * sends ApplyFireDamage a random number of times between burnTimesMin and burnTimesMax, burnRate
 * seconds apart. Afterwards it stops the sound and emission and waits for the particles to fade.
 * It then reports the target to AManager.RemoveEnemyOnFire and deactivates.
 */
using UnityEngine;
using System.Collections;

public class EnemyOnFire : MonoBehaviour {
	
	protected PersonalRNG pRNG = new PersonalRNG();
	public float fireDamage = 10;
	public float burnRate = 0.2f;
	public int burnTimesMin = 5;
	public int burnTimesMax = 10;
	
	private Transform xForm;
	private Transform targetXForm;
	private ParticleEmitter thisParticleEmitter;
	
	#region Public Methods
	public void Activate (Transform newTarget)
	{
		// Restarts a burn that is already running, so two damage loops never run at once.
		StopAllCoroutines();
		
		targetXForm = newTarget.transform;
		
		if (thisParticleEmitter)
		{
			thisParticleEmitter.emit = true;
		}
		
		audio.Play();
		
		StartCoroutine(BurnTarget());
	}
	#endregion
	
	#region Mono Methods	
	void Start ()
	{
		xForm = transform;
		thisParticleEmitter = particleEmitter;
	}
	
	void LateUpdate ()
	{
		if (targetXForm)
		{
			xForm.position = targetXForm.position;
		}
	}
	#endregion
	
	#region Class Methods
	IEnumerator BurnTarget()
	{
		int burnTimes = pRNG.Range(burnTimesMin, burnTimesMax);
		
		for(int i=0; i<burnTimes; i++)
		{
			if (targetXForm)
			{
				targetXForm.SendMessage("ApplyFireDamage", new AttackerInfo(transform, fireDamage), 
				                        SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				// A destroyed target ends the loop early, and the cleanup below still runs.
				break;
			}
			
			yield return new WaitForSeconds(burnRate);
		}
		
		audio.Stop();
		if (thisParticleEmitter)
		{
			thisParticleEmitter.emit = false;
		}
		yield return new WaitForSeconds(0.5f); //let remaining particles go away first
		AManager.instance.RemoveEnemyOnFire(targetXForm);
		gameObject.active = false;
	}
	#endregion
}
