/*
 * Shared static helpers for the game's scenes. It caches the scene's LevelStatus, plays sound
 * effects through short-lived audio objects gated by sfxOn, and maps Achievement and Leaderboard
 * values to fixed ID strings. It also builds the '~'-separated text a LAN host announces and fills
 * the save-game menu from stored progress. Most of the rest reads saved values by key through EPP
 * and pushes them between host and client as NetworkView RPCs. OtherNetworkPlayer picks the RPC
 * target, so the client-to-server methods only make sense inside a network game.
 */
using UnityEngine;
using Rcon;

using System.Security.Principal;
using System.Net;
using System.Runtime.InteropServices;

class Utils
{

    /// <summary>
    /// Lazily filled by LevelStatusSingleton. It stays null until a LevelStatus exists in the
    /// scene, so lookups repeat on each access until one is found.
    /// </summary>
    private static LevelStatus levelStatus = null;

    private static bool playstationPhone = false;
    
	/// <summary>
	/// Each value is translated by PostAchievement into an ID string and a display name. A value
	/// added here posts nothing until a matching case is added there.
	/// </summary>
	public enum Achievement
	{
		RockDodger,
		Veteran,
		Survivalist,
		Elite,
		Flawless,
		HardcoreGuerrilla,
		TourOfDuty,
		Bootcamp,
		Speedy,
		KillingSpree,
		Collector,
		Butchefeller,
		BubbaGun,
		RocketRupert,
		MuchoDolor,
		Geek,
		WorldCupWinner,
		Juggernaut,
		FullArsenal,
		Untouchable,
		Friends,
	}
	
	/// <summary>
	/// Each value is translated by PostLeaderboardResult into an ID string. A value without a case
	/// there is dropped silently.
	/// </summary>
	public enum Leaderboard
	{
		ArcadeEasy,
		ArcadeHard,
		MercenaryEasy,
		MercenaryHard,
		SurvivalClassic,
		SurvivalWave,
		CoOpArcadeEasy,
		CoOpArcadeHard,
		CoOpMercenaryEasy,
		CoOpMercenaryHard,
		CoOpSurvivalClassic,
		CoOpSurvivalWave
	}

	/// <summary>
	/// Selects which block of saved values SendPrefsFromServerToClient or
	/// SendPrefsFromClientToServer reads and sends. Each method handles only some of the values and
	/// does nothing for the others.
	/// </summary>
	public enum PrefsMode
	{
		CampaignSaveSlot,
		Survival,
		CampaignLevelInProgress,
        CharacterCampaign,
        CharacterSurvival,
        WeaponsUpdateCampaign,
        WeaponsUpdateSurvival,
        WeaponPurchasedCampaign,
        WeaponPurchasedSurvival,
        CampaignEnteringLevelSelectMenu,
	}
	
    public static string otherNetworkDeviceName = string.Empty;
	
	/// <summary>
	/// "__Internal" binds the method to a native symbol linked into the player executable itself
	/// rather than to a separately loaded library.
	/// </summary>
	[DllImport ("__Internal")]
	public static extern void GB_OpenURL(int gameNumber);

    /// <summary>
    /// Returns the first LevelStatus found in the scene and reuses it on later calls, so only the
    /// first access pays for the FindObjectOfType search.
    /// </summary>
    public static LevelStatus LevelStatusSingleton
    {
        get
        {
            // LevelStatus derives from UnityEngine.Object, so this uses Unity's overloaded null
            // check. A cached instance that has been destroyed, for example by a scene change,
            // also counts as null and triggers a new search.
            if (levelStatus == null)
            {
                levelStatus = (LevelStatus)GameObject.FindObjectOfType(typeof(LevelStatus));
            }

            return levelStatus;
        }
    }

    public static bool IsNetworkGame
    {
        // True for any peer type other than Disconnected, which includes a peer that is still
        // connecting as well as a server or client.
        get { return Network.peerType != NetworkPeerType.Disconnected; }
    }

    /// <summary>
    /// Blocks the calling thread while a ping is in flight. It returns true as soon as the ping
    /// completes and false once more than 2 seconds of real time have passed without completion.
    /// </summary>
    public static bool NetConnectionAvailable()
    {
        Ping ping = new Ping("74.125.79.99");

        float oldTime = Time.realtimeSinceStartup;
        float dt = 0;
        float max_wait = 2.0f;

        // Busy-waits with no yield, so nothing else in the frame runs until the ping finishes or
        // the time limit is exceeded.
        while (!ping.isDone)
        {
            float all_dt = Time.realtimeSinceStartup - oldTime;
            // Each pass adds the real time since the previous pass, so dt holds the total elapsed
            // time. For example, passes 0.5 s apart give 0.5, 1.0, 1.5, 2.0 and 2.5, and the loop
            // returns false at 2.5 because 2.0 is not above max_wait.
            dt += all_dt;
            oldTime = Time.realtimeSinceStartup;

            if (dt > max_wait)
                return false;
        }

        return true;
    }

    public static void DisconnectFromServer()
    {
        // The flag is cleared before disconnecting, so a later session waits for the other player
        // to load again instead of reusing the old result.
        LevelStatus.otherPlayerFinishedLoading = false;
        Network.Disconnect(200);
    }

    /// <summary>
    /// Master switch for sound effects. The one-shot and looping play helpers check it, while the
    /// stop helpers ignore it so that sounds can still be stopped after it is turned off.
    /// </summary>
    public static bool sfxOn = true;

    public static void PlayClipAtPoint(AudioSource audioSource, AudioClip soundClip, Vector3 position)
    {
        PlayClipAtPoint(soundClip, position);
    }

    /// <summary>
    /// When sfxOn is false the call does nothing. soundClip must not be null, because
    /// PlayOneShotDestroy reads its length.
    /// </summary>
    public static void PlayClipAtPoint(AudioClip soundClip, Vector3 position)
    {
        if (sfxOn)
            PlayOneShotDestroy(soundClip, position);
    }

