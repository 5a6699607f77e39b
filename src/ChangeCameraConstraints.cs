/*
 * Acts as a one-shot trigger that rewrites the main camera's follow distance, height, X angle and
 * its side, front, back and X limits. Awake caches the SimpleFollowCamera on the MainCamera-tagged
 * object. Start can fire the trigger at once when activateTriggerOnLevelLoad is set.
 * splitScreenMode limits the change to single player, split screen or either.
 */
using UnityEngine;

public class ChangeCameraConstraints : BaseTrigger 
{
	#region Variables
	private SimpleFollowCamera MainCamera;
	public enum SplitScreenMode{SinglePlayer, SplitScreen, Whatever};
	public SplitScreenMode splitScreenMode = SplitScreenMode.Whatever;
	public bool activateTriggerOnLevelLoad = false;
	public float newHeight = 8.0f, newDistance = 7.0f, newAngle = 47;
	public bool sideConstrained = true;
	public float frontZConstrain = 5000.0f, backZConstrain = 0, leftXConstraint = -60, rightXConstraint = 60;
	#endregion

	#region Methods

	// Initialization dones in awake, because when main camera gets activated it calls the Awake function, so its initialized before hand
	void Awake ()
	{
		MainCamera = (SimpleFollowCamera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(SimpleFollowCamera));
		if(!MainCamera){Debug.LogError ("main camera object not found in ChangeCameraAngle");}
		
	}
	protected override void Start()
	{
		base.Start();
		if(activateTriggerOnLevelLoad)
		{
			TriggerEntered();
		}
		
	}
	protected override void TriggerEntered ()
	{
		base.TriggerEntered();
		switch (splitScreenMode)
		{
			case SplitScreenMode.SinglePlayer:
				if(!AManager.instance.SplitScreen)
				{ChangeConstraints();}
				break;
			case SplitScreenMode.SplitScreen:
				if(AManager.instance.SplitScreen)
				{ChangeConstraints();}
				break;
			case SplitScreenMode.Whatever:
				ChangeConstraints();
				break;
			default: break;
			
		}
		// The trigger object is destroyed even when the mode did not match, so it never fires a
		// second time.
		Destroy(gameObject);
	}
	#endregion
	
	#region Functions

	private void ChangeConstraints()
	{
		MainCamera.distance = newDistance;
		MainCamera.height = newHeight;
		MainCamera.ChangeCameraXAngle(newAngle);
		MainCamera.sideConstrained = sideConstrained;
		MainCamera.frontZConstrain = frontZConstrain;
		// The front limit also sets the current respawn front limit, and the back limit sets
		// currentRespawnPointZ.
		MainCamera.currentFrontRespawnZConstrain = frontZConstrain;
		MainCamera.currentRespawnPointZ = backZConstrain;
		MainCamera.leftXConstraint = leftXConstraint;
		MainCamera.rightXConstraint = rightXConstraint;
	}
	#endregion

}
