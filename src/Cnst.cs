/// <summary>
/// Gathers the program's shared constants in one class with no methods. It holds string keys for
/// stored settings and progress, integer codes for characters, weapons, ranks and layers, scene and
/// character names, loading tips and timing values. The keys fall into groups by prefix: PP_ for
/// general values, PPA_ for achievements, PPT_ for temporary copies, PPS_ for survival, PPW_ and
/// PPWS_ for purchases, and a _P2 suffix for the second player. Every member is const or static
/// readonly, so nothing here changes at run time.
/// </summary>
public class Cnst
{
	public const string MOUSE_SENSITIVITY = "PP_MouseSensitivity";
	/// <summary>
	/// Each launch flag carries its own version suffix, from V11 to V13, so a flag written under
	/// one suffix is never read under another. GAME_VERSION below is 14.
	/// </summary>
	public const string FIRST_TIME_LAUNCHED_V13 = "PP_FirstTimeLaunchedV13";
	public const string FIRST_TIME_LAUNCHED_V12 = "PP_FirstTimeLaunchedV12";
	public const string FIRST_TIME_LAUNCHED_V11 = "PP_FirstTimeLaunchedV11";

	/// <summary>
	/// The PPA_ prefix marks these four keys and ACHIEVEMENT_UNLOCKED, setting achievement data
	/// apart from the PP_ keys.
	/// </summary>
	public const string A_ALL_POWERUPS_FOUND = "PPA_AllPowerUpsFound";
	public const string A_TOTAL_ENEMIES_KILLED = "PPA_TotalEnemiesKilled";
	public const string A_LOST_A_LIFE = "PPA_LostALife";
	public const string A_PLAYER_NOT_HIT = "PPA_PlayerNotHit";

	public const string MAX_HEALTH = "PP_MaxHealth";
	/// <summary>
	/// The stored text is "PP_Arcade", not the constant's name, so a search by value must use that
	/// text. SURVIVAL_WAVE_MODE stores "PPS_Arcade", which differs only in its prefix.
	/// </summary>
	public const string MERCENARY = "PP_Arcade";
	public const string LAST_USED_IP = "PP_LastUsedIP";
	public const string HEALTH = "PP_Health";
	public const string ACHIEVEMENT_UNLOCKED = "PPA_AchievementUnlocked";
	public const string LIVES = "PP_Lives";
	public const string CURRENT_WEAPON = "PP_CurrentWeapon";
	public const string WEAPON_A = "PP_WeaponA";
	public const string WEAPON_B = "PP_WeaponB";
	public const string WEAPON_C = "PP_WeaponC";
	public const string TOTAL_SCORE = "PP_TotalScore";
	/// <summary>
	/// The PPT_ keys repeat the names of the main keys for weapons, lives, score and current weapon
	/// under another prefix, so a temporary copy and its main value never share a key.
	/// </summary>
	public const string TEMP_WEAPON_A = "PPT_WeaponA";
	public const string TEMP_WEAPON_B = "PPT_WeaponB";
	public const string TEMP_WEAPON_C = "PPT_WeaponC";
	public const string TEMP_LIVES = "PPT_Lives";
	public const string TEMP_TOTAL_SCORE = "PPT_TotalScore";
	public const string TEMP_CURRENT_WEAPON = "PPT_CurrentWeapon";
	public const string TIME_LEVEL = "PP_TimeLevel";
	public const string RANK_LEVEL_L = "PP_RankLevel";
	public const string FOOTBALL_PLAYER_SCORE = "PP_FootballPlayerScore";
	public const string FOOTBALL_ENEMY_SCORE = "PP_FootballEnemyScore";
	public const string FOOTBALL_LEVEL_UNLOCKED = "PP_FootballLevelUnlocked";
	public const string TEXT_ABOUT_WIFI = "PP_TextAboutWifi";
	public const string CURRENT_RESPAWN = "PP_CurrentRespawn";
	public const string POWERUPS_NUMBER_PICKED = "PP_PowerUpsNumberPicked";
	public const string DAMAGE_DONE = "PP_DamageDone";
	public const string EXTRA_SPAWNED_ENEMIES = "PP_ExtraSpawnedEnemies";
	public const string SCORE_MULTIPLIER = "PP_ScoreMultiplierNew";
	public const string LIVES_LOST = "PP_LivesLost";
	public const string CHARACTER = "PP_Character";
	public const string KEEP_SCORE = "PP_KeepScore";
	public const string DIFFICULTY = "PP_Difficulty";
	public const string AUTO_AIM = "PP_AutoAim";
	public const string CURRENT_LEVEL = "PP_CurrentLevel";
	public const string MUSIC_ON = "PP_MusicOn";
	public const string SFX_ON = "PP_SfxOn";
	public const string VFX_ON = "PP_VfxOn";
	public const string SHOW_PADS = "PP_ShowPads";
	public const string SCORE = "PP_Score";
	public const string TOTAL_MONEY_EARNED = "PP_TotalMoneyEarned";
	public const string GAME_IN_PROGRESS = "PP_GameInProgress";
	public const string SAVE_SLOT = "PP_SaveSlot";
	public const string JOHN_GORE_UNLOCKED = "PP_JohnGoreUnlocked";
	public const string HIGHSCORE_EASY = "PP_HighScore_Easy";
	public const string HIGHSCORE_HARD = "PP_HighScore_Hard";
	public const string HIGHSCORE_SURVIVAL_ARCADE = "PP_HighScore_Survival";
	public const string HIGHSCORE_SURVIVAL_WAVE_ATTACK = "PP_HighScore_WaveAttack";
	/// <summary>
	/// The PPW_ prefix is shared with P2_WEAPON_PURCHASED. The survival purchase keys use PPWS_
	/// instead, so story and survival purchases are kept under separate keys.
	/// </summary>
	public const string WEAPON_PURCHASED = "PPW_Weapon";
	public const string NETWORK_COOP = "PP_Network_COOP";
	public const string SPLIT_SCREEN = "PP_Split_Screen";
	public const string COOP = "PP_COOP";
	public const string SURVIVAL_COOP = "PPS_COOP";