    /// <summary>
    /// Creates a temporary GameObject at the given position with its own AudioSource and plays the
    /// clip once. The object is destroyed after the clip's length, so each call creates a separate,
    /// independent sound.
    /// </summary>
    private static void PlayOneShotDestroy(AudioClip soundClip, Vector3 position)
    {
        Object newAudio = new GameObject("Custom One shot audio");
        (newAudio as GameObject).transform.position = position;
        AudioSource _source = ((AudioSource)(newAudio as GameObject).AddComponent(typeof(AudioSource)));
        _source.clip = soundClip;
        _source.bypassEffects = true;
        // Uses a linear rolloff to 40 units, so the volume falls evenly with distance and is
        // silent beyond 40 units from the position.
        _source.maxDistance = 40;
        _source.rolloffMode = AudioRolloffMode.Linear;
        _source.Play();
        // The destroy is scheduled for exactly the clip's length in seconds, which removes the
        // object as playback ends. A clip played at a slower pitch would be cut off.
        GameObject.Destroy(newAudio, soundClip.length);
    }

    public static void PlaySoundClip(AudioSource audioSource, AudioClip soundClip)
    {
        // The sound plays only when sfxOn is set and both arguments are present. Otherwise a
        // missing clip is reported first, even when sound is off. A missing source is reported
        // only when a clip is present, and with both present and sfxOn false nothing is logged.
        if (sfxOn && audioSource!=null && soundClip!=null)
            PlayOneShotDestroy(soundClip, audioSource.transform.position);
        else if (soundClip == null)
            Debug.LogWarning("soundclip not assigned in Unity");
        else if(audioSource==null)
            Debug.LogWarning("audioSource not assigned in Unity");
    }

    /// <summary>
    /// Switches the given source to soundClip in loop mode and starts it. This is a no-op while
    /// sfxOn is false, and audioSource must not be null.
    /// </summary>
    public static void PlayLoopingSound(AudioSource audioSource, AudioClip soundClip)
    {
        if (sfxOn)
        {
            // The source is stopped only when the clip actually changes, so the previous clip
            // never keeps sounding under the new one.
            if (audioSource.clip != soundClip)
            {
                audioSource.Stop();
                audioSource.clip = soundClip;
            }

            audioSource.loop = true;
            audioSource.Play();
        }
    }

    /// <summary>
    /// Always clears looping on the source. Playback is stopped only if the source still holds
    /// soundClip.
    /// </summary>
    public static void StopLoopingSound(AudioSource audioSource, AudioClip soundClip)
    {
        audioSource.loop = false;

        // If the source has already switched to another clip, that clip is not cut off. It
        // finishes its current pass and then stops, because looping is now off.
        if (audioSource.clip == soundClip)
            audioSource.Stop();
    }

    /// <summary>
    /// Only turns looping off, so whatever clip is playing ends naturally at the end of its current
    /// pass.
    /// </summary>
    public static void StopLoopingSounds(AudioSource audioSource)
    {
        audioSource.loop = false;
    }

    public static void SetScreenOrientation(bool inUpdate)
    {
    }

    #region Social_Network_Functions

    public static void SocialNetworkRefreshAchievements()
    {


    }

    private static void PostAchievementByID(string achievementID, string achievementName)
    {
    }

    /// <summary>
    /// Maps each achievement to its ID string and display name. Each case makes exactly one
    /// PostAchievementByID call, and enum values without a case post nothing.
    /// </summary>
    public static void PostAchievement(Achievement achievement)
    {
        switch (achievement)
        {
            case Achievement.RockDodger:
                {
                    PostAchievementByID("46104", "Rock Dodger");
                }
                break;
            case Achievement.Veteran:
                {
                    PostAchievementByID("43988", "Veteran");
                }
                break;
            case Achievement.Survivalist:
                {
                    PostAchievementByID("45214", "Survivalist");
                }
                break;
            case Achievement.Elite:
                {
                    PostAchievementByID("45215", "Elite");
                }
                break;
            case Achievement.Flawless:
                {
                    PostAchievementByID("45212", "Flawless");
                }
                break;
            case Achievement.HardcoreGuerrilla:
                {
                    PostAchievementByID("46018", "Hardcore Guerrilla");
                }
                break;
            case Achievement.TourOfDuty:
                {
                    PostAchievementByID("45213", "Tour of Duty");
                }
                break;
            case Achievement.Bootcamp:
                {
                    PostAchievementByID("46443", "Bootcamp");
                }
                break;
            case Achievement.Speedy:
                {
                    PostAchievementByID("45270", "Speedy");
                }
                break;
            case Achievement.KillingSpree:
                {
                    PostAchievementByID("45216", "Killing Spree");
                }
                break;
            case Achievement.Collector:
                {
                    PostAchievementByID("45259", "Collector");
                }
                break;
            case Achievement.Butchefeller:
                {
                    PostAchievementByID("45222", "Kill Sam Butchefeller");
                }
                break;
            case Achievement.BubbaGun:
                {
                    PostAchievementByID("45223", "Kill Bubba Gun");
                }
                break;
            case Achievement.RocketRupert:
                {
                    PostAchievementByID("43994", "Kill Rocket Rupert");
                }
                break;
            case Achievement.MuchoDolor:
                {
                    PostAchievementByID("43989", "Destroy Mucho Dolor");
                }
                break;
            case Achievement.Geek:
                {
                    PostAchievementByID("51167", "Geek");
                }
                break;
            case Achievement.WorldCupWinner:
                {
                    PostAchievementByID("220149665", "World Cup Winner");
                }
                break;
            case Achievement.Juggernaut:
                {
                    PostAchievementByID("43995", "Juggernaut");
                }
                break;
            case Achievement.FullArsenal:
                {
                    PostAchievementByID("45211", "Full Arsenal");
                }
                break;
            case Achievement.Untouchable:
                {
                    PostAchievementByID("45210", "Untouchable");
                }
                break;
            case Achievement.Friends:
                {
                    PostAchievementByID("43990", "Best Friends");
                }
                break;
        }
    }

    public static void SocialNetworkShowAchievements()
    {
    }

