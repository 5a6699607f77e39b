using UnityEngine;
using Rcon;

public class TriggerWinLevel : BaseTrigger {

	protected override void Start()
	{
		base.Start();

		// This trigger can only be activated by player one
		triggerCOOPType = TriggerType.OnePlayer;
	}

	// Called when ever a trigger gets activated by the player.
	protected override void TriggerEntered()
	{
		base.TriggerEntered();
		
		// Unlock the football level and win the level for this character
		if(EPP.GetInt("PP_Character", 0) == Cnst.CHARACTER_GORE)
		{
			// Unlock and win happen only when the stored character is 1; any other character gets
			// only the base handling.
			EPP.SetInt("PP_FootballLevelUnlocked", 1);
			mainController.StartWinLevelCoroutine();
		}		
	}
}
