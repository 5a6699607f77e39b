/*
 * When enabled, rescales the GUITexture pixel inset from a 480x320 reference screen to the current
 * screen, always starting from the inset saved in Awake, so that repeated enables don't compound.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class GUITextureAutoResize : MonoBehaviour {

	private GUITexture guiTextureComponent;
	
	private float horizontalAspectRatio;
	private float verticalAspectRatio;
	
	private Rect initialPixelInset;
	
	public bool ignoreHorizontalAspectRatio = true;
	
	void Awake () {
		guiTextureComponent = (GUITexture)gameObject.GetComponent(typeof(GUITexture));
		initialPixelInset = guiTextureComponent.pixelInset;	
	}
	
	void OnEnable () {
		horizontalAspectRatio = Screen.width/480.0f;
		verticalAspectRatio = Screen.height/320.0f;

		// just enlarge pixel inset proportionately
		if(ignoreHorizontalAspectRatio)
		{
			// On a 960x640 screen both ratios are 2, so an inset of (10,20,100,50) becomes
			// (20,40,200,100).
			guiTextureComponent.pixelInset = new Rect(
				initialPixelInset.xMin * horizontalAspectRatio,
				initialPixelInset.yMin * verticalAspectRatio,
				initialPixelInset.width*horizontalAspectRatio,
				initialPixelInset.height*verticalAspectRatio
			);
		}
		else // Only uses vertical aspect ratio
		{
			float newWidth = initialPixelInset.width*verticalAspectRatio;
			// Scales by height alone, then shifts x by half of how far the new width differs from
			// the screen width; an inset starting at x 0 ends up centred.
			guiTextureComponent.pixelInset = new Rect(
				initialPixelInset.xMin * verticalAspectRatio - ((newWidth - Screen.width)/2.0f),
				initialPixelInset.yMin * verticalAspectRatio,
				newWidth,
				initialPixelInset.height*verticalAspectRatio
			);
		}
	}
}