    public static void SocialNetworkShowLeaderboards()
    {
    }

    public static void SocialNetworkDisplaySplashScreen()
    {
    }

    public static bool SocialNetworkIsAvailable()
    {
        return false;
    }

    public static void SocialNetworkInitialize()
    {
    }

    private static void PostLeaderboardResultByID(string leaderboardID, int score)
    {
    }

    /// <summary>
    /// Passes the score unchanged with the leaderboard's ID string. Each enum value has its own ID,
    /// and the co-op variants use different IDs from the single-player ones.
    /// </summary>
    public static void PostLeaderboardResult(Leaderboard leaderboard, int score)
    {
        switch (leaderboard)
        {
            case Leaderboard.ArcadeEasy:
                {
                    PostLeaderboardResultByID("45181", score);
                }
                break;
            case Leaderboard.ArcadeHard:
                {
                    PostLeaderboardResultByID("43946", score);
                }
                break;
            case Leaderboard.MercenaryEasy:
                {
                    PostLeaderboardResultByID("120258769", score);
                }
                break;
            case Leaderboard.MercenaryHard:
                {
                    PostLeaderboardResultByID("120302207", score);
                }
                break;
            case Leaderboard.SurvivalClassic:
                {
                    PostLeaderboardResultByID("43947", score);
                }
                break;
            case Leaderboard.SurvivalWave:
                {
                    PostLeaderboardResultByID("120316160", score);
                }
                break;
            case Leaderboard.CoOpArcadeEasy:
                {
                    PostLeaderboardResultByID("1213821191", score);
                }
                break;
            case Leaderboard.CoOpArcadeHard:
                {
                    PostLeaderboardResultByID("1213837080", score);
                }
                break;
            case Leaderboard.CoOpMercenaryEasy:
                {
                    PostLeaderboardResultByID("1213846050", score);
                }
                break;
            case Leaderboard.CoOpMercenaryHard:
                {
                    PostLeaderboardResultByID("1213752748", score);
                }
                break;
            case Leaderboard.CoOpSurvivalClassic:
                {
                    PostLeaderboardResultByID("1213792435", score);
                }
                break;
            case Leaderboard.CoOpSurvivalWave:
                {
                    PostLeaderboardResultByID("1213843112", score);
                }
                break;
        }
    }
    #endregion

    #region Network_Functions

    /// <summary>
    /// Only the server triggers a level load. On a client, or outside a network game, the call does
    /// nothing.
    /// </summary>
    public static void NetworkLoadLevel(NetworkView nv, string levelToLoad)
    {
        if (Network.isServer)
        {
            // RPCMode.All runs CS_LoadLevel on the server as well as on every client, so host and
            // clients load the same level from one call.
            nv.RPC("CS_LoadLevel", RPCMode.All, levelToLoad);
        }
    }

    /// <summary>
    /// What a LAN server announces of its game (LanBroadcastService.strToSend), fields split on '~'.
    /// </summary>
    public static string ServerInfo(int character, MainMenu.GameMode gameMode)
    {
        // Arcade and Mercenary report the campaign total, while both survival modes report the
        // survival score. Any other game mode reports 0.
        int totalScoreArcadeOrMoney = 0;
        switch (gameMode)
        {
            case MainMenu.GameMode.Arcade:
            case MainMenu.GameMode.Mercenary:
                totalScoreArcadeOrMoney = EPP.GetInt("PP_TotalScore", 0);
                break;
            case MainMenu.GameMode.SurvivalClassic:
            case MainMenu.GameMode.SurvivalWave:
                totalScoreArcadeOrMoney = EPP.GetInt("PPS_Score", 0);
                break;
        }

        int maxLevelUnlocked = 0;
        int levelRank = 0;
        float timeSurvivalLevelInProgress = EPP.GetFloat("PPS_TimeLevel", 0f);
        int currentWave = EPP.GetInt("PPS_CurrentWave", 1);
        // Keeps the highest level index that is not locked, even when lower levels are locked. For
        // example, with levels 1 to 3 unlocked, 4 locked and 5 unlocked, the result is 5.
        for (int i = 1; i <= Cnst.TOTAL_LEVELS; i++)
        {
            levelRank = EPP.GetInt("PP_RankLevel" + i, 0);
            if (levelRank != Cnst.LEVEL_LOCKED)
            {
                maxLevelUnlocked = i;
            }
        }
        // Defaults to Cnst.EASY when no difficulty has been stored.
        int difficulty = EPP.GetInt("PP_Difficulty", Cnst.EASY);

        string ipAddress = Network.player.ipAddress;
        ipAddress = DeviceName;
        // The field order here must match the indices MainMenu.ProcessHostData reads. The last
        // field is the game version, and LobbyUpdate checks hosts against the same 14, so
        // the two must change together.
        return ipAddress +
            "~" + character +
            "~" + (int)gameMode +
            "~" + difficulty +
            "~" + maxLevelUnlocked +
            "~" + totalScoreArcadeOrMoney +
            "~" + timeSurvivalLevelInProgress +
            "~" + currentWave +
            "~" + Network.player.port +
            "~" + Cnst.GAME_VERSION;
    }
    #endregion

