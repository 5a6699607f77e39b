/*
 * Moves game progress between the live EPP keys and numbered save slots. SaveOnSlot copies each
 * live value into a key with the slot number appended, LoadFromSlot copies a slot's keys back and
 * marks a game in progress, and ResetPrefsForNewGame writes starting values into the live keys.
 * All three use the same key names, so a key added to one must be mirrored in the others to
 * survive a save and load. Second-player keys are written only in wifi or split-screen play and
 * deleted otherwise, and the money and per-weapon list keys are skipped in arcade mode.
 */
using UnityEngine;
using Rcon;

class SaveManager
{
    public SaveManager()
    {
    }

    /// <summary>
    /// Snapshots the live state into slot keys. The three flags decide which second-player and
    /// extended keys are written and which old slot keys are deleted, so saving a solo game over a
    /// former coop slot leaves no P2 data behind.
    /// </summary>
    public static void SaveOnSlot(int slot, bool isWifiNetworkGame, bool arcadeMode, bool splitScreen)
    {
        // We use this cooperative bool more times
        bool wifimode = isWifiNetworkGame;

        EPP.SetInt("PP_SaveSlot" + slot, 1); // This is to let the game know the player already saved a game before ...
        // Slot keys are the live name plus the slot number, so slot 3 stores the difficulty under
        // PP_Difficulty3.
        EPP.SetInt("PP_Difficulty" + slot, EPP.GetInt("PP_Difficulty", 0));
        EPP.SetInt("PP_Lives" + slot, EPP.GetInt("PP_Lives", 0));
        EPP.SetInt("PP_TotalScore" + slot, EPP.GetInt("PP_TotalScore", 0));
        EPP.SetInt("PP_CurrentWeapon" + slot, EPP.GetInt("PP_CurrentWeapon", 0));
        if (wifimode || splitScreen)
        {
            // Both Players Weapon info
            EPP.SetInt("PP_CurrentWeapon_P2" + slot, EPP.GetInt("PP_CurrentWeapon_P2", 0));

            EPP.SetInt("PP_COOP" + slot, 1);
            // When P2 never had its own weapon, the slot takes P1's live weapon, or 1 if neither
            // key exists.
            EPP.SetInt("PP_WeaponA_P2" + slot, EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", 1)));
            EPP.SetInt("PP_WeaponB_P2" + slot, EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", 1)));
            EPP.SetInt("PP_WeaponC_P2" + slot, EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", 1)));

            EPP.SetInt("PP_Character_P2" + slot, EPP.GetInt("PP_Character_P2", 0));

            if (wifimode && !arcadeMode)
            {
                EPP.SetInt("PP_TotalScore_P2" + slot, EPP.GetInt("PP_TotalScore_P2", 0));

                for (int i = 1; i < 25; i++)
                {
                    // Indexed weapon keys put an underscore between slot and index, so for slot 2
                    // and index 5 this reads PPW_Weapon_P25 and writes PPW_Weapon_P22_5; indexes
                    // run from 1 to 24.
                    EPP.SetInt("PPW_Weapon_P2" + slot + "_" + i, EPP.GetInt("PPW_Weapon_P2" + i, 0));
                }
            }
        }
        else
        {
            EPP.SetInt("PP_COOP" + slot, 0);
        }
        EPP.SetInt("PP_WeaponA" + slot, EPP.GetInt("PP_WeaponA", 0));
        EPP.SetInt("PP_WeaponB" + slot, EPP.GetInt("PP_WeaponB", 0));
        EPP.SetInt("PP_WeaponC" + slot, EPP.GetInt("PP_WeaponC", 0));

        EPP.SetInt("PP_Arcade" + slot, EPP.GetInt("PP_Arcade", 0));
        EPP.SetInt("PP_Character" + slot, EPP.GetInt("PP_Character", 0));
        // Shield
        int currentHighestShield = 0;
        int shieldLevel = 0;
        // Copies every level's rank and records the highest-numbered level not marked LEVEL_LOCKED
        // as the slot's current level. With levels 1 to 3 open and the rest locked it stores 3;
        // with all levels locked it stores 0.
        for (int i = 1; i <= Cnst.TOTAL_LEVELS; i++)
        {
            shieldLevel = EPP.GetInt("PP_RankLevel" + i.ToString(), 0);
            if (shieldLevel != Cnst.LEVEL_LOCKED) // We don't want to store the client only 5 rank, by default all levels are 0 and its server who sets that info ...
            {
                currentHighestShield = i;
            }
            EPP.SetInt("PP_RankLevel" + slot + i.ToString(), shieldLevel);
        }
        EPP.SetInt("PP_CurrentLevel" + slot, currentHighestShield);
        // extended stuff only if not arcade mode
        if (!arcadeMode)
        {
            EPP.SetInt("PP_TotalMoneyEarned" + slot, EPP.GetInt("PP_TotalMoneyEarned", 0));

            for (int i = 1; i < 25; i++)
            {
                EPP.SetInt("PPW_Weapon" + slot + "_" + i, EPP.GetInt("PPW_Weapon" + i, 0));
            }
        }
        // Destroy the P2 things when we don't need them
        if (!wifimode || arcadeMode)
        {
            EPP.DeleteKey("PP_TotalScore_P2" + slot);
            for (int i = 1; i < 25; i++)
            {
                EPP.DeleteKey("PPW_Weapon_P2" + slot + "_" + i);
            }
        }
        if (!wifimode && !splitScreen)
        {
            EPP.DeleteKey("PP_CurrentWeapon_P2" + slot);
            EPP.DeleteKey("PP_WeaponA_P2" + slot);
            EPP.DeleteKey("PP_WeaponB_P2" + slot);
            EPP.DeleteKey("PP_WeaponC_P2" + slot);
            EPP.DeleteKey("PP_Character_P2" + slot);
        }

    }

    /// <summary>
    /// Restores a slot into the live keys. The slot's own PP_COOP flag chooses between restoring
    /// saved P2 data and deriving P2 from P1 when the current session is wifi or split-screen. Live
    /// keys with no slot counterpart keep their current values.
    /// </summary>
    public static void LoadFromSlot(int slot, bool isWifiNetworkGame, bool splitScreen)
    {
        // The flag is true when the slot's stored arcade value is 0 or missing. It gates both the
        // P2 weapon list and the money and weapon-list restore below.
        bool arcadeMode = EPP.GetInt("PP_Arcade" + slot, 0) == 0;
        bool coop = EPP.GetInt("PP_COOP" + slot, 0) == 1;

        EPP.SetInt("PP_GameInProgress", 1);
        EPP.SetInt("PP_Difficulty", EPP.GetInt("PP_Difficulty" + slot, 0));
        EPP.SetInt("PP_Lives", EPP.GetInt("PP_Lives" + slot, 0));
        EPP.SetInt("PP_TotalScore", EPP.GetInt("PP_TotalScore" + slot, 0));
        // A missing current level or weapon defaults to 1 rather than 0.
        EPP.SetInt("PP_CurrentLevel", EPP.GetInt("PP_CurrentLevel" + slot, 1));
        EPP.SetInt("PP_CurrentWeapon", EPP.GetInt("PP_CurrentWeapon" + slot, 1));

        EPP.SetInt("PP_WeaponA", EPP.GetInt("PP_WeaponA" + slot, 0));
        EPP.SetInt("PP_WeaponB", EPP.GetInt("PP_WeaponB" + slot, 0));
        EPP.SetInt("PP_WeaponC", EPP.GetInt("PP_WeaponC" + slot, 0));

        EPP.SetInt("PP_Arcade", EPP.GetInt("PP_Arcade" + slot, 0));
        EPP.SetInt("PP_Character", EPP.GetInt("PP_Character" + slot, 0));
        // We need to check if it was a coop game to set the p2 weapons and info
        if (coop)
        {
            EPP.SetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA_P2" + slot, 1));
            EPP.SetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB_P2" + slot, 0));
            EPP.SetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC_P2" + slot, 0));

            EPP.SetInt("PP_CurrentWeapon_P2", EPP.GetInt("PP_CurrentWeapon_P2" + slot, 1));
            EPP.SetInt("PP_Character_P2", EPP.GetInt("PP_Character_P2" + slot, 0));

            if (isWifiNetworkGame && !arcadeMode)
            {
                for (int i = 1; i < 25; i++)
                {
                    EPP.SetInt("PPW_Weapon_P2" + i, EPP.GetInt("PPW_Weapon_P2" + slot + "_" + i, 0));
                }

                EPP.SetInt("PP_TotalScore_P2", EPP.GetInt("PP_TotalScore_P2" + slot, 0));
            }
        }
        else if (isWifiNetworkGame || splitScreen)
        {
            // Copy p1 weapons and info
            EPP.SetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA" + slot, 1));
            EPP.SetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB" + slot, 0));
            EPP.SetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC" + slot, 0));

            EPP.SetInt("PP_CurrentWeapon_P2", EPP.GetInt("PP_CurrentWeapon" + slot, 1));
            int character = EPP.GetInt("PP_Character" + slot, 0);
            // P2 gets a character different from P1's. A character not listed here leaves the live
            // PP_Character_P2 unchanged.
            switch (character)
            {
                case Cnst.CHARACTER_BOB: EPP.SetInt("PP_Character_P2", Cnst.CHARACTER_SCOTSMAN); break;
                case Cnst.CHARACTER_GORE: EPP.SetInt("PP_Character_P2", Cnst.CHARACTER_SCOTSMAN); break;
                case Cnst.CHARACTER_SCOTSMAN: EPP.SetInt("PP_Character_P2", Cnst.CHARACTER_BOB); break;
                case Cnst.CHARACTER_SANTA: EPP.SetInt("PP_Character_P2", Cnst.CHARACTER_SCOTSMAN); break;
            }
            if (isWifiNetworkGame && !arcadeMode)
            {
                for (int i = 1; i < 25; i++)
                {
                    // P2's weapon list and score are seeded from P1's slot values.
                    EPP.SetInt("PPW_Weapon_P2" + i, EPP.GetInt("PPW_Weapon" + slot + "_" + i, 0));
                }

                EPP.SetInt("PP_TotalScore_P2", EPP.GetInt("PP_TotalScore" + slot, 0));
            }

        }
        // Game mode ...
        EPP.SetInt("PP_COOP", EPP.GetInt("PP_COOP" + slot, 0));
        // We set the all shield levels we had before
        for (int i = 1; i <= Cnst.TOTAL_LEVELS; i++)
        {
            EPP.SetInt("PP_RankLevel" + i.ToString(), EPP.GetInt("PP_RankLevel" + slot + i.ToString(), 0));
        }

        // We don't have to save our extended weapon list in arcade mode
        if (!arcadeMode)
        {
            EPP.SetInt("PP_TotalMoneyEarned", EPP.GetInt("PP_TotalMoneyEarned" + slot, 0));

            for (int i = 1; i < 25; i++)
            {
                EPP.SetInt("PPW_Weapon" + i, EPP.GetInt("PPW_Weapon" + slot + "_" + i, 0));
            }
        }
    }

    /// <summary>
    /// Writes starting values into the live keys only; slot keys are untouched. PP_GameInProgress
    /// is set to 0 here and to 1 only by LoadFromSlot.
    /// </summary>
    public static void ResetPrefsForNewGame(bool isWifiNetworkGame, bool arcadeMode, bool splitScreenMode)
    {
        // Only level 1 starts open and levels 2 through TOTAL_LEVELS are locked. SaveOnSlot later
        // reads these ranks to find the highest open level.
        EPP.SetInt("PP_RankLevel1", Cnst.LEVEL_NEWLY_UNLOCKED);
        for (int i = 2; i <= Cnst.TOTAL_LEVELS; i++)
        {
            EPP.SetInt("PP_RankLevel" + i, Cnst.LEVEL_LOCKED);
        }
        EPP.SetInt("PPA_PlayerNotHit", 1);
        EPP.SetInt("PPA_AllPowerUpsFound", 1);
        EPP.SetInt("PPA_LostALife", 0);
        EPP.SetInt("PP_CurrentLevel", 1);
        EPP.SetInt("PP_Score", 0);
        EPP.SetInt("PP_TotalScore", 0);
        EPP.SetInt("PP_TotalMoneyEarned", 0);
        EPP.SetInt("PP_KeepScore", 1);

        EPP.SetInt("PP_GameInProgress", 0);
        EPP.SetInt("PP_CurrentWeapon", 1); //default weapon selected
        if (splitScreenMode || isWifiNetworkGame)
        {
            EPP.SetInt("PP_CurrentWeapon_P2", 1); //default coop weapon selected
        }

        // default weapons:
        if (arcadeMode)
        {
            EPP.SetInt("PP_WeaponA", 0); //default wpn
            if (splitScreenMode || isWifiNetworkGame)
            {
                EPP.SetInt("PP_WeaponA_P2", 0); //default wpn p2
            }
        }
        else
        {
            EPP.SetInt("PP_WeaponA", 1); //default wpn
            // Weapon 1 of the list starts owned. The loop after this branch zeroes entries 2 to 24
            // in every mode, while in arcade mode PPW_Weapon1 keeps whatever value it had.
            EPP.SetInt("PPW_Weapon1", 1);
            if (splitScreenMode || isWifiNetworkGame)
            {
                EPP.SetInt("PP_WeaponA_P2", 1); //default wpn p2
            }

            if (isWifiNetworkGame)
            {
                // Extended P2 stuff
                EPP.SetInt("PPW_Weapon_P21", 1);
                // P2's list follows the same pattern as P1's: index 1 owned, 2 to 24 cleared.
                for (int i = 2; i < 25; i++)
                {
                    EPP.SetInt("PPW_Weapon_P2" + i, 0);
                }

                EPP.SetInt("PP_TotalScore_P2", 0);
            }
        }
        EPP.SetInt("PP_WeaponB", 0);
        EPP.SetInt("PP_WeaponC", 0);
        // if these are active ...
        if (splitScreenMode || isWifiNetworkGame)
        {
            EPP.SetInt("PP_WeaponB_P2", 0); //defaultwpn p2
            EPP.SetInt("PP_WeaponC_P2", 0); //defaultwpn p2
        }
        for (int i = 2; i < 25; i++)
        {
            EPP.SetInt("PPW_Weapon" + i, 0);
        }
        EPP.SetInt("PP_CurrentRespawn", 0);
        EPP.SetFloat("PP_TimeLevel", 0f);
        EPP.SetInt("PP_DamageDone", 0);
        EPP.SetInt("PP_ExtraSpawnedEnemies", 0);
        EPP.SetInt("PP_ScoreMultiplierNew", 1);
        // Delete the useless P2 weapon info outside coop mode (before we store in slots)
        if (!isWifiNetworkGame && !splitScreenMode)
        {
            EPP.DeleteKey("PP_CurrentWeapon_P2");
            EPP.DeleteKey("PP_WeaponA_P2");
            EPP.DeleteKey("PP_WeaponB_P2");
            EPP.DeleteKey("PP_WeaponC_P2");
            EPP.DeleteKey("PP_Character_P2");
        }
        // Delete the useless extended P2 weapon stuff
        if (!isWifiNetworkGame || arcadeMode)
        {
            for (int i = 1; i < 25; i++)
            {
                EPP.DeleteKey("PPW_Weapon_P2" + i);
            }
            EPP.DeleteKey("PP_TotalScore_P2");
        }
    }

    public static void LoadOldPlayerPrefsV101toV12()
    {

    }

    public static void LoadOldPlayerPrefsV11toV12()
    {

    }

    public static void LoadOldPlayerPrefsV12toV13()
    {

    }
}
