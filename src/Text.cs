/*
 * Collects user-facing strings, separators and format patterns as constants, so display code
 * refers to names rather than literals. Const values are built into the code that uses them when
 * it is compiled. String and string both appear; they are the same System.String type. Regions
 * group lobby, co-op and networked-menu text, while results, shop and match-outcome text sits
 * outside them.
 */
using System;
using UnityEngine;


public class Text  {
	#region LAB_COOP

	public const String WAITING_FOR_CLIENT_TO_CONNECT = "Waiting for client to connect";
	public const String SELECT_PLAYER_ONE = "Select Player One Character";
	public const String CHOOSE_CHARACTER_TO_START = "Choose Character to Start";
	public const String CONNECTED = "connected";
	public const String DISCONNECTED_FROM_SERVER = "disconnected from server";
	public const String CLIENT_DISCONNECTED = "Client disconnected";
	/// <summary>
	/// Line breaks are embedded with \n, so the wrapping is fixed in the text itself rather than
	/// left to the label.
	/// </summary>
	public const String INTERNET_ERROR_DOWNLOADING = "Internet connectivity error\nwhen downloading additional assets\n(music, Voice FX)";
	public const String INTERNET_NOT_REACHABLE_TO_DOWNLOAD = "Internet connection required\nto download additional assets\n(music, Voice FX)";
	public const String UNAUTHORIZED_USER = "Unauthorized user!\nPlease download again from\nAndroid Market";
		
	#endregion

	public const string DOLLAR_SIGN = "$";
	public const string CLEAR = "clear";
	public const string DAMAGE = "damage";
	public const string TIME = "time";
	public const string POWER_UPS = "Power UPS";
	public const string HEALTH = "Health";
	public const string RANK = "Rank";
	public const string LEVEL = "Level";
	public const string TOTAL = "total";
	public const string SCORE = "score";
	public const string AVAILABLE_MONEY = "Available Money:";
	public const string EARNED = "earned";
	public const string WEAPONS_COLLECTED = "weapons collected: ";
	public const string NEW_HIGH_SCORE = "new high score!";

	/// <summary>
	/// The short tokens below (signs, separators, newline) are pieces for building composite
	/// strings by concatenation.
	/// </summary>
	public const string STATS_SIGN = "<. ";
	public const string EMPTY = "";
	public const string SP = " ";
	public const string TILDA = "~";
	public const string DOT = ".";
	public const string NL = "\n";
	
	#region WIFI stuff
		
	public const String WAITING_FOR_SERVER = "Waiting for server";
	public const String WAITING_FOR_SERVER_CONFIRMATION = "Waiting for server\nconfirmation";
	public const String SERVER = "Server";
	public const String SERVER_DENIED_REQUEST = "Server denied\nrequest";
	public const String CLIENT = "Client";
	public const String READY = "Ready";
	public const String NOT = "Not";
	/// <summary>
	/// The leading space and dash make this a suffix to append after another name.
	/// </summary>
	public const String AUTOSAVE = " - AutoSave";
	public const String CLASSIC_SURVIVAL = "Classic Survival";
	public const String PERCENT = "%";
	/// <summary>
	/// Composite pattern for string.Format, where {0} is replaced by the first argument;
	/// string.Format(NUMBER_FORMAT, 7) gives "7".
	/// </summary>
	public const String NUMBER_FORMAT = "{0}";
	public const string WAVE_ATTACK = "Wave Attack";
	public const string WAVE = "Wave";
	public const string VISIT_SHOP = "Press Escape to\nvisit the shop!";
	public const string ARCADE = "Arcade";
	public const String MERCENARY = "Mercenary";
	public const String SERVER_HAS_DISCONNECTED = "Server Has Disconnected";
	public const String WAITING_4_CLIENT_2_CHOOSE_CHARACTER = "Waiting For Client To Choose Character";
	public const String WAITING_FOR_CLIENT = "Waiting For Client";
	public const String OPENFEINT_CONNECTION_IN_PROGRESS = "Openfeint connection in progress";
	public const String OPENFEINT_NOT_REACHABLE = "Openfeint not reachable";
	public const String NO_WIFI = "No wifi available";
	public const String P1 = "P1";
	public const String P2 = "P2";
	public const String SEARCHING_FOR_HOSTS = "Searching for servers...";
		
	#endregion
	
	
	public const String BAR = "|";
	public const String L = "L";
	/// <summary>
	/// Two-argument pattern that pads each value to at least two digits: string.Format(TIME_FORMAT,
	/// 3, 7) gives "03:07", while a value of 125 prints all three digits.
	/// </summary>
	public const String TIME_FORMAT = "{0:00}:{1:00}";
	
	
	public const string SERVER_FULL = "Server full,\nMaximum 2 players allowed";
	public const string ABOUT_WIFI = "You can join a game using\nan iPad, or a Mac, or even\na PC. \n\nThe server should be created\non an iPad/iPhone/iPod touch\nand be on the same Local Area\nNetwork.";
	public const string BUY = "Buy";
	public const string UPGRADE = "Upgrade";
	/// <summary>
	/// Spaced dash separator, the same characters that open AUTOSAVE.
	/// </summary>
	public const string LINE = " - ";
	
	public const string GOAL = "Goal!";
	public const string AUTO_GOAL = "AutoGoal!";
	public const string KICK_HEAD = "Kick The Head!";
	public const string OUT = "Out!";
	public const string DRAW = "Draw!";
	public const string YOU_WIN = "You Win!";
	public const string YOU_LOSE = "You Lose!";
	public const string PLUS = "+";
	public const string BACK_SLASH = "/";
	public const string TOTAL_MONEY_EARNED = "Total Money Earned:";
	public const string AMPERSAND = "&";
	public const string COLON = ":";
	public const string MONEY = "Money";
	public const string CLIENT_NOT_READY = "Client Not Ready";
	public const string SERVER_PICKS_THE_LEVEL = "Server Picks The Level";
	public const string LIVES = "Lives";
	public const string ARCADE_MODE_HIGH_SCORES = "Arcade Mode\nHigh Scores";
	public const string MERCENARY_MODE_HIGH_SCORES = "Mercenary Mode\nHigh Scores";
	public const string SELECT_PLAYER_TWO = "Select Player Two Character";
	public const string DISCONNECTED = "disconnected";
	/// <summary>
	/// A custom numeric format for ToString rather than a composite pattern:
	/// 42.ToString(SCORE_FORMAT) gives "00042", and numbers above 99999 keep every digit.
	/// </summary>
	public const string SCORE_FORMAT = "00000";
	
	public const string SURVIVED_FOR = "Survived for: ";
	/// <summary>
	/// These two messages word a version mismatch; the first is phrased about the server, and the
	/// second addresses the local player.
	/// </summary>
	public const string SERVER_SHOULD_UPDATE_GAME_VERSION = "Server should update game";
	public const string CLIENT_SHOULD_UPDATE_GAME_VERSION = "You need to update the game";
}