	public const string SURVIVAL_MODE = "PPS_Survival_Mode";

	public const string SURVIVAL_WAVE_MODE = "PPS_Arcade";

	/// <summary>
	/// Survival keys follow the main keys with PPS_ in place of PP_. For example, "PP_WeaponA"
	/// becomes "PPS_WeaponA", so survival progress never overwrites story progress.
	/// </summary>
	public const string SURVIVAL_SCORE = "PPS_Score";
	public const string SURVIVAL_WEAPON_A = "PPS_WeaponA";
	public const string SURVIVAL_WEAPON_B = "PPS_WeaponB";
	public const string SURVIVAL_WEAPON_C = "PPS_WeaponC";
	public const string SURVIVAL_IN_PROGRESS = "PPS_SurvivalInProgress";
	public const string SURVIVAL_CHARACTER = "PPS_Character";
	public const string SURVIVAL_CURRENT_WAVE = "PPS_CurrentWave";
	public const string SURVIVAL_TIME_LEVEL = "PPS_TimeLevel";
	public const string SURVIVAL_HEALTH = "PPS_Health";
	public const string SURVIVAL_SPAWN_ENEMIES_CURRENT = "PPS_SpawnEnemiesCurrent";
	public const string SURVIVAL_CURRENT_WEAPON = "PPS_CurrentWeapon";
	public const string SURVIVAL_CURRENT_DIFFICULTY = "PPS_CurrentDifficulty";
	public const string SURVIVAL_WEAPON_PURCHASED = "PPWS_Weapon";
	/// <summary>
	/// Second-player keys add "_P2" to the matching first-player value. For example, "PP_WeaponA"
	/// becomes "PP_WeaponA_P2" and "PPS_Score" becomes "PPS_Score_P2". The second player has no
	/// lives, health or level keys of its own in this class.
	/// </summary>
	public const string P2_CHARACTER = "PP_Character_P2";
	public const string P2_WEAPON_A = "PP_WeaponA_P2";
	public const string P2_WEAPON_B = "PP_WeaponB_P2";
	public const string P2_WEAPON_C = "PP_WeaponC_P2";
	public const string P2_CURRENT_WEAPON = "PP_CurrentWeapon_P2";
	public const string P2_WEAPON_PURCHASED = "PPW_Weapon_P2";
	public const string P2_TOTAL_SCORE = "PP_TotalScore_P2";

