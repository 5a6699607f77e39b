/*
 * Keeps the camera at a fixed offset behind and above its target each LateUpdate, clamped to a
 * rectangle in X and Z. It also starts and stops the attached audio as music and offers a brief
 * shake coroutine.
 */
using UnityEngine;
using System.Collections;

public class SurvivalCamera : MonoBehaviour {
	
	public GameObject parentGUI;
	
	public Transform target;
	public float distance = 4.8f;
    public float height = 6.5f;
	
	private Vector3 targetPosition;
	public float frontZConstrain = 500.0f;
    public float backZConstrain = -500.0f;
	public float leftXConstraint = -60.0f;
    public float rightXConstraint = 60.0f;
	
	public Vector3 cameraDirection = Vector3.forward;
	
	private Vector3 newTargetPos;
	
	void Awake ()
	{
		
		if( parentGUI )
		{
			StaticBatchingUtility.Combine(parentGUI);
		}
	
		// The target will be found with tag "Player"
		if( !target )
		{
			// Without an assigned target, the object tagged Player is followed.
			target = GameObject.FindWithTag("Player").transform;
		}
	}
	
	public void StartMusic()
	{
		this.audio.Play();
	}
	
	public void StopMusic()
	{
		this.audio.Stop();
	}
	
	IEnumerator ShakeCamera( float maxIntensity )
	{
		Quaternion initialCameraRotation = transform.rotation;
		float sign = -1.0f;
		 
		targetPosition = target.position;
		// Four steps 0.05 s apart rotate around the target on three axes by 1 to maxIntensity
		// degrees with alternating sign; the rotation is then restored, and LateUpdate resets the
		// position every frame.
		for(int i = 0; i < 4; i++)
		{
			float rotateAngle = UnityEngine.Random.Range(1.0f, maxIntensity) * sign;
			
			sign *= -1.0f;
			
			transform.RotateAround(targetPosition, Vector3.up, rotateAngle);
			
			transform.RotateAround(targetPosition, Vector3.forward, rotateAngle);
			
			transform.RotateAround(targetPosition, Vector3.right, rotateAngle);
		
			yield return new WaitForSeconds(0.05f);
		}
		
		transform.rotation = initialCameraRotation;
	}
	
	void LateUpdate ()
	{
		targetPosition = target.position;
		
		// The distance is calculated along the world forward vector
		newTargetPos = targetPosition - Vector3.forward * distance;
		
		// The clamp applies to the camera, not the target: a target at x 70 gives a camera at x
		// 60.
		if( newTargetPos.x < leftXConstraint )
		{
			newTargetPos.x = leftXConstraint;
		}
		
		if( newTargetPos.x > rightXConstraint )
		{
			newTargetPos.x = rightXConstraint;
		}
		
		if( newTargetPos.z < backZConstrain )
		{
			newTargetPos.z = backZConstrain;
		}
		
		if( newTargetPos.z > frontZConstrain )
		{
			newTargetPos.z = frontZConstrain;
		}
		
		// Height is set after clamping, so the camera always sits height units above the target.
		newTargetPos.y = targetPosition.y + height;
		
		transform.position = newTargetPos;
	}
}
