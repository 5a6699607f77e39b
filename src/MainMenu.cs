using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rcon;

/// <summary>
/// RequireComponent guarantees the AudioSource that the inherited audio property returns, which
/// every Utils.PlaySoundClip call in this class plays through.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MainMenu : MonoBehaviour
{
	public bool debugMouseMode = true;
	
	/// <summary>
	/// Sub-page of the main menu screen; UpdateTouch reads it only while menuState is MainMenu, to
	/// decide which extra buttons a tap may hit.
	/// </summary>
	public enum MainMenuMode
	{ 
		MultiplayerMode,
		NewLoadGame,
		WifiLobby,
		MainMenu
	}
	
	/// <summary>
	/// Numbering starts at 1, so Arcade is 1 through SurvivalWave 4; ProcessHostData casts a
	/// received integer straight to this type, so these values must match the numbers hosts
	/// announce.
	/// </summary>
	public enum GameMode
	{
		Arcade = 1,
		Mercenary,   	
		SurvivalClassic,
		SurvivalWave
	}
	
	/// <summary>
	/// Selects the scene and the PPS_Survival_Mode value written by LoadLevel; both gameplay
	/// entries load the GamePlay scene and differ only in that flag.
	/// </summary>
	public enum LevelToLoad
	{
		LevelSelectMenu,
		GamePlayCampaign,
		GamePlaySurvival
	}
	/// <summary>
	/// Top-level screen that UpdateTouch switches on; every tap is routed by the current value, and
	/// the BA_ coroutines and RPCs set the next one.
	/// </summary>
	public enum MenuState
	{
		MainMenu,
		ModeSelect,	
		CharacterSelect,
		DifficultySelect,		
		StorySlides,
		LoadMenu,
		OptionsMenu,
		CreditsMenu1,
		CreditsMenu2,	
		CreditsMenu3,
		GameInProgressOverWrite,
		SurvivalModeSelect,
		ServerFull,
		WaitingToConnect,
		ReadingAboutWifi
	};
	
	/// <summary>
	/// LoadLevel writes co-op flags for the first three values; no line in this class assigns
	/// Online to multiPlayerMode, since the Online button only opens an information panel.
	/// </summary>
	public enum MultiPlayerMode
	{
		SinglePlayer,
		SplitScreen,
		LocalWifi,
		Online
	}
	
	/// <summary>
	/// Length of the wait after each click animation, and of each half of the GrowSelectPlayerText
	/// pulse.
	/// </summary>
	private const float BUTTON_CLICKED_TIME = 0.3f;
	private const float HOST_LIST_REFRESH_RATE = 1f;
	private const string GAME_NAME = "GUERRILA BOBS test";
	private const bool FILTER_NAT_HOSTS = false;
	private const bool USE_NAT = false;
	private const int MAX_PLAYERS_PER_GAME = 2;
 
	/// <summary>
	/// With Utils.PlaystationPhone, each screen that opens moves currentColliderNode to its first
	/// control through ColliderNode.SetCurrentNodeColliderTo and usually sets escapeColliderNode to
	/// that screen's back or No node.
	/// </summary>
	private ColliderNode currentColliderNode;
 	private ColliderNode escapeColliderNode;
	// main menu
	private ColliderNode ArcadeMercenarySurvivalButtonNode;
	private ColliderNode ArcadeMercenaryBackButtonNode;
	private ColliderNode characterSelectBackButtonNode;
	private ColliderNode buttonConnectToIpAddressNode;
	private ColliderNode buttonManualConnectNode;
	private ColliderNode buttonShowServerInfoNode;
	// singleplayer
	private ColliderNode buttonNewGameNode;
	private ColliderNode buttonJoinGameNode;
	private ColliderNode buttonLoadGameNode;
	private ColliderNode buttonOptionsNode;
	private ColliderNode buttonAchievementsNode;
	// multiplayer
	private ColliderNode buttonSinglePlayerNode;
	private ColliderNode buttonMultiPlayerNode;
	private ColliderNode buttonOnlineNode;
	// single + multi
	private ColliderNode SurvivalButtonClassicNode;
	private ColliderNode SurvivalButtonWaveNode;
	private ColliderNode GameInProgressYesNode;
	private ColliderNode GameInProgressNoNode;
	// save slot zone
	private ColliderNode autosaveSlotStoryRectangleNode;
	private ColliderNode autosaveSlotSurvivalRectangleNode;
	private ColliderNode saveBackButtonNode;
	// options
	private ColliderNode boundsMusicNode;
	private ColliderNode boundsSfxNode;
	private ColliderNode boundsShowPadsNode;
	private ColliderNode boundsCreditsNode;
	private ColliderNode boundsOptionsBackNode;
	// character selection
	private ColliderNode characterSantaNode;
	private ColliderNode characterBobNode;
	private ColliderNode characterMiniGoreNode;
	private ColliderNode characterScottishNode;
	// difficulty selection
	private ColliderNode boundsHardNode;
	private ColliderNode boundsEasyNode;
	private ColliderNode boundsArcadeNode;
	private ColliderNode boundsMercenaryNode;
	private ColliderNode boundsDiffBackNode;
	// save slots thumbs
	private ColliderNode[] saveSlotRectangleNode;
	private ColliderNode[] saveGameOverwriteYesSlotNode;
	private ColliderNode[] saveGameOverwriteNoSlotNode;
	// wifi lobby controls
	private ColliderNode[] hostsListButtonCollidersNode;
	
	/// <summary>
	/// Used both to listen for host announcements when joining and to announce this device's game
	/// when hosting; LoadLevel stops it before a LocalWifi level loads.
	/// </summary>
	public LanBroadcastService lanBroadcastService;
	
    public Camera mainMenuCamera = null;
    public Transform[] tips;
    public TextMesh LoadingText = null;
    public AudioSource MusicPlayer = null;
    public GameObject MainMenuParent;
    public GameObject MainMenuBlackBackground;
	public GameObject MainMenuGroup;	
	public GameObject CreditsMenu1Group;	
	public GameObject CreditsMenu2Group;	
	public GameObject CreditsMenu3Group;	
	public GameObject DifficultySelectMenuGroup;
	public GameObject MainMenuNewLoadGameGroup;
	public GameObject MainMenuMultiplayerModeGroup;
	public GameObject ArcadeMercenarySelectGroup;
	public Collider ArcadeMercenarySurvivalButton;
	public Collider ArcadeMercenaryBackButton;
	public GameObject BubbleArcadeInfo;
	public GameObject BubbleMercenaryInfo;
    public GameObject OptionsMenuGroup;
    public GameObject BGCredits;
    public TextMesh textMeshAboutWifi = null; 
    public Collider characterSelectBackButton;      
    public Collider buttonConnectToIpAddress;
	public Collider buttonManualConnect;
	public Collider buttonShowServerInfo;
	// Main Menu Buttons
    public Collider buttonNewGame;
    public Collider buttonJoinGame;
    public Collider buttonLoadGame;
    public Collider buttonOptions;
    public Collider buttonCrystal;
    public Collider buttonLeaderboards;

	public Collider buttonSinglePlayer;
    public Collider buttonMultiPlayer;
	
    public Collider buttonSameDevice;
    public Collider buttonLocalWiFi;
    public Collider buttonOnline;

    /// <summary>
    /// Delay between successive button appear animations; ShowOptionsButtons uses half of it.
    /// </summary>
    public float buttonAppearTime = 0.1f;
    public Font normalIphoneFont = null;
    public Font iphone4Font = null;
    /// <summary>
    /// Read only by SetIPFieldBounds, to place the OnGUI IP text field over the menu's IP box.
    /// </summary>
    public BoxCollider textFieldIPBoundaries;
    public BoxCollider textFieldPortBoundaries;		
	public GUISkin guiSkinConnect;
	public GameObject localWifiLobbyGroup;
	public GameObject loadingScreen;
	
	public GameObject MainMenuButtonsGroup;
	public GameObject GameInProgressButtonsGroup;

	public GUITexture mouseCursor;
    public TextMesh checkFirewallText = null; // if it cannot connect after 10 seconds, the server should check the firewall, or tell whoever he's sharing the game with to check it
	public AudioClip soundClick;
	public AudioClip soundPop;
	public AudioClip soundClickBack;
	public AudioClip soundClickError;
	public AudioClip soundSlide;
	public AudioClip soundMenuSwitchButton;
	public GameObject particleSparks;
	// character select objects
	public GameObject CharacterSelectMenuGroup;
	public GameObject CharacterSelectGroup;
	public GameObject JohnGoreLockedImage;
	public TextMesh CharacterTextSanta;
	public TextMesh CharacterTextBob;
	public TextMesh CharacterTextScottish;
	public TextMesh CharacterTextJohn;
	public TextMesh CharacterTextJohnLocked;
	public TextMesh SelectPlayerOneTwoText;
	
	public GameObject SurvivalModeSelectGroup;
	public Collider SurvivalButtonClassic;
	public Collider SurvivalButtonWave;
	public Collider GameInProgressYes;
	public Collider GameInProgressNo;
	
	public MeshRenderer DifficultyEasyGradientMesh;
	public MeshRenderer DifficultyHardGradientMesh;
	
	/// <summary>
	/// Set in Awake when any autosave or numbered save exists. While false, the single-player and
	/// same-device choices skip the New/Load page, Load behaves like New Game, and the WiFi page
	/// shows no Load button.
	/// </summary>
	private bool showLoadMenu = false;
	
	public TextMesh autosaveSlotStoryText;
	public TextMesh autosaveSlotSurvivalText;
	public TextMesh[] saveSlotText;
	public TextMesh autosaveSlotStoryHeaderText;
	public TextMesh autosaveSlotSurvivalHeaderText;
	public TextMesh[] saveSlotHeaderText;
	
	public Collider autosaveSlotStoryRectangle;
	public Collider autosaveSlotSurvivalRectangle;
	public Collider[] saveSlotRectangle;
	
	public GameObject autosaveSlotStoryThumb;
	public GameObject autosaveSlotSurvivalThumb;
	public GameObject[] saveSlotThumb;
	
	public Collider saveBackButton;
	public Transform saveGameMenuGroup;
	public Transform saveGameOverwriteGroupBlack;
	public Transform[] saveGameOverwriteGroupSlot;
	
	public GameObject emptySlotSurvival;
	public GameObject emptySlotStory;
	public GameObject[] emptySlots;
	public Collider[] saveGameOverwriteYesSlot;
	public Collider[] saveGameOverwriteNoSlot;
	
	/// <summary>
	/// Index 0 is never used: slots are numbered 1 to 4, so a size of 5 lets slot n be read as
	/// saveSlotActive[n]. overwriteSlot[n] is true while slot n's overwrite confirmation is on
	/// screen.
	/// </summary>
	private bool[] saveSlotActive = new bool[5];
	private bool[] overwriteSlot = new bool[5];
	/// <summary>
	/// False while sound effects are off; a tap on the music button then only plays the error
	/// sound, so music cannot be switched on while SFX is off.
	/// </summary>
	bool musicButActive = true;
	
	/// <summary>
	/// Read from PP_JohnGoreUnlocked in Awake; while true, the Gore character cannot be picked and
	/// tapping it shows CharacterTextJohnLocked.
	/// </summary>
	private bool johnGoreLocked = true;
	/// <summary>
	/// Written as both PP_Health and PP_MaxHealth whichever difficulty is chosen.
	/// </summary>
	public float healthBob = 600;
	
		/// <summary>
		/// Keeps a second WaitUntilClientReceivesServerPlayerType from starting when connect is
		/// tapped again during the four-second wait.
		/// </summary>
		private bool waitingUntilClientReceivesServerPlayerType = false;
	
    /// <summary>
    /// While true, OnGUI draws the editable IP field; ShowManualConnectUI is the only code that
    /// changes it.
    /// </summary>
    private bool enteringManualIP = false;
    private Rect textFieldIPBounds;

	// options buttons
	private GameObject musicButton;
	private GameObject sfxButton;
	private GameObject showPadsButton;
	private GameObject tellFriendButton;
	private GameObject creditsButton;
	private GameObject optionsBackButton;
	
	/// <summary>
	/// multiPlayerMode is the mode the game is started with; menuNewLoadMode remembers which path
	/// (single player, same device or WiFi) opened the New/Load page, and the New and Load buttons
	/// copy it into multiPlayerMode.
	/// </summary>
	private MultiPlayerMode multiPlayerMode;
	private MultiPlayerMode menuNewLoadMode;
	private bool survivalInProgress;
	private bool gameInProgress;
	/// <summary>
	/// Set by DisconnectFromServerRPC before the host drops this client, so
	/// OnDisconnectedFromServer does not also show the lost-host message; cleared each time a host
	/// is joined from the list.
	/// </summary>
	private bool serverRequestedDisconnection;
	
	public Collider boundsMusic;
	public Collider boundsSfx;
	public Collider boundsShowPads;
	public Collider boundsTellFriend;
	public Collider boundsCredits;
	public Collider boundsOptionsBack;
	
	public Collider characterSanta;
	public Collider characterBob;
	public Collider characterMiniGore;
	public Collider characterScottish;
	
	public Collider boundsHard;
	public Collider boundsEasy;
	public Collider boundsArcade;
	public Collider boundsMercenary;
	public Collider boundsDiffBack;
	
	/// <summary>
	/// Starts at 0 while the first slide shows; each tap in StorySlides advances it, slides 1 to 3
	/// come from storyTextures, and the tap that takes it to 4 loads the level select.
	/// </summary>
	private int storySlideIndex;
	/// <summary>
	/// Read from PP_TimeLevel; above zero, ResumeGame goes straight back into gameplay instead of
	/// the level select.
	/// </summary>
	private float timeLevelInProgress;
	private float timeSurvivalLevelInProgress;
	
	/// <summary>
	/// Found under serverFullGroup by CacheReferencesWifiLocal; it shows either the full-host or
	/// the lost-connection message.
	/// </summary>
	private TextMesh textServerFullOrDisconnectedFromServer;
	public TextMesh textNetworkNotifications;
	public TextMesh textSearchingForServers;
	/// <summary>
	/// Defaults to MainMenu, the enum's first member, so UpdateTouch starts on the main menu
	/// buttons.
	/// </summary>
	private MenuState menuState;
	public GameObject serverFullGroup;
	
	private int hostCount;
	public Collider[] hostsListButtonColliders;
	private Transform[] hostListThumbTransforms;
	private TextMesh[] hostListHeaders;
	private TextMesh[] hostListStats;
	/// <summary>
	/// Cleared by CreateWifiServer and set by StartBroadCastingServerInfo once Unity reports the
	/// server is up; WaitForServerToInitialize spins on it.
	/// </summary>
	private bool serverInitialized;
	
	private GameMode gameInProgressClickMode = GameMode.Arcade;
	private MainMenuMode mainMenuMode = MainMenuMode.MainMenu;
	/// <summary>
	/// Mode this host announces, passed to Utils.ServerInfo when broadcasting starts.
	/// </summary>
	private GameMode serverCreatedGameMode = GameMode.Arcade;
	private bool musicOn = true;
	private bool showPads = true;
	/// <summary>
	/// Filled only when player one picks Bob in a campaign; the difficulty buttons show slide 0 and
	/// the StorySlides state the rest.
	/// </summary>
	private Texture[] storyTextures = new Texture[4];
	private GameMode characterSelectClickMode = GameMode.Arcade;
	/// <summary>
	/// CHARACTER_NOT_SET marks that no pick was made yet; in split screen it tells the first pick
	/// from the second, and ShowCharacterSelectMenu resets it.
	/// </summary>
	private int playerOneCharacter = Cnst.CHARACTER_NOT_SET;
	private int playerTwoCharacter = Cnst.CHARACTER_NOT_SET;
	/// <summary>
	/// On a client, the host's character, set by the host's prefs RPCs; it stays CHARACTER_NOT_SET
	/// until one arrives, which is what WaitUntilClientReceivesServerPlayerType waits for, and
	/// DisableServerPickedCharacter hides that character.
	/// </summary>
	private int serverPlayerType = Cnst.CHARACTER_NOT_SET;
	/// <summary>
	/// Replaced in CacheReferencesWifiLocal by the number of host slot colliders, so one slot
	/// exists per collider.
	/// </summary>
	private int maxHostsToDisplay = 3;
	/// <summary>
	/// Port this device hosts on and the port a manual IP connection uses; a host picked from the
	/// list is joined on the port it announced instead.
	/// </summary>
	public int listenPort = 25000;
	/// <summary>
	/// Seeded in Awake from PP_LastUsedIP, falling back to this device's own address, and saved
	/// back there after a manual connection succeeds.
	/// </summary>
	private string manualConnectionServerIP = string.Empty;
	
	/// <summary>
	/// Static, so a value set by one MainMenu is still seen by the next one created after a scene
	/// load; StartMenu and UpdateTouch consume it to show the disconnected screen.
	/// </summary>
	public static bool mustDisconnectFromServer = false;
	
	/// <summary>
	/// One entry per announcing host, matched by serverIP; the defaults stand until an announcement
	/// parses, and messageReceivedTime lets PollHostList drop hosts that stop announcing.
	/// </summary>
	class HostInfo
	{
		public string serverName = "manual connection";
		public string serverIP;		
		
		public DateTime messageReceivedTime;
		public string serverInfo;
		
		public string serverCharacter = Utils.CharacterName(Cnst.CHARACTER_BOB);
		public MainMenu.GameMode serverGameMode = GameMode.Arcade;
		public int maxLevelUnlocked;
		public string difficulty = "EASY";
		public int totalScoreOrMoney;
		public float timeSurvival = 0.001f;
		public int currentWave;
		public int serverPort;
		
		public int gameVersion = 13;
	}
	
	/// <summary>
	/// Shared by OnJoinedServer, which fills it, PollHostList, which draws and expires it, and
	/// LobbyUpdate, which connects from it; entry i is drawn in host slot i.
	/// </summary>
	private List<HostInfo> hostInfoMessagesReceived;		
	
	/// <summary>
	/// Kept in a field so the same delegate instance is handed to StartSearchBroadCasting on each
	/// visit to the lobby.
	/// </summary>
	private LanBroadcastService.delJoinServer delegateJoinServer;
	
	/// <summary>
	/// Host picked from the list, or null for a manual IP connection; OnConnectedToServer uses it
	/// to choose the name shown for the other device.
	/// </summary>
	private HostInfo serverConnectedTo = null;
	
#pragma warning disable 168	
    /// <summary>
    /// Every entry with this IP gets the new text and a fresh timestamp; an unknown IP gets a new
    /// entry. The timestamp is refreshed even when the text fails to parse, so such a host stays
    /// listed with its previous or default fields.
    /// </summary>
    void OnJoinedServer(string serverIP, string message)
    {
		bool foundIP = false;
        for (int i = 0; i < hostInfoMessagesReceived.Count; i++)
        {
			if(hostInfoMessagesReceived[i].serverIP.Equals(serverIP))
			{	
         		foundIP = true;
				hostInfoMessagesReceived[i].serverInfo = message;
				ProcessHostData(hostInfoMessagesReceived[i], message);
				hostInfoMessagesReceived[i].messageReceivedTime = System.DateTime.Now;
			}
        }
		
		if(!foundIP)
		{
			HostInfo newHostInfo = new HostInfo();
			newHostInfo.messageReceivedTime = System.DateTime.Now;
			newHostInfo.serverIP = serverIP;
			newHostInfo.serverInfo = message;
			ProcessHostData(newHostInfo, message);
			hostInfoMessagesReceived.Add(newHostInfo);
		}
    }
#pragma warning restore 168

	/// <summary>
	/// Hides the cursor, writes the co-op flags for multiPlayerMode, then loads the scene. Single
	/// player clears PP_Network_COOP, PP_Split_Screen and the co-op key, split screen sets
	/// PP_Split_Screen, LocalWifi sets PP_Network_COOP; survival and campaign keep separate
	/// PPS_COOP and PP_COOP keys, and only the one for the level being loaded is written.
	/// </summary>
	IEnumerator LoadLevel(LevelToLoad levelToLoad)
	{
		mouseCursor.gameObject.active = false;
		switch (multiPlayerMode)
		{
		case MultiPlayerMode.SinglePlayer:
			EPP.SetInt("PP_Network_COOP", 0);
			EPP.SetInt("PP_Split_Screen", 0);
			if(levelToLoad == LevelToLoad.GamePlaySurvival)
				EPP.SetInt("PPS_COOP", 0);
			else
				EPP.SetInt("PP_COOP", 0);
			break;
		case MultiPlayerMode.SplitScreen:
			EPP.SetInt("PP_Split_Screen", 1);
			if(levelToLoad == LevelToLoad.GamePlaySurvival)
				EPP.SetInt("PPS_COOP", 1);
			else
				EPP.SetInt("PP_COOP", 1);
			EPP.SetInt("PP_Network_COOP", 0);
			break;
		case MultiPlayerMode.LocalWifi:
			// The LAN service is stopped before the scene changes, and otherPlayerFinishedLoading
			// is cleared so that OtherPlayerStartedLevelRPC can set it again for the new level.
			lanBroadcastService.StopBroadCasting();
			EPP.SetInt("PP_Split_Screen", 0);
			LevelStatus.otherPlayerFinishedLoading = false;
			if(levelToLoad == LevelToLoad.GamePlaySurvival)
				EPP.SetInt("PPS_COOP", 1);
			else
				EPP.SetInt("PP_COOP", 1);
			EPP.SetInt("PP_Network_COOP", 1);
			break;
		}
		
		switch (levelToLoad)
		{
			case LevelToLoad.GamePlayCampaign:
				// The yield after ShowLoadingScreen gives the loading screen one frame to be drawn
				// before the level load is requested.
				ShowLoadingScreen();
				EPP.SetInt("PPS_Survival_Mode", 0); // campaign
				yield return null;
				Application.LoadLevel("GamePlay");
			break;			
			case LevelToLoad.GamePlaySurvival:
				ShowLoadingScreen();
				EPP.SetInt("PPS_Survival_Mode", 1); // survival
				yield return null;
				Application.LoadLevel("GamePlay");
			break;
			case LevelToLoad.LevelSelectMenu:
				EPP.SetInt("PPS_Survival_Mode", 0); // cleanup left survival, run campaign
				// don't turn on loading screen when both players selected create new and one of them missed credits
				if(menuState != MenuState.StorySlides)
					ShowLoadingScreen();
				Application.LoadLevel("LevelSelectMenu");
				yield return null;
				break;
		}
	}
	
#pragma warning disable 168
	/// <summary>
	/// Written to PP_Lives by the difficulty buttons: 5 lives on hard, 9 on easy.
	/// </summary>
	private int livesEasy = 9;
	private int livesHard = 5;
	
			/// <summary>
			/// Host entries whose last message is older than serverSlotTimeout seconds are dropped;
			/// PollHostList passes every intervalHostListRefresh seconds, so with 0.9 and 0.1 a
			/// silent host is removed on roughly the ninth pass.
			/// </summary>
			public float serverSlotTimeout = 0.9f;
        public float intervalHostListRefresh = 0.1f;
#pragma warning restore 168

    /// <summary>
    /// Order matters here: SetIPFieldBounds needs the camera, CacheReferencesWifiLocal must fill
    /// textServerFullOrDisconnectedFromServer before StartMenu writes to it, and the delegate and
    /// host list must exist before any lobby visit. Settings and save flags are read next, old save
    /// formats are migrated once, button colours are set, and StartMenu is started near the end.
    /// </summary>
    void Awake()
    {
		Screen.showCursor = false;
		// Sets buttonCrystal's label; that button quits the application in BA_MainMenu_Crystal.
		buttonCrystal.GetComponentInChildren<TextMesh>().text = "退出";
                				SetIPFieldBounds();
					manualConnectionServerIP = EPP.GetString("PP_LastUsedIP", Network.player.ipAddress);
				Network.SetSendingEnabled(Cnst.DEFAULT_NETWORK_GROUP, true);
				Network.maxConnections = 2;
					CacheReferencesWifiLocal();
				
				delegateJoinServer = new LanBroadcastService.delJoinServer(OnJoinedServer);
					hostInfoMessagesReceived = new List<HostInfo>();
				// Runs once, filling the text of the WiFi information panel.
				StartCoroutine(GetInfoAboutWifiFromSiteAndConstantlyCheckForWifi());
	
		Utils.SetScreenOrientation(false);
					
		// Any stored value other than 0 counts as unlocked.
		if(EPP.GetInt("PP_JohnGoreUnlocked", 0) == 0)	
		{
			johnGoreLocked = true;
		}
		else
		{
			johnGoreLocked = false;
		}
		
		// cache for buttons
		musicButton = boundsMusic.transform.GetChild(0).gameObject;
		sfxButton = boundsSfx.transform.GetChild(0).gameObject;
		showPadsButton = boundsShowPads.transform.GetChild(0).gameObject;
		tellFriendButton = boundsTellFriend.transform.GetChild(0).gameObject;
		creditsButton = boundsCredits.transform.GetChild(0).gameObject;
		optionsBackButton = boundsOptionsBack.transform.GetChild(0).gameObject;

		// Each setting counts as on when its key has never been written.
		musicOn = EPP.GetInt("PP_MusicOn", 1) == 1 ? true : false;
		Utils.sfxOn = EPP.GetInt("PP_SfxOn", 1) == 1 ? true : false;
		showPads = EPP.GetInt("PP_ShowPads", 1) == 1 ? true : false;

		// These flags decide showLoadMenu below and which resume taps the load menu accepts.
		survivalInProgress = EPP.GetInt("PPS_SurvivalInProgress", 0) == 1 ? true : false;
		gameInProgress = EPP.GetInt("PP_GameInProgress", 0) == 1 ? true : false;
		saveSlotActive[1] = EPP.GetInt("PP_SaveSlot1", 0) == 1 ? true : false;
		saveSlotActive[2] = EPP.GetInt("PP_SaveSlot2", 0) == 1 ? true : false;
		saveSlotActive[3] = EPP.GetInt("PP_SaveSlot3", 0) == 1 ? true : false;
		saveSlotActive[4] = EPP.GetInt("PP_SaveSlot4", 0) == 1 ? true : false;

		timeLevelInProgress = EPP.GetFloat("PP_TimeLevel", 0f);
		
		timeSurvivalLevelInProgress = EPP.GetFloat("PPS_TimeLevel", 0f);		
		
		if(survivalInProgress ||
			gameInProgress	 ||
			saveSlotActive[1]||
			saveSlotActive[2] ||
			saveSlotActive[3] ||
			saveSlotActive[4])			
		{
			showLoadMenu = true;			
		}

		// patch for old existing players, supports first and second version app store release game with old playerprefs
        if (UnityEngine.PlayerPrefs.GetInt("PP_FirstTimeLaunchedV11", 0) == 0)
        {
            // First of three one-time save migrations, run in order, each guarded by its own flag
            // that is set only after its step, so a step runs on the first launch that lacks the
            // flag and not again. The first two flags go through UnityEngine.PlayerPrefs directly,
            // the third through EPP.
            SaveManager.LoadOldPlayerPrefsV101toV12();
            UnityEngine.PlayerPrefs.SetInt("PP_FirstTimeLaunchedV11", 1);
        }
    if (UnityEngine.PlayerPrefs.GetInt("PP_FirstTimeLaunchedV12", 0) == 0)
        {
            SaveManager.LoadOldPlayerPrefsV11toV12();
            UnityEngine.PlayerPrefs.SetInt("PP_FirstTimeLaunchedV12", 1);
        }
		
		if(EPP.GetInt("PP_FirstTimeLaunchedV13", 0) == 0)
		{
			Utils.SocialNetworkDisplaySplashScreen();			
			SaveManager.LoadOldPlayerPrefsV12toV13();
			EPP.SetInt("PP_FirstTimeLaunchedV13",1);
		}

		// set sound on
		if(musicOn)
		{
			// Music starts only if a clip is assigned.
			if(MusicPlayer.clip != null)
				MusicPlayer.audio.Play();
			musicButton.renderer.material.SetColor("_Color", Color.green);
		}
		else
		{
			MusicPlayer.audio.Stop();
			musicButton.renderer.material.SetColor("_Color", Color.red);
		}
		
		// set SFX on
		if(Utils.sfxOn)
		{
			musicButActive = true;
			sfxButton.renderer.material.SetColor("_Color", Color.green);
		}
		else
		{
			// With SFX off the music button is also shown red and disabled through musicButActive,
			// whatever musicOn says.
			musicButton.renderer.material.SetColor("_Color", Color.red);
			musicButActive = false;
			sfxButton.renderer.material.SetColor("_Color", Color.red);
		}
	
		// set pads on
		if(showPads)
		{
			showPadsButton.renderer.material.SetColor("_Color", Color.green);
		}
		else
		{
			showPadsButton.renderer.material.SetColor("_Color", Color.red);
		}

		StartCoroutine(StartMenu());

		// Without saved games Load is never shown, so Join takes Load's place on the WiFi page and
		// no gap is left.
		if(!showLoadMenu)
			buttonJoinGame.transform.position = buttonLoadGame.transform.position;		
	}

	private void InitButtonKeysNavigation()
	{
	}
	
	/// <summary>
	/// Builds textFieldIPBounds, the screen rectangle for OnGUI's IP field, by projecting points of
	/// textFieldIPBoundaries through mainMenuCamera. Height is the screen distance between the
	/// collider's position and that position raised by size.y; width is the screen distance across
	/// size.x at that raised height.
	/// </summary>
	private void SetIPFieldBounds()
    {		
		Vector3 textFieldIPPosition = textFieldIPBoundaries.transform.position;
		
		Vector2 textStartPosition = mainMenuCamera.WorldToScreenPoint(textFieldIPPosition);
			
		textFieldIPPosition.y += textFieldIPBoundaries.size.y;
		
		Vector2 textEndPosition = mainMenuCamera.WorldToScreenPoint(textFieldIPPosition);
		int ipValueHeight = (int) Mathf.Abs(textEndPosition.y - textStartPosition.y);
		
		textStartPosition = mainMenuCamera.WorldToScreenPoint(textFieldIPPosition);		
		textFieldIPPosition.x += textFieldIPBoundaries.size.x;		
		textEndPosition = mainMenuCamera.WorldToScreenPoint(textFieldIPPosition);
		int ipValueWidth = (int) Mathf.Abs(textEndPosition.x - textStartPosition.x);
		
		textStartPosition = mainMenuCamera.WorldToScreenPoint(textFieldIPPosition);
		textFieldIPPosition.x += textFieldPortBoundaries.size.x;
		textEndPosition = mainMenuCamera.WorldToScreenPoint(textFieldIPPosition);		
		
		// gui bounds relative to ip text, but compensate for the reversed y axis in gui	
		textFieldIPPosition = textFieldIPBoundaries.transform.position;		
		textFieldIPPosition.x -= textFieldIPBoundaries.size.x / 2;
		textFieldIPPosition.y -= textFieldIPBoundaries.size.y / 2;
		textStartPosition = mainMenuCamera.WorldToScreenPoint(textFieldIPPosition);
		int boundX = (int) textStartPosition.x;
		// GUI rectangles measure y from the top, so the projected y is flipped: with Screen.height
		// 768 and a projected y of 500, boundY is 268.
		int boundY = Screen.height - (int) textStartPosition.y;
		
		textFieldIPBounds = new Rect(boundX, boundY, ipValueWidth, ipValueHeight);
    }
	
	/// <summary>
	/// When the previous session was dropped by the host, the disconnected screen opens first. Then
	/// the buttons appear and UpdateTouch runs forever; since each pass is awaited, one tap is
	/// handled at a time and a button's coroutine finishes before the next tap is read.
	/// </summary>
	IEnumerator StartMenu()
	{
		if(mustDisconnectFromServer)
		{
			mustDisconnectFromServer = false;
			textServerFullOrDisconnectedFromServer.text = "失去连接";
            serverFullGroup.SetActiveRecursively(true);
			menuState = MenuState.ServerFull;
			Utils.otherNetworkDeviceName = string.Empty;
		}		

		yield return StartCoroutine(ShowMainMenuButtons());
		
		while(true)
		{
			yield return StartCoroutine(UpdateTouch());
		}
	}
	
	/// <summary>
	/// Hides the four main buttons, then shows them one after another buttonAppearTime apart; with
	/// 0.1 the last, buttonCrystal, appears 0.3 s after the first. buttonLeaderboards is hidden
	/// only if assigned and is not shown again here.
	/// </summary>
	IEnumerator ShowMainMenuButtons()
	{
		if(Utils.PlaystationPhone)
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonSinglePlayerNode);
		
		mainMenuMode = MainMenuMode.MainMenu;
		buttonMultiPlayer.gameObject.SetActiveRecursively(false);
		buttonOptions.gameObject.SetActiveRecursively(false);
		buttonCrystal.gameObject.SetActiveRecursively(false);
		if(buttonLeaderboards)
			buttonLeaderboards.gameObject.SetActiveRecursively(false);


		buttonSinglePlayer.gameObject.SetActiveRecursively(true);
		buttonSinglePlayer.transform.GetChild(0).animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime);
		
		buttonMultiPlayer.gameObject.SetActiveRecursively(true);
		buttonMultiPlayer.transform.GetChild(0).animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime);

		buttonOptions.gameObject.SetActiveRecursively(true);
		buttonOptions.transform.GetChild(0).animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime);

		buttonCrystal.gameObject.SetActiveRecursively(true);
		buttonCrystal.transform.GetChild(0).animation.Play("appear");
		
		yield return null;
	}
	
	/// <summary>
	/// Sent by the client with RPCMode.All after its pick, so host and client both start the
	/// survival level.
	/// </summary>
	[RPC]
	void StartSurvivalLevelRPC()
	{
		StartCoroutine(LoadLevel(LevelToLoad.GamePlaySurvival));
	}
	
	/// <summary>
	/// Leaves only the selected character's label visible while the host waits for a player; the
	/// Gore case leaves the locked label as it was.
	/// </summary>
	void HideCharacterNames(int selectedCharacter)
	{
		switch (selectedCharacter)
		{
		case Cnst.CHARACTER_BOB:
			CharacterTextSanta.gameObject.active = false;
			CharacterTextJohn.gameObject.active = false;
			CharacterTextScottish.gameObject.active = false;
			CharacterTextJohnLocked.gameObject.active = false;
			break;
		case Cnst.CHARACTER_GORE:
			CharacterTextSanta.gameObject.active = false;
			CharacterTextScottish.gameObject.active = false;
			CharacterTextBob.gameObject.active = false;
			break;
		case Cnst.CHARACTER_SANTA:
			CharacterTextJohn.gameObject.active = false;
			CharacterTextScottish.gameObject.active = false;
			CharacterTextJohnLocked.gameObject.active = false;
			CharacterTextBob.gameObject.active = false;
			break;
		case Cnst.CHARACTER_SCOTSMAN:
			CharacterTextSanta.gameObject.active = false;
			CharacterTextJohnLocked.gameObject.active = false;
			CharacterTextJohn.gameObject.active = false;
			CharacterTextBob.gameObject.active = false;
			break;
		}
	}
	
	/// <summary>
	/// Runs once the character pick is complete. For Arcade and Mercenary, a network client goes
	/// straight to the level select and anyone else saves the picks and opens the difficulty
	/// screen. For survival the picks are saved, a WiFi host not yet running is created and
	/// awaited, then a host waits for a client, a client starts the level on both devices, and an
	/// offline game loads the level.
	/// </summary>
	IEnumerator CharacterSelectionCompleted()
	{
		switch (characterSelectClickMode)
		{
			case GameMode.Arcade:
			case GameMode.Mercenary:
				// A client takes its difficulty and progress from the host's RPCs, so it skips the
				// difficulty screen.
				if(Utils.IsNetworkGame && Network.isClient)
				{
					StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
				}
				else
				{
					EPP.SetInt("PP_Character", playerOneCharacter);
					if(multiPlayerMode == MultiPlayerMode.SplitScreen)
					   	EPP.SetInt("PP_Character_P2", playerTwoCharacter);
					
					menuState = MenuState.DifficultySelect;
						if(Utils.PlaystationPhone)
						{
							ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsEasyNode);
							escapeColliderNode = boundsDiffBackNode;
						}
					DifficultySelectMenuGroup.SetActiveRecursively(true);
					CharacterSelectMenuGroup.SetActiveRecursively(false);
				
					// Story slides are preloaded only for Bob, the only character whose new
					// campaign shows them.
					if(playerOneCharacter == Cnst.CHARACTER_BOB)
					{
						storyTextures[0] = (Texture) Resources.Load("Story1", typeof(Texture));
						storyTextures[1] = (Texture) Resources.Load("Story2", typeof(Texture));
						storyTextures[2] = (Texture) Resources.Load("Story3", typeof(Texture));
						storyTextures[3] = (Texture) Resources.Load("Story4", typeof(Texture));
					}
				}
				break;		
			case GameMode.SurvivalClassic:
			case GameMode.SurvivalWave:
				EPP.SetInt("PPS_Character", playerOneCharacter);
				if(multiPlayerMode == MultiPlayerMode.SplitScreen)
					EPP.SetInt("PPS_Character_P2", playerTwoCharacter);
			
				// wifi server not created yet, create it first
				if(multiPlayerMode == MultiPlayerMode.LocalWifi && Network.peerType == NetworkPeerType.Disconnected)
				{
					// set playerprefs for arcade or classic
					if(characterSelectClickMode == GameMode.SurvivalClassic)
						EPP.SetInt("PPS_Arcade", 0);
					else
						EPP.SetInt("PPS_Arcade", 1);					
					
					// PPS_Arcade was just set to 0 for classic and 1 for wave; ResumeSurvivalGame
					// reads it back the same way.
					EPP.SetInt("PPS_Survival_Mode", 1);					
					CreateWifiServer(characterSelectClickMode);										
					
					// wait for server to update lobby and start game
					yield return StartCoroutine(WaitForServerToInitialize());
				}				
				
				// tell server to start game
				if(Utils.IsNetworkGame)
				{
					// A host stays on this screen until a client joins and starts the level by
					// RPC; a client sends its survival character to the host before asking both
					// devices to start.
					if(Network.isServer)
					{						
						SelectPlayerOneTwoText.text = "等待玩家连接";						
						HideCharacterNames(playerOneCharacter);
						ShowServerIPInfo();
					}
					else
					{	
						Utils.SendPrefsFromClientToServer(this.networkView, Utils.PrefsMode.CharacterSurvival);	
						networkView.RPC ("StartSurvivalLevelRPC",RPCMode.All);
					}
					// Blocks here, reading input itself, until Back is pressed or a scene load
					// ends this object.
					yield return StartCoroutine(WaitForGameStart());
				}
				else
				{
					CharacterSelectMenuGroup.SetActiveRecursively(false);
					StartCoroutine(StartSurvivalLevel(characterSelectClickMode));
				}
				break;
		}
		
		boundsDiffBack.transform.GetChild(0).animation.Play("appear");
		yield return null;
	}	
	
	/// <summary>
	/// UpdateTouch is suspended while this runs, so this loop reads input on its own. Back is the
	/// only way out of the loop; the server-info button replaces its label with this device's IP
	/// address.
	/// </summary>
	IEnumerator WaitForGameStart()
	{
		while(true)
		{
			InputGUI.CheckForInputActivity(mainMenuCamera);
			if(InputGUI.inputActivity)
			{
				if(InputGUI.hitCollider == characterSelectBackButton)
				{
					yield return StartCoroutine(BA_CharacterSelect_Back());
					break;
				}
					
				if(InputGUI.hitCollider == buttonShowServerInfo)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(buttonShowServerInfo));
					buttonShowServerInfo.GetComponentInChildren<TextMesh>().text = "IP: " + Network.player.ipAddress;
				}
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Acts only for a client that did not leave by pressing Back and was not turned away as a
	/// second client. mustDisconnectFromServer makes the next UpdateTouch pass act as a tap, which
	/// in character select runs BA_CharacterSelect_Back and opens the server-full group showing
	/// this message.
	/// </summary>
	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if(Network.isClient && InputGUI.hitCollider != characterSelectBackButton && !serverRequestedDisconnection)
		{
			textServerFullOrDisconnectedFromServer.text = "主机失去连接";
			mustDisconnectFromServer = true;
			Utils.otherNetworkDeviceName = string.Empty;
		}
	}
	
	/// <summary>
	/// On the host, connections.Length of 1 or less means no client remains, so the waiting prompt
	/// returns and announcing restarts so that a new client can find this game.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		if(Network.connections.Length <= 1)
		{
			SelectPlayerOneTwoText.text = Utils.otherNetworkDeviceName + " disconnected";
			SelectPlayerOneTwoText.text +="\nWaiting for client to connect";
			Utils.otherNetworkDeviceName = string.Empty;
			ShowServerIPInfo();
			StartBroadCastingServerInfo();
		}
	}
	
	void ShowServerIPInfo()
	{
		if(Utils.IsNetworkGame && Network.isServer)
		{
			buttonShowServerInfo.gameObject.SetActiveRecursively(true);
			buttonShowServerInfo.transform.GetChild(0).animation.Play("appear");
		}
	}
	
	/// <summary>
	/// Only one client is kept: a further connection is sent DisconnectFromServerRPC. For the
	/// first, the host stops announcing, sends its prefs and waits for the client's device name.
	/// </summary>
	void OnPlayerConnected(NetworkPlayer player)
	{
		if(Network.connections.Length > 1)
		{
			//tell client game is full
			this.networkView.RPC ("DisconnectFromServerRPC",player);
		} else {
			lanBroadcastService.StopBroadCasting();
			Utils.SendPrefsFromServerToClient(this.networkView, Utils.PrefsMode.Survival); //send character selection from server to client
			StartCoroutine(WaitForClientDetails());
		}
	}
	
	/// <summary>
	/// Waits until SendDeviceNameRPC stores the client's name, then shows it in the prompt.
	/// </summary>
	IEnumerator WaitForClientDetails()
	{
		while(Utils.otherNetworkDeviceName.Equals(string.Empty))
		{
			yield return null;
		}
		buttonShowServerInfo.gameObject.SetActiveRecursively(false);
		SelectPlayerOneTwoText.gameObject.active = true;
		SelectPlayerOneTwoText.text = Utils.otherNetworkDeviceName + " connected";
		SelectPlayerOneTwoText.text +="\nWaiting For Client To Choose Character";
	}

	/// <summary>
	/// sfxButton is never hidden and only replays its appear animation; music, credits and back are
	/// shown half an interval apart, while showPadsButton and tellFriendButton stay hidden.
	/// </summary>
	IEnumerator ShowOptionsButtons()
	{
		if(Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsMusicNode);
			escapeColliderNode = boundsOptionsBackNode;
		}
		musicButton.SetActiveRecursively(false);
		optionsBackButton.SetActiveRecursively(false);
		showPadsButton.SetActiveRecursively(false);
		creditsButton.SetActiveRecursively(false);
		tellFriendButton.SetActiveRecursively(false);
		sfxButton.animation.Play("appear");
		yield return new WaitForSeconds(buttonAppearTime / 2);
		musicButton.SetActiveRecursively(true);
		musicButton.animation.Play("appear");	
		yield return new WaitForSeconds(buttonAppearTime / 2);
		creditsButton.SetActiveRecursively(true);
		creditsButton.animation.Play("appear");	
		yield return new WaitForSeconds(buttonAppearTime / 2);
		optionsBackButton.SetActiveRecursively(true);
		optionsBackButton.animation.Play("appear");		
		yield return null;
	}
	
	/// <summary>
	/// Utils.ShowSavedGames fills every slot's header, text and thumbnail; saveSlotActive is passed
	/// by reference.
	/// </summary>
	private void ShowLoadMenu()
	{
		if(Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, autosaveSlotStoryRectangleNode);
			escapeColliderNode = saveBackButtonNode;
		}
		Utils.ShowSavedGames(saveGameMenuGroup, emptySlotStory, timeLevelInProgress, autosaveSlotStoryHeaderText, autosaveSlotStoryText, autosaveSlotStoryThumb, 
										emptySlotSurvival, autosaveSlotSurvivalHeaderText, autosaveSlotSurvivalText, timeSurvivalLevelInProgress, autosaveSlotSurvivalThumb, 
										ref saveSlotActive, saveSlotHeaderText, saveSlotText, saveSlotThumb, emptySlots, saveGameOverwriteGroupSlot, saveGameOverwriteGroupBlack);
	}
	
    /// <summary>
    /// Loads the slot's values; for WiFi the host is started in the mode saved as PP_Arcade (0
    /// Arcade, 1 Mercenary) and awaited before the level select loads.
    /// </summary>
    IEnumerator LoadGamePrefs(int slot)
	{		
		SaveManager.LoadFromSlot(slot, multiPlayerMode == MultiPlayerMode.LocalWifi, multiPlayerMode == MultiPlayerMode.SplitScreen);
		
		if(multiPlayerMode == MultiPlayerMode.LocalWifi)
		{
			playerOneCharacter = EPP.GetInt("PP_Character", 0);
			
			if(EPP.GetInt("PP_Arcade", 0) == 0)
			{
	           CreateWifiServer(GameMode.Arcade);
				yield return StartCoroutine(WaitForServerToInitialize());
			}
			else
			{
				CreateWifiServer(GameMode.Mercenary);
				yield return StartCoroutine(WaitForServerToInitialize());
			}
        }	

		StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
		yield return null;
	}
		
	/// <summary>
	/// Hides every menu group and limits mainMenuCamera's culling mask to the loading screen layer.
	/// Random.Range with int arguments excludes the upper bound, so the tip index is 0 to 15.
	/// </summary>
	private void ShowLoadingScreen()
	{
		SelectPlayerOneTwoText.gameObject.active = false;
		JohnGoreLockedImage.gameObject.SetActiveRecursively(false);
		CharacterTextJohnLocked.gameObject.active = false;
		// turn on loading
		loadingScreen.gameObject.SetActiveRecursively(true);

		MainMenuGroup.gameObject.SetActiveRecursively(false);	
		
		saveGameMenuGroup.gameObject.SetActiveRecursively(false);	
		CharacterSelectGroup.gameObject.SetActiveRecursively(false);
		LoadingText.gameObject.active = true;
		mainMenuCamera.cullingMask = 1<<Cnst.LAYER_GUI_LOADING_SCREEN;
		int tipIndex = UnityEngine.Random.Range(0, 16);
        Utils.ShowTip(tips, tipIndex);		
	}
	
	/// <summary>
	/// Waits one frame after the caller hides the character menu, then loads survival.
	/// </summary>
	IEnumerator StartSurvivalLevel(GameMode survivalMode)
	{	
		yield return null;
		StartCoroutine(LoadLevel(LevelToLoad.GamePlaySurvival));
	}
	
	/// <summary>
	/// Destroys particleSparks first. On WiFi the host is restarted in the saved mode (PP_Arcade 1
	/// gives Mercenary) and awaited before the level select loads; otherwise the campaign resumes
	/// in gameplay when timeLevelInProgress is above zero, or at the level select.
	/// </summary>
	IEnumerator ResumeGame()
	{
		Destroy(particleSparks.gameObject);
				
		if(multiPlayerMode == MultiPlayerMode.LocalWifi)
		{
			playerOneCharacter = EPP.GetInt("PP_Character", 0);
			
			if(EPP.GetInt("PP_Arcade", 0) == 1)
			{
				CreateWifiServer(GameMode.Mercenary);
				yield return StartCoroutine(WaitForServerToInitialize());
			}
			else
			{
	            CreateWifiServer(GameMode.Arcade);
				yield return StartCoroutine(WaitForServerToInitialize());
			}
			StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
		}
		else
		if(timeLevelInProgress > 0)
		{
			saveGameMenuGroup.gameObject.SetActiveRecursively(false);		
			yield return null;
			StartCoroutine(LoadLevel(LevelToLoad.GamePlayCampaign));			
		}
		else
		{
			StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));			
		}
	}
	
	/// <summary>
	/// WiFi survival resumes through character selection with the saved character picked for the
	/// player, so CharacterSelectionCompleted creates the host and waits for a client; other modes
	/// hide the menu and load survival directly.
	/// </summary>
	IEnumerator ResumeSurvivalGame()
	{	
		if(menuNewLoadMode == MultiPlayerMode.LocalWifi)
		{
			saveGameMenuGroup.gameObject.SetActiveRecursively(false);
			saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);
			// hide other element
			ShowCharacterSelectMenu();
			int survivalChar = EPP.GetInt("PPS_Character", 0);
			TextMesh splitScreenPlayerNames = null;
			// An unknown saved character falls back to Bob's label.
			switch(survivalChar)
			{
				case Cnst.CHARACTER_BOB:
					splitScreenPlayerNames = CharacterTextBob;
					break;
				case Cnst.CHARACTER_GORE:
					splitScreenPlayerNames = CharacterTextJohn;
					break;
				case Cnst.CHARACTER_SCOTSMAN:	
					splitScreenPlayerNames = CharacterTextScottish;
					break;
				case Cnst.CHARACTER_SANTA:
					splitScreenPlayerNames = CharacterTextSanta;
					break;
				default:
					splitScreenPlayerNames = CharacterTextBob;
					break;
			}
			
			// PPS_Arcade 0 resumes as classic, any other value as wave.
			characterSelectClickMode = EPP.GetInt("PPS_Arcade", 0) == 0 ? GameMode.SurvivalClassic : GameMode.SurvivalWave;			
			yield return StartCoroutine(BA_CharacterSelected(survivalChar, splitScreenPlayerNames));
		}
		else
		{
			Destroy(particleSparks.gameObject);
			saveGameMenuGroup.gameObject.SetActiveRecursively(false);
			MainMenuParent.SetActiveRecursively(false);
			yield return null;	
			StartCoroutine(LoadLevel(LevelToLoad.GamePlaySurvival));
		}
	}
	
	/// <summary>
	/// Opens the character screen fresh: resets playerOneCharacter, rewrites the four labels and
	/// applies the Gore lock, then sets the prompt per mode: split screen asks for player one, a
	/// WiFi host waits for a player and offers its IP, a WiFi client shows the host's name. Last,
	/// the host's character is hidden so a client cannot pick it.
	/// </summary>
	private void ShowCharacterSelectMenu()
	{
		if(Utils.PlaystationPhone)
		{
			ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, characterBobNode);
			escapeColliderNode = characterSelectBackButtonNode;
		}
	
		buttonShowServerInfo.gameObject.SetActiveRecursively(false);
		menuState = MenuState.CharacterSelect;
		Utils.SocialNetworkRefreshAchievements();
		CharacterSelectGroup.SetActiveRecursively(true);
		CharacterTextSanta.text = "圣诞\n鲍勃";
		CharacterTextJohn.text = "约翰\n戈雅";
		CharacterTextScottish.text = "罗布\n麦邦";	
		CharacterTextBob.text = "游击队员\n鲍勃";	
		
		playerOneCharacter = Cnst.CHARACTER_NOT_SET;
		SelectPlayerOneTwoText.text = "选择玩家一个角色";
		
		if(johnGoreLocked)
		{
			JohnGoreLockedImage.SetActiveRecursively(true);
			characterMiniGore.gameObject.active = false;
			CharacterTextJohn.gameObject.active = false;
		}
		else
		{
			JohnGoreLockedImage.SetActiveRecursively(false);
			characterMiniGore.gameObject.active = true;
			CharacterTextJohn.gameObject.active = true;
			CharacterTextJohnLocked.gameObject.active = false;
		}

		if(multiPlayerMode == MultiPlayerMode.SplitScreen)
		{
			SelectPlayerOneTwoText.gameObject.active = true;
			SelectPlayerOneTwoText.text = "选择玩家一个角色";
			StartCoroutine(GrowSelectPlayerText());
		}
		else
		if(multiPlayerMode == MultiPlayerMode.LocalWifi)
		{			
			SelectPlayerOneTwoText.gameObject.active = true;
			if(Network.isServer)
			{				
				SelectPlayerOneTwoText.text = "等待玩家连接";				
				ShowServerIPInfo();
			}
			else
				if(Network.isClient)
			{
				ShowManualConnectUI(false, false);
				SelectPlayerOneTwoText.text = "Server: " + Utils.otherNetworkDeviceName;
				SelectPlayerOneTwoText.text +="\nChoose Character to Start";
			}
			StartCoroutine(GrowSelectPlayerText());				
		}

		DisableServerPickedCharacter();
	}
	
	/// <summary>
	/// serverPlayerType is set only by the host's prefs RPCs and reset on leaving, so offline and
	/// on a host this hides nothing.
	/// </summary>
	private void DisableServerPickedCharacter()
	{
		switch(serverPlayerType)
		{
			case Cnst.CHARACTER_BOB:
				characterBob.gameObject.SetActiveRecursively(false);
				CharacterTextBob.gameObject.SetActiveRecursively(false);
				break;			
			case Cnst.CHARACTER_GORE:			
				characterMiniGore.gameObject.SetActiveRecursively(false);
				CharacterTextJohn.gameObject.SetActiveRecursively(false);
				break;
			case Cnst.CHARACTER_SCOTSMAN:
				characterScottish.gameObject.SetActiveRecursively(false);
				CharacterTextScottish.gameObject.SetActiveRecursively(false);
				break;
			case Cnst.CHARACTER_SANTA:
				characterSanta.gameObject.SetActiveRecursively(false);
				CharacterTextSanta.gameObject.SetActiveRecursively(false);
				break;
			default:
				break;
			}
	}
	
	/// <summary>
	/// Pulses SelectPlayerOneTwoText: the Lerp weight timer/BUTTON_CLICKED_TIME falls from 1 to 0,
	/// so the scale moves from its start toward 1.2 times it in 0.3 s (1.0 toward 1.2), then the
	/// second loop returns from the scale reached to the start. All three axes are set from the x
	/// scale.
	/// </summary>
	IEnumerator GrowSelectPlayerText()
	{
		float initialLocalScale = SelectPlayerOneTwoText.transform.localScale.x;
		float finalLocalScale = initialLocalScale * 1.2f;
		float timerGrow = BUTTON_CLICKED_TIME;
		
		while (timerGrow > 0)
		{
			SelectPlayerOneTwoText.transform.localScale = Vector3.one * (Mathf.Lerp(finalLocalScale, initialLocalScale, timerGrow / BUTTON_CLICKED_TIME));
			timerGrow -= Time.deltaTime;
			yield return null;
		}
		
		finalLocalScale = SelectPlayerOneTwoText.transform.localScale.x;
		timerGrow = BUTTON_CLICKED_TIME;
		
		while (timerGrow > 0)
		{
			SelectPlayerOneTwoText.transform.localScale = Vector3.one * (Mathf.Lerp(initialLocalScale, finalLocalScale, timerGrow / BUTTON_CLICKED_TIME));
			timerGrow -= Time.deltaTime;
			yield return null;
		}
	}
	
		/// <summary>
		/// Copies the path that opened the New/Load page into multiPlayerMode and opens mode
		/// select.
		/// </summary>
		IEnumerator BA_SinglePlayer_NewGame()
	    {
                yield return StartCoroutine(PlayButtonClickedAnimation(buttonNewGame));
                multiPlayerMode = menuNewLoadMode;
                MainMenuParent.SetActiveRecursively(false);
                ShowArcadeMercenarySelectGroup();
		}
		
		private void ShowArcadeMercenarySelectGroup()
		{
				if(Utils.PlaystationPhone)
				{
					ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsArcadeNode);
					escapeColliderNode = ArcadeMercenaryBackButtonNode;
				}
		
			ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(true);
			menuState = MenuState.ModeSelect;
		}
		
		/// <summary>
		/// With no saved game, Load behaves like New Game; otherwise it opens the load menu.
		/// </summary>
		IEnumerator BA_SinglePlayer_LoadGame()
		{                             
				yield return StartCoroutine(PlayButtonClickedAnimation(buttonLoadGame));
				multiPlayerMode = menuNewLoadMode;                
				if(!showLoadMenu)
				{
					MainMenuParent.SetActiveRecursively(false);
		                  ShowArcadeMercenarySelectGroup();
				}
				else
				{
				menuState = MenuState.LoadMenu;
                MainMenuParent.SetActiveRecursively(false);
				ShowLoadMenu();	
				}
		}
		
		/// <summary>
		/// Opens the WiFi lobby: clears old hosts, listens for announcements through
		/// delegateJoinServer, forgets any earlier host choice and starts PollHostList, which runs
		/// until the lobby closes. multiPlayerMode becomes LocalWifi so a game started from here
		/// uses network co-op.
		/// </summary>
		IEnumerator BA_LocalWiFi_JoinGame()
		{
				if(Utils.PlaystationPhone)
				{
					ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonManualConnectNode);
				}
		
                yield return StartCoroutine(PlayButtonClickedAnimation(buttonJoinGame));
				MainMenuNewLoadGameGroup.SetActiveRecursively(false);
				mainMenuMode = MainMenuMode.WifiLobby;
				
				// start looking for broadcasts
				hostInfoMessagesReceived.Clear();
					lanBroadcastService.StartSearchBroadCasting(delegateJoinServer);
				serverConnectedTo = null;				
				
				// start polling for gui changes to network info
				StartCoroutine(PollHostList());
				
				if(Utils.PlaystationPhone)
				{
					// Links the main buttons' navigation neighbours to the first two host slots
					// while the lobby is open.
					buttonSinglePlayerNode.SetNeighbours(buttonAchievementsNode, buttonMultiPlayerNode, null, hostsListButtonCollidersNode[1]);
					buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, hostsListButtonCollidersNode[1]);
					buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, hostsListButtonCollidersNode[0]);
					buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonSinglePlayerNode, null, hostsListButtonCollidersNode[0]);
				}
				multiPlayerMode = MultiPlayerMode.LocalWifi;
		}
		
		/// <summary>
		/// Without saves this jumps straight to mode select; otherwise it shows New and then Load.
		/// Both cases leave multiPlayerMode as SplitScreen.
		/// </summary>
		IEnumerator BA_MultiPlayer_SameDevice()
		{
               yield return StartCoroutine(PlayButtonClickedAnimation(buttonSameDevice));
               if(!showLoadMenu)
				{
						MainMenuParent.SetActiveRecursively(false);
		                ShowArcadeMercenarySelectGroup();
				}
				else
				{
				MainMenuMultiplayerModeGroup.SetActiveRecursively(false);
                mainMenuMode = MainMenuMode.NewLoadGame;
                menuNewLoadMode = MultiPlayerMode.SplitScreen;
                MainMenuBlackBackground.active = true;
                buttonNewGame.gameObject.SetActiveRecursively(true);
                buttonNewGame.transform.GetChild(0).animation.Play("appear");
                yield return new WaitForSeconds(buttonAppearTime);
                buttonLoadGame.gameObject.SetActiveRecursively(true);
                buttonLoadGame.transform.GetChild(0).animation.Play("appear");
				}
                multiPlayerMode = MultiPlayerMode.SplitScreen;
		}
		
		/// <summary>
		/// When Utils.IsWifiAvailable is false this only shows a two-second message. Otherwise it
		/// shows New, then Load only when saves exist, then Join.
		/// </summary>
		IEnumerator BA_MultiPlayer_LocalWifi()
		{
                yield return StartCoroutine(PlayButtonClickedAnimation(buttonLocalWiFi));
				if(Utils.IsWifiAvailable)
				{
					MainMenuMultiplayerModeGroup.SetActiveRecursively(false);
	                mainMenuMode = MainMenuMode.NewLoadGame;
	                menuNewLoadMode = MultiPlayerMode.LocalWifi;
	                MainMenuBlackBackground.active = true;
	                buttonNewGame.gameObject.SetActiveRecursively(true);
	                buttonNewGame.transform.GetChild(0).animation.Play("appear");
	                yield return new WaitForSeconds(buttonAppearTime);
					if(showLoadMenu)
					{
		                buttonLoadGame.gameObject.SetActiveRecursively(true);
		                buttonLoadGame.transform.GetChild(0).animation.Play("appear");
		                yield return new WaitForSeconds(buttonAppearTime);
					}
	                buttonJoinGame.gameObject.SetActiveRecursively(true);
	                buttonJoinGame.transform.GetChild(0).animation.Play("appear");
	                multiPlayerMode = MultiPlayerMode.LocalWifi;
				}
				else
				{
                 	yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2, "No wifi available", false));
				}
		}
		
		/// <summary>
		/// Also read by PollHostList, which keeps the searching text hidden while a message is up.
		/// </summary>
		bool displayingNetworkMessage = false;
        /// <summary>
        /// One message at a time: a call made while another is visible returns at once and its text
        /// is dropped. A lobby message (inWiFiLobby true) ends as soon as the lobby closes, while
        /// others run their full time, since &amp;&amp; binds tighter than || in the loop
        /// condition.
        /// </summary>
        IEnumerator DisplayNetworkRelatedMessageFor(float aTimeAmount, string aMessage, bool inWiFiLobby)
		{
			// do not display more than one message at a time
			if(!displayingNetworkMessage)			
			{
				displayingNetworkMessage = true;
				textSearchingForServers.gameObject.active = false;
				textNetworkNotifications.gameObject.active = true;
				textNetworkNotifications.text = aMessage;
				float timerDisplay = aTimeAmount;
				while(timerDisplay > 0 && 
					(menuState == MenuState.MainMenu && 
					mainMenuMode == MainMenuMode.WifiLobby || 
					!inWiFiLobby))
				{
					timerDisplay -= Time.deltaTime;
					yield return null;
				}
				textNetworkNotifications.gameObject.active = false;
				displayingNetworkMessage = false;
			}
		}
		
		/// <summary>
		/// Plays the error sound and opens the WiFi information panel; the next tap anywhere closes
		/// it.
		/// </summary>
		IEnumerator BA_MultiPlayer_Online()
		{
               yield return StartCoroutine(PlayButtonClickedAnimation(buttonOnline, soundClickError));
			textMeshAboutWifi.transform.parent.gameObject.SetActiveRecursively(true);
			menuState = MenuState.ReadingAboutWifi;
		}
		
		/// <summary>
		/// Same shape as BA_MultiPlayer_SameDevice for single player; on Utils.PlaystationPhone it
		/// also focuses New and relinks the main buttons' neighbours to the New/Load page.
		/// </summary>
		IEnumerator BA_MainMenu_SinglePlayer()
		{		
			yield return StartCoroutine(PlayButtonClickedAnimation(buttonSinglePlayer));
			if(!showLoadMenu)
			{
					MainMenuParent.SetActiveRecursively(false);
			        ShowArcadeMercenarySelectGroup();
			}
			else
			{
			MainMenuMultiplayerModeGroup.SetActiveRecursively(false);
			MainMenuNewLoadGameGroup.SetActiveRecursively(false);
	                menuNewLoadMode = MultiPlayerMode.SinglePlayer;
	                mainMenuMode = MainMenuMode.NewLoadGame;
	                MainMenuBlackBackground.active = true;
	                buttonNewGame.gameObject.SetActiveRecursively(true);
					if(Utils.PlaystationPhone)
					{
						ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonNewGameNode);
					buttonSinglePlayerNode.SetNeighbours(buttonAchievementsNode, buttonMultiPlayerNode, null, buttonNewGameNode);
					buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, buttonLoadGameNode);
					buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, buttonJoinGameNode);
					buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonSinglePlayerNode, null, buttonOnlineNode);
					}
	                buttonNewGame.transform.GetChild(0).animation.Play("appear");
	                yield return new WaitForSeconds(buttonAppearTime);
	                buttonLoadGame.gameObject.SetActiveRecursively(true);
	                buttonLoadGame.transform.GetChild(0).animation.Play("appear");
			}
                multiPlayerMode = MultiPlayerMode.SinglePlayer;
		}
		
		/// <summary>
		/// Shows the three multiplayer choices one after another, buttonAppearTime apart.
		/// </summary>
		IEnumerator BA_MainMenu_MultiPlayer()
		{		
                yield return StartCoroutine(PlayButtonClickedAnimation(buttonMultiPlayer));
				MainMenuBlackBackground.active = true;
				MainMenuNewLoadGameGroup.SetActiveRecursively(false);
                MainMenuMultiplayerModeGroup.SetActiveRecursively(false);
                mainMenuMode = MainMenuMode.MultiplayerMode;
                buttonSameDevice.gameObject.SetActiveRecursively(true);
                buttonSameDevice.transform.GetChild(0).animation.Play("appear");
                yield return new WaitForSeconds(buttonAppearTime);
                buttonLocalWiFi.gameObject.SetActiveRecursively(true);
                buttonLocalWiFi.transform.GetChild(0).animation.Play("appear");
                yield return new WaitForSeconds(buttonAppearTime);
				buttonOnline.gameObject.SetActiveRecursively(true);
                buttonOnline.transform.GetChild(0).animation.Play("appear");
		}
		
		/// <summary>
		/// menuState becomes OptionsMenu only after the buttons finish appearing; UpdateTouch is
		/// waiting on this coroutine meanwhile, so no tap is read in between.
		/// </summary>
		IEnumerator BA_MainMenu_Options()
		{
			yield return StartCoroutine(PlayButtonClickedAnimation(buttonOptions));
            MainMenuParent.SetActiveRecursively(false);			
			OptionsMenuGroup.SetActiveRecursively(true);
			yield return StartCoroutine(ShowOptionsButtons());				
			menuState = MenuState.OptionsMenu;			
		}
		
		IEnumerator BA_MainMenu_Crystal()
		{
			yield return StartCoroutine(PlayButtonClickedAnimation(buttonCrystal));
			Application.Quit();
		}
	
		IEnumerator BA_MainMenu_Leaderboards()
		{
			yield return StartCoroutine(PlayButtonClickedAnimation(buttonLeaderboards));
			
			Utils.SocialNetworkShowLeaderboards();
		}
		
		/// <summary>
		/// From a network game, or after a forced disconnect, it closes the connection, clears
		/// serverPlayerType and returns to the main menu, then opens the server-full screen if the
		/// host dropped this device. Offline it returns to mode select.
		/// </summary>
		IEnumerator BA_CharacterSelect_Back()
		{
				Utils.PlaySoundClip(audio, soundClickBack);	
			// hide show check ip button
				buttonShowServerInfo.gameObject.SetActiveRecursively(false);
            if (Utils.IsNetworkGame || mustDisconnectFromServer)
            {
                MainMenuGroup.SetActiveRecursively(true);
				MainMenuButtonsGroup.SetActiveRecursively(true);
                CharacterSelectMenuGroup.SetActiveRecursively(false);
				JohnGoreLockedImage.SetActiveRecursively(false);
				
				menuState = MenuState.MainMenu;
					if(Utils.IsNetworkGame)
					{
						Utils.DisconnectFromServer();
							// stop broadcast
							lanBroadcastService.StopBroadCasting();
					}
				serverPlayerType = Cnst.CHARACTER_NOT_SET; // none selected
				
                yield return StartCoroutine(ShowMainMenuButtons());
				if(mustDisconnectFromServer)
				{
					mustDisconnectFromServer = false;
					menuState = MenuState.ServerFull;
					serverFullGroup.SetActiveRecursively(true);
					hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(false);
				}
            }
            else
            {
                CharacterSelectMenuGroup.SetActiveRecursively(false);	
				JohnGoreLockedImage.SetActiveRecursively(false);
				ShowArcadeMercenarySelectGroup();
            }			
		}		
		
		/// <summary>
		/// Split screen takes two picks: the first becomes player one and relabels that character,
		/// the same character again plays the error sound, and a different one becomes player two
		/// and completes after 0.5 s. Example: Bob, then Bob (error), then Santa gives P1 Bob and
		/// P2 Santa. Other modes take one pick; a network client also sends it to the host under
		/// the campaign or survival key.
		/// </summary>
		IEnumerator BA_CharacterSelected(int characterSelected, TextMesh splitScreenPlayerNames)
		{
			if(multiPlayerMode == MultiPlayerMode.SplitScreen)
			{
				// split screen mode, ask for second selection
				if(playerOneCharacter == Cnst.CHARACTER_NOT_SET) // first time selecting
				{
					Utils.PlaySoundClip(audio, soundClick);
					splitScreenPlayerNames.text = "玩家一";
					playerOneCharacter = characterSelected;
					SelectPlayerOneTwoText.text = "选择玩家的两个角色";
					yield return StartCoroutine(GrowSelectPlayerText());
				}
				else // second time selecting
				if(playerOneCharacter == characterSelected)
				{// cannot make same selection
					Utils.PlaySoundClip(audio, soundClickError);
				}
				else // make new selection
				{
					Utils.PlaySoundClip(audio, soundClick);
					playerTwoCharacter = characterSelected;
					splitScreenPlayerNames.text = "玩家二";
					SelectPlayerOneTwoText.gameObject.active = false;
					
					yield return new WaitForSeconds(0.5f);
					yield return StartCoroutine(CharacterSelectionCompleted());
				}
			}
			else
			{
				playerOneCharacter = characterSelected;

				if(Utils.IsNetworkGame && Network.isClient)
				{
					switch (characterSelectClickMode)
					{
						case GameMode.SurvivalClassic:							
						case GameMode.SurvivalWave:
							EPP.SetInt("PPS_Character", playerOneCharacter);
							Utils.SendPrefsFromClientToServer(this.networkView, Utils.PrefsMode.CharacterSurvival);	
							break;
						case GameMode.Arcade:
						case GameMode.Mercenary:
							EPP.SetInt("PP_Character", playerOneCharacter);
							Utils.SendPrefsFromClientToServer(this.networkView, Utils.PrefsMode.CharacterCampaign);	
							break;
					}
				}
				
				Utils.PlaySoundClip(audio, soundClick);
				yield return StartCoroutine(CharacterSelectionCompleted());
			}
			
		}		

        /// <summary>
        /// Closes mode select and both info bubbles and brings back the main menu buttons.
        /// </summary>
        IEnumerator BA_ModeSelect_Back()
		{
			Utils.PlaySoundClip(audio, soundClickBack);			
	      	ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(false);
			BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
			BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
            MainMenuGroup.SetActiveRecursively(true);
			MainMenuButtonsGroup.SetActiveRecursively(true);
			menuState = MenuState.MainMenu;
			yield return StartCoroutine(ShowMainMenuButtons());
		}
		
		/// <summary>
		/// Two taps confirm a mode: a tap on a mode whose bubble is hidden only shows that bubble
		/// and hides the other, and a tap on the mode whose bubble is showing chooses it. Example:
		/// Arcade shows its bubble, Mercenary switches bubbles, Mercenary again picks Mercenary.
		/// With a campaign in progress the choice goes to the overwrite prompt instead.
		/// </summary>
		IEnumerator BA_ModeSelected(bool aIsArcade, GameObject aBubble)
		{
			if(aBubble.active == false) // just show that mode
			{
			BubbleArcadeInfo.gameObject.SetActiveRecursively(aIsArcade);
			BubbleMercenaryInfo.gameObject.SetActiveRecursively(!aIsArcade);
			Utils.PlaySoundClip(audio, soundPop);
			}
			else 
				if(!gameInProgress) // user choice with no game in progress
			{
				Utils.PlaySoundClip(audio, soundSlide);
		      	
				EPP.SetInt("PP_Arcade", aIsArcade ? 0 : 1);

				ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(false);
				BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
				BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
				characterSelectClickMode = aIsArcade ? GameMode.Arcade : GameMode.Mercenary;
	           ShowCharacterSelectMenu();
			}
			else // user selects overwrite game
			{
					Utils.PlaySoundClip(audio, soundClick);
				gameInProgressClickMode = aIsArcade ? GameMode.Arcade : GameMode.Mercenary;
				menuState = MenuState.GameInProgressOverWrite;
				GameInProgressButtonsGroup.SetActiveRecursively(true);
					if(Utils.PlaystationPhone)
					{
						ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, GameInProgressYesNode);
						escapeColliderNode = GameInProgressNoNode;
					}
			}
			yield return null;
		}
		
		
		/// <summary>
		/// Survival has no bubble step. An existing survival run sends the tap to the overwrite
		/// prompt, recorded as SurvivalClassic; Yes there opens the classic and wave selector.
		/// </summary>
		IEnumerator BA_ModeSelect_Survival()
		{
				BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
				BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
			Utils.PlaySoundClip(audio, soundClick);
			if(!survivalInProgress) // user choice with no game in progress
			{ 
			menuState = MenuState.SurvivalModeSelect;
			SurvivalModeSelectGroup.SetActiveRecursively(true);
					if(Utils.PlaystationPhone)
					{
						ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, SurvivalButtonClassicNode);
						escapeColliderNode = ArcadeMercenaryBackButtonNode;
						ArcadeMercenaryBackButtonNode.SetNeighbours(SurvivalButtonClassicNode, null, null, SurvivalButtonClassicNode);
					}
			}
			else
			{// user selects overwrite game
			gameInProgressClickMode = GameMode.SurvivalClassic;
			menuState = MenuState.GameInProgressOverWrite;
			GameInProgressButtonsGroup.SetActiveRecursively(true);
					if(Utils.PlaystationPhone)
					{
						ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, GameInProgressYesNode);
						escapeColliderNode = GameInProgressNoNode;
					}
			}
			yield return null;
		}
	
	/// <summary>
	/// Writes a fresh survival run: full health, only weapon A, empty counters and the in-progress
	/// flag. Wave mode also resets the survival weapon list and starts at wave 1.
	/// </summary>
	void SetPrefsForSurvival(GameMode aGameMode)
	{
		EPP.SetFloat("PPS_Health", Cnst.SURVIVAL_MAX_HEALTH);
		EPP.SetInt("PPS_WeaponA", 1);
		EPP.SetInt("PPS_WeaponB", 0);
		EPP.SetInt("PPS_WeaponC", 0);
		if(multiPlayerMode == MultiPlayerMode.SplitScreen || multiPlayerMode == MultiPlayerMode.LocalWifi)
		{
			EPP.SetInt("PPS_WeaponA_P2", 1);
			EPP.SetInt("PPS_WeaponB_P2", 0);
			EPP.SetInt("PPS_WeaponC_P2", 0);
			EPP.SetInt("PPS_CurrentWeapon_P2", 1);
		}
		EPP.SetInt("PPS_CurrentWeapon", 1);
		// current enemy amount
		EPP.SetInt("PPS_SpawnEnemiesCurrent", 0);
		// current difficulty
		EPP.SetFloat("PPS_CurrentDifficulty", 0f);
		// need to reset score and health 
		EPP.SetInt("PPS_Score", 0);
		
		// survival in progress setting
		EPP.SetInt("PPS_SurvivalInProgress", 1);
		
		// setting current time survived to zero
		EPP.SetFloat("PPS_TimeLevel", 0.001f);
		
		// setting score multiplier to 1	
		EPP.SetInt("PP_ScoreMultiplierNew", 1);
		
		// wavemode
		if(aGameMode == MainMenu.GameMode.SurvivalClassic)
			EPP.SetInt("PPS_Arcade", 0);
		else
			if(aGameMode == MainMenu.GameMode.SurvivalWave)
		{
			EPP.SetInt("PPWS_Weapon1", 1);
			// Weapon 1 stays owned and weapons 2 to 24 are cleared, 23 keys in all.
			for(int i = 2; i < 25; i++)
			{
				EPP.SetInt("PPWS_Weapon" + i, 0);
			}
			EPP.SetInt("PPS_Arcade", 1);
			EPP.SetInt("PPS_CurrentWave", 1);
		}
		
		EPP.SetInt("PPS_Character", playerOneCharacter);
		if(multiPlayerMode == MultiPlayerMode.SplitScreen)
		{
		EPP.SetInt("PPS_Character_P2", playerTwoCharacter);
		}
	}
	
	/// <summary>
	/// ShowCharacterSelectMenu has just reset playerOneCharacter, so SetPrefsForSurvival stores
	/// CHARACTER_NOT_SET as PPS_Character here; the real picks are written later by
	/// CharacterSelectionCompleted.
	/// </summary>
	IEnumerator BA_SurvivalTypeChoosed(GameMode aGameMode)
	{
		Utils.PlaySoundClip(audio, soundClick);
		SurvivalModeSelectGroup.SetActiveRecursively(false);
      	ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(false);
		BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
		BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
		
		characterSelectClickMode = aGameMode;
		
		ShowCharacterSelectMenu();
		SetPrefsForSurvival(aGameMode);
		yield return new WaitForSeconds(0.5f);
	}
    
	/// <summary>
	/// serverInitialized is cleared first so WaitForServerToInitialize waits for this server's
	/// OnServerInitialized; InitializeSecurity is called before InitializeServer, which listens on
	/// listenPort without NAT.
	/// </summary>
	void CreateWifiServer(GameMode serverGameMode)
	{
		serverCreatedGameMode = serverGameMode;
		serverInitialized = false;
		Network.InitializeSecurity();
        Network.InitializeServer(32, listenPort, false);
	}
	
	/// <summary>
	/// Returns from the classic and wave selector to mode select, restoring the back node's links.
	/// </summary>
	IEnumerator BA_Survival_Back()
	{
		
				if(Utils.PlaystationPhone)
				{
					ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsArcadeNode);
					escapeColliderNode = ArcadeMercenaryBackButtonNode;
					ArcadeMercenaryBackButtonNode.SetNeighbours(boundsArcadeNode, null, null, ArcadeMercenarySurvivalButtonNode);
				}
		
		Utils.PlaySoundClip(audio, soundClickBack);
		menuState = MenuState.ModeSelect;
        SurvivalModeSelectGroup.SetActiveRecursively(false);			
		yield return null;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Kept in Update so it runs every frame, even while UpdateTouch waits on a button
		// coroutine.
		InputGUI.UpdateMouseCursorGUITexture(mouseCursor);
	}
	
	IEnumerator WaitForServerToInitialize()
	{
		while(!serverInitialized)
		{
			yield return null;	
		}
	}
	
	/// <summary>
	/// One pass of menu input: reads the current hit, routes it by menuState, then handles hovering
	/// and yields a frame. Button coroutines are awaited, so a pass lasts as long as the action it
	/// starts.
	/// </summary>
	IEnumerator UpdateTouch()
	{		
		Utils.SetScreenOrientation(true);
		InputGUI.CheckForInputActivity(mainMenuCamera);
		
		// had to handle messages from server network
		if(mustDisconnectFromServer)
		{		
			// A pending disconnect is handled as a tap, so the state's handler runs without input;
			// in character select it leads to BA_CharacterSelect_Back.
			InputGUI.inputActivity = true;
		}
		
		if(InputGUI.inputActivity)
		{			
			Collider c = InputGUI.hitCollider;
			switch (menuState)
    		{
			case MenuState.MainMenu:
				
				// Sub-page buttons are checked first and the four main buttons after, on every
				// sub-page.
				switch (mainMenuMode)
				{
					case MainMenuMode.NewLoadGame:
						if(buttonNewGame == c)
						{
							yield return StartCoroutine(BA_SinglePlayer_NewGame());                           
						}
						else if(buttonLoadGame == c)
						{
							yield return StartCoroutine(BA_SinglePlayer_LoadGame());
						}
						else
						if(buttonJoinGame == c)
						{
							yield return StartCoroutine(BA_LocalWiFi_JoinGame());
						}
						else
						if(buttonOnline == c)
						{
							yield return StartCoroutine(BA_MultiPlayer_Online());
						}
						break;
					case MainMenuMode.MultiplayerMode:
						if(buttonSameDevice == c)
						{
							yield return StartCoroutine(BA_MultiPlayer_SameDevice());                          						
						}
						else
						if(buttonLocalWiFi == c)
						{
							yield return StartCoroutine(BA_MultiPlayer_LocalWifi());                            
						}
						else
						if(buttonOnline == c)
						{
							yield return StartCoroutine(BA_MultiPlayer_Online());
						}
						break;
					// In the lobby, LobbyUpdate handles manual connect and host slot taps.
					case MainMenuMode.WifiLobby:
						
						yield return StartCoroutine(LobbyUpdate());
						
						break;
				}
				
      			if(buttonSinglePlayer == c)
				{
					yield return StartCoroutine(BA_MainMenu_SinglePlayer());                      
				}
				if(buttonMultiPlayer == c)
				{
					yield return StartCoroutine(BA_MainMenu_MultiPlayer());
				}
				else				
      			if(buttonOptions == c)
        		{
					yield return StartCoroutine(BA_MainMenu_Options());
				}
				else if(buttonCrystal == c)
				{
					yield return StartCoroutine(BA_MainMenu_Crystal());	
				}
				else if(buttonLeaderboards && buttonLeaderboards == c)
				{
					yield return StartCoroutine(BA_MainMenu_Leaderboards());
				}
      			
				break;
			case MenuState.OptionsMenu:
			  	if(boundsMusic == c)
        		{                    						
					// With SFX off musicButActive is false and the button only plays the error
					// sound.
					if(musicButActive)
					{					
						yield return StartCoroutine(PlayButtonClickedAnimation(boundsMusic));
						if(musicOn)
						{
							EPP.SetInt("PP_MusicOn", 0);
							musicOn = false;
							MusicPlayer.audio.Stop();
							musicButton.renderer.material.SetColor("_Color", Color.red);
						}
						else
						{
							EPP.SetInt("PP_MusicOn", 1);   
							musicOn = true;
							if(MusicPlayer.clip != null)
								MusicPlayer.audio.Play();
							musicButton.renderer.material.SetColor("_Color", Color.green);
						}
					}
					else
					{
						Utils.PlaySoundClip(audio, soundClickError);
					}
				}			
			    else if(boundsSfx == c)
				{                        
						yield return StartCoroutine(PlayButtonClickedAnimation(boundsSfx));
					// Turning SFX off also stops the music and locks the music button; turning it
					// on restores the button and resumes music only if musicOn is set.
					if(Utils.sfxOn)
					{
					EPP.SetInt("PP_SfxOn", 0);
						Utils.sfxOn = false;
						musicButton.renderer.material.SetColor("_Color", Color.red);
						musicButActive = false;
						MusicPlayer.audio.Stop();
						sfxButton.renderer.material.SetColor("_Color", Color.red);
					}
					else
					{
					EPP.SetInt("PP_SfxOn", 1);
						musicButActive = true;
						if(musicOn)
						{
							if(MusicPlayer.clip != null)
								MusicPlayer.audio.Play();
							musicButton.renderer.material.SetColor("_Color", Color.green);
						}
						else
						{
							musicButton.renderer.material.SetColor("_Color", Color.red);	
						}
						Utils.sfxOn = true;
						sfxButton.renderer.material.SetColor("_Color", Color.green);
					}
				}
				else if (boundsTellFriend == c)
				{
				yield return StartCoroutine(PlayButtonClickedAnimation(boundsTellFriend));
					// The tell-a-friend link opens only on the iPhone player.
					if(Application.platform == RuntimePlatform.IPhonePlayer)
					{
						Utils.GB_OpenURL(4);
					}
				}
				else if(boundsOptionsBack == c)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsOptionsBack, soundClickBack));
					menuState = MenuState.MainMenu;
                    MainMenuGroup.SetActiveRecursively(true);
					MainMenuButtonsGroup.SetActiveRecursively(true);
					OptionsMenuGroup.SetActiveRecursively(false);
					yield return StartCoroutine(ShowMainMenuButtons());
				}
				else if(boundsCredits == c)
                {
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsCredits));
					menuState = MenuState.CreditsMenu1;
					CreditsMenu1Group.SetActiveRecursively(true);
					OptionsMenuGroup.SetActiveRecursively(false);
					BGCredits.active = true;
				}
				
				break;  
			case MenuState.LoadMenu:
					// While a slot's overwrite prompt is open, only that prompt's Yes and No are
					// handled and other taps are swallowed, since the loop stops at the first open
					// slot. No restores all slot colliders to Cnst.LAYER_DEFAULT and closes the
					// prompt; Yes closes it and loads slot i.
					bool overwriteSlotFound = false;
				for(int i = 1; i <= 4 ; i++)
				{
					if(overwriteSlot[i])
					{
						if(saveGameOverwriteNoSlot[i] == c)
	                    {
								foreach(Collider collider in saveSlotRectangle)
								{
									collider.gameObject.layer = Cnst.LAYER_DEFAULT;
								}
						Utils.PlaySoundClip(audio, soundClickBack);
							yield return null;
							saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);
	                        saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
								if(Utils.PlaystationPhone)
								{
									ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, saveSlotRectangleNode[i]);
									escapeColliderNode = saveBackButtonNode;
								}
							overwriteSlot[i] = false;
						}
						else
							if(saveGameOverwriteYesSlot[i] == c)
						{
							Utils.PlaySoundClip(audio, soundClick);
							yield return null;
							overwriteSlot[i] = false;
							saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);
							saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
							StartCoroutine(LoadGamePrefs(i));
						}						
						overwriteSlotFound = true;
						break;
					}
				}
					
				if(!overwriteSlotFound)
				{
				
				// With no prompt open, Back closes the menu and clears every prompt; the autosave
				// rectangles resume the campaign or survival run only when one is in progress,
				// otherwise they play the error sound.
				if(saveBackButton == c)
				{
						Utils.PlaySoundClip(audio, soundClickBack);
					yield return null;
					saveGameMenuGroup.gameObject.SetActiveRecursively(false);
					saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);
					MainMenuButtonsGroup.SetActiveRecursively(true);
                    MainMenuGroup.SetActiveRecursively(true);
                    yield return StartCoroutine(ShowMainMenuButtons());
					for(int i = 1;i<=4;i++)
					{
						saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
						overwriteSlot[i] = false;
					}
					menuState = MenuState.MainMenu;
					}
				else
				if(autosaveSlotStoryRectangle == c) // resume this saved game						
				{							
					if(gameInProgress)
                    {
							Utils.PlaySoundClip(audio, soundClick);
						yield return null;
                        yield return StartCoroutine(ResumeGame());                        
                    }
					else
					{
							Utils.PlaySoundClip(audio, soundClickError);
						yield return null;						
					}
             	}
				else
				if(autosaveSlotSurvivalRectangle == c) // resume this saved game						
				{							
					if(survivalInProgress)
	                {
							Utils.PlaySoundClip(audio, soundClick);
						yield return null;
	                    yield return StartCoroutine(ResumeSurvivalGame());                        
	                }
					else
					{
							Utils.PlaySoundClip(audio, soundClickError);
						yield return null;						
					}
	         	}
				else
				{
					// A used slot loads at once, unless a campaign autosave exists, in which case
					// it first asks to overwrite; an empty slot plays the error sound. Slots 1 to
					// 4 are read, so these arrays need at least five entries.
					for (int i = 1 ; i <= 4 ; i++)
                 	{
												
						if(saveSlotRectangle[i] == c) // resume this saved game						
						{							
							if(saveSlotActive[i])
                         	{
									Utils.PlaySoundClip(audio, soundClick);								
								yield return null;
                             	if(gameInProgress)
								{
										// Layer 2 is Unity's built-in Ignore Raycast layer.
										saveSlotRectangle[i].gameObject.layer = 2; // disable collider						
									overwriteSlot[i] = true;
									saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(true);
									saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(true);
										if(Utils.PlaystationPhone)
										{
											ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, saveGameOverwriteYesSlotNode[i]);
											escapeColliderNode = saveGameOverwriteNoSlotNode[i];
										}
								}
								else
								{									
                                 	StartCoroutine(LoadGamePrefs(i));
								} 
							}
							else
							{								
									Utils.PlaySoundClip(audio, soundClickError);
								yield return null;
							}
						}
					}
				}	
				}
				break;
			case MenuState.CharacterSelect:
				// A pending disconnect also leaves character select.
				if(characterSelectBackButton == c || mustDisconnectFromServer)
				{
					yield return StartCoroutine(BA_CharacterSelect_Back());					
				}
				else if(characterBob   == c)
				{
					yield return StartCoroutine(BA_CharacterSelected(Cnst.CHARACTER_BOB, CharacterTextBob));
				}
				else if(characterSanta == c)
				{
					yield return StartCoroutine(BA_CharacterSelected(Cnst.CHARACTER_SANTA, CharacterTextSanta));
				}
				else if(characterMiniGore == c)
				{
					// A locked Gore plays the error sound and shows the locked label; the locked
					// image's own collider does the same.
					if(johnGoreLocked)
					{
							Utils.PlaySoundClip(audio, soundClickError);
						CharacterTextJohnLocked.gameObject.SetActiveRecursively(true);
					}
					else
					{
						yield return StartCoroutine(BA_CharacterSelected(Cnst.CHARACTER_GORE, CharacterTextJohn));
					}
				}
				else if(JohnGoreLockedImage.collider == c)
				{
					if(johnGoreLocked)
					{
							Utils.PlaySoundClip(audio, soundClickError);
						CharacterTextJohnLocked.gameObject.SetActiveRecursively(true);						
					}
				}
				else if(characterScottish == c)
				{
					yield return StartCoroutine(BA_CharacterSelected(Cnst.CHARACTER_SCOTSMAN, CharacterTextScottish));
				}
				break;
			case MenuState.ModeSelect:
				if(ArcadeMercenaryBackButton == c)
				{
                	yield return StartCoroutine(BA_ModeSelect_Back());                    
				}
				else
					if(ArcadeMercenarySurvivalButton == c)
				{
                	yield return StartCoroutine(BA_ModeSelect_Survival());                    
				}
				else if(boundsArcade == c)
                {			
					yield return StartCoroutine(BA_ModeSelected(true, BubbleArcadeInfo));
				}
				else if(boundsMercenary == c)
				{
					yield return StartCoroutine(BA_ModeSelected(false, BubbleMercenaryInfo));
				}
				break;
			// Hard writes Cnst.HARD and livesHard; any other tap in this state, not only
			// boundsEasy, takes the easy branch with livesEasy. Both reset the new game, clear
			// PP_GameInProgress and destroy particleSparks, then WiFi creates the host in
			// characterSelectClickMode and loads the level select once it is up, Bob starts the
			// story slides from storyTextures[0], and anyone else loads the level select.
			case MenuState.DifficultySelect:
				if(boundsDiffBack == c)
				{
					yield return StartCoroutine(PlayButtonClickedAnimation(boundsDiffBack, soundClickBack));
					DifficultySelectMenuGroup.SetActiveRecursively(false);                    
					ShowCharacterSelectMenu();
				}
				else if(boundsHard == c)
		    	{
					
					Utils.PlaySoundClip(audio, soundSlide);					
					EPP.SetInt("PP_Difficulty", Cnst.HARD);
					EPP.SetInt("PP_Lives", livesHard);
					EPP.SetFloat("PP_Health", healthBob);
                    EPP.SetFloat("PP_MaxHealth", healthBob);
					EPP.SetInt("PP_GameInProgress", 0);
					
					// arcade = 0, mercenary = 1
					SaveManager.ResetPrefsForNewGame(multiPlayerMode == MultiPlayerMode.LocalWifi, EPP.GetInt("PP_Arcade", 0) == 0, multiPlayerMode == MultiPlayerMode.SplitScreen);					
					
					DifficultySelectMenuGroup.SetActiveRecursively(false);		
					
					// destroy gore sparks game object, otherwise it will continue instantiating them everywhere
					Destroy(particleSparks.gameObject);
					
					if(multiPlayerMode == MultiPlayerMode.LocalWifi)
					{
					loadingScreen.gameObject.SetActiveRecursively(true);
					CreateWifiServer(characterSelectClickMode);                    
					yield return StartCoroutine(WaitForServerToInitialize());
					StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
					}
					else
					if(playerOneCharacter == Cnst.CHARACTER_BOB) // play story
                    {
                        if(storyTextures[0])
                            loadingScreen.renderer.material.mainTexture = storyTextures[0];
                        menuState = MenuState.StorySlides;
                        loadingScreen.gameObject.SetActiveRecursively(true);
                    }
                    else // start game
					{
					StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));						
					}
				}
				else	
				{
					Utils.PlaySoundClip(audio, soundSlide);
					EPP.SetInt("PP_Difficulty", Cnst.EASY);
					EPP.SetInt("PP_Lives", livesEasy);
					EPP.SetFloat("PP_Health", healthBob);
					EPP.SetFloat("PP_MaxHealth", healthBob);
					EPP.SetInt("PP_GameInProgress", 0);
					
					// arcade = 0, mercenary = 1
					SaveManager.ResetPrefsForNewGame(multiPlayerMode == MultiPlayerMode.LocalWifi, EPP.GetInt("PP_Arcade", 0) == 0, multiPlayerMode == MultiPlayerMode.SplitScreen);					
					
					DifficultySelectMenuGroup.SetActiveRecursively(false);			
					// destroy gore sparks game object, otherwise it will continue instantiating them everywhere
					Destroy(particleSparks.gameObject);
					
					if(multiPlayerMode == MultiPlayerMode.LocalWifi)
					{
						loadingScreen.gameObject.SetActiveRecursively(true);
						CreateWifiServer(characterSelectClickMode);
                   		yield return StartCoroutine(WaitForServerToInitialize());
						StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
					}
					else 
					if(playerOneCharacter == Cnst.CHARACTER_BOB) // play story
                    {
                        if(storyTextures[0])
                            loadingScreen.renderer.material.mainTexture = storyTextures[0];
						else
						{
							Debug.LogError("story textures not set right");	
						}
                        menuState = MenuState.StorySlides;
                        loadingScreen.gameObject.SetActiveRecursively(true);
                    }
                    else // start game
					{
					StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
					}					
				}
				break;
			// Every tap advances a slide: taps 1 to 3 show storyTextures[1] to [3], and the
			// fourth, with storySlideIndex at 4, loads the level select.
			case MenuState.StorySlides:
				Utils.PlaySoundClip(audio, soundSlide);
				storySlideIndex++;
				if(storySlideIndex > 3)
				{
					yield return null;
					StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
				}						
				else
					if(storyTextures[storySlideIndex])
					loadingScreen.renderer.material.mainTexture = storyTextures[storySlideIndex];
				else
					{
					Debug.LogError("story textures not set right");	
						}
				break;
			// Any tap dismisses the server-full or disconnected screen.
			case MenuState.ServerFull:
				menuState = MenuState.MainMenu;
				serverFullGroup.SetActiveRecursively(false);
				MainMenuBlackBackground.active = false;
				break;
			case MenuState.SurvivalModeSelect:
				if(SurvivalButtonClassic == c)
				{
					yield return StartCoroutine(BA_SurvivalTypeChoosed(GameMode.SurvivalClassic));
				}				
				else if(SurvivalButtonWave == c)
				{
					yield return StartCoroutine(BA_SurvivalTypeChoosed(GameMode.SurvivalWave));
				}				
				else if(ArcadeMercenaryBackButton == c)
				{
					yield return StartCoroutine(BA_Survival_Back());
				}
				break;
			// Yes restarts the chosen mode: Arcade or Mercenary writes PP_Arcade and opens
			// character select, and survival opens the classic and wave selector. No returns to
			// mode select and leaves the saved run in place.
			case MenuState.GameInProgressOverWrite:
				if(GameInProgressYes ==  c)
				{
						Utils.PlaySoundClip(audio, soundClick);
						
						switch(gameInProgressClickMode)
						{
							case GameMode.Arcade:
								EPP.SetInt("PP_Arcade", 0);
								ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(false);
								BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
								BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
								characterSelectClickMode = GameMode.Arcade;
					           	ShowCharacterSelectMenu();
								break;
							case GameMode.Mercenary:
								EPP.SetInt("PP_Arcade", 1);
								ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(false);
								BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
								BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
								characterSelectClickMode = GameMode.Mercenary;
					           	ShowCharacterSelectMenu();
							break;
							case GameMode.SurvivalClassic:
							case GameMode.SurvivalWave:
							menuState = MenuState.SurvivalModeSelect;
								if(Utils.PlaystationPhone)
								{
									ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, SurvivalButtonClassicNode);
									ArcadeMercenaryBackButtonNode.SetNeighbours(SurvivalButtonClassicNode, null, null, SurvivalButtonClassicNode);
									escapeColliderNode = ArcadeMercenaryBackButtonNode;
								}
							SurvivalModeSelectGroup.SetActiveRecursively(true);
							break;
						}
						GameInProgressButtonsGroup.SetActiveRecursively(false);
				}
				else
				if(GameInProgressNo == c)
				{
					if(Utils.PlaystationPhone)
					{
						ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsArcadeNode);
						escapeColliderNode = ArcadeMercenaryBackButtonNode;
					}
						Utils.PlaySoundClip(audio, soundClick);
					menuState = MenuState.ModeSelect;
					GameInProgressButtonsGroup.SetActiveRecursively(false);
				}
				break;
			// Credits advance one page per tap, and the third tap returns to options.
			case MenuState.CreditsMenu1:
					Utils.PlaySoundClip(audio, soundClick);
				CreditsMenu1Group.SetActiveRecursively(false);
				CreditsMenu2Group.SetActiveRecursively(true);
				menuState = MenuState.CreditsMenu2;
				break;
			case MenuState.CreditsMenu2:
					Utils.PlaySoundClip(audio, soundClick);
				CreditsMenu2Group.SetActiveRecursively(false);
				CreditsMenu3Group.SetActiveRecursively(true);
				menuState = MenuState.CreditsMenu3;
				break;
			case MenuState.CreditsMenu3:
					Utils.PlaySoundClip(audio, soundClickBack);
				CreditsMenu3Group.SetActiveRecursively(false);
				OptionsMenuGroup.SetActiveRecursively(true);
				StartCoroutine(ShowOptionsButtons());
				BGCredits.active = false;
				menuState = MenuState.OptionsMenu;
				break;
			case MenuState.ReadingAboutWifi:
				textMeshAboutWifi.transform.parent.gameObject.SetActiveRecursively(false);
				menuState = MenuState.MainMenu;
				break;
			}
		}
		
		// Hover handling runs on every pass, after any tap has been processed.
		InputGUI.HandleMouseHoveringEvents(mainMenuCamera, this);
		yield return null;
	}
	
		/// <summary>
		/// Plays the click sound and the button child's clicked animation if it has one, then waits
		/// BUTTON_CLICKED_TIME so the animation shows before the caller switches screens.
		/// </summary>
		IEnumerator PlayButtonClickedAnimation (Collider button)
		{
                Utils.PlaySoundClip(audio, soundClick);
                Animation animToPlay = button.transform.GetChild(0).animation;
		
				if(animToPlay)
					animToPlay.Play("clicked");
				yield return new WaitForSeconds(BUTTON_CLICKED_TIME);
		}
		
		/// <summary>
		/// Same, with a chosen sound; this overload expects the button's first child to have an
		/// Animation.
		/// </summary>
		IEnumerator PlayButtonClickedAnimation (Collider button, AudioClip soundToPlay)
		{
                Utils.PlaySoundClip(audio, soundToPlay);
                Animation animToPlay = button.transform.GetChild(0).animation;
		
				animToPlay.Play("clicked");
				yield return new WaitForSeconds(BUTTON_CLICKED_TIME);
		}
		
		/// <summary>
		/// The IP field exists only while manual entry is on in the WiFi lobby; the limit of 15
		/// characters fits a dotted IPv4 address such as 255.255.255.255.
		/// </summary>
		void OnGUI()
		{
			if(enteringManualIP && menuState == MenuState.MainMenu && mainMenuMode == MainMenuMode.WifiLobby)
			{
	            GUI.skin = guiSkinConnect;
	            manualConnectionServerIP = GUI.TextField(textFieldIPBounds, manualConnectionServerIP, 15);
			}
		}
		
		void ProcessHostData(HostInfo hostInfo, string inputString)
		{
			#region parse string with data
		    // Announcements are split on '~' in the order Utils.ServerInfo writes them:
		    // name, character, game mode, difficulty, highest level, score or money, survival
		    // time, wave, port and game version. If there are fewer than ten fields, or any number
		    // fails to parse, hostInfo is left unchanged, so a new entry keeps the HostInfo
		    // defaults. Example: "Pad~6~2~1~3~4500~0~1~25000~14" gives character 6, Mercenary,
		    // HARD, level 3, 4500, wave 1, port 25000 and version 14.
		    string[] split = inputString.Split(new char[]{'~'});
			if(split.Length > 9)
			{
				int character, gameMode, difficulty, maxLevelUnlocked, totalScoreOrMoney, currentWave, serverPort, gameVersion;
				float timeSurvival;
				if(int.TryParse(split[1], out character) &&
					int.TryParse(split[2], out gameMode) &&
					int.TryParse(split[3], out difficulty) &&
					int.TryParse(split[4], out maxLevelUnlocked) &&
					int.TryParse(split[5], out totalScoreOrMoney) &&
					float.TryParse(split[6], out timeSurvival) &&
					int.TryParse(split[7], out currentWave) &&
					int.TryParse(split[8], out serverPort) &&
					int.TryParse(split[9], out gameVersion))
				{
					// Fields after the tenth are ignored.
					hostInfo.serverName = split[0];
					hostInfo.serverCharacter = Utils.CharacterName(character);

					// The cast is unchecked: a value outside 1 to 4 yields a GameMode with no
					// named member, for which ProcessHostListSlots writes no stats or thumbnail.
					hostInfo.serverGameMode = (GameMode) gameMode;

					// Any difficulty other than Cnst.EASY is shown as HARD.
					hostInfo.difficulty = difficulty == Cnst.EASY ? "EASY" : "HARD";

					hostInfo.maxLevelUnlocked = maxLevelUnlocked;

					hostInfo.totalScoreOrMoney = totalScoreOrMoney;

					hostInfo.timeSurvival = timeSurvival;

					hostInfo.currentWave = currentWave;

					hostInfo.serverPort = serverPort;

					hostInfo.gameVersion = gameVersion;
				}
			}
			#endregion	
		}
		
		/// <summary>
		/// Draws host i in slot i: the header is the host's name and the stats depend on its mode.
		/// Survival times are cut to whole seconds and split into minutes and seconds, so 125.7 s
		/// shows 02:05. Campaign thumbnails load Thumb_L plus the highest level; survival uses
		/// Thumb_L9.
		/// </summary>
		void ProcessHostListSlots(int i, string inputString)
		{	
			hostListHeaders[i].text = hostInfoMessagesReceived[i].serverName;
			switch(hostInfoMessagesReceived[i].serverGameMode)
			{
			case GameMode.Arcade:
				hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
				hostListStats[i].text +="\nArcade L" + hostInfoMessagesReceived[i].maxLevelUnlocked + " | " + hostInfoMessagesReceived[i].difficulty + " |";
				hostListStats[i].text +="\n"+ hostInfoMessagesReceived[i].totalScoreOrMoney;
				hostListThumbTransforms[i].renderer.material.mainTexture = (Texture) Resources.Load("Thumb_L" + hostInfoMessagesReceived[i].maxLevelUnlocked, typeof(Texture));				
				break;
			case GameMode.Mercenary:
				hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
				hostListStats[i].text +="\nMercenary L" + hostInfoMessagesReceived[i].maxLevelUnlocked + " | " + hostInfoMessagesReceived[i].difficulty + " |";
				hostListStats[i].text +="\n$"+ hostInfoMessagesReceived[i].totalScoreOrMoney;
				hostListThumbTransforms[i].renderer.material.mainTexture = (Texture) Resources.Load("Thumb_L" + hostInfoMessagesReceived[i].maxLevelUnlocked, typeof(Texture));				
				break;
			case GameMode.SurvivalClassic:
				hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
				hostListStats[i].text +="\nClassic Survival  | " + string.Format("{0:00}:{1:00}\n", ((int)hostInfoMessagesReceived[i].timeSurvival / 60), ((int)hostInfoMessagesReceived[i].timeSurvival % 60));
				hostListStats[i].text +="score: "+ hostInfoMessagesReceived[i].totalScoreOrMoney;
				hostListThumbTransforms[i].renderer.material.mainTexture = (Texture) Resources.Load("Thumb_L9", typeof(Texture));				
				break;
			case GameMode.SurvivalWave:
				hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
				hostListStats[i].text +="\nWave Attack | " + string.Format("{0:00}:{1:00}\n", ((int)hostInfoMessagesReceived[i].timeSurvival / 60), ((int)hostInfoMessagesReceived[i].timeSurvival % 60));
				hostListStats[i].text +="Wave "+ hostInfoMessagesReceived[i].currentWave +" | Money: $"+ hostInfoMessagesReceived[i].totalScoreOrMoney;
				hostListThumbTransforms[i].renderer.material.mainTexture = (Texture) Resources.Load("Thumb_L9", typeof(Texture));				
				break;
			}		
			hostsListButtonColliders[i].gameObject.SetActiveRecursively(true);
		}
		
		/// <summary>
		/// Three states: everything hidden (showUI false), the Manual Connect button (true, false),
		/// or the IP field with its connect button (true, true).
		/// </summary>
		void ShowManualConnectUI(bool showUI, bool showIPFields)
		{
		
			if(showUI)
			{
				if(showIPFields)
				{
					enteringManualIP = true;
					buttonConnectToIpAddress.gameObject.SetActiveRecursively(true);
					buttonManualConnect.gameObject.SetActiveRecursively(false);
				}
				else
				{
					enteringManualIP = false;
					buttonConnectToIpAddress.gameObject.SetActiveRecursively(false);
					buttonManualConnect.gameObject.SetActiveRecursively(true);
					buttonManualConnect.transform.GetChild(0).animation.Play("appear");
				}
			}
			else
			{
				enteringManualIP = false;
				buttonConnectToIpAddress.gameObject.SetActiveRecursively(false);
				buttonManualConnect.gameObject.SetActiveRecursively(false);
			}
		}
		
		/// <summary>
		/// Runs while the WiFi lobby is open. Each pass shows the searching text when no host is
		/// known, otherwise hides slots past the host count and redraws up to maxHostsToDisplay
		/// hosts, then removes hosts whose last message is older than serverSlotTimeout. On leaving
		/// the lobby it hides the lobby UI, forgets all hosts and stops the LAN search.
		/// </summary>
		IEnumerator PollHostList()
		{
				ShowManualConnectUI(true, false);
			while(menuState == MenuState.MainMenu && mainMenuMode == MainMenuMode.WifiLobby)
			{
				bool bLoopedAll = false;
				if(hostInfoMessagesReceived.Count == 0)
				{
				textSearchingForServers.text = "搜索主机";
					hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(false);
					if(!displayingNetworkMessage)
					{
						textSearchingForServers.gameObject.active = true;
				}
				}
				else
				{
					for(int i = hostInfoMessagesReceived.Count; i < maxHostsToDisplay; i++)
					{
						hostsListButtonColliders[i].gameObject.SetActiveRecursively(false); // deactivate other boxes
					}
					
					for(int i = 0; i < hostInfoMessagesReceived.Count && i < maxHostsToDisplay; i++)
					{						
							ProcessHostListSlots(i, hostInfoMessagesReceived[i].serverInfo);
					}	
					textSearchingForServers.gameObject.active = false;
				}
				
				// find out broken hosts and remove them
				while(!bLoopedAll && hostInfoMessagesReceived.Count > 0)	
				{
					// Removing from a List inside foreach would break the enumeration, so each
					// removal breaks out and the scan restarts; bLoopedAll is set when a scan
					// reaches the last entry without removing. Example: A fresh, B stale, C fresh:
					// the first scan removes B, the second reaches C and ends.
					foreach(HostInfo hostMessage in hostInfoMessagesReceived)
					{
						System.DateTime timeNow = System.DateTime.Now;
						System.TimeSpan duration = timeNow - hostMessage.messageReceivedTime;
						if(duration.TotalSeconds > serverSlotTimeout)
						{						
							hostInfoMessagesReceived.Remove(hostMessage);
							break;
						}
						
						if(hostInfoMessagesReceived[hostInfoMessagesReceived.Count - 1].Equals(hostMessage))
						{
							bLoopedAll = true;
						}
					}
				}
				
				yield return new WaitForSeconds(intervalHostListRefresh);
			}
			Debug.Log ("stopped polling host list");	
			ShowManualConnectUI(false, false);
			hostInfoMessagesReceived.Clear();
			lanBroadcastService.StopBroadCasting();
			hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(false);
			textSearchingForServers.gameObject.active = false;
		}
		
		/// <summary>
		/// A list host is named by its announced name; a manual connection uses the typed IP and
		/// saves it as PP_LastUsedIP. Either way this device's name is then sent over.
		/// </summary>
		void OnConnectedToServer()
		{
			if(serverConnectedTo != null)
			{
				Utils.otherNetworkDeviceName = serverConnectedTo.serverName;
			}
			else
			{
				Utils.otherNetworkDeviceName = manualConnectionServerIP;
					EPP.SetString("PP_LastUsedIP", manualConnectionServerIP);
			}
			Utils.SendDeviceNameToConnectedDevice(this.networkView);
		}
		
		/// <summary>
		/// Called when the server comes up and again when the client leaves; it rebuilds the
		/// announcement from the current character, mode and survival time before announcing.
		/// </summary>
		void StartBroadCastingServerInfo()
		{
			serverInitialized = true;
			timeSurvivalLevelInProgress = EPP.GetFloat("PPS_TimeLevel", 0f);
			lanBroadcastService.strToSend = Utils.ServerInfo(playerOneCharacter, serverCreatedGameMode);
				
				lanBroadcastService.StartAnnounceBroadCasting();
		}
		
		void OnServerInitialized()
		{			
				StartBroadCastingServerInfo();
		}
		
		/// <summary>
		/// Manual Connect reveals the IP field; Connect checks the typed address and joins it on
		/// listenPort; a host slot joins that host if the versions are compatible. Each connect
		/// request starts WaitUntilClientReceivesServerPlayerType.
		/// </summary>
		IEnumerator LobbyUpdate()
		{
			if(buttonManualConnect == InputGUI.hitCollider)
			{
				// start searching for ip address and port to connect to
				if(Utils.PlaystationPhone)
				{
					ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonConnectToIpAddressNode);
				}
				yield return StartCoroutine(PlayButtonClickedAnimation(buttonManualConnect));
				
				ShowManualConnectUI(true, true);
				StartCoroutine(DisplayNetworkRelatedMessageFor(3, "Enter Server IP address:", true));
			}
			else if(buttonConnectToIpAddress == InputGUI.hitCollider)
			{								
				yield return StartCoroutine(PlayButtonClickedAnimation(buttonConnectToIpAddress));
				
				if(Utils.IsValidIP(manualConnectionServerIP))
				{
					Network.Connect(manualConnectionServerIP, listenPort);
					StartCoroutine(WaitUntilClientReceivesServerPlayerType());
				}
				else
				{
					yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2, "Invalid IP address", true));		
				}
			}
			else
			{
				// Only up to maxHostsToDisplay hosts have slots.
				for(int i = 0; i < hostInfoMessagesReceived.Count && i < maxHostsToDisplay; i++)
				{
					if(InputGUI.hitCollider == hostsListButtonColliders[i])
					{
						// start searching for ip address and port to connect to
						if(Utils.CompatibleMultiplayerVersion(Cnst.GAME_VERSION, hostInfoMessagesReceived[i].gameVersion))
						{	
						   // stop broadcast arrow
						   lanBroadcastService.StopBroadCasting();
						
						   // StopBroadCasting just above ends the search for announcements before
						   // connecting to the host's IP on its announced port.
						   Network.Connect(hostInfoMessagesReceived[i].serverIP, hostInfoMessagesReceived[i].serverPort);	
						   serverRequestedDisconnection = false;
						   Utils.otherNetworkDeviceName = string.Empty;						   
						   serverConnectedTo = hostInfoMessagesReceived[i];
						   yield return StartCoroutine(PlayButtonClickedAnimation(hostsListButtonColliders[i]));
						   StartCoroutine(WaitUntilClientReceivesServerPlayerType());
						}
						else if(Cnst.GAME_VERSION > hostInfoMessagesReceived[i].gameVersion) // server does not have correct version
						{
							// When Utils.CompatibleMultiplayerVersion refuses, the older side is
							// told to update: a local version of 14 against a host's 13 gives this
							// host message, 12 against 13 the local one.
							yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2, "Server should update game", false));
						}
						else // client does not have correct version
						{
							yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2, "You need to update the game", false));
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Waits up to 4 s for a host prefs RPC to set serverPlayerType, showing the connecting
		/// message for 3.9 s. In time, it opens character select; otherwise it disconnects and
		/// reports the timeout, with the firewall hint if that text is assigned.
		/// </summary>
		IEnumerator WaitUntilClientReceivesServerPlayerType()
		{
			if(!waitingUntilClientReceivesServerPlayerType)
			{
			waitingUntilClientReceivesServerPlayerType = true;
			float connectionTimedOutTimer = 0;
				StartCoroutine(DisplayNetworkRelatedMessageFor(3.9f, "Connecting...", true));
			while(serverPlayerType == Cnst.CHARACTER_NOT_SET)
			{
				connectionTimedOutTimer += Time.deltaTime;
				
				if(connectionTimedOutTimer > 4f)
				{
					Network.Disconnect ();
					break;
				}
				yield return null;
			}
			// After a timeout the timer is just over 4, so this test tells the two exits apart.
			if(connectionTimedOutTimer < 4f)
			{
				menuState = MenuState.CharacterSelect;
				MainMenuParent.SetActiveRecursively(false);			
	            ShowCharacterSelectMenu();
			}
			else
			{
					if(checkFirewallText)
						StartCoroutine(ShowFireWallText());
					yield return StartCoroutine(DisplayNetworkRelatedMessageFor(3, "Server connection timed out", true));	
			}
			waitingUntilClientReceivesServerPlayerType = false;
			}
		}
		
		/// <summary>
		/// The hint appears after 0.5 s and stays for 3 s.
		/// </summary>
		IEnumerator ShowFireWallText()
		{
			yield return new WaitForSeconds(0.5f);
			checkFirewallText.gameObject.active = true;
			yield return new WaitForSeconds(3f);
			checkFirewallText.gameObject.active = false;
		}
		
		/// <summary>
		/// Each host slot collider must have children named TextHeader, TextStats and
		/// Slot_Short_Thumb, and serverFullGroup a child named Text Server Full; the arrays are
		/// sized to the slot count, which becomes maxHostsToDisplay.
		/// </summary>
		void CacheReferencesWifiLocal()
		{
			// menu state 0
			textServerFullOrDisconnectedFromServer = ((TextMesh) serverFullGroup.transform.Find("Text Server Full").GetComponent(typeof(TextMesh)));
			
			// menu state 2
					hostListHeaders = new TextMesh[hostsListButtonColliders.Length];
			hostListStats = new TextMesh[hostsListButtonColliders.Length];
			hostListThumbTransforms = new Transform[hostsListButtonColliders.Length];
			maxHostsToDisplay = hostsListButtonColliders.Length; 
			for(int i = 0; i < maxHostsToDisplay; i++)
			{
				Transform child = hostsListButtonColliders[i].transform.Find("TextHeader");
				hostListHeaders[i] = ((TextMesh) child.GetComponent(typeof(TextMesh)));
				
				child = hostsListButtonColliders[i].transform.Find("TextStats");
				hostListStats[i] = ((TextMesh) child.GetComponent(typeof(TextMesh)));
				
				child = hostsListButtonColliders[i].transform.Find("Slot_Short_Thumb");
				hostListThumbTransforms[i] = child;
			}	
		}

		/// <summary>
		/// Received by a client the host turned away because a player is already connected: it
		/// marks the drop as requested, disconnects and shows the server-full text.
		/// </summary>
		[RPC]
		public void DisconnectFromServerRPC()
		{
			serverRequestedDisconnection = true;
			textServerFullOrDisconnectedFromServer.text = "主机已满，\n最多两个玩家";
			if(Utils.IsNetworkGame)
			{
				Utils.DisconnectFromServer();
				// stop broadcasting server
				lanBroadcastService.StopBroadCasting();
			}
				serverPlayerType = Cnst.CHARACTER_NOT_SET; // none selected
			menuState = MenuState.ServerFull;
					serverFullGroup.SetActiveRecursively(true);
			hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(false);
		}
		
		/// <summary>
		/// On the host, stores the client's survival character as player two.
		/// </summary>
		[RPC]
		public void SendPrefsToServerCharacterSurvivalRPC(int character)
		{
			EPP.SetInt("PPS_Character_P2", character);
		}
		
		/// <summary>
		/// Copies one campaign weapon's purchase state under PPW_Weapon plus its number; the
		/// survival version below uses PPWS_Weapon.
		/// </summary>
		[RPC]
		void SendPrefsToClientPurchasedWeaponsCampaignRPC(int weaponNumber, int weaponIsPurchased)
		{
			EPP.SetInt("PPW_Weapon" + weaponNumber, weaponIsPurchased);
		}	
		
		[RPC]
		void SendPrefsToClientPurchasedWeaponsSurvivalRPC(int weaponNumber, int weaponIsPurchased)
		{
			EPP.SetInt("PPWS_Weapon" + weaponNumber, weaponIsPurchased);
		}
		
		/// <summary>
		/// Copies one level's rank under PP_RankLevel plus the level number.
		/// </summary>
		[RPC]
		void SendPrefsToClientLevelRankRPC(int levelNumber, int levelRank)
		{
			EPP.SetInt("PP_RankLevel" + levelNumber, levelRank);
		}
		
		/// <summary>
		/// On the client, copies the host's campaign progress. characterServer is stored as
		/// PP_Character_P2 and as serverPlayerType, which releases
		/// WaitUntilClientReceivesServerPlayerType; mercenaryMode 1 selects Mercenary and also
		/// copies the money total, any other value Arcade.
		/// </summary>
		[RPC]
		public void SendPrefsToClientCampaignRPC(int mercenaryMode, int coOpModeInAutosave, int difficulty, int totalScore, int currentLevel, int characterServer, int weaponA_Client, int weaponB_Client, int weaponC_Client, int  currentWeapon_Client, int totalMoneyEarned, int  playerNotHit)
		{
			EPP.SetInt("PP_Arcade", mercenaryMode);	
            EPP.SetInt("PP_COOP", coOpModeInAutosave);
            EPP.SetInt("PP_Difficulty", difficulty);
            EPP.SetInt("PP_TotalScore", totalScore);
            EPP.SetInt("PP_CurrentLevel", currentLevel);
			
			EPP.SetInt("PP_CurrentWeapon", currentWeapon_Client);
            
	        EPP.SetInt("PP_WeaponA", weaponA_Client);
            EPP.SetInt("PP_WeaponB", weaponB_Client);
            EPP.SetInt("PP_WeaponC", weaponC_Client);

			EPP.SetInt("PP_Character_P2", characterServer);
			serverPlayerType = characterServer;

			characterSelectClickMode = GameMode.Arcade;
			if(mercenaryMode == 1)
			{			
				characterSelectClickMode = GameMode.Mercenary;
				EPP.SetInt("PP_TotalMoneyEarned", totalMoneyEarned);
	        }
				EPP.SetInt("PPA_PlayerNotHit", playerNotHit);
		}
		
		[RPC]
		public void SendPrefsToClientCampaignInLevelRPC(int currentLevel, int score, int keepScore, int gameInProgress, int currentRespawn, int damageDone, int extraSpawnedEnemies, int scoreMultiplier, float timeLevel, int powerUpsFound)
		{
		}
		
		[RPC]
		public void SendPrefsToClientTempStatsRPC(int temp_weaponA, int temp_weaponB, int temp_weaponC, int temp_currentWeapon, int temp_totalScore)
		{
		}
		
		[RPC]
		public void SendPrefsToServerCharacterCampaignRPC(int character)
		{
			Debug.LogError("Called empty RPC");
		}
		
		[RPC]
		public void SendPrefsToServerWeaponsCampaignRPC(int weaponA, int weaponB, int weaponC, int currentWeapon, int totalScore)
		{
			Debug.LogError("Called empty RPC");
		}
		
		[RPC]
		public void ShowLevelBubbleRPC(int j)
		{
		}
		
		[RPC]
		public void HideBubbleRPC(int j)
		{
		}
	
		/// <summary>
		/// On the client, copies the host's survival run the same way; survivalWaveMode 1 selects
		/// wave mode, grants survival weapon 1 and copies the current wave, any other value
		/// classic.
		/// </summary>
		[RPC]
		public void SendPrefsToClientSurvivalRPC(float survivalHealth, int coOpModeAutosave, int survivalWeaponAClient, int survivalWeaponBClient, int survivalWeaponCClient, 
			int survivalCurrentWeaponClient, int survivalSpawnEnemiesCurrent, float survivalCurrentDifficulty, int survivalScore, int survivalInProgress, float survivalTimeLevel, 
			int survivalScoreMultiplier, int survivalWaveMode, int survivalCurrentWave, int survivalCharacterServer)
		{
            EPP.SetFloat("PPS_Health", survivalHealth);  
            EPP.SetInt("PPS_WeaponA", survivalWeaponAClient);
            EPP.SetInt("PPS_WeaponB", survivalWeaponBClient);
            EPP.SetInt("PPS_WeaponC", survivalWeaponCClient);
            EPP.SetInt("PPS_CurrentWeapon", survivalCurrentWeaponClient);
			
            EPP.SetInt("PPS_COOP", coOpModeAutosave);
            EPP.SetInt("PPS_SpawnEnemiesCurrent", survivalSpawnEnemiesCurrent);
            EPP.SetFloat("PPS_CurrentDifficulty", survivalCurrentDifficulty);
            EPP.SetInt("PPS_Score", survivalScore);
            EPP.SetInt("PPS_SurvivalInProgress", survivalInProgress);
            EPP.SetFloat("PPS_TimeLevel", survivalTimeLevel);
            EPP.SetInt("PP_ScoreMultiplierNew", survivalScoreMultiplier);
            EPP.SetInt("PPS_Arcade", survivalWaveMode);
			
			characterSelectClickMode = GameMode.SurvivalClassic;
			if(survivalWaveMode == 1)
			{			
				EPP.SetInt("PPWS_Weapon1", 1);
				EPP.SetInt("PPS_CurrentWave", survivalCurrentWave);	
				characterSelectClickMode = GameMode.SurvivalWave;
			}
			
			EPP.SetInt("PPS_Character_P2", survivalCharacterServer);
			serverPlayerType = survivalCharacterServer;
		}
		
		/// <summary>
		/// Stores the other device's name; on the host this ends WaitForClientDetails.
		/// </summary>
		[RPC]
		public void SendDeviceNameRPC(string deviceName)
		{
				Utils.otherNetworkDeviceName = deviceName;
		}
		
		/// <summary>
		/// Loads the named scene on request behind the loading screen, clearing
		/// otherPlayerFinishedLoading first.
		/// </summary>
		[RPC]
		public void CS_LoadLevel(string aLevel)
		{
			LevelStatus.otherPlayerFinishedLoading = false;			
			ShowLoadingScreen();
			Application.LoadLevel(aLevel);
		}
		
		/// <summary>
		/// Sets the flag that LoadLevel and CS_LoadLevel clear before a level loads.
		/// </summary>
		[RPC]
		public void OtherPlayerStartedLevelRPC()
		{
			LevelStatus.otherPlayerFinishedLoading = true;	
		}
		
		/// <summary>
		/// Runs once from Awake. On a download error it shows the text cached under
		/// PP_TextAboutWifi, or the built-in text if none was cached; on success it shows and
		/// caches the downloaded text.
		/// </summary>
		IEnumerator GetInfoAboutWifiFromSiteAndConstantlyCheckForWifi()
		{
			WWW www = new WWW ("http://www.game-info.example/joining_info_mac.txt");
		      yield return www;
		      if (www.error != null)
		      {
		          print(www.error);
					textMeshAboutWifi.text = EPP.GetString("PP_TextAboutWifi",
						                                "You can join a game using\nan iPad, or a Mac, or even\na PC. \n\nThe server should be created\non an iPad/iPhone/iPod touch\nand be on the same Local Area\nNetwork.");
		      } else {
		          textMeshAboutWifi.text = www.text;
					EPP.SetString("PP_TextAboutWifi",
						             www.text);
		      }
		}
}
