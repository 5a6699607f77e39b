using UnityEngine;
using Rcon;

/// <summary>
/// The campaign's level select: a button for each level showing whether it is locked, open or
/// ranked (PP_RankLevel), the football field once unlocked, saving to slots 1 to 4, and back to
/// MainMenu. An open level becomes PP_CurrentLevel and GamePlay loads; in a LAN game the server
/// picks and both devices load, after the server's prefs reached the client. A LAN server
/// announces its game here until the client connects.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class LevelSelectMenu : MonoBehaviour
{
	public Camera menuCamera;
	public GUITexture mouseCursor;
	/// <summary>
	/// Levels 1 to 8 in order; the last is the football field, shown only when unlocked.
	/// </summary>
	public Collider[] levelButtons;
	/// <summary>
	/// Save slots 1 to 4 in order.
	/// </summary>
	public Collider[] saveSlotButtons;
	public Collider backButton;
	public LanBroadcastService lanBroadcastService;

	void Start()
	{
		ShowLevels();
		for (int i = 0; i < saveSlotButtons.Length; i++)
		{
			saveSlotButtons[i].GetComponentInChildren<TextMesh>().text = "Save to slot " + (i + 1);
		}
		Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignEnteringLevelSelectMenu);
		// Only while no client has joined: the server also comes back here with its client.
		if (Network.isServer && Network.connections.Length == 0)
		{
			// PP_Arcade 0 is arcade, 1 mercenary.
			lanBroadcastService.strToSend = Utils.ServerInfo(EPP.GetInt("PP_Character", 0), EPP.GetInt("PP_Arcade", 0) == 0 ? MainMenu.GameMode.Arcade : MainMenu.GameMode.Mercenary);
			lanBroadcastService.StartAnnounceBroadCasting();
		}
	}

	/// <summary>
	/// The client joined from its lobby and waits in MainMenu for the campaign prefs.
	/// </summary>
	void OnPlayerConnected(NetworkPlayer player)
	{
		lanBroadcastService.StopBroadCasting();
		Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignSaveSlot);
		Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignEnteringLevelSelectMenu);
	}

	/// <summary>
	/// Each story level's name with "Locked" or its rank A, B or C; an open level not yet ranked
	/// shows its name alone. The football field's button, labelled in the scene, shows or hides.
	/// </summary>
	private void ShowLevels()
	{
		for (int i = 0; i < Cnst.TOTAL_LEVELS; i++)
		{
			int rank = LevelRank(i + 1);
			string label = Cnst.LEVEL_NAMES[i];
			if (rank == Cnst.LEVEL_LOCKED)
			{
				label += "\nLocked";
			}
			else if (rank >= Cnst.LEVEL_RANK_A && rank <= Cnst.LEVEL_RANK_C)
			{
				label += "\n" + Text.RANK + Text.SP + "ABC"[rank - Cnst.LEVEL_RANK_A];
			}
			levelButtons[i].GetComponentInChildren<TextMesh>().text = label;
		}
		levelButtons[Cnst.TOTAL_LEVELS].gameObject.SetActiveRecursively(EPP.GetInt(Cnst.FOOTBALL_LEVEL_UNLOCKED, 0) == 1);
	}

	/// <summary>
	/// The football field past the story levels has no rank and is open while its button shows.
	/// </summary>
	private int LevelRank(int level)
	{
		if (level > Cnst.TOTAL_LEVELS)
		{
			return Cnst.LEVEL_NEWLY_UNLOCKED;
		}
		return EPP.GetInt(Cnst.RANK_LEVEL_L + level, Cnst.LEVEL_LOCKED);
	}

	void Update()
	{
		InputGUI.UpdateMouseCursorGUITexture(mouseCursor);
		InputGUI.CheckForInputActivity(menuCamera);
		if (!InputGUI.inputActivity)
		{
			return;
		}
		Collider c = InputGUI.hitCollider;
		if (c == backButton)
		{
			Utils.DisconnectFromServer();
			Application.LoadLevel(Cnst.LEVEL_MAIN_MENU);
		}
		for (int i = 0; i < saveSlotButtons.Length; i++)
		{
			if (c == saveSlotButtons[i])
			{
				// PP_Arcade 0 is arcade, 1 mercenary.
				SaveManager.SaveOnSlot(i + 1, Utils.IsNetworkGame, EPP.GetInt("PP_Arcade", 0) == 0, EPP.GetInt("PP_Split_Screen", 0) == 1);
				saveSlotButtons[i].GetComponentInChildren<TextMesh>().text = "Saved to slot " + (i + 1);
			}
		}
		// A client waits for the server's pick.
		if (Network.isClient)
		{
			return;
		}
		for (int i = 0; i < levelButtons.Length; i++)
		{
			if (c == levelButtons[i] && LevelRank(i + 1) != Cnst.LEVEL_LOCKED)
			{
				EPP.SetInt("PP_CurrentLevel", i + 1);
				if (Utils.IsNetworkGame)
				{
					// The prefs carry the picked level to the client before both devices load.
					Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignEnteringLevelSelectMenu);
					Utils.NetworkLoadLevel(networkView, Cnst.LEVEL_GAMEPLAY);
				}
				else
				{
					CS_LoadLevel(Cnst.LEVEL_GAMEPLAY);
				}
			}
		}
	}

	/// <summary>
	/// Runs on both devices in a LAN game (Utils.NetworkLoadLevel): the picked level starts from
	/// its beginning as the game in progress.
	/// </summary>
	[RPC]
	public void CS_LoadLevel(string aLevel)
	{
		EPP.SetInt("PP_CurrentRespawn", 0);
		EPP.SetFloat("PP_TimeLevel", 0f);
		EPP.SetInt("PP_Score", 0);
		EPP.SetFloat("PP_Health", EPP.GetFloat("PP_MaxHealth", 600f));
		EPP.SetInt("PP_GameInProgress", 1);
		LevelStatus.otherPlayerFinishedLoading = false;
		Application.LoadLevel(aLevel);
	}

	/// <summary>
	/// The client's campaign character, picked in its MainMenu, is player two here.
	/// </summary>
	[RPC]
	void SendPrefsToServerCharacterCampaignRPC(int character)
	{
		EPP.SetInt("PP_Character_P2", character);
	}

	[RPC]
	void SendPrefsToClientLevelRankRPC(int levelNumber, int levelRank)
	{
		EPP.SetInt(Cnst.RANK_LEVEL_L + levelNumber, levelRank);
	}

	/// <summary>
	/// The server's prefs, after its ranks; a total score of -1 (mercenary) leaves the client's own.
	/// </summary>
	[RPC]
	void SendPrefsToClientWhenEnteringLevelSelectMenuRPC(int arcade, int totalScore, int currentLevel, int weaponA, int weaponB, int weaponC, int allPowerUpsFound)
	{
		EPP.SetInt("PP_Arcade", arcade);
		if (totalScore != -1)
		{
			EPP.SetInt("PP_TotalScore", totalScore);
		}
		EPP.SetInt("PP_CurrentLevel", currentLevel);
		EPP.SetInt("PP_WeaponA", weaponA);
		EPP.SetInt("PP_WeaponB", weaponB);
		EPP.SetInt("PP_WeaponC", weaponC);
		EPP.SetInt("PPA_AllPowerUpsFound", allPowerUpsFound);
		ShowLevels();
	}
}
