using UnityEngine;

public class UVoffset : MonoBehaviour
{
	/******************************  public variables  ******************************/

	public bool verticalOffset;
	public float scrollSpeed = 0.5f; // Works best if this speed stays under one!

	/******************************  private methods  ******************************/

	void Start()
	{
		// De-activate rendering at the start
		enabled = false;
	}

	void Update()
	{
		// offset % 1 keeps the offset in [0,1): at speed 0.5 and 3.4 s, 1.7 becomes 0.7.
		float offset = Time.time * scrollSpeed;

		if(verticalOffset)
			renderer.material.SetTextureOffset("_MainTex", new Vector2(0, offset % 1));
		else
			renderer.material.SetTextureOffset("_MainTex", new Vector2(offset % 1, 0));
	}

	/**
	 * Gets called by the engine when it gets visible.
	 * Makes it only render the objects that we see
	 */
	void OnBecameVisible()
	{
		// Update runs only while visible, because Start disables it and these callbacks switch it.
		enabled = true;
	}

	/**
	 * Gets called by the engine when it became invisible.
	 * Makes it only render the objects that we see
	 */
	void OnBecameInvisible()
	{
		enabled = false;
	}
}