	public const string P2_TEMP_TOTAL_SCORE = "PPT_TotalScore_P2";

	public const string P2_TEMP_WEAPON_A = "PPT_WeaponA_P2";
	public const string P2_TEMP_WEAPON_B = "PPT_WeaponB_P2";
	public const string P2_TEMP_WEAPON_C = "PPT_WeaponC_P2";
	public const string P2_TEMP_CURRENT_WEAPON = "PPT_CurrentWeapon_P2";
	public const string P2_SURVIVAL_CHARACTER = "PPS_Character_P2";
	public const string P2_SURVIVAL_WEAPON_A = "PPS_WeaponA_P2";
	public const string P2_SURVIVAL_WEAPON_B = "PPS_WeaponB_P2";
	public const string P2_SURVIVAL_WEAPON_C = "PPS_WeaponC_P2";
	public const string P2_SURVIVAL_CURRENT_WEAPON = "PPS_CurrentWeapon_P2";
	public const string P2_SURVIVAL_WEAPON_PURCHASED = "PPWS_Weapon_P2";
	public const string P2_SURVIVAL_SCORE = "PPS_Score_P2";

	// OBSOLETE KEYS

	public const string OLD_MACHINEGUN_LEVEL = "PP_MachineGunLevel";
	/// <summary>
	/// These keys hold one level per weapon under PP_, with survival copies under PPS_. The
	/// purchase keys and the W_ codes below give each weapon level its own value instead.
	/// </summary>
	public const string OLD_ROCKETLAUNCHER_LEVEL = "PP_RocketLauncherLevel";
	public const string OLD_FLAMETHROWER_LEVEL = "PP_FlameThrowerLevel";
	public const string OLD_SURVIVAL_MACHINEGUN_LEVEL = "PPS_MachineGunLevel";
	public const string OLD_SURVIVAL_ROCKETLAUNCHER_LEVEL = "PPS_RocketLauncherLevel";
	public const string OLD_SURVIVAL_FLAMETHROWER_LEVEL = "PPS_FlameThrowerLevel";

	
	/// <summary>
	/// GAME_VERSION is a plain integer, and nothing in this class derives from it.
	/// </summary>
	public const int GAME_VERSION = 14;

	// consider increasing by one when adding a new level
	public const int TOTAL_LEVELS = 7;

	/// <summary>
	/// The array holds eight entries. The first seven are numbered 1 to 7, matching TOTAL_LEVELS,
	/// and entry i carries the number i + 1, so level 3 sits at index 2. The eighth entry, at index
	/// 7, has no number.
	/// </summary>
	public static readonly string[] LEVEL_NAMES = {
		"1.游击队营地",
		"2. 爆破清除行动",
		"3. 屠夫藏身处",
		"4. 痛苦巨炮",
		"5. 鲍勃的狂欢夜",
		"6. 鲁伯特山谷",
		"7. 痛苦的事实",
		"三叶草世界杯"
	};

	/// <summary>
	/// Survival health is a float, unlike the integer codes elsewhere in this class.
	/// </summary>
	public const float SURVIVAL_MAX_HEALTH = 1500f;

	// --------------------------------------------------------------
	// Layers
	//should be the same on Layer definitions in the inspector
	public const int LAYER_DEFAULT = 0;
	/// <summary>
	/// These are layer indices, not masks, and each falls in the 0 to 31 range of Unity layers. A
	/// mask needs a shift, so enemies give 1 &lt;&lt; 11 = 2048, and enemies plus player give 2048
	/// | 4096 = 6144.
	/// </summary>
	public const int LAYER_ENVIRONMENT = 8;
	public const int LAYER_ENEMIES = 11;
	public const int LAYER_PLAYER = 12;
	public const int LAYER_DAMAGE_RECEIVER = 13;
	public const int LAYER_GUI_MAIN = 14;
	public const int LAYER_SANDBAGS = 15;
	public const int LAYER_CONTROL_PADS = 19;
	public const int LAYER_GUI_SAVE_MENU = 24;
	public const int LAYER_GUI_LOADING_SCREEN = 25;
	public const int LAYER_GUI_WEAPONS_SHOP = 26;
	public const int LAYER_GUI_ERROR_MESSAGES = 27;

