/*
 * Lives on a player's CharacterController and kicks the object named "JohnGore_DeadHead" when the
 * player walks into it. Each kick adds upward torque and an impulse forward and upward at the
 * contact point. On the football field, kicking is re-enabled after hitFrequency. Elsewhere it
 * posts an achievement, is never re-enabled, and starts the MainController win-level coroutine 1 s
 * later.
 */
using UnityEngine;
using System.Collections;

public class PlayerHitGore : MonoBehaviour 
{	
	public AudioClip kickSound;

	public float hitMultiplier = 8.0f;
	public float hitFrequency = 0.5f;
	public float torqueMultiplier = 6.0f;
	
	/// <summary>
	/// Cleared on each kick. Only HitTimerReset sets it back.
	/// </summary>
	private bool canKickHead = true;
	
	private Collider johnHead;
	private bool footballField;
	
	private MainController mainController;
	
	public bool FootBallField
	{
		set { footballField = value; }
	}
	
	void Start()
	{
		if(!johnHead)
		{
			GameObject johnContainer = GameObject.Find("JohnGore_DeadHead");
			johnHead = johnContainer.collider;			
		}		
		
		if(!johnHead)
		{
			Debug.LogError("JohnGore_DeadHead not set right in PlayerHitGore");
		}
		
		mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
		if(!mainController)
		{
			Debug.LogError("mainController not initialized");
		}	
	}
	
	IEnumerator HitTimerReset()
	{
		yield return new WaitForSeconds(hitFrequency);
		canKickHead = true;
	}
	
	/// <summary>
	/// Unity allows this collision message to be a coroutine, which makes the 1 s wait before
	/// winning possible.
	/// </summary>
	IEnumerator OnControllerColliderHit(ControllerColliderHit hit) 
	{
        if (canKickHead && hit.collider == johnHead)          
        {
			if(!footballField)
			{
				Utils.PostAchievement(Utils.Achievement.Friends);
			}
			else
			{
				StartCoroutine( HitTimerReset() );
			}
			
			canKickHead = false;
			johnHead.rigidbody.AddTorque(Vector3.up * torqueMultiplier);
			
			// Example: with forward (0,0,1), the direction is (0,2,1) normalized to about
			// (0,0.89,0.45). With hitMultiplier 8, that is about 7.2 up and 3.6 forward.
			Vector3 hitDirection = transform.TransformDirection(Vector3.forward) + Vector3.up * 2.0f;
            hitDirection.Normalize();
            johnHead.rigidbody.AddForceAtPosition( hitDirection * hitMultiplier, hit.point, ForceMode.Impulse );
			
			Utils.PlaySoundClip(audio, kickSound);
			if(!footballField)
			{				
				yield return new WaitForSeconds(1f);
			
				mainController.StartWinLevelCoroutine();
			}
        }
    }
}
