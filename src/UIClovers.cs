/*
 * Shows clover counts for player one, player two and JohnGore, plus a mini head and camera, on the
 * HUD. Every call picks the single-player or split-screen set of objects from
 * AManager.instance.SplitScreen. ShowClovers turns on the first N of a character's three icons and
 * hides the rest, and HideMinigoreUI turns the head and camera off and resets the counts to zero.
 */
using UnityEngine;

public class UIClovers : MonoBehaviour
{
	
	/// <summary>
	/// Selects whose icons ShowClovers updates.
	/// </summary>
	public enum CloversCharacter
	{
		PlayerOne,
		PlayerTwo,
		JohnGore
	}
	
	/// <summary>
	/// Enabled by ShowMinigoreHead and disabled by HideMinigoreUI in either screen mode.
	/// </summary>
	public GameObject GUI_MiniGoreCamera;
	
	/// <summary>
	/// Used while SplitScreen is false; this set has no icons for player two.
	/// </summary>
	public GameObject GUI_SinglePlayerMiniGoreHead;
	public GameObject SinglePlayerCloverGore1;
	public GameObject SinglePlayerCloverGore2;
	public GameObject SinglePlayerCloverGore3;
	
	public GameObject SinglePlayerCloverPlayerOne1;
	public GameObject SinglePlayerCloverPlayerOne2;
	public GameObject SinglePlayerCloverPlayerOne3;
	
	/// <summary>
	/// Used while SplitScreen is true; only this set includes player two's icons.
	/// </summary>
	public GameObject GUI_SplitScreenMiniGoreHead;
	public GameObject SplitScreenCloverGore1;
	public GameObject SplitScreenCloverGore2;
	public GameObject SplitScreenCloverGore3;

	public GameObject SplitScreenCloverPlayerOne1;
	public GameObject SplitScreenCloverPlayerOne2;
	public GameObject SplitScreenCloverPlayerOne3;

	public GameObject SplitScreenCloverPlayerTwo1;
	public GameObject SplitScreenCloverPlayerTwo2;
	public GameObject SplitScreenCloverPlayerTwo3;