    /// <summary>
    /// Shows the tip object for tipNumber. Numbers outside 0 to 16 do nothing.
    /// </summary>
    public static void ShowTip(Transform[] tips, int tipNumber)
    {
        switch (tipNumber)
        {
            case 0:  tips[tipNumber].gameObject.SetActiveRecursively(true); break;
            case 1:  tips[tipNumber].gameObject.SetActiveRecursively(true); break;
            case 2:  tips[tipNumber].gameObject.SetActiveRecursively(true); break;
            case 3:  tips[tipNumber].gameObject.SetActiveRecursively(true); break;
            // From 4 upward every tip reuses tips[4] and overwrites its TextMesh text, so tips
            // needs at least five entries and tips[4] needs a TextMesh component. Only the last
            // text set stays visible.
            case 4:  tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示：火焰喷射器对\n进程单位 和躲在掩体内的敌人最有效"; break;
            case 5:  tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示： 试试生存模式！"; break;
            case 6:  tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示; 在雇佣兵模式下\n收集金币来提升 你的武器"; break;
            case 7:  tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示： 你的游戏进度\n会自动保存可以任意时间继续游戏"; break;
            case 8:  tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "Tip: If you're up to the challenge,\nwhy don’t you try the hard difficulty setting?"; break;
            case 9:  tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示： 火箭发射器能够\n对大范围造成最大的伤害"; break;
            case 10: tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示： 要是长时间使用武器，\n武器会过热" ; break;
            case 11: tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示：升级你的武器\n能够提升射速并且造成更大的伤害"; break;
            case 12: tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示：链式机关枪是\n最犀利的武器"; break;
            case 13: tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示： 燃烧弹里没有白酒，\n但是也能 烧掉一切"; break;
            case 14: tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示： 在合作模式下，从背后偷袭能更轻易的杀死大怪物"; break;
            case 15: tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示：在合作模式下，你可以用你的尸体 来当做盟友的护盾"; break;
            case 16: tips[4].gameObject.SetActiveRecursively(true); tips[4].GetComponent<TextMesh>().text = "提示: 任何存档点都可也载入多人游戏或单人游戏"; break;
            default: break;
        }
    }

    /// <summary>
    /// Returns the display name for a character constant. Any unknown number is shown as "Bob".
    /// </summary>
    public static string CharacterName(int characterNumber)
    {
        switch (characterNumber)
        {
            case Cnst.CHARACTER_BOB:
                return "Bob";
            case Cnst.CHARACTER_GORE:
                return "John";
            case Cnst.CHARACTER_SCOTSMAN:
                return "Rob";
            case Cnst.CHARACTER_SANTA:
                return "Santa";
            default:
                return "Bob";//should not happen
        }
    }
    
    public static bool isAppGenuine()
    {
        bool result=true;
        return result;
    }

    #region Prefs Functions

    /// <summary>
    /// Sends one weapon's purchase flag to every other peer, choosing the survival or campaign RPC
    /// by mode. Unlike the other send methods it does not check whether a network game is running
    /// or whether this peer is the server.
    /// </summary>
    public static void SendPrefsFromServerToClientWeaponPurchased(NetworkView nv, int WeaponNumber, int WeaponIsPurchased, bool survivalMode)
    {
        if (survivalMode)
            nv.RPC("SendPrefsToClientPurchasedWeaponsSurvivalRPC", RPCMode.Others, WeaponNumber, WeaponIsPurchased);
        else
            nv.RPC("SendPrefsToClientPurchasedWeaponsCampaignRPC", RPCMode.Others, WeaponNumber, WeaponIsPurchased);
    }

