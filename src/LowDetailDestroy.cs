using UnityEngine;

public class LowDetailDestroy : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Checked only at Start; changing the detail level later does not bring objects back.
		if (!AManager.HighDetail) {
			Destroy (gameObject);	
		}
	}
}
