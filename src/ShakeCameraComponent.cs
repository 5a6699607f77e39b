/*
 * Shakes the transform in four steps, 0.05 seconds apart, with random angles of alternating sign,
 * then restores its starting rotation.
 */
using UnityEngine;
using System.Collections;

public class ShakeCameraComponent : MonoBehaviour 
{

	#region Methods
	private IEnumerator ShakeCamera(float maxIntensity)
	{
		Quaternion initialCameraRotation = transform.rotation;
		
		float rotateAngle, sign = -1.0f;
		for (int i=0; i<4; ++i)
		{
			// Because sign starts at -1, the first step turns the negative way.
			rotateAngle = Random.Range(1,maxIntensity) * sign;
			sign *= -1.0f;
			transform.Rotate(Vector3.up,rotateAngle);
			transform.Rotate(Vector3.forward,rotateAngle);
			transform.Rotate(Vector3.right,rotateAngle);
			yield return new WaitForSeconds(0.05f);
		}
		transform.rotation = initialCameraRotation;
	}
	#endregion
}
