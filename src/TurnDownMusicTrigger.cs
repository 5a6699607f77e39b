using UnityEngine;
using Rcon;

/// <summary>
/// Turn down music trigger.
/// If the input of this trigger has been triggered it will start animating the music
/// volume of the scene by using the mainCamera objects animation functionality
/// </summary>
public class TurnDownMusicTrigger : BaseTrigger {

	/******************************  public variables  ******************************/

	public float volumeFadeOutTime = 3.0f;

	/******************************  private variables  ******************************/

	private SimpleFollowCamera mainCamera;

	/******************************  private methods  ******************************/

	protected override void Start ()
	{
		base.Start();

		// This trigger can only be activated by player one
		triggerCOOPType = TriggerType.OnePlayer;

		// Needs an object tagged MainCamera that has a SimpleFollowCamera; if the component is
		// missing, that is only logged.
		mainCamera = (SimpleFollowCamera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(SimpleFollowCamera));
		
		if (!mainCamera)
			Debug.LogError("main camera object not found in TurnDownMusicTrigger");
	}
	
	// Called when ever a trigger gets activated by the player.
	protected override void TriggerEntered()
	{
		// The base handling always runs; the fade starts only when PP_MusicOn is 1, which is also
		// the default when it is unset.
		base.TriggerEntered();

		// Turn the volume outside this trigger down if we have the sounds on
		if(EPP.GetInt("PP_MusicOn", 1) == 1)
			mainCamera.TurnDownVolume(volumeFadeOutTime);		
	}
}
