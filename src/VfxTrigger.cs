/*
 * Plays a fixed voice action when the trigger is entered, with a one-in-randomRangeMax chance. In
 * split-screen or initialized network games, the entering player's character type is looked up so
 * the line matches that character; otherwise type 0 is used. With useRandomV2 one of two actions
 * is picked at even odds, and a non-zero vfxDelay defers playback to a coroutine.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Trigger/VfxTrigger")]
public class VfxTrigger : BaseTrigger 
{	
	public VfxFixedEvents vfxToPlay;
	public VfxFixedEvents vfxToPlay_RandomB;
	public float vfxDelay = 0f;
	public bool useRandomV2 = false;
	/// <summary>
	/// The integer Random.Range excludes its max, so 1 always plays and 4 plays one time in four.
	/// </summary>
	public int randomRangeMax = 1;
	
	protected override void TriggerEntered ()
	{
		base.TriggerEntered ();
		int playerCharacterType = 0;
		if ((AManager.instance.SplitScreen || (Utils.IsNetworkGame && characterReferencesInitialized)))
        {
			// Looked up by tag on each entry in these modes.
			MainController mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
			
			if (ActivatedByPlayerOne)
				playerCharacterType = mainController.PlayerOneController.CharacterType;
			else if (ActivatedByPlayerTwo)
				playerCharacterType = mainController.PlayerTwoController.CharacterType;
		}	
		
		if (Random.Range (0, randomRangeMax) == 0)
        {
			if (vfxDelay == 0)
            {
				if (useRandomV2)
                {
			        if (Random.value < 0.5f)
				        VoiceManager.instance.PlayFixedAction(vfxToPlay, playerCharacterType);
                    else
                        VoiceManager.instance.PlayFixedAction(vfxToPlay_RandomB, playerCharacterType);
                }
                else
                    VoiceManager.instance.PlayFixedAction(vfxToPlay, playerCharacterType);
            }
            else
                StartCoroutine(PlayDelayedSound(playerCharacterType));
        }	
	}
	
	/// <summary>
	/// The delayed path picks the line as the direct one does, for the character that entered.
	/// </summary>
	IEnumerator PlayDelayedSound(int playerCharacterType)
    {
		yield return new WaitForSeconds(vfxDelay);
		VoiceManager.instance.PlayFixedAction(useRandomV2 && Random.value < 0.5f ? vfxToPlay_RandomB : vfxToPlay, playerCharacterType);
	}
}