	// --------------------------------------------------------------
	// Level rank score

	public const int LEVEL_RANK_A = 1;
	/// <summary>
	/// A lower value means a better rank: A is 1 and C is 3. Any value below LEVEL_NEWLY_UNLOCKED
	/// (4) is one of the three earned ranks, and LEVEL_LOCKED (5) is the highest value.
	/// </summary>
	public const int LEVEL_RANK_B = 2;
	public const int LEVEL_RANK_C = 3;
	public const int LEVEL_NEWLY_UNLOCKED = 4;
	public const int LEVEL_LOCKED = 5;

	// --------------------------------------------------------------
	// BOOLEANS

	public const int TRUE = 1;
	/// <summary>
	/// These store a boolean as an int, 1 or 0, for values kept as numbers.
	/// </summary>
	public const int FALSE = 0;

	// --------------------------------------------------------------
	// CHARACTERS

	public const int CHARACTER_NOT_SET = -1;
	/// <summary>
	/// CHARACTER_NOT_SET is -1, which lies outside the 0 to 7 range of the character codes below,
	/// so it cannot collide with any of them.
	/// </summary>
	public const int CHARACTER_BOB = 0;
	public const int CHARACTER_GORE = 1;
	public const int CHARACTER_SCOTSMAN = 2;
	/// <summary>
	/// For Bob, Gore and Scotsman, each dead code is the live code plus 3 (0 to 3, 1 to 4, 2 to 5).
	/// Santa is the exception: 6 maps to 7, an offset of 1.
	/// </summary>
	public const int CHARACTER_BOB_DEAD = 3;
	public const int CHARACTER_GORE_DEAD = 4;
	public const int CHARACTER_SCOTSMAN_DEAD = 5;
	public const int CHARACTER_SANTA = 6;
	public const int CHARACTER_SANTA_DEAD = 7;

	// ---------------------------------------------------------------
	// Game Modes

	public const int HARD = 1;
	/// <summary>
	/// EASY and HARD use the same values as FALSE and TRUE, so the value alone does not tell which
	/// kind of setting it came from.
	/// </summary>
	public const int EASY = 0;

	// --------------------------------------------------------------
	// Weapon names constants based on weapon enum

	public const int W_NOT_EQUIPPED = 0;
	/// <summary>
	/// Weapon codes run without gaps from 1 to 24, with 0 meaning no weapon equipped. Levels of one
	/// weapon sit next to each other, such as the rocket launcher at 4, 5 and 6. Chaingun (3) and
	/// Molotov (14) each have one code.
	/// </summary>
	public const int W_MACHINEGUN_L1 = 1;
	public const int W_MACHINEGUN_L2 = 2;
	public const int W_CHAINGUN = 3;
	public const int W_ROCKET_LAUNCHER_L1 = 4;
	public const int W_ROCKET_LAUNCHER_L2 = 5;
	public const int W_ROCKET_LAUNCHER_L3 = 6;
	public const int W_FLAME_THROWER_L1 = 7;
	public const int W_FLAME_THROWER_L2 = 8;
	public const int W_FLAME_THROWER_L3 = 9;
	public const int W_BASEBALL_BAT_L1 = 10;
	public const int W_BASEBALL_BAT_L2 = 11;
	public const int W_BOMB_L1 = 12;
	public const int W_BOMB_L2 = 13;
	public const int W_MOLOTOV = 14;
	public const int W_CHAINSAW_L1 = 15;
	public const int W_CHAINSAW_L2 = 16;
	public const int W_SHOTGUN_L1 = 17;
	public const int W_SHOTGUN_L2 = 18;
	public const int W_GRENADE_LAUNCHER_L1 = 19;
	public const int W_GRENADE_LAUNCHER_L2 = 20;
	public const int W_UZIS_L1 = 21;
	public const int W_UZIS_L2 = 22;
	public const int W_STICKY_BOW_L1 = 23;
	public const int W_STICKY_BOW_L2 = 24;