	/// <summary>
	/// cloversNumber from 0 to 3 sets how many icons are on, counting from icon 1: 2 turns icons 1
	/// and 2 on and icon 3 off. Any other number matches no case and leaves the icons as they were.
	/// </summary>
	public void ShowClovers(CloversCharacter character, int cloversNumber)
	{
		switch(character)
		{
		// Each character repeats the same count pattern, taking the split-screen or single-player
		// icons according to SplitScreen at the moment of the call.
		case CloversCharacter.JohnGore:
			if(AManager.instance.SplitScreen)
			{
				switch(cloversNumber)
				{
				case 0:
					SplitScreenCloverGore1.active = false;
					SplitScreenCloverGore2.active = false;
					SplitScreenCloverGore3.active = false;
					break;
				case 1:
					SplitScreenCloverGore1.active = true;
					SplitScreenCloverGore2.active = false;
					SplitScreenCloverGore3.active = false;
					break;
				case 2:
					SplitScreenCloverGore1.active = true;
					SplitScreenCloverGore2.active = true;
					SplitScreenCloverGore3.active = false;
					break;
				case 3:
					SplitScreenCloverGore1.active = true;
					SplitScreenCloverGore2.active = true;
					SplitScreenCloverGore3.active = true;
					break;
				}
			}
			else
			{
				switch(cloversNumber)
				{
				case 0:
					SinglePlayerCloverGore1.active = false;
					SinglePlayerCloverGore2.active = false;
					SinglePlayerCloverGore3.active = false;
					break;
				case 1:
					SinglePlayerCloverGore1.active = true;
					SinglePlayerCloverGore2.active = false;
					SinglePlayerCloverGore3.active = false;
					break;
				case 2:
					SinglePlayerCloverGore1.active = true;
					SinglePlayerCloverGore2.active = true;
					SinglePlayerCloverGore3.active = false;
					break;
				case 3:
					SinglePlayerCloverGore1.active = true;
					SinglePlayerCloverGore2.active = true;
					SinglePlayerCloverGore3.active = true;
					break;
				}
			}
			break;
		case CloversCharacter.PlayerOne:
			if(AManager.instance.SplitScreen)
			{
				switch(cloversNumber)
				{
				case 0:
					SplitScreenCloverPlayerOne1.active = false;
					SplitScreenCloverPlayerOne2.active = false;
					SplitScreenCloverPlayerOne3.active = false;
					break;
				case 1:
					SplitScreenCloverPlayerOne1.active = true;
					SplitScreenCloverPlayerOne2.active = false;
					SplitScreenCloverPlayerOne3.active = false;
					break;
				case 2:
					SplitScreenCloverPlayerOne1.active = true;
					SplitScreenCloverPlayerOne2.active = true;
					SplitScreenCloverPlayerOne3.active = false;
					break;
				case 3:
					SplitScreenCloverPlayerOne1.active = true;
					SplitScreenCloverPlayerOne2.active = true;
					SplitScreenCloverPlayerOne3.active = true;
					break;
				}
			}
			else
			{
				switch(cloversNumber)
				{
				case 0:
					SinglePlayerCloverPlayerOne1.active = false;
					SinglePlayerCloverPlayerOne2.active = false;
					SinglePlayerCloverPlayerOne3.active = false;
					break;
				case 1:
					SinglePlayerCloverPlayerOne1.active = true;
					SinglePlayerCloverPlayerOne2.active = false;
					SinglePlayerCloverPlayerOne3.active = false;
					break;
				case 2:
					SinglePlayerCloverPlayerOne1.active = true;
					SinglePlayerCloverPlayerOne2.active = true;
					SinglePlayerCloverPlayerOne3.active = false;
					break;
				case 3:
					SinglePlayerCloverPlayerOne1.active = true;
					SinglePlayerCloverPlayerOne2.active = true;
					SinglePlayerCloverPlayerOne3.active = true;
					break;
				}
			}
			break;
		// Player two has icons only in split screen, so outside it this case changes nothing.
		case CloversCharacter.PlayerTwo:
			if(AManager.instance.SplitScreen)
			{
				switch(cloversNumber)
				{
				case 0:
					SplitScreenCloverPlayerTwo1.active = false;
					SplitScreenCloverPlayerTwo2.active = false;
					SplitScreenCloverPlayerTwo3.active = false;
					break;
				case 1:
					SplitScreenCloverPlayerTwo1.active = true;
					SplitScreenCloverPlayerTwo2.active = false;
					SplitScreenCloverPlayerTwo3.active = false;
					break;
				case 2:
					SplitScreenCloverPlayerTwo1.active = true;
					SplitScreenCloverPlayerTwo2.active = true;
					SplitScreenCloverPlayerTwo3.active = false;
					break;
				case 3:
					SplitScreenCloverPlayerTwo1.active = true;
					SplitScreenCloverPlayerTwo2.active = true;
					SplitScreenCloverPlayerTwo3.active = true;
					break;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Turns on the mini camera and the head for the current screen mode; HideMinigoreUI turns them
	/// off again.
	/// </summary>
	public void ShowMinigoreHead()
	{
		GUI_MiniGoreCamera.active = true;
		
		if(AManager.instance.SplitScreen)
		{
			GUI_SplitScreenMiniGoreHead.active = true;
		}
		else
		{
			GUI_SinglePlayerMiniGoreHead.active = true;
		}
	}
	
	/// <summary>
	/// Resets the counts as well as hiding the head; player two is reset only in split screen, the
	/// one mode that has icons for player two.
	/// </summary>
	public void HideMinigoreUI()
	{
		GUI_MiniGoreCamera.active = false;
		
		if(AManager.instance.SplitScreen)
		{
			GUI_SplitScreenMiniGoreHead.active = false;
			
			ShowClovers(CloversCharacter.JohnGore, 0);
			ShowClovers(CloversCharacter.PlayerOne, 0);
			ShowClovers(CloversCharacter.PlayerTwo, 0);
		}
		else
		{
			GUI_SinglePlayerMiniGoreHead.active = false;
			
			ShowClovers(CloversCharacter.JohnGore, 0);
			ShowClovers(CloversCharacter.PlayerOne, 0);
		}
	}
}
