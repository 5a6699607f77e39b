using UnityEngine;

public class ObjectRotator : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		// The rotator stays idle until something enters the trigger, then spins 45 degrees per
		// second about Y.
		enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate(0f, 45f * Time.deltaTime, 0f);
	}
	
	void OnTriggerEnter ()
	{
		enabled = true;
	}

	void OnTriggerExit ()
	{
		// Any collider that leaves stops the rotation, even if others are still inside.
		enabled = false;
	}
}