	// --------------------------------------------------------------
	// Level names based on Build order in Unity Editor

	public const string LEVEL_GAME_OVER = "GameOver";
	/// <summary>
	/// Each value is a scene name, and string comparison in C# is case-sensitive, so "GamePlay" and
	/// "Gameplay" count as different names.
	/// </summary>
	public const string LEVEL_STORY_END = "StoryEnd";
	public const string LEVEL_GAMEPLAY = "GamePlay";
	public const string LEVEL_MAIN_MENU = "MainMenu";
	public const string LEVEL_LEVEL_SELECT_MENU = "LevelSelectMenu";

	// --------------------------------------------------------------
	// Characters and Enemies Name based on character prefabs
	public const string CHARACTER_BOB_NAME = "Bob";
	/// <summary>
	/// These short names follow the prefab names, so CHARACTER_GORE_NAME holds "John" rather than
	/// the word in the constant's name.
	/// </summary>
	public const string CHARACTER_GORE_NAME = "John";
	public const string CHARACTER_SCOTSMAN_NAME = "Rob";
	public const string CHARACTER_SANTA_NAME = "Santa";
	/// <summary>
	/// The "\n" in each full name breaks it onto two lines, with the first word above the second.
	/// </summary>
	public const string CHARACTER_BOB_FULL_NAME = "Guerrilla\nBob";
	public const string CHARACTER_GORE_FULL_NAME = "John\nGore";
	public const string CHARACTER_SCOTSMAN_FULL_NAME = "Rob\nMcBang";
	public const string CHARACTER_SANTA_FULL_NAME = "Santa\nBob";

	// --------------------------------------------------------------
	// Tips settings

	public const string TIP1 = "Tip: The flamethrower is most effective for\nclose range and enemies hiding behind cover";
	/// <summary>
	/// Each "\n" breaks a tip onto a new line, so most tips show as two lines.
	/// </summary>
	public const string TIP2 = "Tip: Try Survival Mode for non-stop action!";
	public const string TIP3 = "Tip: In Mercenary Mode,\ncollect $ to improve your arsenal";
	public const string TIP4 = "Tip: Your game progress is saved\nautomatically and you can resume anytime";
	public const string TIP5 = "Tip: If you're up to the challenge,\nwhy don’t you try the hard difficulty setting?";
	public const string TIP6 = "Tip: The rocket launcher does\nthe most damage, over a wide area";
	public const string TIP7 = "Tip: If you use a weapon for too long,\nit will overheat";
	public const string TIP8 = "Tip: Upgrading your weapons\nmakes you shoot faster and do more damage";
	public const string TIP9 = "Tip: The Chaingun is\nthe meanest weapon you can get";
	public const string TIP10 = "Tip: The Molotov Cocktail has no Vodka,\nbut burns everything down";
	public const string TIP11 = "Tip: In CO-OP mode, you can kill a boss\neasier, if you shoot him from behind";
	public const string TIP12 = "Tip: In CO-OP mode, you can use\nyour dead body to shield your friend";
	public const string TIP13 = "Tip: You can use any saved slot to load\na multiplayer game, or a singleplayer one";
	public const string TIP14 = "";
	/// <summary>
	/// TIPS_NUMBER is written by hand and is not counted from the TIP constants, so adding a tip
	/// leaves it unchanged.
	/// </summary>
	public const int TIPS_NUMBER = 10;

	// --------------------------------------------------------------
	// Button hold
	public const float BUTTON_CLICKED_TIME = 0.3f;

	// --------------------------------------------------------------
	//Network settings
	public const int DEFAULT_NETWORK_GROUP = 0;

	// --------------------------------------------------------------
	//Spawning enemy 
	public const float TIME_CAN_SPAWN_DEMOLITION = 60.0f;
	/// <summary>
	/// The spawn thresholds rise in steps of 60, from 60 for demolition to 120 for bomber to 180
	/// for flamer. All three are in the same time unit.
	/// </summary>
	public const float TIME_CAN_SPAWN_BOMBER = 120.0f;
	public const float TIME_CAN_SPAWN_FLAMER = 180.0f;
} // end of class Cnst