    /// <summary>
    /// Runs only on the host of a network game. Each mode reads the host's saved values and sends
    /// them to all clients, and the two WeaponPurchased modes send nothing here.
    /// </summary>
    public static void SendPrefsFromServerToClient(NetworkView nv, PrefsMode prefsMode)
    {
        if (IsNetworkGame)
        {
            if (Network.isServer)
            {
                switch (prefsMode)
                {
                    case PrefsMode.Survival:
                        {
                            float healthOfPlayer = EPP.GetFloat("PPS_Health", Cnst.SURVIVAL_MAX_HEALTH);

                            int weaponA = EPP.GetInt("PPS_WeaponA", 1);
                            int weaponB = EPP.GetInt("PPS_WeaponB", 0);
                            int weaponC = EPP.GetInt("PPS_WeaponC", 0);
                            int currentWeapon = EPP.GetInt("PPS_CurrentWeapon", 1);
                            int co_op = EPP.GetInt("PPS_COOP", 0);
                            int arcade=EPP.GetInt("PPS_Arcade", 0);

                            // The second player's loadout starts as a copy of the host's, and the
                            // co-op branch below may replace it.
                            int weaponA_P2 = weaponA;
                            int weaponB_P2 = weaponB;
                            int weaponC_P2 = weaponC;
                            int currentWeapon_P2 = currentWeapon;
                            int scoreP2 = 0;
                            
                            // In co-op with PPS_Arcade set to 1, the second player has separate
                            // weapons and score. The score falls back to the host's score when no
                            // P2 score is stored. Other co-op games share the host's PPS_Score.
                            if (co_op==1)
                            {
                                if (arcade == 1)
                                {
                                    scoreP2=EPP.GetInt("PPS_Score_P2", EPP.GetInt("PPS_Score", 0));
                                    weaponA_P2 = EPP.GetInt("PPS_WeaponA_P2", 1);
                                    weaponB_P2 = EPP.GetInt("PPS_WeaponB_P2", 0);
                                    weaponC_P2 = EPP.GetInt("PPS_WeaponC_P2", 0);
                                }
                                else
                                {
                                    scoreP2 = EPP.GetInt("PPS_Score", 0);
                                }
                                currentWeapon_P2 = EPP.GetInt("PPS_CurrentWeapon_P2", 1);
                            }
                            int aSpawnEnemiesCurrent = EPP.GetInt("PPS_SpawnEnemiesCurrent", 0);
                            float aCurrentDifficulty = EPP.GetFloat("PPS_CurrentDifficulty", 0f);
                            int aSurvivalInProgress = EPP.GetInt("PPS_SurvivalInProgress", 1);
                            float aTimeLevel = EPP.GetFloat("PPS_TimeLevel", 0.001f);
                            int aScoreMultiplierNew = EPP.GetInt("PP_ScoreMultiplierNew", 1);
                            // Indexed by weapon number, so index 0 is unused. Index 1 is read but
                            // only weapons 2 to 24 are sent.
                            int[] weaponP2 = new int[25];
                            int aCurrentWave = 1;
                            if (arcade == 1)
                            {
                                weaponP2[1] = EPP.GetInt("PPWS_Weapon_P21", 1);
                                // Each weapon flag goes out as its own RPC, so a client receives
                                // 23 calls before the summary RPC below. Each weapon uses its P2
                                // key if present and otherwise the host's own flag.
                                for (int i = 2; i < 25; i++)
                                {
                                    weaponP2[i] = EPP.GetInt("PPWS_Weapon_P2" + i, EPP.GetInt("PPWS_Weapon" + i, 0));
                                    nv.RPC("SendPrefsToClientPurchasedWeaponsSurvivalRPC", RPCMode.Others, i, weaponP2[i]);
                                }
                                aCurrentWave = EPP.GetInt("PPS_CurrentWave", 1);
                            }
                            int aCharacter = EPP.GetInt("PPS_Character", Cnst.CHARACTER_BOB);
                            // RPC arguments are matched to the receiving method's parameters by
                            // position, so this order and these types must stay in step with
                            // SendPrefsToClientSurvivalRPC.
                            nv.RPC("SendPrefsToClientSurvivalRPC", RPCMode.Others, healthOfPlayer, co_op, weaponA_P2, weaponB_P2, weaponC_P2, currentWeapon_P2,
                                aSpawnEnemiesCurrent, aCurrentDifficulty, scoreP2, aSurvivalInProgress, aTimeLevel, aScoreMultiplierNew,
                                arcade, aCurrentWave,aCharacter);
                        }
                        break;
                    case PrefsMode.CampaignSaveSlot:
                        {
                            // Sends the campaign save state. When PP_Arcade is 1, it also sends
                            // the second player's per-weapon purchases before the summary RPC.
                            int arcade = EPP.GetInt("PP_Arcade", 0);
                            int co_op = EPP.GetInt("PP_COOP", 0);
                            int difficulty = EPP.GetInt("PP_Difficulty", Cnst.EASY);
                            int totalScoreP2 = 0;
                            // When PP_Arcade is 0 the second player's total is the shared
                            // PP_TotalScore. Otherwise the P2 total is used when stored, and the
                            // shared total when not.
                            if (arcade==0)
                                totalScoreP2 = EPP.GetInt("PP_TotalScore", 0);
                            else
                                totalScoreP2= EPP.GetInt("PP_TotalScore_P2",EPP.GetInt("PP_TotalScore", 0));//has to be int
                            int currentLevel = EPP.GetInt("PP_CurrentLevel", 1);
                            int currentWeapon = EPP.GetInt("PP_CurrentWeapon", 1);
                            int weaponA = EPP.GetInt("PP_WeaponA", 0);
                            int weaponB = EPP.GetInt("PP_WeaponB", 0);
                            int weaponC = EPP.GetInt("PP_WeaponC", 0);
                            int character = EPP.GetInt("PP_Character", Cnst.CHARACTER_BOB);
                            int weaponA_P2 = weaponA;
                            int weaponB_P2 = weaponB;
                            int weaponC_P2 = weaponC;
                            int currentWeapon_P2 = currentWeapon;
                            if (co_op==1)
                            {
                                if (arcade == 1)
                                {
                                    // Each P2 weapon slot falls back to the host's slot when no P2
                                    // value is stored. Weapon A defaults to 1 here, even though
                                    // PP_WeaponA alone defaults to 0 above.
                                    weaponA_P2 = EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", 1));
                                    weaponB_P2 = EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", 0));
                                    weaponC_P2 = EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", 0));
                                }
                                currentWeapon_P2 = EPP.GetInt("PP_CurrentWeapon_P2", 1);
                            }
                            int totalMoneyEarned = 0;
                            if (arcade == 1)
                            {
                                int[] weaponP2 = new int[25];
                                totalMoneyEarned = EPP.GetInt("PP_TotalMoneyEarned", 0);
                                // Weapon 1 is always reported as purchased. Weapons 2 to 24 are
                                // then sent one RPC each, using the P2 flag when stored and the
                                // host's flag otherwise.
                                nv.RPC("SendPrefsToClientPurchasedWeaponsCampaignRPC", RPCMode.Others, 1, 1);
                                for (int i = 2; i < 25; i++)
                                {
                                    weaponP2[i] = EPP.GetInt("PPW_Weapon_P2" + i, EPP.GetInt("PPW_Weapon" + i, 0));
                                    nv.RPC("SendPrefsToClientPurchasedWeaponsCampaignRPC", RPCMode.Others, i, weaponP2[i]);
                                }
                            }
                            // Defaults to 1 when no value is stored.
                            int playerNotHit=EPP.GetInt("PPA_PlayerNotHit",1); 
                            nv.RPC("SendPrefsToClientCampaignRPC", RPCMode.Others, arcade, co_op, difficulty, totalScoreP2, currentLevel, character, weaponA_P2,
                                weaponB_P2, weaponC_P2, currentWeapon_P2, totalMoneyEarned, playerNotHit);
                        }
                        break;
                    case PrefsMode.CampaignEnteringLevelSelectMenu:
                        {
                            // Sent as the level-select menu opens. Seven per-level rank RPCs are
                            // followed by one summary RPC.
                            int arcade = EPP.GetInt("PP_Arcade", 0);
                            int totalScoreP2 = 0;
                            if (arcade == 0)
                                totalScoreP2 = EPP.GetInt("PP_TotalScore", 0);
                            else
                                totalScoreP2 = -1;
                            
                            int currentLevel = EPP.GetInt("PP_CurrentLevel", 1);
                            int weaponA = EPP.GetInt("PP_WeaponA", 0);
                            int weaponB = EPP.GetInt("PP_WeaponB", 0);
                            int weaponC = EPP.GetInt("PP_WeaponC", 0);
                            // Sized 8 so levels can be indexed 1 to 7 directly. Index 0 is never
                            // used.
                            int[] levelRank = new int[8];
                            for (int i = 1; i <= 7; i++)
                            {
                                levelRank[i] = EPP.GetInt("PP_RankLevel" + i.ToString(), 0);
                                nv.RPC("SendPrefsToClientLevelRankRPC", RPCMode.Others, i, levelRank[i]);
                            }
                            int allPowerUpsFound = EPP.GetInt("PPA_AllPowerUpsFound", 1);
                            nv.RPC("SendPrefsToClientWhenEnteringLevelSelectMenuRPC", RPCMode.Others, arcade, totalScoreP2, currentLevel, weaponA, weaponB, weaponC,allPowerUpsFound);
                        }
                        break;
                    case PrefsMode.CampaignLevelInProgress:
                        {
                            // Sends the progress of the level currently being played in a single
                            // RPC. The argument order must match
                            // SendPrefsToClientCampaignInLevelRPC.
                            int currentLevel = EPP.GetInt("PP_CurrentLevel", 1);
                            int score = EPP.GetInt("PP_Score", 0);  
                            int keepScore = EPP.GetInt("PP_KeepScore", 1);
                            int gameInProgress = EPP.GetInt("PP_GameInProgress", 0);

                            int respawn = EPP.GetInt("PP_CurrentRespawn", 0);
                            int damageDone = EPP.GetInt("PP_DamageDone", 0);
                            int extraSpawnedEnemies = EPP.GetInt("PP_ExtraSpawnedEnemies", 0);
                            int scoreMultiplierNew = EPP.GetInt("PP_ScoreMultiplierNew", 1);
                            float timeLevel = EPP.GetFloat("PP_TimeLevel", 0f);



                            int powerUpsNumberPicked = EPP.GetInt("PP_PowerUpsNumberPicked", 0);
                            nv.RPC("SendPrefsToClientCampaignInLevelRPC", RPCMode.Others, currentLevel, score, keepScore, gameInProgress,
                                respawn, damageDone, extraSpawnedEnemies,
                                scoreMultiplierNew, timeLevel, powerUpsNumberPicked);
                        }
                        break;                       
                    case PrefsMode.WeaponPurchasedCampaign:
                        break;
                    case PrefsMode.WeaponPurchasedSurvival:                        
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Runs only on a client in a network game and sends that client's own saved character or
    /// weapons to the host.
    /// </summary>
    public static void SendPrefsFromClientToServer(NetworkView nv, PrefsMode prefsMode)
    {
        if (IsNetworkGame)
        {
            if (Network.isClient)
            {
                switch (prefsMode)
                {
                    case PrefsMode.CharacterCampaign:
                        {
                            int character = EPP.GetInt("PP_Character", Cnst.CHARACTER_BOB);
                            // On a client OtherNetworkPlayer resolves to RPCMode.Server, so only
                            // the host receives these calls.
                            nv.RPC("SendPrefsToServerCharacterCampaignRPC", OtherNetworkPlayer, character);
                        } break;
                    case PrefsMode.CharacterSurvival:
                        {
                            int character = EPP.GetInt("PPS_Character", Cnst.CHARACTER_BOB);
                            nv.RPC("SendPrefsToServerCharacterSurvivalRPC", OtherNetworkPlayer, character);
                        } break;
                    case PrefsMode.WeaponsUpdateCampaign:
                        {
                            int weaponA = EPP.GetInt("PP_WeaponA", 0);
                            int weaponB = EPP.GetInt("PP_WeaponB", 0);
                            int weaponC = EPP.GetInt("PP_WeaponC",0);
                            int currentWeapon = EPP.GetInt("PP_CurrentWeapon", 1);
                            int score = EPP.GetInt("PP_TotalScore", 0);
                            nv.RPC("SendPrefsToServerWeaponsCampaignRPC", OtherNetworkPlayer, weaponA, weaponB, weaponC, currentWeapon, score);
                        } break;
                    case PrefsMode.WeaponsUpdateSurvival:
                        {
                            int weaponA = EPP.GetInt("PPS_WeaponA", 0);
                            int weaponB = EPP.GetInt("PPS_WeaponB", 0);
                            int weaponC = EPP.GetInt("PPS_WeaponC", 0);
                            int currentWeapon = EPP.GetInt("PPS_CurrentWeapon", 1);
                            int score = EPP.GetInt("PPS_Score", 0);
                            nv.RPC("SendPrefsToServerWeaponsSurvivalRPC", OtherNetworkPlayer, weaponA, weaponB, weaponC, currentWeapon, score);
                        } break;
                }
            }
        }
    }

    /// <summary>
    /// Sends DeviceName to the other peer. On the host that means every client, and on a client it
    /// means the server.
    /// </summary>
    public static void SendDeviceNameToConnectedDevice(NetworkView nv)
    {
        nv.RPC("SendDeviceNameRPC", OtherNetworkPlayer, DeviceName);
    }

    #endregion

    public static bool PlaystationPhone
    {
        get
        {
            return playstationPhone;
        }
        set
        {
            playstationPhone = value;
        }
    }

    public static string DeviceName
    {
        get
        {
            return WindowsIdentity.GetCurrent().Name.ToString();
        }
    }

    public static bool IsWifiAvailable
    {
        get
        {
            if (Network.player.ipAddress.ToString() != "127.0.0.1")
                return true;
            return false;
        }
    }

    /// <summary>
    /// Gives the RPC target for "the other side": Others (all clients) on the host and Server on a
    /// client.
    /// </summary>
    public static RPCMode OtherNetworkPlayer
    {
        get 
        {
            if (IsNetworkGame)
            {
                if (Network.isServer)
                    return RPCMode.Others;
                return RPCMode.Server;
            }
            Debug.LogError("This should not be called unless there is a network game");
            // Outside a network game it logs an error and still returns Others, so callers get a
            // usable value.
            return RPCMode.Others;//to get rid of runtime error
        }
    }
    #region SaveGames Functions

    /// <summary>
    /// Fills the save-game menu. It shows the story autosave and the survival autosave, each shown
    /// only when its in-progress flag is 1, then the four numbered save slots. All overwrite groups
    /// are hidden at the end. saveSlotActive and the per-slot arrays are indexed 1 to 4, so they
    /// need at least five entries.
    /// </summary>
    public static void ShowSavedGames(Transform aSaveGameMenuGroup, GameObject aEmptySlotStory, float aTimeLevelInProgress,
        TextMesh autosaveSlotStoryHeaderText, TextMesh autosaveSlotStoryText, GameObject autosaveSlotStoryThumb,
        GameObject aEmptySlotSurvival, TextMesh autosaveSlotSurvivalHeaderText, TextMesh autosaveSlotSurvivalText, float timeSurvivalLevelInProgress,
        GameObject autosaveSlotSurvivalThumb,
        ref bool[] saveSlotActive, TextMesh[] saveSlotHeaderText, TextMesh[] saveSlotText, GameObject[] saveSlotThumb, GameObject[] aEmptySlots,
        Transform[] saveGameOverwriteGroupSlot,Transform saveGameOverwriteGroupBlack)
    {
        aSaveGameMenuGroup.gameObject.SetActiveRecursively(true);

        string difficultyString, levelTypeString, moneyString, characterNameString, scoreString;
        int currentLevel, lives, notHit, totalScore;


        // PP_GameInProgress of 1 marks a stored story autosave. Any other value hides the story
        // slot's header, text and thumbnail.
        if (EPP.GetInt("PP_GameInProgress", 0) == 1)
        {
            aEmptySlotStory.SetActiveRecursively(false);
            totalScore = EPP.GetInt("PP_TotalScore", 0);
            if (EPP.GetInt("PP_Difficulty", Cnst.EASY) == Cnst.EASY)
                difficultyString = "Easy | ";
            else
                difficultyString = "Hard | ";

            characterNameString = CharacterName(EPP.GetInt("PP_Character", 0));
            lives = EPP.GetInt("PP_Lives", 0);

            // A level time of exactly 0 is treated as being between levels. The slot then shows
            // the highest unlocked level and the total score without a time.
            if (aTimeLevelInProgress == 0)
            {
                int aLevelNumber = 0;
                int levelRank = 0;
                for (int i = 1; i <= Cnst.TOTAL_LEVELS; i++)
                {
                    levelRank = EPP.GetInt("PP_RankLevel" + i, 0);
                    if (levelRank != Cnst.LEVEL_LOCKED)
                        aLevelNumber = i;
                }
                // currentLevel must be at least 1, because it indexes LEVEL_NAMES at currentLevel
                // - 1. This means at least one level must be unlocked.
                currentLevel = aLevelNumber;
                // A PP_Arcade of 0 is labelled Arcade and shown as a zero-padded score. Any other
                // value is labelled Mercenary and shown as money with a dollar sign, for example
                // 1234 becomes "001234" or "$1234".
                if (EPP.GetInt("PP_Arcade", 0) == 0)
                {
                    levelTypeString = "Arcade | ";
                    scoreString = totalScore.ToString("000000");
                }
                else
                {
                    levelTypeString = "Mercenary | ";
                    scoreString = "$" + totalScore.ToString();
                }

                autosaveSlotStoryHeaderText.text = Cnst.LEVEL_NAMES[currentLevel - 1] + " - AutoSave";
                if (EPP.GetInt("PP_COOP", 0) == 0)
                {
                    autosaveSlotStoryText.text = characterNameString + "\n"
                    + levelTypeString + difficultyString + "\n" + lives.ToString() + " Lives | " + scoreString;
                }
                else
                {
                    autosaveSlotStoryText.text = characterNameString + " & " + CharacterName(EPP.GetInt("PP_Character_P2", 0)) + "\n"
                    + levelTypeString + difficultyString + "\n" + scoreString ;
                }

                // The thumbnail comes from Resources by level number, so level 3 loads "Thumb_L3".
                autosaveSlotStoryThumb.renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L" + currentLevel, typeof(Texture));
            }
            else
            {
                // During a level the slot shows the stored current level, and the score includes
                // the points earned so far in that level.
                currentLevel = EPP.GetInt("PP_CurrentLevel", 1);
                int scoreInCurrentLevel = EPP.GetInt("PP_Score", 0);
                if (EPP.GetInt("PP_Arcade", 0) == 0)
                {
                    levelTypeString = "Arcade | ";
                    // Total and in-level score are added before formatting with five digits. For
                    // example, 1200 + 340 gives "01540".
                    scoreString = (totalScore + scoreInCurrentLevel).ToString("00000");
                }
                else
                {
                    levelTypeString = "Mercenary | ";
                    scoreString = "$" + (totalScore + scoreInCurrentLevel).ToString();
                }

                autosaveSlotStoryHeaderText.text = Cnst.LEVEL_NAMES[currentLevel - 1] + " - AutoSave";
                if (EPP.GetInt("PP_COOP", 0) == 0)
                {
                    // Seconds are split into minutes and seconds with zero padding. For example,
                    // 125.7 is truncated to 125, shown as "02:05".
                    autosaveSlotStoryText.text = characterNameString + "\n" + levelTypeString
                    + "" + difficultyString + string.Format("{0:00}:{1:00}\n", (int)aTimeLevelInProgress / 60, (int)aTimeLevelInProgress % 60)
                    + lives.ToString() + " Lives " + scoreString;
                }
                else
                {
                    autosaveSlotStoryText.text = characterNameString + " & " + CharacterName(EPP.GetInt("PP_Character_P2", 0)) + "\n" + levelTypeString
                    + "" + difficultyString + string.Format("{0:00}:{1:00}\n", (int)aTimeLevelInProgress / 60, (int)aTimeLevelInProgress % 60)
                    +scoreString;
                }

                autosaveSlotStoryThumb.renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L" + currentLevel, typeof(Texture));
            }
        }
        else
        {
            // Hides the story autosave entries. The empty-story placeholder is left as it was.
            autosaveSlotStoryHeaderText.transform.parent.gameObject.SetActiveRecursively(false);
            autosaveSlotStoryText.gameObject.active=false;
            autosaveSlotStoryThumb.gameObject.active = false;
        }

        // PPS_SurvivalInProgress of 1 marks a stored survival autosave. Any other value hides the
        // survival slot's header, text and thumbnail.
        if (EPP.GetInt("PPS_SurvivalInProgress", 0) == 1)
        {
            totalScore = EPP.GetInt("PPS_Score", 0);

            aEmptySlotSurvival.SetActiveRecursively(false);

            characterNameString = CharacterName(EPP.GetInt("PPS_Character", 0));

            // A PPS_Arcade of 0 shows the classic survival header and a score. Any other value
            // shows the wave header, the current wave and money with a dollar sign.
            if (EPP.GetInt("PPS_Arcade", 0) == 0)
            {
                scoreString = totalScore.ToString("00000");
                autosaveSlotSurvivalHeaderText.text = "经典生存-自动存档";
                if (EPP.GetInt("PPS_COOP", 0) == 0)
                {
                    autosaveSlotSurvivalText.text = characterNameString + "\n" +
                     string.Format("{0:00}:{1:00}\n", (int)timeSurvivalLevelInProgress / 60, (int)timeSurvivalLevelInProgress % 60)
                    + "score: " + scoreString;
                }
                else
                {
                    autosaveSlotSurvivalText.text = characterNameString + " & " + CharacterName(EPP.GetInt("PPS_Character_P2", 0)) + "\n" +
                    string.Format("{0:00}:{1:00}\n", (int)timeSurvivalLevelInProgress / 60, (int)timeSurvivalLevelInProgress % 60)
                    + "score: " + scoreString;
                }
            }
            else
            {
                int currentWaveNumber = EPP.GetInt("PPS_CurrentWave", 1);
                scoreString = "$" + totalScore.ToString();
                autosaveSlotSurvivalHeaderText.text = "轮波攻击-自动存档";
                if (EPP.GetInt("PPS_COOP", 0) == 0)
                {
                    autosaveSlotSurvivalText.text = characterNameString + "\n" +
                     string.Format("{0:00}:{1:00}\n", (int)timeSurvivalLevelInProgress / 60, (int)timeSurvivalLevelInProgress % 60)
                    + "Wave " + currentWaveNumber + " | Money: " + scoreString;
                }
                else
                {
                    autosaveSlotSurvivalText.text = characterNameString + " & " 
                        + CharacterName(EPP.GetInt("PPS_Character_P2", 0)) + "\n" +
                    string.Format("{0:00}:{1:00}\n", (int)timeSurvivalLevelInProgress / 60, (int)timeSurvivalLevelInProgress % 60)
                    + "Wave " + currentWaveNumber + " | Money: " + scoreString;
                }
            }

            // Every survival autosave uses the same "Thumb_L9" thumbnail, whatever the mode.
            autosaveSlotSurvivalThumb.renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L9", typeof(Texture));
        }
        else
        {
            autosaveSlotSurvivalHeaderText.transform.parent.gameObject.SetActiveRecursively(false);
            autosaveSlotSurvivalText.gameObject.active = false;
            autosaveSlotSurvivalThumb.gameObject.active = false;
        }

        // Each numbered slot reads its own keys, made by adding the slot number to the base key.
        for (int i = 1; i <= 4; i++)
        {
            if (EPP.GetInt("PP_SaveSlot" + i, 0) == 1)
            {
                saveSlotActive[i] = true;

                // For example, slot 2 reads "PP_TotalScore2", "PP_Arcade2" and so on.
                totalScore = EPP.GetInt("PP_TotalScore" + i, 0);

                if (EPP.GetInt("PP_Arcade" + i, 0) == 0)
                {
                    levelTypeString = "Arcade | ";
                    scoreString = totalScore.ToString("000000");
                }
                else
                {
                    levelTypeString = "Mercenary | ";
                    scoreString = "$" + totalScore.ToString();
                }

                if (EPP.GetInt("PP_Difficulty" + i, Cnst.EASY) == Cnst.EASY)
                    difficultyString = "Easy | ";
                else
                    difficultyString = "Hard | ";
                characterNameString = CharacterName(EPP.GetInt("PP_Character" + i, 0));

                lives = EPP.GetInt("PP_Lives" + i, 0);

                currentLevel = EPP.GetInt("PP_CurrentLevel" + i, 0);

                // The stored level defaults to 0, which would index LEVEL_NAMES at -1, so an
                // active slot must have PP_CurrentLevel set to at least 1.
                saveSlotHeaderText[i].text = Cnst.LEVEL_NAMES[currentLevel-1];

                if (EPP.GetInt("PP_COOP" + i, 0) == 0)
                {
                    saveSlotText[i].text = characterNameString + "\n"
                    + levelTypeString + difficultyString + "\n" + lives.ToString() + " Lives | " + scoreString;
                }
                else
                {
                    saveSlotText[i].text = characterNameString + " & " + CharacterName(EPP.GetInt("PP_Character_P2" + i, 0)) + "\n"
                    + levelTypeString + difficultyString + "\n" + scoreString;
                }


                saveSlotThumb[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L"  + currentLevel, typeof(Texture));

                aEmptySlots[i].SetActiveRecursively(false);
            }
            else
            {
                saveSlotHeaderText[i].transform.parent.gameObject.SetActiveRecursively(false);
                saveSlotText[i].gameObject.active = false;
                saveSlotThumb[i].gameObject.active = false;
                saveSlotActive[i] = false;
                aEmptySlots[i].SetActiveRecursively(true);
            }

            // Each slot's overwrite group is hidden whether the slot is filled or empty.
            saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
        }
        saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);
    }

    #endregion

    /// <summary>
    /// Returns true for any string IPAddress.Parse accepts, which includes IPv6 and shortened IPv4
    /// forms. Null or malformed input makes Parse throw, and the exception's source and message are
    /// logged before returning false.
    /// </summary>
    public static bool IsValidIP(string addr)
    {
        try
        {
            IPAddress.Parse(addr);
            return true;
        }
        catch (System.Exception exc)
        {
            Debug.Log("Source : " + exc.Source);
            Debug.Log("Message : " + exc.Message);
            return false;
        }

    }

    /// <summary>
    /// Versions must match exactly. Neither side accepts an older or newer number.
    /// </summary>
    public static bool CompatibleMultiplayerVersion(int clientVersion, int serverVersion)
    {
        if (clientVersion == serverVersion)
            return true;
        return false;
    }

}
