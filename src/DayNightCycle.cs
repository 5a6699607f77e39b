/*
 * Spins this object one full turn about its forward axis every totalRotationTime seconds.
 */
using UnityEngine;

public class DayNightCycle : MonoBehaviour {
 
	public 	float 		totalRotationTime 	= 1.0f;
	
	private Transform 	xForm;
		
	void Start() {
		xForm 	= transform;
	}
	
	void Update() {
		xForm.Rotate( xForm.forward, Time.deltaTime * 360 / totalRotationTime );
	}
}
