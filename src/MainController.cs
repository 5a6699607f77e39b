/*
 * Runs one gameplay scene: it loads the player characters, turns touch, key and joystick input
 * into PlayerController commands, and runs the pause, options, confirm, shop and end-of-level
 * screens. Awake reads saved settings through EPP, lays out the on-screen control bounds and shows
 * the loading screen. Start loads the characters, and each spawned PlayerController then calls
 * InitPlayer, which wires up UI, camera and weapons and starts the spawn coroutine. Update sends
 * each frame to one input handler chosen by split screen and device; while paused, input goes to
 * UpdatePauseMenu, which acts on currentPMenuState. WinLevel and WinLevelSurvival compute bonuses,
 * save progress and leaderboards, and set finishedShowingStats so the next tap leaves the scene.
 * In network games, pausing, restarts, hiding the players and level loads are coordinated through
 * RPCs on levelStatus's networkView.
 */
using UnityEngine;
using Rcon;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;

public class MainController : MonoBehaviour
{	
	/// <summary>
	/// Update reads only inputDeviceP1 to pick the single-player handler: XBox runs
	/// UpdateSinglePlayerXbox, Keys runs UpdateSinglePlayerKeys, and iPhone runs
	/// UpdateSinglePlayerTouch.
	/// </summary>
	public enum InputDevice {iPhone, XBox, Keys}

	private const float LOWEST_SENSITIVITY=1.0f;
	private const float HIGHEST_SENSITIVITY=3.0f;
	
	/// <summary>
	/// Selects which screen UpdatePauseMenu serves when a GUI touch begins. ShowPauseMainMenu, both
	/// stats coroutines, the confirm dialogs, the restart handshake and the disconnection menu each
	/// set it before their buttons become touchable.
	/// </summary>
	private PauseMenuState currentPMenuState;

	// input
	public InputDevice inputDeviceP1 = InputDevice.Keys;
	public InputDevice inputDeviceP2 = InputDevice.Keys;
	public GUITexture mouseCursor=null;
	public Transform mouseCursor3D=null;
	public Transform mouseCursor3DBase=null;
	public Transform mouseCursor3DCross=null;
	
	// debug
	public int DebugLevelToLoad=1;
	public int DebugCharacterToLoad=0;
	public int DebugWeaponA=1;
	public int DebugWeaponB=4;
	public int DebugWeaponC=7;
	public int DebugSurvivalMode=0;		// o normal, 1 survival
	public int DebugSplitScreenMode=0;
	
	// score
	public int levelEndScorePoints=300;
	/// <summary>
	/// Each stats bonus is a maximum for its category. WinLevel clamps damage, power-up and health
	/// bonuses to it, lets the time bonus reach twice it, and divides the sum of all bonuses by the
	/// sum of these four to get the rank fraction.
	/// </summary>
	public float statsPowerUpsBonusPoints=100.0f;	
	public float statsFullHealthBonusPoints=100.0f;
	public float statsTimeBonusPoints=100.0f;	
	public float statsDamageBonusPoints=100.0f;
	public float statsRankBonusPoints=100.0f;
	/// <summary>
	/// Rank thresholds compared against that fraction with a strict greater-than: above 0.9 gives
	/// rank A and two extra lives, above 0.7 gives rank B and one, anything else stays C.
	/// </summary>
	public float statsRankAPercent=0.9f;
	public float statsRankBPercent=0.7f;
	/// <summary>
	/// Number of survival high-score slots read and written under keys ending in 0 up to this count
	/// minus one. The board is trimmed back to this length after a new score is inserted.
	/// </summary>
	public int maxLeaderBoardEntryCount=5;
	
	// movement controls touches
	private Vector3 velocityLeft = Vector3.zero;
	private Vector3 velocityRight = Vector3.zero;
	/// <summary>
	/// Radius of a virtual stick in screen pixels. InitControlPadRadius replaces this starting
	/// value during Awake with the radius measured from the pad's collider.
	/// </summary>
	private int padRadiusInPixels=64;	
	/// <summary>
	/// Stick radius in the stick's local units. Handlers multiply a pixel offset divided by
	/// padRadiusInPixels by this value to place the stick knob, so a touch one full radius away
	/// puts the knob exactly on the pad's rim.
	/// </summary>
	private float padRadiusInWorldSpace=0.0701407f;
	public float reviveButtonMinScale=0.08f;
	/// <summary>
	/// Full size of the revive button. InitUIControlsBounds overwrites it with the button's
	/// authored x scale; ReviveButtonGrow stops at it, and ReviveButtonShrink shrinks toward
	/// fractions of it.
	/// </summary>
	private float reviveButtonMaxScale=1.0f;
	/// <summary>
	/// Backing field for ShootStickMode. True means the player aims with a second stick or the
	/// mouse; false means auto aim with a single attack button. Assign through the property so the
	/// 3D cursor's visibility follows.
	/// </summary>
	private bool shootStickMode=true;
	/// <summary>
	/// Finger ids holding a fire button in attack-button mode; -1 means no finger. The Ended or
	/// Canceled phase of that same finger stops shooting.
	/// </summary>
	private int attackButton_P1_TouchId=-1;
	private int attackButton_P2_TouchId=-1;
	private int currentPlayerTwoCharacter=Cnst.CHARACTER_SCOTSMAN;	
	/// <summary>
	/// Tap counter for reviving a downed partner. It rests at 1, each press adds one, and a revive
	/// fires once it exceeds reviveButtonPressedTimesMax. With a max of 8 that takes eight presses,
	/// each within reviveButtonDelayTimer of the previous one, because the delayed reset to 1 is
	/// cancelled whenever RevivePressedTimer restarts.
	/// </summary>
	private int reviveButtonPressedTimes=1;
	private int reviveButtonPressedTimesMax=8;
	private float reviveButtonDelayTimer=0.2f;
	
	/// <summary>
	/// When false, the touch pause button, Escape and the joystick pause button cannot open the
	/// pause menu. The pause menu's own Escape handling still resumes.
	/// </summary>
	private bool GUIPauseButtonActive=true;	
	
	// footballField	
	private bool footballField=false;
	
	// split screen
	private bool splitScreen=false;
	
	// script connections		
	public TriangleTarget ReviveBanner=null;		
	public TextMesh textMeshConfirmMessage=null;
	public PlayerUI PlayerOneUI=null;
	public Transform LeftStick=null;
	public Transform RightStick=null;
	public Transform LeftControlPad=null;
	public Transform RightControlPad=null;
	public Transform AttackStick=null;
	public Transform ReviveButton=null;	
	public Transform PauseButton=null;
	public GameObject ShopEnterButton=null;
	
	public GameObject COOP_UI_Parent=null;
	public GameObject SinglePlayer_UI_Parent=null;
	
	public Transform NetPlayerPrefabBob=null;
	public Transform NetPlayerPrefabJohn=null;
	public Transform NetPlayerPrefabScottish=null;
	public Transform NetPlayerPrefabSanta=null;
	public PlayerUI CoOpPlayer1UI=null;
	public PlayerUI PlayerTwoUI=null;
	public Transform CO_LeftStick=null;
	public Transform CO_RightStick=null;
	public Transform CO_LeftControlPad=null;
	public Transform CO_RightControlPad=null;
	public Transform CO_PauseButton=null;
	public GameObject CO_ShopEnterButton=null;
	
	// pause menu
	public GameObject PauseMenuGroup=null;
	public GameObject OptionsMenuGroup=null;	
	
	public Camera pauseCamera=null;
	public Camera mainCamera=null;	
	
	public GameObject pauseBackground=null;
	public Collider buttonSensitivitySlider=null;
	public Collider resumeButton=null;
	public Collider restartButton=null;
	public Collider optionsButton=null;
	public Collider quitButton=null;	
	public Collider musicButton=null;
	public Collider sfxButton=null;
	public Collider showPadsButton=null;
	public Collider autoAimButton=null;
	public Collider vfxButton=null;
	public Collider optionsBackButton=null;
	public Collider buttonOkUnderstoodServerClosed=null;		
	
	public Collider buttonSurvivalRetry=null;
	public Collider buttonSurvivalQuit=null;
	
	public Collider buttonYesConfirm=null;
	public Collider buttonNoConfirm=null;
	
	public GameObject pauseBob=null;
	public TextMesh textDisconnectionMessage=null;

	// sounds	
	public AudioSource cameraAudioSource=null;	
	public AudioClip soundReviveTry=null;
	public AudioClip soundReviveSuccess=null;
	public AudioClip soundPop=null;
	public AudioClip soundMenuSwitchButton=null;
	public AudioClip menuClick=null;				
	public AudioClip menuClickBack=null;					
	
	private bool revivePossible=false;

	// stats
	public GameObject statsExtraLife1Texture=null;
	public GameObject statsExtraLife2Texture=null;
	public GameObject statsLevelClearTexture=null;	
	public TextMesh statsTextLeft=null;
	public TextMesh statsTextMiddle=null;
	public TextMesh statsTextRight=null;
	public TextMesh statsTextPlusSign=null;	
	public TextMesh statsSurvivalEndText=null;
		
	// load levels
	public GameObject loadingScreenBackground=null;

	// weapons shop
	public WeaponsShop weaponsShopPrefab_1P=null;
	public WeaponsShop weaponsShopPrefab_2P=null;
	public Transform weaponsShopPosition_1P=null;
	public Transform weaponsShopPosition_2P=null;
	private WeaponsShop weaponsShop=null;	
	
	// achievements
	public GameObject achievementPopup=null;
	
	// post processing	
	public GlowEffect effectGlow=null;
	public GrayscaleEffect effectGrayscale=null;
	public MotionBlur effectMotionBlur=null;	
	
	// stats
	private int totalPowerUps=0;
	
	// state machines
	private bool shooting_P1=false;		// input
	private bool shooting_P2=false;		// input
	private Touch touch;
	private SimpleFollowCamera mainCameraController;
	private PlayerController playerControllerOne=null;
	private PlayerController playerControllerTwo=null;
	private NetworkPlayer playerThatJustGotDisconnected;
	/// <summary>
	/// Update ignores all gameplay input until InitPlayer sets this, so no handler touches a
	/// missing PlayerController.
	/// </summary>
	private bool playersLoadedInLevel=false;
	
	/// <summary>
	/// In split screen, the first InitPlayer call becomes player one and the second becomes player
	/// two; this records that the first has arrived.
	/// </summary>
	private bool loadedOnePlayer=false;
	private bool survivalMode=false;
	private bool hard=false;
	
	private int currentPlayerOneCharacter=Cnst.CHARACTER_BOB;
	/// <summary>
	/// Keeps the "Waiting for server" line from being appended again on every further tap of a
	/// network client's stats screen.
	/// </summary>
	private bool displayedWaitingForServer=false;
	/// <summary>
	/// Handshake flags for a network level load. The server sets its own flag once its characters
	/// are hidden; WaitUntilBothDevicesHaveThePlayersHidden polls both before telling every peer to
	/// load.
	/// </summary>
	private bool playersAreHiddenOnClient=false;
	private bool playersAreHiddenOnServer=false;
	
	/// <summary>
	/// The setter also shows or hides the 3D aim cursor, so the cursor appears only while aiming by
	/// stick or mouse.
	/// </summary>
	private bool ShootStickMode 
	{
		get{return shootStickMode;}
		set
		{
			shootStickMode=value;
				
			if (!shootStickMode)
			{
				mouseCursor3D.gameObject.SetActiveRecursively(false);			
			}
			else
			{
				mouseCursor3D.gameObject.SetActiveRecursively(true);
			}			
		}
	}		
	
	/// <summary>
	/// Rest positions of the stick knobs in local space. Floating-stick handlers move them when a
	/// stick is placed under a new touch or when the pad drifts after the finger.
	/// </summary>
	private Vector3 LeftStickCenterLocalPosition=Vector3.zero;
	private Vector3 RightStickCenterLocalPosition=Vector3.zero;
	/// <summary>
	/// Read from PP_KeepScore. In arcade mode, WinLevel only carries lives, weapons and score
	/// forward when this is true; otherwise it restores the saved snapshot values.
	/// </summary>
	private bool keepScore=false;
	/// <summary>
	/// Set by a tap during a stats screen. From then on, each remaining wait in the running stats
	/// coroutine is skipped, so the rest of the screen appears at once.
	/// </summary>
	private bool skipStats=false;
	/// <summary>
	/// False while a stats coroutine is still printing. A tap then only sets skipStats; once true,
	/// a tap leaves the scene or the retry and quit buttons become touchable.
	/// </summary>
	private bool finishedShowingStats=false;
	/// <summary>
	/// Level time already played before this scene load, read from EPP. Adding it to
	/// Time.timeSinceLevelLoad gives the total time across a resumed level, and SavePPStats stores
	/// that sum back.
	/// </summary>
	private float levelTimeOnLoad=0.0f;	
	private LevelStatus levelStatus;	
	/// <summary>
	/// While true, pause input goes to the shop's UpdateTouch instead of the pause menu buttons.
	/// HideWeaponsShop clears it.
	/// </summary>
	private bool weaponsShopMenu=false;
	/// <summary>
	/// Gives other scripts the LevelStatus found in Awake; WinLevel and SavePPStats also call
	/// score-forwarding methods through it.
	/// </summary>
	public LevelStatus LevelStateMachine{get{return levelStatus;}}
	private bool shopButtonActive=false;
	
	// weapons and controls position
	private bool leftStickDown=false;
	private bool rightStickDown=false;
	/// <summary>
	/// Touch rectangles in screen pixels, in the same coordinate space as Touch.position.
	/// InitUIControlsBounds builds them once from the UI objects' projected positions.
	/// </summary>
	private Rect attackStickBounds;
	private Rect reviveButtonBounds;
	private Rect leftStickBounds;
	private Rect rightStickBounds;
	private Rect weaponABounds;
	private Rect weaponBBounds;
	private Rect weaponCBounds;
	private Rect weaponABounds_P2;
	private Rect weaponBBounds_P2;
	private Rect weaponCBounds_P2;
	private Rect pauseMenuBounds;
	/// <summary>
	/// Left half of the screen. Split-screen touch gives it to player one, and
	/// UpdateSinglePlayerIPad uses it to decide between the movement stick and the aiming or attack
	/// stick.
	/// </summary>
	private Rect leftHalfScreenBounds;
	/// <summary>
	/// Screen-pixel centers of the sticks, used as the origin of each touch offset. Floating-stick
	/// handlers reset them to the touch position and move them as the pad drifts.
	/// </summary>
	private Vector2 leftStickCenter;
	private Vector2 rightStickCenter;
	private Vector2 secondaryLeftStickCenter;
	private Vector2 secondaryRightStickCenter;
	/// <summary>
	/// Sensitivity slider geometry in world x: half the track span, and the left and right ends the
	/// knob is clamped between.
	/// </summary>
	private float colliderSizeWorld;
	private float marginLeftWorld;
	private float marginRightWorld;
	private Vector2 touchPosition;
	private bool paused=false;
	
	private int currentLevel=1;
	
	/// <summary>
	/// Finger ids that own each stick; -1 means the stick is free. The Began branches only claim a
	/// free stick, so a second finger on the same side cannot take it over.
	/// </summary>
	private int leftStickTouchId=-1;
	private int rightStickTouchId=-1;
	/// <summary>
	/// Shared scratch vectors for the stick or axis offsets of the current frame. Every handler
	/// overwrites them before use, so no value carries over between handlers.
	/// </summary>
	private Vector2 lDiff=Vector2.zero;
	private Vector2 rDiff=Vector2.zero;
	
	/// <summary>
	/// Distance the 3D cursor is pulled back from the raycast hit along the ray toward the camera.
	/// </summary>
	public float cameraCloseness=1;
	/// <summary>
	/// Mouse aim multiplier. The slider mapping keeps it between 1 at the left end and 3 at the
	/// right end, and ResumeGameFromPauseMenu saves it.
	/// </summary>
	private float mouseSensitivity=1.0f;
	
	private bool musicOn=true;
	private bool vfxOn=true;
	private bool showPads=true;
	/// <summary>
	/// False while sound effects are off, so the pause options ignore taps on the music and voice
	/// buttons. musicOn and vfxOn keep their saved values in the meantime.
	/// </summary>
	private bool musicButActive=true;
	private bool vfxButActive=true;
	
	/// <summary>
	/// Stick radius in pixels measured in InitUIControlsBounds; InitControlPadRadius copies it into
	/// padRadiusInPixels.
	/// </summary>
	private int initialPadRadiusInPixels;
	/// <summary>
	/// Guards WinNonSurvivalLevel so the campaign win coroutine runs at most once per scene, even
	/// if several callers or RPCs request it.
	/// </summary>
	private bool performedWinLevelCampaignCoroutine=false;

	private void SetRightStickActive(RightStickMode rightStickMode)
	{
		RightStick.gameObject.active=false;	
			
		if (RightControlPad)
		{
			RightControlPad.gameObject.active=false;	
		}
		
		if (AttackStick)
		{
			AttackStick.renderer.enabled=false;	
		}			
	}
	
	private void SetLeftStickActive(bool active)
	{
		LeftStick.gameObject.active=false;	
		LeftControlPad.gameObject.active=false;	
	}
	
	/// <summary>
	/// Right-side control layouts: no right control, a single attack button, or a second
	/// movement-style pad used for aiming. ShowPads picks one from the current weapon mode.
	/// </summary>
	private enum RightStickMode
	{
		None, AttackStick, Pads
	}

	/// <summary>
	/// The setter swaps cursors. While paused, the 2D GUI cursor is shown; on resume it is hidden,
	/// and the 3D cursor is shown only if player one aims by stick or mouse.
	/// </summary>
	public bool Paused
	{
		get{return paused;}
		set
		{
			paused=value;
			
			if(paused)
			{
				mouseCursor.gameObject.active=true;				
			}
			else
			{
				// Resuming reads playerControllerOne, so this setter needs player one to be loaded
				// when it is set to false.
				if (playerControllerOne.ShootStickMode)
				{
					mouseCursor3D.gameObject.active=true;	
				}
				else
				{
					mouseCursor3D.gameObject.active=false;
				}
				
				mouseCursor.gameObject.active=false;				
			}		
		}
	}

	public bool PlayersAreHiddenOnClient
	{
		set{playersAreHiddenOnClient=value;}
	}
	
	public bool PlayersAreHiddenOnServer
	{
		set{playersAreHiddenOnServer=value;}
	}
	
	/// <summary>
	/// True for local split screen and for any network game. Extra-life rewards and the player-two
	/// weapon prefs depend on it.
	/// </summary>
	public bool CoOpMode
	{
		get{return splitScreen || Utils.IsNetworkGame;}
	}

	/// <summary>
	/// Showing the revive button also resets it to full scale, so a previous shrink animation does
	/// not leave it small. The prompt text is shown only when a revive becomes possible.
	/// </summary>
	public bool RevivePossible
	{
		get{return revivePossible;}
		set
		{
			revivePossible=value;
			
			ReviveButton.gameObject.SetActiveRecursively(value);	
			ReviveButton.localScale=Vector3.one*reviveButtonMaxScale;
			
			if (revivePossible)
			{
				levelStatus.ShowText("Tap R to Revive");	
			}
		}
	}
	
	/// <summary>
	/// Puts player one's living head back into atlas slot 1 when the revived player is player one;
	/// any other player leaves the atlas unchanged here.
	/// </summary>
	public void ShowAliveCigarIcon(PlayerController revivedPlayer)
	{
		if (playerControllerOne == revivedPlayer)
		{	
			InitCharacterIcon(currentPlayerOneCharacter, 1);		
		}
	}	
	
	/// <summary>
	/// Handles a player going down. If the partner is already crawling, the partner is killed with
	/// DieCoOp and false is returned. Otherwise the downed player's head icon changes to its dead
	/// version and the revive banner points at them. With no partner at all, nothing changes and
	/// true is returned.
	/// </summary>
	public bool playerControllerStartedCrawling(PlayerController crawlingPlayer)
	{
		if (playerControllerOne==crawlingPlayer)
		{
			if (playerControllerTwo)
			{
				if (playerControllerTwo.Crawling)
				{
					playerControllerTwo.DieCoOp();				
					return false;
				}
				else
				{
					// Grayscale and motion blur are turned on only outside split screen, where the
					// downed player one is the only player on this screen.
					if (effectGrayscale && !splitScreen)
					{
						effectGrayscale.enabled=true;	
					}
					
					if (effectMotionBlur && !splitScreen)
					{
						effectMotionBlur.enabled=true;	
					}
					
					switch (currentPlayerOneCharacter)
					{
					case (int)PlayerController.PlayerCharacter.CharacterBob:
							InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterBobDead, 1);
						break;
					case (int)PlayerController.PlayerCharacter.CharacterScottish:
							InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterScottishDead, 1);
						break;
					case (int)PlayerController.PlayerCharacter.CharacterJohnGore:
							InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterJohnGoreDead, 1);
						break;
					case (int)PlayerController.PlayerCharacter.CharacterSanta:
							InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterSantaDead, 1);
						break;
					}
					
					// The banner is pointed at player one only when AManager reports split screen;
					// in a network game a downed player one gets the dead icon without the banner.
					if (AManager.instance.SplitScreen)
					{
						ReviveBanner.targetXForm=PlayerOneTransform;
						ReviveBanner.gameObject.SetActiveRecursively(true);						
					}
				}
			}
		}
		else if (playerControllerTwo && playerControllerTwo==crawlingPlayer)
		{
			if (playerControllerOne.Crawling)
			{
				playerControllerOne.DieCoOp();							
				return false;
			}
			else
			{	
				// Player two's dead icon goes into slot 2 only in split screen. The banner is
				// pointed at player two in both split-screen and network play.
				if (splitScreen)
				{
					switch (currentPlayerTwoCharacter)
					{
					case (int)PlayerController.PlayerCharacter.CharacterBob:
							InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterBobDead, 2);
						break;
					case (int)PlayerController.PlayerCharacter.CharacterScottish:
							InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterScottishDead, 2);
						break;
					case (int)PlayerController.PlayerCharacter.CharacterJohnGore:
							InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterJohnGoreDead, 2);
						break;
					case (int)PlayerController.PlayerCharacter.CharacterSanta:
							InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterSantaDead, 2);
						break;
					}
				}
					
				ReviveBanner.targetXForm=PlayerTwoTransform;
				ReviveBanner.gameObject.SetActiveRecursively(true);
			}
		}
		
		return true;
	}
	
	public void SwitchGUIPauseButtonActive(bool value)
	{
		GUIPauseButtonActive=value;
	}
	
	/// <summary>
	/// Player two is optional here, so single player needs only playerControllerOne.
	/// </summary>
	public void StopControllingPlayers()
	{
		playerControllerOne.StopControllingPlayer();
		
		if(playerControllerTwo)
		{
			playerControllerTwo.StopControllingPlayer();
		}
	}
	
	public void ResumeControllingPlayers()
	{
		playerControllerOne.ResumeControllingPlayer();
		
		if(playerControllerTwo)
		{
			playerControllerTwo.ResumeControllingPlayer();
		}
	}	
	
	/// <summary>
	/// Runs after Awake, which must already have read survivalMode and splitScreen, because
	/// LoadCharacterInLevel chooses EPP keys and the number of characters from them.
	/// </summary>
	private void Start()
	{
		LoadCharacterInLevel();			
	}

	/// <summary>
	/// Counts the power-ups offered in this level. WinLevel uses it as the denominator of the
	/// power-up bonus and for the all-found check.
	/// </summary>
	public void AddTotalPowerUpStats()
	{
		totalPowerUps++;	
	}
	
	/// <summary>
	/// Shows the shop button of the active layout. EnterPauseMenu opens the shop instead of the
	/// pause menu while shopButtonActive is true.
	/// </summary>
	public void ShopSetAvailable()
	{
		shopButtonActive=true;
		
		if (splitScreen)
		{
			CO_ShopEnterButton.active=true;
		}
		else
		{
			ShopEnterButton.active=true;
		}
	}
	
	public bool ShopAvailable
	{
		get{return shopButtonActive;}
	}
	
	public Rect DebugAttackStickBounds
	{
		get{return attackStickBounds;}
	}
	
	public Rect DebugPauseButtonBounds
	{
		get{return pauseMenuBounds;}
	}
	
	public Rect DebugReviveButtonBounds
	{
		get{return reviveButtonBounds;}
	}
	
	public bool LeftStickMoved()
	{
		return playerControllerOne.MovementDirection!=Vector2.zero;
	}
	
	public bool RightStickMoved()
	{
		return playerControllerOne.Shooting;
	}
	
	/// <summary>
	/// Takes positions in screen pixels, the same space as the bounds built in
	/// InitUIControlsBounds.
	/// </summary>
	private bool IsThumbInsideBounds(Vector2 touchPosition, Rect analogBounds)
	{
		return analogBounds.Contains(touchPosition);
	}
	
	public void ShowAchievement(string achievementName)
	{
		StartCoroutine(ShowAchievementCR(achievementName));
	}
	
	/// <summary>
	/// The popup is drawn by the pause camera, so that camera is switched on for two seconds.
	/// Afterwards the camera is turned off only if the game is not paused, which keeps a pause menu
	/// opened meanwhile visible.
	/// </summary>
	private IEnumerator ShowAchievementCR(string achievementName)
	{
		if (achievementPopup)
		{
			pauseCamera.gameObject.active=true;
			pauseCamera.enabled=true;
			achievementPopup.SetActiveRecursively(true);
			achievementPopup.transform.GetChild(0).GetComponent<TextMesh>().text=achievementName;
			
			if (soundPop)
			{
				Utils.PlaySoundClip(cameraAudioSource, soundPop);
			}
			
			yield return new WaitForSeconds(2.0f);
			achievementPopup.SetActiveRecursively(false);
			
			if (!paused)
			{
				pauseCamera.enabled=false;
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Each peer creates only its own character through Network.Instantiate, reading the character
	/// ids from survival or campaign keys. The client spawns one unit left of this object and the
	/// server one unit right, so the two never overlap. Unknown ids fall back to the first prefab.
	/// </summary>
	public void InstantiateNetworkPlayers()
	{
		if (survivalMode)
		{
			currentPlayerOneCharacter=EPP.GetInt("PPS_Character", Cnst.CHARACTER_BOB);
			currentPlayerTwoCharacter=EPP.GetInt("PPS_Character_P2", Cnst.CHARACTER_SCOTSMAN);
		}
		else
		{
			currentPlayerOneCharacter=EPP.GetInt("PP_Character", Cnst.CHARACTER_BOB);
			currentPlayerTwoCharacter=EPP.GetInt("PP_Character_P2", Cnst.CHARACTER_SCOTSMAN);
		}
		
		Vector3 spawnPosition=transform.position;
		
		// Outside survival the spawn point is moved to z -200; InitialPlayerSpawn later teleports
		// the player to the level's respawn point.
		if (!survivalMode)
		{
			spawnPosition.z=-200.0f;
		}
		
		Vector3 playerPosition=Network.isClient ? spawnPosition+Vector3.left : spawnPosition+Vector3.right;
		
		switch (currentPlayerOneCharacter)
		{
			case (int)PlayerController.PlayerCharacter.CharacterBob:
				Network.Instantiate(NetPlayerPrefabBob, playerPosition, Quaternion.identity, 0);
				break;
			case (int)PlayerController.PlayerCharacter.CharacterJohnGore:
				Network.Instantiate(NetPlayerPrefabJohn, playerPosition, Quaternion.identity, 0);
				break;
			case (int)PlayerController.PlayerCharacter.CharacterScottish:
				Network.Instantiate(NetPlayerPrefabScottish, playerPosition, Quaternion.identity, 0);
				break;
			case (int)PlayerController.PlayerCharacter.CharacterSanta:
				Network.Instantiate(NetPlayerPrefabSanta, playerPosition, Quaternion.identity, 0);
				break;
			default:
				Network.Instantiate(NetPlayerPrefabBob, playerPosition, Quaternion.identity, 0);
				break;
		}
		
		// Slot 1 gets the local character's head and slot 2 the partner's. Slot 3 is filled with
		// the partner's dead head in advance.
		InitCharacterIcon(currentPlayerOneCharacter, 1);
		InitCharacterIcon(currentPlayerTwoCharacter, 2);
		
		switch (currentPlayerTwoCharacter)
		{
			case (int)PlayerController.PlayerCharacter.CharacterBob:
				InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterBobDead, 3);
				break;
			case (int)PlayerController.PlayerCharacter.CharacterJohnGore:
				InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterJohnGoreDead, 3);
				break;
			case (int)PlayerController.PlayerCharacter.CharacterScottish:
				InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterScottishDead, 3);
				break;
			case (int)PlayerController.PlayerCharacter.CharacterSanta:
				InitCharacterIcon((int)PlayerController.PlayerCharacter.CharacterSantaDead, 3);
				break;
		}
	}
	
	/// <summary>
	/// Starts the campaign win sequence at most once per scene, using
	/// performedWinLevelCampaignCoroutine as the guard.
	/// </summary>
	public void WinNonSurvivalLevel()
	{
		if (!performedWinLevelCampaignCoroutine)
		{
			performedWinLevelCampaignCoroutine=true;			
			StartCoroutine(WinLevel());
		}
	}
	
	/// <summary>
	/// Hides the GUI camera, then runs the matching end screen. Survival restarts WinLevelSurvival
	/// by name, so a second request starts it over instead of running it twice. A network campaign
	/// goes through an RPC to all peers, including this one, so both run the sequence; offline it
	/// is started directly.
	/// </summary>
	public void StartWinLevelCoroutine()
	{
		mainCameraController.GUICamera.enabled=false;	
		
		if (survivalMode)
		{	
			StopCoroutine("WinLevelSurvival");
			StartCoroutine("WinLevelSurvival");			
		}
		else
		{
			if (Utils.IsNetworkGame)
			{
				levelStatus.networkView.RPC("StartWinLevelCoroutineRPC", RPCMode.All);				
			}
			else
			{
				WinNonSurvivalLevel();
			}
		}
	}

	/// <summary>
	/// Campaign end-of-level sequence. It stops the players, waits, awards achievements, computes
	/// the damage, time, power-up, health and rank bonuses, prints them row by row, grants extra
	/// lives, writes progress to EPP, updates leaderboards and unlocks the next level. It ends by
	/// setting finishedShowingStats.
	/// </summary>
	private IEnumerator WinLevel()
	{
		// Writes the field, not the Paused property, so the cursor objects are not toggled. Input
		// handlers still see the game as paused and send taps to UpdatePauseMenu.
		paused=true;
		levelStatus.AutoKillEnemies();
		
		playerControllerOne.StopShooting();
		
		if (playerControllerTwo)
		{
			playerControllerTwo.StopShooting();
		}
		
		pauseCamera.enabled=true;
		
		playerControllerOne.WinLevel();
		
		if (playerControllerTwo)
		{
			playerControllerTwo.WinLevel();
		}
		
		// Time.timeScale is not lowered here, so this two-second wait runs in game time while the
		// players play their win animations.
		yield return new WaitForSeconds(2);
		VoiceManager.instance.ClearNulls();
		
		statsTextLeft.gameObject.active=true;
		statsTextMiddle.gameObject.active=true;
		statsTextRight.gameObject.active=true;
		
		if (currentLevel==Cnst.TOTAL_LEVELS)
		{
			// Flawless needs PPA_LostALife to still read 0 and a non-co-op game; the half-second
			// wait spaces it from the following achievement post.
			if (EPP.GetInt("PPA_LostALife", 0)==0 && !AManager.instance.COOP)
			{
				Utils.PostAchievement(Utils.Achievement.Flawless);
				yield return new WaitForSeconds(0.5f);
			}
						
			if (hard)
			{
				Utils.PostAchievement(Utils.Achievement.HardcoreGuerrilla);			
			}
			else
			{
				Utils.PostAchievement(Utils.Achievement.TourOfDuty);	
			}
		}
		else if (currentLevel==1)
		{
			Utils.PostAchievement(Utils.Achievement.Bootcamp);	
		}		
		
		// Plays the level-clear voice line on about 30 percent of level ends.
		if (Random.value<0.3f)
		{
			VoiceManager.instance.PlayLevelClear();
		}
		
		// The flat end-of-level points are added first, so the "Level score" row below already
		// includes them but not the bonuses.
		AManager.instance.ScoreAdd(levelEndScorePoints, false);
		float totalLevelTime=Time.timeSinceLevelLoad+levelTimeOnLoad;
		
		if (totalLevelTime<120)
		{
			Utils.PostAchievement(Utils.Achievement.Speedy);	
		}
		
		// Time bonus: full points times best time over actual time, clamped to twice the full
		// points. With 100 points and a 90-second best, 180 seconds gives 50, and 45 seconds would
		// give 200, the cap.
		int bonusTime=Mathf.Clamp((int)(statsTimeBonusPoints*levelStatus.BestLevelCompleteTime/totalLevelTime), 0, (int)(statsTimeBonusPoints*2.0f));
		float damagePercent;
		
		// Fraction of damage receivers destroyed, clamped to 0..1. A level without any receivers
		// counts as fully destroyed, which also avoids dividing by zero.
		if (AManager.instance.TotalDamageReceivers != 0)
		{
			damagePercent=(float)AManager.instance.KilledDamageReceivers/(float)AManager.instance.TotalDamageReceivers;
			damagePercent=Mathf.Clamp01(damagePercent);
		}
		else
		{
			damagePercent=1.0f;	
		}
		
		int bonusDamage=Mathf.Clamp((int)(statsDamageBonusPoints*damagePercent), 0, (int)statsDamageBonusPoints);
		// Power-up bonus is the found share of totalPowerUps times its points: 3 of 4 found with
		// 100 points gives 75. It is clamped between 0 and the full points.
		int bonusPowerUps=Mathf.Clamp((int)((float)playerControllerOne.FoundPowerUps/(float)totalPowerUps*statsPowerUpsBonusPoints), 0, (int)statsPowerUpsBonusPoints);
		float healthPercent;
		
		// Health fraction loses a third per death plus a third scaled by missing health. One death
		// at 50 of 100 health gives (3 - (1 + 0.5)) / 3 = 0.5, a 50-point bonus; more than two
		// deaths gives 0.
		if (playerControllerOne.TimesDied>2)
		{
			healthPercent=0.0f;	
		}
		else
		{
			healthPercent=(3 - (playerControllerOne.TimesDied+(1.0f-playerControllerOne.Health/playerControllerOne.MaxHealth)))/3.0f;
		}
				
		int bonusHealth=(int)(healthPercent*statsFullHealthBonusPoints);
		string stringRank="C";
		int currentRank=Cnst.LEVEL_RANK_C;
		int extraLives=0;
		
		// Rank fraction is the bonus sum over the sum of the four maxima, 400 with the defaults.
		// Bonuses of 100, 100, 50 and 50 give 0.75, which passes 0.7 but not 0.9, so rank B with
		// one extra life and a rank bonus of 75. The time bonus can push the fraction above 1.
		float percentStats=((float)(bonusDamage+bonusTime+bonusPowerUps+bonusHealth))/(statsDamageBonusPoints+statsFullHealthBonusPoints+statsPowerUpsBonusPoints+statsTimeBonusPoints);
		
		if (percentStats > statsRankAPercent)
		{
			stringRank="A";
			currentRank=Cnst.LEVEL_RANK_A;
			extraLives=2;			
		}
		else if (percentStats > statsRankBPercent)
		{
			stringRank="B";
			currentRank=Cnst.LEVEL_RANK_B;
			extraLives=1;		
		}

		int bonusRank=(int)(percentStats*statsRankBonusPoints);
		// levelScore is the running score before bonuses. totalScorePoints adds the bonuses, and
		// the same amount is credited to AManager so both agree.
		int totalScorePoints=AManager.instance.Score;
		int levelScore=totalScorePoints;
		
		totalScorePoints+=bonusDamage+bonusTime+bonusPowerUps+bonusHealth+bonusRank;
		AManager.instance.ScoreAdd(bonusDamage+bonusTime+bonusPowerUps+bonusHealth+bonusRank, false);
	
		pauseBackground.gameObject.active=true;
		// Switches the pause menu into the story stats state, so taps now skip the animation or
		// continue once finished.
		currentPMenuState=PauseMenuState.StoryStatsMenu;
		statsLevelClearTexture.gameObject.active=true;
		
		finishedShowingStats=false;
		
		if (damagePercent>=1.0f)
		{
			Utils.PostAchievement(Utils.Achievement.KillingSpree);
		}
		
		// The three text columns are filled one row at a time with the same number of line breaks
		// each, so label, value and points stay on the same line.
		statsTextRight.text=string.Empty;
		statsTextMiddle.text=string.Empty;
		statsTextLeft.text=string.Empty;
		
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}

		statsTextRight.text+=bonusDamage.ToString()+"\n";
		statsTextMiddle.text+=string.Format("{0}%", (int)(damagePercent*100.0f))+"\n";
		statsTextLeft.text+="伤害visit the shop\n";
		
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}

		statsTextRight.text+=bonusTime.ToString()+"\n";
		// Formats whole seconds as mm:ss; 125 seconds prints 02:05.
		statsTextMiddle.text+=string.Format("{0:00}:{1:00}", (int)totalLevelTime/60, (int)totalLevelTime%60)+"\n";
		statsTextLeft.text+="time\n";

		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}

		statsTextRight.text+=bonusPowerUps.ToString()+"\n";
		// The found count is clamped to the total, so the row never shows more found than offered.
		statsTextMiddle.text+=string.Format("{0}", Mathf.Clamp(playerControllerOne.FoundPowerUps, 0, totalPowerUps)+"/"+totalPowerUps)+"\n";
		statsTextLeft.text+="Power UPS\n";
		
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}

		statsTextRight.text+=bonusHealth.ToString()+"\n";
		statsTextMiddle.text+=string.Format("{0}%", (int)(healthPercent*100.0f))+"\n";
		statsTextLeft.text+="Health\n";
		
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.4f);
		}
		
		statsTextRight.text+=bonusRank.ToString()+"\n";
		statsTextMiddle.text+=string.Format("{0}", stringRank)+"\n";
		statsTextLeft.text+="Rank\n";
		
		// Arcade shows the level and total score. Other modes treat score as money: the amount by
		// which totalScorePoints exceeds PPT_TotalScore is added to PP_TotalMoneyEarned, and that
		// total is posted to the leaderboard for the current co-op and difficulty setting.
		if (AManager.ArcadeMode)
		{
			statsTextRight.text+=string.Format("{0}", levelScore)+"\n";
			statsTextRight.text+=string.Format("{0}", totalScorePoints)+"\n";
			statsTextLeft.text+="Level score\n";
			statsTextLeft.text+="total score\n";
		}
		else
		{
			int totalMoneyEarned=EPP.GetInt("PP_TotalMoneyEarned", 0);
			totalMoneyEarned+=totalScorePoints-EPP.GetInt("PPT_TotalScore", 0);
			EPP.SetInt("PP_TotalMoneyEarned", totalMoneyEarned);
			
			if (AManager.instance.COOP)
			{
				if (AManager.HardDifficulty)
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpMercenaryHard, totalMoneyEarned);
				}
				else
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpMercenaryEasy, totalMoneyEarned);
				}
			}
			else
			{
				if (AManager.HardDifficulty)
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryHard, totalMoneyEarned);
				}
				else
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryEasy, totalMoneyEarned);
				}
			}
			
			statsTextRight.text+=string.Format("{0}", totalScorePoints)+"\n";
			statsTextRight.text+=string.Format("{0}", totalMoneyEarned)+"\n";	
			statsTextLeft.text+="Available Money:\n";
			statsTextLeft.text+="Total Money Earned:\n";		
		}

		// Clears the all-power-ups flag as soon as any level ends with one missed, so Collector on
		// the final level needs the flag to still read 1.
		if (playerControllerOne.FoundPowerUps!=totalPowerUps)
		{
			EPP.SetInt("PPA_AllPowerUpsFound", 0);	
		}
		
		if (currentLevel==Cnst.TOTAL_LEVELS && EPP.GetInt("PPA_AllPowerUpsFound", 0)==1)
		{
			Utils.PostAchievement(Utils.Achievement.Collector);
		}
		
		// Extra lives go only to single player, each one shown after a 0.3-second pause unless the
		// stats are being skipped.
		if (!CoOpMode)
		{
			if (extraLives==1)
			{
				if (!skipStats)
				{
					yield return new WaitForSeconds(0.3f);
				}
				
				playerControllerOne.AddLife(1);
				statsExtraLife1Texture.gameObject.active=true;
			}          

			if (extraLives==2)
			{
				if (!skipStats)
				{
					yield return new WaitForSeconds(0.3f);
				}
				
				playerControllerOne.AddLife(1);
				statsExtraLife1Texture.gameObject.active=true;
				
				if (!skipStats)
				{
					yield return new WaitForSeconds(0.3f);
				}
				
				playerControllerOne.AddLife(1);
				statsExtraLife2Texture.gameObject.active=true;
			}
		}
		
		// Saved health is reset to full, so the next level starts at maximum health.
		EPP.SetFloat("PP_Health", playerControllerOne.MaxHealth);
		
		// shall we keep score? aka goto next level
		if (AManager.ArcadeMode)
		{
			// When keepScore is true, the player's lives, weapons and score are carried forward,
			// and this level's total is added to PP_TotalScore before posting. Otherwise the PP_
			// values are restored from their PPT_ counterparts, dropping this level's gains.
			if (keepScore)
			{
				EPP.SetInt("PP_Lives", playerControllerOne.Lives);
				// A crawling player's weapon is not saved, so the previously saved current weapon
				// stays.
				if (!playerControllerOne.Crawling)
				{
					EPP.SetInt("PP_CurrentWeapon", playerControllerOne.CurrentWeapon);				
				}
				
				if (splitScreen || Utils.IsNetworkGame)
				{
					if (playerControllerTwo && !playerControllerTwo.Crawling)
					{
						EPP.SetInt("PP_CurrentWeapon_P2", playerControllerTwo.CurrentWeapon);		
					}
				}
				
				EPP.SetInt("PP_WeaponA", playerControllerOne.WeaponA);				
				EPP.SetInt("PP_WeaponB", playerControllerOne.WeaponB);
				EPP.SetInt("PP_WeaponC", playerControllerOne.WeaponC);
				
				totalScorePoints+=EPP.GetInt("PP_TotalScore", 0);
				EPP.SetInt("PP_TotalScore", totalScorePoints);
				
				if (AManager.instance.COOP)
				{
					if (AManager.HardDifficulty)
					{
						Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpArcadeHard, totalScorePoints);
					}	
					else
					{
						Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpArcadeEasy, totalScorePoints);
					}
				}
				else
				{
					if (AManager.HardDifficulty)
					{
						Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeHard, totalScorePoints);
					}	
					else
					{
						Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeEasy, totalScorePoints);
					}
				}	
						
				// A network client also forwards its total score to the server through
				// LevelStatus.
				if (Utils.IsNetworkGame && Network.isClient)
				{
					LevelStateMachine.SaveClientScoreRPC(totalScorePoints);					
				}
				
				EPP.SetInt("PPA_TotalEnemiesKilled", AManager.TotalKilledEnemies);		
			}
			else
			{
				totalScorePoints=EPP.GetInt("PP_TotalScore", 0);
				
				EPP.SetInt("PP_WeaponA", EPP.GetInt("PPT_WeaponA", 0));
				EPP.SetInt("PP_WeaponB", EPP.GetInt("PPT_WeaponB", 0));				
				EPP.SetInt("PP_WeaponC", EPP.GetInt("PPT_WeaponC", 0));				
				EPP.SetInt("PP_Lives", EPP.GetInt("PPT_Lives", 0));				
				EPP.SetInt("PP_CurrentWeapon", EPP.GetInt("PPT_CurrentWeapon", 1));				
	
				if (CoOpMode)
				{
					EPP.SetInt("PP_WeaponA_P2", EPP.GetInt("PPT_WeaponA_P2", 0));
					EPP.SetInt("PP_WeaponB_P2", EPP.GetInt("PPT_WeaponB_P2", 0));				
					EPP.SetInt("PP_WeaponC_P2", EPP.GetInt("PPT_WeaponC_P2", 0));				
					EPP.SetInt("PP_CurrentWeapon_P2", EPP.GetInt("PPT_CurrentWeapon_P2", 1));				
				}
			}
		}
		else
		{
			EPP.SetInt("PP_Lives", playerControllerOne.Lives);
			if (!playerControllerOne.Crawling)
			{
				EPP.SetInt("PP_CurrentWeapon", playerControllerOne.CurrentWeapon);				
			}
			
			if (splitScreen || Utils.IsNetworkGame)
			{
				if (playerControllerTwo && !playerControllerTwo.Crawling)
				{
					EPP.SetInt("PP_CurrentWeapon_P2", playerControllerTwo.CurrentWeapon);		
				}
			}
		
			EPP.SetInt("PP_WeaponA", playerControllerOne.WeaponA);
			EPP.SetInt("PP_WeaponB", playerControllerOne.WeaponB);
			EPP.SetInt("PP_WeaponC", playerControllerOne.WeaponC);	
			
			EPP.SetInt("PP_TotalScore", totalScorePoints);
			
			if (Utils.IsNetworkGame && Network.isClient)
			{
				LevelStateMachine.SaveClientScoreRPC(totalScorePoints);					
			}
			
			EPP.SetInt("PPA_TotalEnemiesKilled", AManager.TotalKilledEnemies);		
		}
	
		// Clears the saved level time, so the next level's timer starts at zero.
		EPP.SetFloat("PP_TimeLevel", 0.0f);

		// The stored rank is replaced only when the new rank constant is smaller than the stored
		// one. A level with no stored rank is compared against LEVEL_NEWLY_UNLOCKED.
		int oldRank=EPP.GetInt("PP_RankLevel"+currentLevel.ToString(), Cnst.LEVEL_NEWLY_UNLOCKED);
		
		if (currentRank<oldRank)
		{
			EPP.SetInt("PP_RankLevel"+currentLevel.ToString(), currentRank);
		}
		
		// Marks the next level as newly unlocked only if it still reads as locked, so an existing
		// rank is never overwritten.
		if (EPP.GetInt("PP_RankLevel"+(currentLevel+1).ToString(), Cnst.LEVEL_LOCKED)==Cnst.LEVEL_LOCKED)
		{
			EPP.SetInt("PP_RankLevel"+(currentLevel+1).ToString(), Cnst.LEVEL_NEWLY_UNLOCKED);
		}
		
		// Lets the next tap on the stats screen leave for the story end or the level select scene.
		finishedShowingStats=true;
	}
	
	public PlayerController PlayerOneController
	{
		get{return playerControllerOne;}
	}
	
	public PlayerController PlayerTwoController
	{
		get{return playerControllerTwo;}
	}
	
	/// <summary>
	/// Returns null until player one has been registered by InitPlayer.
	/// </summary>
	public Transform PlayerOneTransform
	{
		get
		{
			if (playerControllerOne)
			{
				return playerControllerOne.transform;
			}
			
			return null;
		}
	}
	
	public Transform PlayerTwoTransform
	{
		get
		{
			if (playerControllerTwo)
			{
				return playerControllerTwo.transform;
			}
			
			return null;
		}
	}

	/// <summary>
	/// Survival end sequence. It freezes input through Paused, clears the in-progress save, merges
	/// this run's score into the stored top list, posts leaderboards, prints time, weapons and the
	/// list, and then shows the retry and quit buttons.
	/// </summary>
	private IEnumerator WinLevelSurvival()
	{
		// Waits one frame before building the screen.
		yield return null;
		bool arcadeMode=AManager.ArcadeMode;
		
		pauseCamera.enabled=true;
		
		pauseBackground.gameObject.active=true;
		currentPMenuState=PauseMenuState.SurvivalStatsMenu;
		
		Paused=true;
		
		ArrayList LeaderBoardScore = new ArrayList();
		int newHighScoreIndex=-1;
		int newHighScore=0;
		
		// player control
		playerControllerOne.StopShooting();
		
		if (playerControllerTwo)
		{
			playerControllerTwo.StopShooting();
		}
		
		float totalLevelTime=(Time.timeSinceLevelLoad+levelTimeOnLoad);
		
		// Clears the in-progress flag and the saved time, so a later survival start does not
		// continue this finished run.
		EPP.SetInt("PPS_SurvivalInProgress", 0);
		EPP.SetFloat("PPS_TimeLevel", 0.0f);
	
		// Load leader board Score
		for (int i=0; i<maxLeaderBoardEntryCount; i++)
		{	
			int score;
			
			if (arcadeMode)
			{
				score=EPP.GetInt("PP_HighScore_Survival"+i, 0);
			}
			else
			{
				score=EPP.GetInt("PP_HighScore_WaveAttack"+i, 0);
			}
			
			LeaderBoardScore.Add(score);
		}
		
		// newHighScore
		if (arcadeMode)
		{
			newHighScore=AManager.instance.Score;
		}
		else
		{
			if (weaponsShop)
			{
				newHighScore=AManager.instance.Score+weaponsShop.TotalMoneySpentOnBoughtWeapons();
			}
			else
			{
				newHighScore=AManager.instance.Score;
			}
		}
		
		// check if highscore
		for (int i=0; i<LeaderBoardScore.Count; i++)
		{
			if (newHighScore>(int)LeaderBoardScore[i])
			{
				LeaderBoardScore.Insert(i, newHighScore);
				newHighScoreIndex=i;
				break;
			}
		}
		
		// Drops whatever the insertion pushed past the last slot.
		if (LeaderBoardScore.Count> maxLeaderBoardEntryCount)
		{
			LeaderBoardScore.RemoveRange(maxLeaderBoardEntryCount , LeaderBoardScore.Count - maxLeaderBoardEntryCount);
		}
		
		// save the new leader board
		if (newHighScoreIndex!=-1)
		{
			if (arcadeMode)
			{
				for (int i=0; i<LeaderBoardScore.Count; i++)
				{
					EPP.SetInt("PP_HighScore_Survival"+i, (int)LeaderBoardScore[i]);
				}
			}
			else
			{
				for (int i=0; i<LeaderBoardScore.Count; i++)
				{
					EPP.SetInt("PP_HighScore_WaveAttack"+i, (int)LeaderBoardScore[i]);
				}
			}
		}
		
		statsSurvivalEndText.text=string.Empty;
		// Scores carry a dollar sign only outside arcade mode, where score counts as money.
		string dollarText="$";
		
		if (arcadeMode)
		{
			dollarText=string.Empty;
		}
		else
		{
			dollarText="$";
		}
		
		finishedShowingStats=false;
		
		// Print Text
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.2f);
		}
		
		statsSurvivalEndText.gameObject.active=true;
		statsSurvivalEndText.text+="Survived for: ";
		VoiceManager.instance.ClearNulls();
		
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		statsSurvivalEndText.text+=string.Format("{0:00}:{1:00}", (int)totalLevelTime/60, (int)totalLevelTime%60);		
		
		// Leaderboard results are posted only when Utils.isAppGenuine returns true. The posted
		// value is this run's score, whether or not it entered the local list.
		if (Utils.isAppGenuine())
		{
			if (AManager.instance.COOP)
			{
				if (arcadeMode)
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpSurvivalClassic, newHighScore);
				}
				else
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.CoOpSurvivalWave, newHighScore);
				}
			}
			else
			{
				if (arcadeMode)
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.SurvivalClassic, newHighScore);
				}
				else
				{
					Utils.PostLeaderboardResult(Utils.Leaderboard.SurvivalWave, newHighScore);
				}			
			}
		}
		
		if (!arcadeMode)
		{
			if (!skipStats)
			{
				yield return new WaitForSeconds(0.2f);
			}
			
			if (weaponsShop)
			{
				// Reports weapons bought out of 19; without a shop instance the count shows as
				// 1/19.
				statsSurvivalEndText.text+="\nweapons collected: "+weaponsShop.TotalWeaponsBought()+"/19";
			}
			else
			{
				statsSurvivalEndText.text+="\nweapons collected: 1/19";
			}
		}
		
		if (newHighScoreIndex!=-1)
		{
			if (!skipStats)
			{
				yield return new WaitForSeconds(0.2f);
			}
		
			statsSurvivalEndText.text+="\nnew high score!";
		}
		
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.1f);
		}
		statsSurvivalEndText.text+="\n\n";
		
		// Prints every slot; the row holding the new score gets "<." in place of its rank number.
		for (int i=0; i<maxLeaderBoardEntryCount; i++)
		{
			if (i==newHighScoreIndex)
			{
				statsSurvivalEndText.text+="<. "+dollarText+(int)LeaderBoardScore[i]+"\n";
			}
			else
			{
				statsSurvivalEndText.text+=(i+1)+". "+dollarText+(int)LeaderBoardScore[i]+"\n";
			}
		}
		
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// The retry and quit buttons appear last, just before finishedShowingStats lets
		// UpdatePauseMenu accept them.
		buttonSurvivalRetry.gameObject.SetActiveRecursively(true);
		
		if (!skipStats)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		buttonSurvivalQuit.gameObject.SetActiveRecursively(true);
		
		finishedShowingStats=true;
	}

	/// <summary>
	/// Selects the single-player or co-op UI set, then builds every touch rectangle from the UI
	/// objects' screen positions, measures the stick radius from the left pad's collider, removes
	/// the UI set that is not used and sets the pad radius. It must run after splitScreen,
	/// survivalMode and footballField are read.
	/// </summary>
	private void InitUIControlsBounds ()
	{
		reviveButtonMaxScale=ReviveButton.localScale.x;
			
		// Split screen swaps the UI references to their co-op versions, and the score multipliers
		// and score display to the split-screen set. This must happen before any bounds are
		// computed from those references.
		if (splitScreen)
		{
			PlayerOneUI=CoOpPlayer1UI;
			LeftStick=CO_LeftStick;
			RightStick=CO_RightStick;	
			LeftControlPad=CO_LeftControlPad;
			RightControlPad=CO_RightControlPad;
			PauseButton=CO_PauseButton;
			
			AManager.instance.scoreMultiplier2X=AManager.instance.SplitScreenScoreMultiplier2X;
			AManager.instance.scoreMultiplier4X=AManager.instance.SplitScreenScoreMultiplier4X;
			AManager.instance.scoreMultiplier6X=AManager.instance.SplitScreenScoreMultiplier6X;
			AManager.instance.scoreMultiplier8X=AManager.instance.SplitScreenScoreMultiplier8X;
			AManager.instance.scoreMultiplier10X=AManager.instance.SplitScreenScoreMultiplier10X;
			AManager.instance.scoreParent=AManager.instance.SplitScreenScoreParent;
			AManager.instance.scoreText=AManager.instance.SplitScreenScoreText;
		}
		
		// The football field level keeps the score text hidden.
		if (!footballField)
		{
			AManager.instance.scoreText.gameObject.active=true;	
		}
		
		if (survivalMode)
		{
			shopButtonActive=false;
		}
			
		ReviveButton.gameObject.SetActiveRecursively(false);
		PauseButton.gameObject.active=true;
		ShopEnterButton.active=false;
		CO_ShopEnterButton.active=false;
		
		// compute bounding boxer in world coord and screen coord
		Vector2 weaponA_P1=(Vector2)mainCamera.WorldToScreenPoint(PlayerOneUI.WeaponSlotA.position);
		Vector2 weaponB_P1=(Vector2)mainCamera.WorldToScreenPoint(PlayerOneUI.WeaponSlotB.position);
		Vector2 weaponC_P1=(Vector2)mainCamera.WorldToScreenPoint(PlayerOneUI.WeaponSlotC.position);
		
		Vector2 weaponA_P2=(Vector2)mainCamera.WorldToScreenPoint(PlayerTwoUI.WeaponSlotA.position);
		Vector2 weaponB_P2=(Vector2)mainCamera.WorldToScreenPoint(PlayerTwoUI.WeaponSlotB.position);
		Vector2 weaponC_P2=(Vector2)mainCamera.WorldToScreenPoint(PlayerTwoUI.WeaponSlotC.position);
		
		Vector2 pauseButton=(Vector2)mainCamera.WorldToScreenPoint(PauseButton.position);
		
		Vector2 attackStick=(Vector2)mainCamera.WorldToScreenPoint(AttackStick.transform.position);
		
		Vector2 reviveButton=(Vector2)mainCamera.WorldToScreenPoint(ReviveButton.position);
		
		// pixel size 480x320		
		float unitarySize=UnityEngine.Screen.height/320.0f;
		float weaponsCircleSize=105.0f*unitarySize;
		float attackStickSize=110.0f*unitarySize;
		float pauseMenuButtonSize=80.0f*unitarySize;
		float reviveButtonSize=90.0f*unitarySize;
		
		leftHalfScreenBounds=new Rect (0, 0, UnityEngine.Screen.width/2.0f, UnityEngine.Screen.height);
		
		// Each rectangle is a square of the given size centered on the button's projected screen
		// position.
		reviveButtonBounds=new Rect( reviveButton.x - reviveButtonSize/2.0f,
										reviveButton.y - reviveButtonSize/2.0f,
										reviveButtonSize,
										reviveButtonSize);
		
		// bounds for the weapons icons		
		weaponABounds=new Rect( weaponA_P1.x - weaponsCircleSize/2.0f,
										weaponA_P1.y - weaponsCircleSize/2.0f,
										weaponsCircleSize,
										weaponsCircleSize);
										
		weaponBBounds=new Rect( weaponB_P1.x - weaponsCircleSize/2.0f,
										weaponB_P1.y - weaponsCircleSize/2.0f,
										weaponsCircleSize,
										weaponsCircleSize);
										
		weaponCBounds=new Rect( weaponC_P1.x - weaponsCircleSize/2.0f,
										weaponC_P1.y - weaponsCircleSize/2.0f,
										weaponsCircleSize,
										weaponsCircleSize);

		pauseMenuBounds=new Rect( pauseButton.x - pauseMenuButtonSize/2.0f,
										pauseButton.y - pauseMenuButtonSize/2.0f,
										pauseMenuButtonSize,
										pauseMenuButtonSize);

		attackStickBounds=new Rect( attackStick.x - attackStickSize/2.0f,
										attackStick.y - attackStickSize/2.0f,
										attackStickSize,
										attackStickSize);
		
		// Player two's weapon rectangles are only built in split screen, the only mode with player
		// two's touch weapons.
		if (splitScreen)
		{
			weaponABounds_P2=new Rect( weaponA_P2.x - weaponsCircleSize/2.0f,
										weaponA_P2.y - weaponsCircleSize/2.0f,
										weaponsCircleSize,
										weaponsCircleSize);
										
			weaponBBounds_P2=new Rect( weaponB_P2.x - weaponsCircleSize/2.0f,
										weaponB_P2.y - weaponsCircleSize/2.0f,
										weaponsCircleSize,
										weaponsCircleSize);
										
			weaponCBounds_P2=new Rect( weaponC_P2.x - weaponsCircleSize/2.0f,
										weaponC_P2.y - weaponsCircleSize/2.0f,
										weaponsCircleSize,
										weaponsCircleSize);
		}
		
		
		// Measures the stick radius. The knob is moved to the pad's right edge, half the
		// collider's width from its center, and the pixel distance on screen becomes the radius in
		// pixels, while the change in local x becomes the radius in local units. The knob then
		// goes back to the center, and the collider is destroyed.
		if (LeftControlPad.collider)
		{
			SetLeftStickActive(true);
			LeftStick.position=LeftControlPad.position;
			Vector3 tempPos=LeftStick.localPosition;
			LeftStick.position=LeftControlPad.position+LeftControlPad.collider.bounds.size.x/2.0f*Vector3.right;
			initialPadRadiusInPixels=(int)(mainCamera.WorldToScreenPoint(LeftControlPad.position) - mainCamera.WorldToScreenPoint(LeftStick.position)).magnitude;
			padRadiusInWorldSpace=Mathf.Abs(LeftStick.localPosition.x - tempPos.x);
			LeftStick.position=LeftControlPad.position;
			Destroy(LeftControlPad.collider);
		}
		else
		{
			Debug.LogError("Control Pad UI Limits not initialized");	
		}
		
		// Destroys the UI set that the current mode does not use. Single player passes CoOpMode to
		// ShowUIElements, so a network game still gets its co-op elements.
		if (splitScreen)
		{		
			Destroy(SinglePlayer_UI_Parent);
			PauseButton.gameObject.active=true;
			
			PlayerOneUI.ShowUIElements(survivalMode, true);
			PlayerTwoUI.ShowUIElements(survivalMode, true);
		}
		else
		{
			Destroy(COOP_UI_Parent);
			PlayerOneUI.ShowUIElements(survivalMode, CoOpMode);
		}
		
		// Needs initialPadRadiusInPixels from the measurement above, and the pads must stay in
		// place until the stick centers are read.
		InitControlPadRadius();
	}
	
	/// <summary>
	/// Rewrites EPP so a reload of GamePlay restarts the current level. Survival starts a fresh
	/// run: starting weapon only, score, difficulty and spawn counters at zero, and outside arcade
	/// mode the shop stock and wave reset. Campaign restores lives, weapons and score from the PPT_
	/// snapshot and clears the level's stats.
	/// </summary>
	public void ResetPlayerPrefsRestartLevel()
	{
		if (survivalMode)
		{
			EPP.SetFloat("PPS_TimeLevel", 0.001f);
			EPP.SetFloat("PPS_Health", playerControllerOne.MaxHealth);
			EPP.SetInt("PPS_WeaponA", 1);
			EPP.SetInt("PPS_WeaponB", 0);
			EPP.SetInt("PPS_WeaponC", 0);
			
			if (splitScreen)
			{
				EPP.SetInt("PPS_WeaponA_P2", 1);
				EPP.SetInt("PPS_WeaponB_P2", 0);
				EPP.SetInt("PPS_WeaponC_P2", 0);
				EPP.SetInt("PPS_CurrentWeapon_P2", 1);				
			}
			
			EPP.SetInt("PPS_CurrentWeapon", 1);
			EPP.SetInt("PPS_SpawnEnemiesCurrent", 0);
			EPP.SetFloat("PPS_CurrentDifficulty", 0.0f);
			EPP.SetInt("PPS_Score", 0);
			
			if (!AManager.ArcadeMode)
			{
				EPP.SetInt("PPWS_Weapon1", 1);
				// Clears shop slots 2 through 24 and keeps slot 1 owned, matching the starting
				// weapon written to PPS_WeaponA.
				for (int i=2; i<25; i++)
				{
					EPP.SetInt("PPWS_Weapon"+i, 0);
				}
				
				EPP.SetInt("PPS_CurrentWave", 1);				
			}
		}
		else
		{
			if(footballField)
			{
				EPP.SetInt("PP_FootballPlayerScore", 0);	
				EPP.SetInt("PP_FootballEnemyScore", 0);	
			}	
	
			EPP.SetFloat("PP_TimeLevel", 0.001f);
			EPP.SetInt("PP_CurrentRespawn", 0);
			EPP.SetFloat("PP_Health", playerControllerOne.MaxHealth);
			
			EPP.SetInt("PP_WeaponA", EPP.GetInt("PPT_WeaponA", 1));
			EPP.SetInt("PP_WeaponB", EPP.GetInt("PPT_WeaponB", 0));
			EPP.SetInt("PP_WeaponC", EPP.GetInt("PPT_WeaponC", 0));
			
			if (CoOpMode)
			{
				EPP.SetInt("PP_WeaponA_P2", EPP.GetInt("PPT_WeaponA_P2", 1));
				EPP.SetInt("PP_WeaponB_P2", EPP.GetInt("PPT_WeaponB_P2", 0));
				EPP.SetInt("PP_WeaponC_P2", EPP.GetInt("PPT_WeaponC_P2", 0));
				EPP.SetInt("PP_CurrentWeapon_P2", EPP.GetInt("PPT_CurrentWeapon_P2", 1));				
			}
			
			EPP.SetInt("PP_Lives", EPP.GetInt("PPT_Lives", 0));
			EPP.SetInt("PP_CurrentWeapon", EPP.GetInt("PPT_CurrentWeapon", 1));
			
			EPP.SetInt("PP_PowerUpsNumberPicked", 0);
			EPP.SetInt("PP_DamageDone", 0);
			EPP.SetInt("PP_ExtraSpawnedEnemies", 0);
			EPP.SetInt("PP_LivesLost", 0);
			
			if (!AManager.ArcadeMode)
			{
				EPP.SetInt("PP_TotalScore", EPP.GetInt("PPT_TotalScore", 0));
			}
			else
			{
				EPP.SetInt("PP_Score", 0);
			}
		}
		
		// The score multiplier restarts at 1 in either mode.
		EPP.SetInt("PP_ScoreMultiplierNew", 1);
		EPP.SetInt("PPA_TotalEnemiesKilled", AManager.TotalKilledEnemies);		
	}
	
	/// <summary>
	/// In co-op, an upgrade picked up by one player is mirrored on the partner through its Local
	/// method. Single player does nothing here, and a picker that is neither player is ignored.
	/// </summary>
	public void UpgradeMachineGun(PlayerController playerControllerWhoPickedPowerUp)
	{
		if (splitScreen || Utils.IsNetworkGame)
		{
			if (playerControllerWhoPickedPowerUp==playerControllerOne)
			{			
				playerControllerTwo.UpgradeMachineGunLocal();
			}
			else if (playerControllerWhoPickedPowerUp==playerControllerTwo)
			{
				playerControllerOne.UpgradeMachineGunLocal();	
			}
		}
	}
	
	public void UpgradeFlameThrower(PlayerController playerControllerWhoPickedPowerUp)
	{
		if (splitScreen || Utils.IsNetworkGame)
		{
			if (playerControllerWhoPickedPowerUp==playerControllerOne)
			{			
				playerControllerTwo.UpgradeFlameThrowerLocal();
			}
			else if (playerControllerWhoPickedPowerUp==playerControllerTwo)
			{
				playerControllerOne.UpgradeFlameThrowerLocal();	
			}		
		}
	}
	
	public void UpgradeRocketLauncher(PlayerController playerControllerWhoPickedPowerUp)
	{
		if (splitScreen || Utils.IsNetworkGame)
		{
			if (playerControllerWhoPickedPowerUp==playerControllerOne)
			{			
				playerControllerTwo.UpgradeRocketLauncherLocal();
			}
			else if (playerControllerWhoPickedPowerUp==playerControllerTwo)
			{
				playerControllerOne.UpgradeRocketLauncherLocal();	
			}		
		}
	}		

	/// <summary>
	/// Loads the head texture for a character id, with unknown ids falling back to the first head,
	/// and copies its pixels into a 64 by 64 block of PlayerOneUI's atlas. Slot 1 is at (192, 0),
	/// slot 2 at (192, 64) and slot 3 at (128, 64). SetPixels needs exactly 4096 colors here, so
	/// each head texture must be 64 by 64 and readable.
	/// </summary>
	private void InitCharacterIcon(int currentCharacter, int playerNumber)
	{
		Texture2D tempTexture;
		
		switch (currentCharacter)
		{
			case (int)PlayerController.PlayerCharacter.CharacterBob:
				tempTexture=(Texture2D)Resources.Load("Head_Bob", typeof(Texture2D));
				break;
			case (int)PlayerController.PlayerCharacter.CharacterJohnGore:
				tempTexture=(Texture2D)Resources.Load("Head_JohnGore", typeof(Texture2D));
				break;
			case (int)PlayerController.PlayerCharacter.CharacterScottish:
				tempTexture=(Texture2D)Resources.Load("Head_Scotish", typeof(Texture2D));
				break;
			case (int)PlayerController.PlayerCharacter.CharacterBobDead:
				tempTexture=(Texture2D)Resources.Load("Head_Bob_Dead", typeof(Texture2D));
				break;
			case (int)PlayerController.PlayerCharacter.CharacterJohnGoreDead:
				tempTexture=(Texture2D)Resources.Load("Head_JohnGore_Dead", typeof(Texture2D));
				break;
			case (int)PlayerController.PlayerCharacter.CharacterScottishDead:
				tempTexture=(Texture2D)Resources.Load("Head_Scotish_Dead", typeof(Texture2D));
				break;			
			case (int)PlayerController.PlayerCharacter.CharacterSanta:
				tempTexture=(Texture2D)Resources.Load("Head_Santa", typeof(Texture2D));
				break;
			case (int)PlayerController.PlayerCharacter.CharacterSantaDead:
				tempTexture=(Texture2D)Resources.Load("Head_Santa_Dead", typeof(Texture2D));
				break;
			default:
				tempTexture=(Texture2D)Resources.Load("Head_Bob", typeof(Texture2D));
				break;
		}	
		
		if (tempTexture)
		{
			Color[] pixelTexture=tempTexture.GetPixels();
			
			// Player numbers other than 1 to 3 copy nothing, though the atlas is still applied.
			switch (playerNumber)
			{
				case 1:
					PlayerOneUI.GuiAtlas.SetPixels(192, 0, 64, 64, pixelTexture);
					break;
				case 2:
					PlayerOneUI.GuiAtlas.SetPixels(192, 64, 64, 64, pixelTexture);
					break;
				case 3:
					PlayerOneUI.GuiAtlas.SetPixels(128, 64, 64, 64, pixelTexture);
					break;
			}
		
			// Apply uploads the changed pixels, so the new icon shows on screen.
			PlayerOneUI.GuiAtlas.Apply();
		}	
	}
	
	/// <summary>
	/// Freezes the game behind a message: the pause camera draws only the GUI error layer, the
	/// pause and stats groups are hidden, the OK button is shown, and both time scale and physics
	/// step are set to 0. The state OtherPlayerDisconnected makes the OK button the only active
	/// control.
	/// </summary>
	private void ShowNetworkDisconnectionMenu (string aMessage)
	{
			pauseCamera.cullingMask=1<<Cnst.LAYER_GUI_ERROR_MESSAGES;
			PauseMenuGroup.SetActiveRecursively(false);
			statsTextRight.transform.parent.gameObject.SetActiveRecursively(false);
			buttonOkUnderstoodServerClosed.gameObject.SetActiveRecursively(true);
		
			textDisconnectionMessage.text=aMessage;
			textDisconnectionMessage.gameObject.SetActiveRecursively(true);
		
			pauseBackground.gameObject.active=true;
			Paused=true;
			pauseCamera.enabled=true;
		
			currentPMenuState=PauseMenuState.OtherPlayerDisconnected;
			
			Time.timeScale=0.0f;
    		Time.fixedDeltaTime = 0.0f; 		
	}
	
	/// <summary>
	/// Unity calls this on the server when a client leaves. The player is kept so the OK handler
	/// can remove its RPCs and objects.
	/// </summary>
	private void OnPlayerDisconnected (NetworkPlayer player)
	{
		playerThatJustGotDisconnected=player;	
		ShowNetworkDisconnectionMenu("Client dropped out of the game");
	}
	
	private bool clientRequestedDisconnection=false;
	
	/// <summary>
	/// Only a client that did not choose to leave sees the menu; QuitLevelFromPauseMenu sets
	/// clientRequestedDisconnection first so a deliberate quit passes silently.
	/// </summary>
	private void OnDisconnectedFromServer (NetworkDisconnection info)
	{
		if (Network.isClient && !clientRequestedDisconnection)
		{
			if (info==NetworkDisconnection.LostConnection)
			{
				Debug.Log("Lost connection to the server");		
			}
			else
			{			
				Debug.Log("Successfully diconnected from the server");
			}
		
			ShowNetworkDisconnectionMenu("Server shut down");
		}	
	}	
	
	private IEnumerator PlayButtonClickedAnimation(Collider button)
	{
		Animation animToPlay=button.transform.GetChild(0).animation;
		animToPlay.Play("clicked");
		yield return new WaitForSeconds(0.3f);
	}	
	
	/// <summary>
	/// Network games create characters through Network.Instantiate. Offline, each character's scene
	/// is loaded additively, reading survival or campaign keys, with a second character only in
	/// split screen. The loaded controllers then reach this class through InitPlayer.
	/// </summary>
	private void LoadCharacterInLevel()
	{
		if (Utils.IsNetworkGame)
		{
			InstantiateNetworkPlayers();
		}
		else
		{
			if (survivalMode)
			{
				currentPlayerOneCharacter=EPP.GetInt("PPS_Character", Cnst.CHARACTER_BOB);
				LoadCharacterAdditive(currentPlayerOneCharacter, 1);
				
				if (splitScreen)
				{
					currentPlayerTwoCharacter=EPP.GetInt("PPS_Character_P2", Cnst.CHARACTER_SCOTSMAN);
					LoadCharacterAdditive(currentPlayerTwoCharacter, 2);					
				}
			}
			else
			{
				currentPlayerOneCharacter=EPP.GetInt("PP_Character", Cnst.CHARACTER_BOB);
				LoadCharacterAdditive(currentPlayerOneCharacter, 1);
				
				if (splitScreen)
				{
					currentPlayerTwoCharacter=EPP.GetInt("PP_Character_P2", Cnst.CHARACTER_SCOTSMAN);
					LoadCharacterAdditive(currentPlayerTwoCharacter, 2);
				}
			}
		}
	}
	
	/// <summary>
	/// Loads the chosen character's scene on top of the current one, with unknown ids falling back
	/// to the first character, and then puts its head icon into the given atlas slot.
	/// </summary>
	private void LoadCharacterAdditive(int currentCharacter, int playerNumber)
	{
		switch (currentCharacter)
		{
			case (int)PlayerController.PlayerCharacter.CharacterBob:
				Application.LoadLevelAdditive("Player_Bob");
				break;
			case (int)PlayerController.PlayerCharacter.CharacterJohnGore:
				Application.LoadLevelAdditive("Player_John");
				break;
			case (int)PlayerController.PlayerCharacter.CharacterScottish:
				Application.LoadLevelAdditive("Player_Scotish");
				break;
			case (int)PlayerController.PlayerCharacter.CharacterSanta:
				Application.LoadLevelAdditive("Player_Santa");
				break;
			default:
				Application.LoadLevelAdditive("Player_Bob");
				break;
		}
		
		InitCharacterIcon(currentCharacter, playerNumber);
	}
	
	/// <summary>
	/// Reloads GamePlay behind the loading screen. In a network game, CustomLoadLevel only proceeds
	/// on the server.
	/// </summary>
	public void RestartLevel()
	{
		ShowLoadingScreen();
		CustomLoadLevel("GamePlay");
	}
	
	/// <summary>
	/// Hands a player its three weapon slots and starting weapon from EPP, with the Debug fields as
	/// defaults for missing keys. Campaign player two falls back first to player one's keys, then
	/// to the Debug values.
	/// </summary>
	public void LoadPlayerPrefs (bool playerOne, bool survivalMode)
	{
		int weapon_A=DebugWeaponA;
		int weapon_B=DebugWeaponB;
		int weapon_C=DebugWeaponC;
		int startWeapon=1;			
		
		if (survivalMode)
		{	
			if (playerOne)
			{
				weapon_A=EPP.GetInt("PPS_WeaponA", DebugWeaponA);				
				weapon_B=EPP.GetInt("PPS_WeaponB", DebugWeaponB);
				weapon_C=EPP.GetInt("PPS_WeaponC", DebugWeaponC);
				startWeapon=EPP.GetInt("PPS_CurrentWeapon", 1);					
				playerControllerOne.InitWeaponSlots(weapon_A, weapon_B, weapon_C, startWeapon);
			}
			else
			{
				weapon_A=EPP.GetInt("PPS_WeaponA_P2", DebugWeaponA);				
				weapon_B=EPP.GetInt("PPS_WeaponB_P2", DebugWeaponB);
				weapon_C=EPP.GetInt("PPS_WeaponC_P2", DebugWeaponC);
				startWeapon=EPP.GetInt("PPS_CurrentWeapon_P2", 1);
				playerControllerTwo.InitWeaponSlots(weapon_A, weapon_B, weapon_C, startWeapon);
			}
		}
		else
		{
			if (playerOne)
			{
				weapon_A=EPP.GetInt("PP_WeaponA", DebugWeaponA);				
				weapon_B=EPP.GetInt("PP_WeaponB", DebugWeaponB);
				weapon_C=EPP.GetInt("PP_WeaponC", DebugWeaponC);
				startWeapon=EPP.GetInt("PP_CurrentWeapon", 1);					
				playerControllerOne.InitWeaponSlots(weapon_A, weapon_B, weapon_C, startWeapon);
			}
			else
			{				
				weapon_A=EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", DebugWeaponA));
				weapon_B=EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", DebugWeaponB));
				weapon_C=EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", DebugWeaponC));
				startWeapon=EPP.GetInt("PP_CurrentWeapon_P2", 1);
				playerControllerTwo.InitWeaponSlots(weapon_A, weapon_B, weapon_C, startWeapon);
			}
		}
	}
	
	/// <summary>
	/// Called once per character. Every player is first added to AManager's playerList. In split
	/// screen, the first call becomes player one and the second becomes player two; the level and
	/// the spawn coroutine start only after the second. Otherwise the first call becomes player one
	/// and starts the level at once, and a second call, only in a network game, becomes the remote
	/// partner.
	/// </summary>
	public void InitPlayer (PlayerController aPlayerController)
	{
		AManager.instance.playerList.Add(new AttackerInfo(aPlayerController.transform, 0.0f));
		
		if (splitScreen)
		{
			if (!loadedOnePlayer)
			{
				loadedOnePlayer=true;
				playerControllerOne=aPlayerController;	
				PlayerOneUI.CurrentPlayerController=playerControllerOne;
				PlayerOneUI.CurrentPlayerNumber=1;
				playerControllerOne.FootBallField=footballField;		
				playerControllerOne.CharacterType=currentPlayerOneCharacter;		
				// Split screen always uses auto aim for both players.
				playerControllerOne.ShootStickMode=false;
				playerControllerOne.FoundPowerUps=EPP.GetInt("PP_PowerUpsNumberPicked", 0);
				playerControllerOne.TimesDied=EPP.GetInt("PP_LivesLost", 0);
				playerControllerOne.PlayerUI=PlayerOneUI;
				LoadPlayerPrefs(true, survivalMode);
				playerControllerOne.StartCheckingEnemyTargets();
				SetLeftStickActive(true);
				
				mainCameraController.Target=playerControllerOne.transform;
				
				// In split screen, player one keeps its green circle and player two keeps its blue
				// one; the other circle is destroyed.
				if (playerControllerOne.CircleBlue)
				{
					Destroy(playerControllerOne.CircleBlue);	
				}
				
				if (playerControllerOne.CircleGreen)
				{
					playerControllerOne.CircleGreen.active=true;	
				}				
			}
			else
			{
				playerControllerTwo=aPlayerController;
				PlayerTwoUI.CurrentPlayerController=playerControllerTwo;	
				PlayerTwoUI.CurrentPlayerNumber=2;
				playerControllerTwo.FootBallField=footballField;	
				playerControllerTwo.CharacterType=currentPlayerTwoCharacter;					
				playerControllerTwo.ShootStickMode=false;
				playerControllerTwo.FoundPowerUps=EPP.GetInt("PP_PowerUpsNumberPicked", 0);
				playerControllerTwo.TimesDied=EPP.GetInt("PP_LivesLost", 0);
				playerControllerTwo.PlayerUI=PlayerTwoUI;
				LoadPlayerPrefs(false, survivalMode);	
				playerControllerTwo.StartCheckingEnemyTargets();
				SetRightStickActive(RightStickMode.Pads);
				
				if (levelStatus)
				{
					levelStatus.LoadEnvironmentLevel(DebugLevelToLoad);
					StartCoroutine(InitialPlayerSpawn ());	
				}
				else
				{
					Debug.LogError("Level Status not set right in Main Controller");
				}
				
				mainCameraController.TargetSecondary=playerControllerTwo.transform;
				
				if (playerControllerTwo.CircleBlue)
				{
					playerControllerTwo.CircleBlue.active=true;	
				}
				
				if (playerControllerTwo.CircleGreen)
				{
					Destroy(playerControllerTwo.CircleGreen);
				}
			}
			
			if (playerControllerOne && playerControllerTwo)
			{
				playersLoadedInLevel=true;	
			}
		}
		else
		{
			if (playerControllerOne==null)
			{
				playerControllerOne=aPlayerController;
				PlayerOneUI.CurrentPlayerController=playerControllerOne;
				PlayerOneUI.CurrentPlayerNumber=1;
				playerControllerOne.FootBallField=footballField;	
				playerControllerOne.CharacterType=currentPlayerOneCharacter;	
				mainCameraController.Target=playerControllerOne.transform;
				playerControllerOne.ShootStickMode=ShootStickMode;	
				playerControllerOne.FoundPowerUps=EPP.GetInt("PP_PowerUpsNumberPicked", 0);
				playerControllerOne.TimesDied=EPP.GetInt("PP_LivesLost", 0);
				playerControllerOne.PlayerUI=PlayerOneUI;
				
				// In a network game, player one's weapons are loaded later, when the partner's
				// InitPlayer call arrives.
				if (!Utils.IsNetworkGame)
				{
					LoadPlayerPrefs(true, survivalMode);
				}
			
				// The auto-aim button shows red while aiming by stick or mouse and green while
				// auto aim is on.
				if (ShootStickMode)
				{
					autoAimButton.renderer.material.color=Color.red;
					playerControllerOne.SetAutoAimModeSimple(false);
				}
				else
				{
					playerControllerOne.SetAutoAimModeSimple(true);
					autoAimButton.renderer.material.color=Color.green;
				}
										
				if (playerControllerOne)
				{
					playersLoadedInLevel=true;
				}
				else
				{
					Debug.LogError("Player Not Loaded In Level");
				}
				
				if (levelStatus)
				{
					levelStatus.LoadEnvironmentLevel(DebugLevelToLoad);
					StartCoroutine(InitialPlayerSpawn ());					
				}
				else
				{
					Debug.LogError("Level Status not set right in Main Controller");
				}
			
				// destroy touch controls
				if (playerControllerOne.CircleBlue)
				{
					Destroy(playerControllerOne.CircleBlue);	
				}
				
				if (playerControllerOne.CircleGreen)
				{
					Destroy(playerControllerOne.CircleGreen);
				}
			}
			else if (Utils.IsNetworkGame)
			{
				// The second call in a network game loads player one's weapons, applies the aim
				// mode and registers the partner as the camera's secondary target.
				LoadPlayerPrefs(true, survivalMode);	
				playerControllerOne.SetAutoAimMode(!ShootStickMode);
				playerControllerTwo=aPlayerController;
				mainCameraController.TargetSecondary=playerControllerTwo.transform;
				
				// Called after the partner was added to playerList at the top of this method.
				AManager.instance.playerList.ReArrangeList();
				
				if (playerControllerTwo.CircleBlue)
				{
					Destroy(playerControllerTwo.CircleBlue);	
				}
				
				if (playerControllerTwo.CircleGreen)
				{
					Destroy(playerControllerTwo.CircleGreen);	
				}
			}
		}
	}
	
	/// <summary>
	/// Leaves the pause camera on if the game is paused, since the pause menu is drawn by that
	/// camera.
	/// </summary>
	public void HideLoadingScreen()
	{
		if (loadingScreenBackground)
		{
			if (!Paused)
			{
				pauseCamera.enabled=false;	
			}
			
			loadingScreenBackground.gameObject.SetActiveRecursively(false);
		}
	}	
	
	/// <summary>
	/// Initialises the scene in dependency order: orientation and cursor, the sensitivity slider,
	/// mode flags from EPP, then InitUIControlsBounds, the aim mode and stick rest positions, audio
	/// toggles, the LevelStatus lookup and finally the loading screen.
	/// </summary>
	private void Awake()
	{
		Utils.SetScreenOrientation(false);
		Screen.showCursor=false;
		
		// Needs a BoxCollider on the slider. A quarter of its width is the half span the knob may
		// travel either side of the track's center, which is taken as position minus
		// localPosition.
		colliderSizeWorld=((BoxCollider)buttonSensitivitySlider.collider).size.x/4.0f;
		marginLeftWorld=(buttonSensitivitySlider.transform.position-buttonSensitivitySlider.transform.localPosition).x-colliderSizeWorld;
		marginRightWorld=(buttonSensitivitySlider.transform.position-buttonSensitivitySlider.transform.localPosition).x+colliderSizeWorld;
		
		mouseSensitivity=EPP.GetFloat("PP_MouseSensitivity", 1.0f);
		Vector3 tempPosition=buttonSensitivitySlider.transform.position;
		// Places the knob from the saved sensitivity: 1 maps to the left end, 3 to the right end,
		// and 2 to the middle. With ends at -0.1 and 0.1, a sensitivity of 2 puts the knob at 0.
		tempPosition.x=((marginRightWorld-marginLeftWorld)*(mouseSensitivity-1.0f))/2.0f+marginLeftWorld;
		buttonSensitivitySlider.transform.position=tempPosition;
		
		mouseCursor.gameObject.active=false;
		
		mouseCursor3D.animation["locked"].speed=0.6f;
		mouseCursor3D.animation["open"].speed=0.6f;		
		
		// Split screen, survival mode, the saved level time and the level are all read from prefs
		// before InitUIControlsBounds, which depends on all but the time.
		splitScreen=EPP.GetInt("PP_Split_Screen", DebugSplitScreenMode)==1;
		
		if (!mainCamera)
		{
			mainCamera=Camera.main;	
		}
		
		mainCameraController=(SimpleFollowCamera)(mainCamera.GetComponent(typeof(SimpleFollowCamera)));
		
		if (!mainCameraController)
		{
			Debug.Log("error: no main camera set on iphoneAnalogSticks");
		}
		
		survivalMode=EPP.GetInt("PPS_Survival_Mode", DebugSurvivalMode)==1;
		
		if (survivalMode)
		{
			levelTimeOnLoad=EPP.GetFloat("PPS_TimeLevel", 0.0f);	
		}
		else
		{
			levelTimeOnLoad=EPP.GetFloat("PP_TimeLevel", 0.0f);
		}
		
		currentLevel=EPP.GetInt("PP_CurrentLevel", 1);
		// Level 8 is treated as the football field, which changes score display, spawn positions
		// and the restart reset.
		footballField=currentLevel==8;
		
		InitUIControlsBounds();
		keepScore=EPP.GetInt("PP_KeepScore", 0)==1;
		
		hard=EPP.GetInt("PP_Difficulty", Cnst.EASY)==Cnst.HARD;	
		
		// Split screen forces auto aim. Otherwise PP_AutoAim reading 0 selects aiming by stick or
		// mouse.
		if (splitScreen)
		{
			ShootStickMode=false;	
		}
		else
		{
			ShootStickMode=EPP.GetInt("PP_AutoAim", 0)==0;
		}
		
		// Captured after InitUIControlsBounds put the knobs back at their pad centers, so these
		// are the true rest positions.
		LeftStickCenterLocalPosition=LeftStick.localPosition;	
		RightStickCenterLocalPosition=RightStick.localPosition;
		
		musicOn=EPP.GetInt("PP_MusicOn", 1)==1;
		Utils.sfxOn=EPP.GetInt("PP_SfxOn", 1)==1;
		vfxOn=EPP.GetInt("PP_VfxOn", 1)==1;
		
		showPads=EPP.GetInt("PP_ShowPads", 1)==1;
		
		if (musicOn)
		{
			mainCameraController.StartMusic();
			musicButton.renderer.material.color=Color.green;
		}
		else
		{
			mainCameraController.StopMusic();
			musicButton.renderer.material.color=Color.red;
		}
		
		if (vfxOn)
		{
			VoiceManager.VfxOn=true;
			vfxButton.renderer.material.color=Color.green;
		}
		else
		{
			VoiceManager.VfxOn=false;
			vfxButton.renderer.material.color=Color.red;	
		}
		
		// The sfx button's colors are the reverse of the others: red while sound effects are on.
		// With effects off, music and voices are silenced and their buttons locked, but their
		// saved settings stay.
		if (Utils.sfxOn)
		{
			sfxButton.renderer.material.color=Color.red;
			
			musicButActive=true;
			vfxButActive=true;
		}
		else
		{
			sfxButton.renderer.material.color=Color.green;
			musicButton.renderer.material.color=Color.red;
			vfxButton.renderer.material.color=Color.red;
		
			musicButActive=false;
			vfxButActive=false;
			VoiceManager.VfxOn=false;
		}

		levelStatus=(LevelStatus)FindObjectOfType(typeof(LevelStatus));
		
		if (!levelStatus)
		{
			Debug.Log("No link to Level Status");
		}
	
		// The loading screen stays up until HideLoadingScreen is called.
		ShowLoadingScreen();
	}
	
	/// <summary>
	/// Hides the confirm, pause, stats and survival groups through their parents, then shows the
	/// loading background on the pause camera.
	/// </summary>
	public void ShowLoadingScreen()
	{	
		buttonYesConfirm.transform.parent.gameObject.SetActiveRecursively(false);
		
		PauseMenuGroup.SetActiveRecursively(false);	
		statsTextRight.transform.parent.gameObject.SetActiveRecursively(false);	
		buttonSurvivalRetry.transform.parent.gameObject.SetActiveRecursively(false);      
		
		if (loadingScreenBackground)
		{
			loadingScreenBackground.gameObject.SetActiveRecursively(true);
			pauseCamera.gameObject.active=true;
			pauseCamera.enabled=true;
		}
	}
	
	/// <summary>
	/// Single player only. The left stick always follows showPads, while the right control depends
	/// on the weapon: none without a weapon, the attack button for melee, and for ranged weapons
	/// the aiming pad when aiming by stick or the attack button under auto aim.
	/// </summary>
	public void ShowPads()
	{
		if (!splitScreen)
		{
			if (showPads)
			{
				SetLeftStickActive(true);
				showPadsButton.renderer.material.color=Color.green;
				
				switch (playerControllerOne.currentWeaponMode())
				{
					case PlayerController.WeaponMode.None:
						SetRightStickActive(RightStickMode.None);
						break;
					case PlayerController.WeaponMode.Melee:
						SetRightStickActive(RightStickMode.AttackStick);
						break;
					case PlayerController.WeaponMode.Ranged:
						if (ShootStickMode)
						{
							SetRightStickActive(RightStickMode.Pads);
						}
						else
						{
							SetRightStickActive(RightStickMode.AttackStick);	
						}
						break;
				}
			}
			else
			{
				SetLeftStickActive(false);
				SetRightStickActive(RightStickMode.None);
				showPadsButton.renderer.material.color=Color.red;
			}	
		}		
	}
	
	/// <summary>
	/// Closes the weapons shop and resumes. On a normal exit, a network client first sends its
	/// prefs and every shop slot from 2 to 24 to the server, the players' weapons are reloaded from
	/// EPP, and the stats are saved. A forced exit skips these steps and only hides the shop.
	/// </summary>
	public void HideWeaponsShop(bool forcedExit)
	{
		Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);

		if (Utils.IsNetworkGame && !forcedExit && Network.isClient)
		{
			Utils.SendPrefsFromClientToServer(LevelStateMachine.networkView, Utils.PrefsMode.WeaponsUpdateSurvival);
			
			for (int i=2; i<25; i++)
			{
				LevelStateMachine.networkView.RPC("SendPrefsToServerPurchasedWeaponsSurvivalRPC", RPCMode.Others , i, EPP.GetInt("PPWS_Weapon"+i, 0));
			}
		}
		
		shopButtonActive=false;
		
		if (ShopEnterButton)
		{
			ShopEnterButton.active=false;
		}
		
		if (CO_ShopEnterButton)
		{
			CO_ShopEnterButton.active=false;
		}
		
		if (!forcedExit)
		{
			LoadPlayerPrefs(true, survivalMode);
			if (splitScreen)
			{
				LoadPlayerPrefs(false, survivalMode);
			}			
		}

		weaponsShop.gameObject.SetActiveRecursively(false);
		
		if(!forcedExit)
		{
			SavePPStats();			
		}
		
		weaponsShopMenu=false;
		ResumeFromPause();
	}
	
	/// <summary>
	/// Moves the players to their start points once the level is ready. The campaign waits for the
	/// additive level and uses its respawn point: server to the right, client to the left, split
	/// screen with player one left and player two right. Survival and the football field use fixed
	/// offline positions. In a network game, the coroutine then waits for the partner and, a second
	/// later, turns on its position smoothing.
	/// </summary>
	private IEnumerator InitialPlayerSpawn ()
	{
		if (!footballField && !survivalMode)
		{
			while (!levelStatus.AdditiveLevelLoaded)
			{
				yield return null;	
			}
			
			Transform respawnPoint=levelStatus.GetCurrentRespawnPoint();
			
			if (respawnPoint)
			{				
				if (Utils.IsNetworkGame)
				{
					if (Network.isServer)
					{
						playerControllerOne.TeleportTo(respawnPoint.position+Vector3.right);						
					}
					else
					{
						playerControllerOne.TeleportTo(respawnPoint.position+Vector3.left);			
					}
				}
				else
				{
					if (splitScreen)
					{
						playerControllerOne.TeleportTo(respawnPoint.position+Vector3.left);	
						if(playerControllerTwo)
						{
							playerControllerTwo.TeleportTo(respawnPoint.position+Vector3.right);
							// Converts the respawn point's forward x and z into the 2D looking
							// direction.
							playerControllerTwo.LookingDirection=new Vector3(respawnPoint.forward.x, respawnPoint.forward.z);
						}									
					}
					else
					{
						playerControllerOne.TeleportTo(respawnPoint.position);		
					}				
					
					playerControllerOne.LookingDirection=new Vector3(respawnPoint.forward.x, respawnPoint.forward.z);
				}

				if (splitScreen)
				{
					// The camera starts at the midpoint between the two players.
					mainCameraController.TeleportTo((playerControllerOne.Position+playerControllerTwo.Position)/2.0f);
				}
				else
				{
					mainCameraController.TeleportTo(playerControllerOne.Position);					
				}
			}
			else
			{
				Debug.LogError("respawn point not found in iPhoneAnalogSticks");	
			}
		}
		else
		{
			if (!Utils.IsNetworkGame)
			{
				playerControllerOne.TeleportTo(new Vector3(-3.200f, 0, 0));
				
				if(playerControllerTwo)
				{
					playerControllerTwo.TeleportTo(new Vector3(-0.12f, 0, -0.85f));	
				}

				if (splitScreen)
				{
					mainCameraController.TeleportTo((playerControllerOne.Position+playerControllerTwo.Position)/2.0f);
				}
				else
				{
					mainCameraController.TeleportTo(playerControllerOne.Position);					
				}
			}
		}
	
		if (Utils.IsNetworkGame)
		{
			while(playerControllerTwo==null)
			{
				yield return null;	
			}
			
			yield return new WaitForSeconds(1.0f);
			
			NetworkPlayerStatesSync npss=(NetworkPlayerStatesSync)playerControllerTwo.GetComponent(typeof(NetworkPlayerStatesSync));
			npss.lerpTowardsPosition=true;
		}		
	}
		
	/// <summary>
	/// Saves the slider's sensitivity, closes every pause group and restores time.
	/// </summary>
	public void ResumeGameFromPauseMenu()
	{
		EPP.SetFloat("PP_MouseSensitivity", mouseSensitivity);
		
		Utils.PlayClipAtPoint(menuClickBack, mainCamera.transform.position);
		
		buttonNoConfirm.transform.parent.gameObject.SetActiveRecursively(false);	
		OptionsMenuGroup.SetActiveRecursively(false);
		PauseMenuGroup.SetActiveRecursively(false);
		pauseBackground.gameObject.active=false;
		ResumeFromPause();
	}	
	
	/// <summary>
	/// Restores time before resetting prefs and reloading. In a network game, the other peer is
	/// told to reset its prefs too, and only the server goes on to reload.
	/// </summary>
	private void RestartLevelFromPauseMenu()
	{
		Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
		
		PauseMenuGroup.SetActiveRecursively(false);
		pauseBackground.gameObject.active=false;
		ResumeFromPause();
		ResetPlayerPrefsRestartLevel();
		
		if (Utils.IsNetworkGame)
		{
			levelStatus.networkView.RPC("ResetPrefsForLevelRestartRPC", Utils.OtherNetworkPlayer);	
			RestartLevel();
		}
		else
		{
			RestartLevel();
		}
	}
	
	/// <summary>
	/// Sets clientRequestedDisconnection before disconnecting, so OnDisconnectedFromServer does not
	/// show the server-shutdown menu. Survival progress is saved before the main menu loads.
	/// </summary>
	private void QuitLevelFromPauseMenu()
	{
		clientRequestedDisconnection=true;
		Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
		
		PauseMenuGroup.SetActiveRecursively(false);
		pauseBackground.gameObject.active=false;
		ResumeFromPause();
		
		if (survivalMode)
		{
			SavePPStats();	
		}
		
		LevelStatus.otherPlayerFinishedLoading=false;
		Utils.DisconnectFromServer();
		ResumeFromPause();
		mouseCursor.gameObject.active=false;
		Application.LoadLevel("MainMenu");				
	}	
	
	/// <summary>
	/// The confirm dialog and the pause menu's character share the same space, so showing one hides
	/// the other.
	/// </summary>
	private void ActivateConfirmMenu(bool active, string aMessage)
	{
		buttonNoConfirm.transform.parent.gameObject.SetActiveRecursively(active);
		textMeshConfirmMessage.text=aMessage;
		pauseBob.active=!active;
	}
	
	/// <summary>
	/// Keeps NetworkLoadLevelFromGameplay from starting a second network load in the same scene.
	/// </summary>
	private bool startedLevelLoad=false;
	
	/// <summary>
	/// Offline, the level loads directly. In a network game, only the server starts the
	/// synchronised load; a client just clears otherPlayerFinishedLoading and waits for the
	/// server's RPC.
	/// </summary>
	private void CustomLoadLevel(string levelToLoad)
	{
		if (Utils.IsNetworkGame)
		{
			LevelStatus.otherPlayerFinishedLoading=false;
					
			if (Network.isServer)
			{	
				NetworkLoadLevelFromGameplay(levelToLoad);
			}
		}
		else
		{
			Application.LoadLevel(levelToLoad);	
		}	
	}
	
	/// <summary>
	/// Server side of a synchronised load: clear both hidden flags, show the loading screen here
	/// and on the client, tell every peer to hide its characters, then wait for both to confirm.
	/// </summary>
	private void NetworkLoadLevelFromGameplay(string levelToLoad)
	{
		if (!startedLevelLoad && Network.isServer)
		{
			startedLevelLoad=true;
			playersAreHiddenOnServer=false;
			playersAreHiddenOnClient=false;
			
			ShowLoadingScreen();
			levelStatus.networkView.RPC("C_ShowLoadingScreen", RPCMode.Others);
			levelStatus.networkView.RPC("CS_HidePlayerCharacters", RPCMode.All);			
			StartCoroutine (WaitUntilBothDevicesHaveThePlayersHidden(levelToLoad));
		}
	}
	
	public void CheckIfPlayerCharactersAreHidden()
	{
		StartCoroutine (WaitUntilBothPlayerCharactersAreHidden());	
	}
	
	/// <summary>
	/// Polls until player one's object is deactivated. The server then sets its own flag, while a
	/// client reports back to the server by RPC.
	/// </summary>
	private IEnumerator WaitUntilBothPlayerCharactersAreHidden()
	{
		Debug.Log("Started waiting until both player characters are hidden");
		
		while (playerControllerOne.gameObject.active==true)
		{ 
			yield return null;	
		}
		
		if (Network.isServer)
		{
			Debug.Log("Both player characters are hidden on server");
			PlayersAreHiddenOnServer=true;
		}	
		else
		{
			Debug.Log("Both player characters are hidden on client");
			levelStatus.networkView.RPC("S_OtherDeviceFinishedHidingPlayers", Utils.OtherNetworkPlayer);
		}
	}
	
	/// <summary>
	/// Only the server waits. Once both peers have hidden their characters, every peer is told by
	/// RPC to load the level.
	/// </summary>
	private IEnumerator WaitUntilBothDevicesHaveThePlayersHidden(string levelToLoad)
	{
		Debug.Log("Started waiting until both devices have the players hidden");
		
		if (Network.isServer)
		{
			while (!playersAreHiddenOnClient || !playersAreHiddenOnServer)
			{
				yield return null;	
			}
			
			levelStatus.networkView.RPC("CS_LoadLevel", RPCMode.All, levelToLoad);			
		}
	}

	/// <summary>
	/// Pause-time input. It stops player one's movement, then either lets the shop take the touches
	/// or acts on the first GUI touch: a new touch is handled according to currentPMenuState, and a
	/// moving touch drags the sensitivity slider. Escape resumes from any pause state.
	/// </summary>
	private void UpdatePauseMenu()
	{
		playerControllerOne.MovementDirection=Vector2.zero;

		if (weaponsShopMenu)
		{
			weaponsShop.UpdateTouch();	
		}
		else
		{
			// gui touch for the buttons menu
			if (InputGUI.touchCount>0)
			{
				TouchGUI aGUITouch=InputGUI.GetTouch(0);
				Collider aGUITouchTowardsCollider=InputGUI.GetHitCollider(aGUITouch.position, pauseCamera);
				
				if (aGUITouch.phase==TouchPhase.Began)
				{
					switch (currentPMenuState)
					{
						case PauseMenuState.PauseMenu:
							if (resumeButton==aGUITouchTowardsCollider)
							{
								// A network game tells the other peer to resume as well.
								if (Utils.IsNetworkGame)
								{
									levelStatus.StartResumeGameFromPauseMenuRPC();				
								}
								
								ResumeGameFromPauseMenu();																								
							}
							else if (restartButton==aGUITouchTowardsCollider)
							{
								ActivateConfirmMenu(true, "你确定\n你要\n重新开始？");
								currentPMenuState=PauseMenuState.ConfirmRestartLevel;
							}
							else if (optionsButton==aGUITouchTowardsCollider)
							{
								Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
								
								PauseMenuGroup.SetActiveRecursively(false);	
								OptionsMenuGroup.SetActiveRecursively(true);
								currentPMenuState=PauseMenuState.OptionsMenu;
								
								// The show-pads toggle is hidden in the options screen.
								showPadsButton.gameObject.SetActiveRecursively(false);
							}
							else if (quitButton==aGUITouchTowardsCollider)
							{
								ActivateConfirmMenu(true, "你确定\n你要\n退回到菜单？");
								currentPMenuState=PauseMenuState.ConfirmQuit;
							}					
							break;
						case PauseMenuState.OptionsMenu:								
							if (autoAimButton==aGUITouchTowardsCollider)
							{
								Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
								SwitchAutoAimMode();									
							}	
							else if (musicButton==aGUITouchTowardsCollider && musicButActive)
							{
								Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
								
								if (musicOn)
								{
									EPP.SetInt("PP_MusicOn", 0);
									musicOn=false;
									mainCameraController.StopMusic();	
									musicButton.renderer.material.color=Color.red;								
								}
								else
								{
									EPP.SetInt("PP_MusicOn", 1);
									musicOn=true;
									mainCameraController.StartMusic();	
									musicButton.renderer.material.color=Color.green;								
								}
							}
							else if (sfxButton==aGUITouchTowardsCollider)
							{
								Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
								
								// Turning sound effects off also silences music and voices and
								// locks their buttons. Turning them back on restores music and
								// voices from their own saved settings.
								if (Utils.sfxOn)
								{
									EPP.SetInt("PP_SfxOn", 0);
									Utils.sfxOn=false;
									sfxButton.renderer.material.color=Color.green;
									
									musicButton.renderer.material.color=Color.red;
									vfxButton.renderer.material.color=Color.red;
									vfxButActive=false;
									
									mainCameraController.StopMusic();	
									VoiceManager.VfxOn=false;

									musicButActive=false;
								}
								else
								{
									EPP.SetInt("PP_SfxOn", 1);
									Utils.sfxOn=true;	
									
									musicButActive=true;
									vfxButActive=true;			
									
									sfxButton.renderer.material.color=Color.red;
										
									if (musicOn)
									{
										mainCameraController.StartMusic();	
										musicButton.renderer.material.color=Color.green;								
									}
									else
									{
										musicButton.renderer.material.color=Color.red;										
									}
									
									if (vfxOn)
									{
										vfxButton.renderer.material.color=Color.green;
										VoiceManager.VfxOn=true;
									}
									else
									{
										vfxButton.renderer.material.color=Color.red;	
										VoiceManager.VfxOn=false;
									}
								}
							}
							else if (showPadsButton==aGUITouchTowardsCollider)
							{
								Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
								
								if (showPads)
								{
									EPP.SetInt("PP_ShowPads", 0);
									this.showPads=false;
									
									SetLeftStickActive(false);
									SetRightStickActive(RightStickMode.None);
									
							    	showPadsButton.renderer.material.color=Color.red;
								}
								else
								{
									EPP.SetInt("PP_ShowPads", 1);
									showPads=true;
									
									ShowPads();
							    	showPadsButton.renderer.material.color=Color.green;
								}								
							}
							else if (vfxButton==aGUITouchTowardsCollider && vfxButActive)
							{
								Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
								
								if (vfxOn)
								{
									EPP.SetInt("PP_VfxOn", 0);
									vfxOn=false;
									VoiceManager.VfxOn=false;
									vfxButton.renderer.material.color=Color.red;
								}
								else
								{
									EPP.SetInt("PP_VfxOn", 1);
									vfxOn=true;
									VoiceManager.VfxOn=true;
									// Plays a taunt as audible feedback that voices are back on.
									VoiceManager.instance.PlayRandomTaunt();
									vfxButton.renderer.material.color=Color.green;
								}
							}
							else if (optionsBackButton==aGUITouchTowardsCollider)
							{
								Utils.PlayClipAtPoint(menuClickBack, mainCamera.transform.position);
								
								ShowPauseMainMenu();
								OptionsMenuGroup.SetActiveRecursively(false);
							}
							break;						
						// A tap during the stats animation only sets skipStats. Once finished, a
						// tap leaves for the story end after the last level and for level select
						// otherwise. A network client cannot leave by itself and shows a one-time
						// waiting message until the server loads for both.
						case PauseMenuState.StoryStatsMenu:
							if (!finishedShowingStats)
							{
								if (!skipStats)
								{
									skipStats=true;	
								}
							}
							else
							{
								if (currentLevel==Cnst.TOTAL_LEVELS)
								{
									if (Utils.IsNetworkGame)
									{
										if (Network.isServer)
										{	
											NetworkLoadLevelFromGameplay("StoryEnd");								
										}
										else
										{
											if (!displayedWaitingForServer)
											{
												statsTextLeft.gameObject.active=true;
												statsTextLeft.text+="\n\nWaiting for server";
												displayedWaitingForServer=true;
											}
										}
									}
									else
									{
										Application.LoadLevel("StoryEnd");										
									}
								}
								else
								{
									if (Utils.IsNetworkGame)
									{
										if (Network.isServer)
										{	
											NetworkLoadLevelFromGameplay("LevelSelectMenu");								
										}
										else
										{
											if (!displayedWaitingForServer)
											{											
												statsTextLeft.gameObject.active=true;
												statsTextLeft.text+="\n\nWaiting for server";
												displayedWaitingForServer=true;
											}
										}
									}
									else
									{
										Application.LoadLevel("LevelSelectMenu");
									}
								}
							}
							break;
						// While the survival screen is still printing, a tap only speeds it up.
						// Afterwards, retry resets the prefs and reloads, with a network client
						// asking the server to restart instead of reloading itself. Quit
						// disconnects and returns to the main menu.
						case PauseMenuState.SurvivalStatsMenu:
							if (!finishedShowingStats)
							{
								if (!skipStats)
								{
									skipStats=true;	
								}
							}
							else
							{
								if (buttonSurvivalRetry==aGUITouchTowardsCollider)
								{
									Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);																		
									ResumeFromPause();
									
									pauseBackground.gameObject.active=false;
									statsSurvivalEndText.gameObject.active=false;
					       			buttonSurvivalRetry.gameObject.SetActiveRecursively(false);
									buttonSurvivalQuit.gameObject.SetActiveRecursively(false);
									
									ResetPlayerPrefsRestartLevel();
									
									if (Utils.IsNetworkGame)
									{
										if (Network.isServer)
										{
											levelStatus.networkView.RPC("ResetPrefsForLevelRestartRPC", Utils.OtherNetworkPlayer);
											RestartLevel();																
										}
										else
										{											
											levelStatus.networkView.RPC("ClientRequestsLevelRestartRPC", Utils.OtherNetworkPlayer);
										}
									}
									else
									{
										RestartLevel();
									}
								}
								else if (buttonSurvivalQuit==aGUITouchTowardsCollider)
								{
									Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);									
									
									LevelStatus.otherPlayerFinishedLoading=false;
									Utils.DisconnectFromServer();
									Application.LoadLevel("MainMenu");
								}
							}
							break;
						case PauseMenuState.OtherPlayerDisconnected:							
							if (buttonOkUnderstoodServerClosed==aGUITouchTowardsCollider)	
							{								
								StartCoroutine(OtherPlayerDisconnectedAndOkPressed());								
							}
							break;											
						// A network client sends its restart request and waits in a state that
						// ignores taps until the server answers. The server, or an offline game,
						// restarts at once.
						case PauseMenuState.ConfirmRestartLevel:
							if (buttonYesConfirm==aGUITouchTowardsCollider)
							{
								ActivateConfirmMenu(false, "等待主机\n确认");
								
								if (Utils.IsNetworkGame)
								{
									if (Network.isClient)
									{
										textMeshConfirmMessage.gameObject.active=true;
										pauseBob.active=false;
										
										currentPMenuState=PauseMenuState.WaitingForServerConfirmationToRestart;
										levelStatus.networkView.RPC("ClientRequestsLevelRestartRPC", Utils.OtherNetworkPlayer);																	
									}
									else
									{
										// server can confirm right away
										RestartLevelFromPauseMenu();
									}
								}
								else
								{
									RestartLevelFromPauseMenu();	
								}
							}
							else if (buttonNoConfirm==aGUITouchTowardsCollider)
							{
								ActivateConfirmMenu(false, string.Empty);
								ShowPauseMainMenu();
							}
							break;											
						case PauseMenuState.ConfirmQuit:
							if (buttonYesConfirm==aGUITouchTowardsCollider)
							{
								ActivateConfirmMenu(false, string.Empty);
								QuitLevelFromPauseMenu();	
							}
							else if (buttonNoConfirm==aGUITouchTowardsCollider)
							{
								ActivateConfirmMenu(false, string.Empty);
								ShowPauseMainMenu();
							}
							break;
						// Server side of a client's restart request: yes resets both peers and
						// reloads, and no tells the client it was refused.
						case PauseMenuState.ConfirmClientRequestToRestartLevel:
							if (buttonYesConfirm==aGUITouchTowardsCollider)
							{
								ActivateConfirmMenu(false, "等待主机\n确认");
								ResumeFromPause();
								ResetPlayerPrefsRestartLevel();
								levelStatus.networkView.RPC("ResetPrefsForLevelRestartRPC", Utils.OtherNetworkPlayer);
								RestartLevel();
							}	
							else if (buttonNoConfirm==aGUITouchTowardsCollider)
							{
								levelStatus.networkView.RPC("ClientRestartRequestDeniedRPC", Utils.OtherNetworkPlayer);
								ActivateConfirmMenu(false, string.Empty);
								ShowPauseMainMenu();
							}
							break;
						case PauseMenuState.WaitingForServerConfirmationToRestart:
							break;
					}
				}
				else if (aGUITouch.phase==TouchPhase.Moved)
				{
					// Clamps the touch's world x to the track and converts it to a sensitivity
					// between 1 and 3, the inverse of the mapping in Awake; the knob at the
					// midpoint gives 2.
					if (buttonSensitivitySlider==aGUITouchTowardsCollider)
					{	
						Vector3 tempPosition=buttonSensitivitySlider.transform.position;
						tempPosition.x=Mathf.Clamp(pauseCamera.ScreenToWorldPoint(aGUITouch.position).x, marginLeftWorld, marginRightWorld);
						buttonSensitivitySlider.transform.position=tempPosition;
						
						mouseSensitivity=((tempPosition.x)-marginLeftWorld)*2/(marginRightWorld-marginLeftWorld)+1.0f;						
					}
				}
			}
			
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (Utils.IsNetworkGame)
				{
					levelStatus.StartResumeGameFromPauseMenuRPC();				
				}
				
				ResumeGameFromPauseMenu();	
			}
	
			InputGUI.HandleMouseHoveringEvents(pauseCamera, this);
		}
	}
	
	/// <summary>
	/// Restores normal time and a 0.033-second physics step, which every pause path had set to 0.
	/// </summary>
	public void ResumeFromPause()
	{
		Time.timeScale=1.0f;
    	Time.fixedDeltaTime = 0.033f; 
		Paused=false;			
	}
	
	/// <summary>
	/// Waits ten frames after the tap, then removes the departed player's RPCs and objects,
	/// disconnects and loads the main menu with time restored.
	/// </summary>
	private IEnumerator OtherPlayerDisconnectedAndOkPressed()
	{
		for (int i = 0; i < 10; i++) 
		{
			yield return null;
		}	
		
		Network.RemoveRPCs(playerThatJustGotDisconnected);
		Network.DestroyPlayerObjects(playerThatJustGotDisconnected);
		
		LevelStatus.otherPlayerFinishedLoading=false;
		Utils.DisconnectFromServer();
		ResumeFromPause();
		Application.LoadLevel("MainMenu");
	}

	/// <summary>
	/// Two-player touch on one screen: the left half belongs to player one and the right half to
	/// player two. A side's first touch outside the weapon icons becomes that side's floating
	/// movement stick, and further touches on that side fire until lifted. With no touches at all,
	/// both players stop.
	/// </summary>
	private void UpdateSplitScreen()
	{
		if (Paused)
		{
			UpdatePauseMenu();
			return;
		}
		
		int aTouchCount=Input.touchCount;
		
		if (aTouchCount==0)
		{
			if (playerControllerOne.Shooting)
			{
				playerControllerOne.StopShooting();
				Debug.Log("stoped shooting because touch count == 0");
			}
			
			playerControllerOne.MovementDirection=Vector2.zero;
	
			if (playerControllerTwo.Shooting)
			{			
				playerControllerTwo.StopShooting();				
			}
			
			playerControllerTwo.MovementDirection=Vector2.zero;
		}
		
		for (int i=0; i<aTouchCount; i++)
		{
			touch=Input.GetTouch(i);
			touchPosition=touch.position;
			
			if (touch.phase==TouchPhase.Began)
			{
				if (GUIPauseButtonActive && pauseMenuBounds.Contains(touchPosition))
				{
					EnterPauseMenu();
				}	
				else if (revivePossible && reviveButtonBounds.Contains(touchPosition))
				{
					StopCoroutine("RevivePressedTimer");
					StartCoroutine("RevivePressedTimer");
				}
				else if (leftHalfScreenBounds.Contains(touchPosition) && playerControllerOne.IsControllable)
				{
					if (playerControllerOne.WeaponA>0 && weaponABounds.Contains(touchPosition))
					{
						if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunA)
						{					
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (playerControllerOne.WeaponB>0 && weaponBBounds.Contains(touchPosition))
					{
						if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunB)
						{			
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (playerControllerOne.WeaponC>0 && weaponCBounds.Contains(touchPosition))
					{
						if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunC)
						{										
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (leftStickTouchId==-1)
					{
						leftStickDown=true;
						// Places the stick and pad under the finger at a fixed camera depth and
						// makes this touch the stick's new center.
						LeftStick.position=mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 
							0.304062f));
						LeftControlPad.position=LeftStick.position;
						LeftStickCenterLocalPosition=LeftStick.localPosition;
						leftStickCenter=touchPosition;						
						SetLeftStickActive(true);
						playerControllerOne.MovementDirection=Vector2.zero;
						leftStickTouchId=touch.fingerId;
					}
					else
					{							
						playerControllerOne.StartShooting();
						attackButton_P1_TouchId=touch.fingerId;
					}
				}
				else if (playerControllerTwo.IsControllable)
				{
					if (playerControllerTwo.WeaponA>0 && weaponABounds_P2.Contains(touchPosition))
					{
						if (playerControllerTwo.CurrentWeapon!=(int)PlayerController.WeaponMode.GunA)
						{											
							playerControllerTwo.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerTwoUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (playerControllerTwo.WeaponB>0 && weaponBBounds_P2.Contains(touchPosition))
					{
						if (playerControllerTwo.CurrentWeapon!=(int)PlayerController.WeaponMode.GunB)
						{												
							playerControllerTwo.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerTwoUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (playerControllerTwo.WeaponC>0 && weaponCBounds_P2.Contains(touchPosition))
					{
						if (playerControllerTwo.CurrentWeapon!=(int)PlayerController.WeaponMode.GunC)
						{										
							playerControllerTwo.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerTwoUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (rightStickTouchId==-1)
					{
						rightStickDown=true;
						RightStick.position=mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 
							0.304081f));
						RightControlPad.position=RightStick.position;
						RightStickCenterLocalPosition=RightStick.localPosition;
						rightStickCenter=touchPosition;
						SetRightStickActive(RightStickMode.Pads);
						playerControllerTwo.MovementDirection=Vector2.zero;
						rightStickTouchId=touch.fingerId;
					}
					else
					{							
						playerControllerTwo.StartShooting();
						attackButton_P2_TouchId=touch.fingerId;
					}
				}				
			}
			else if (touch.phase==TouchPhase.Moved || touch.phase==TouchPhase.Stationary)
			{
				if (leftStickTouchId==touch.fingerId && playerControllerOne.IsControllable)
				{
					lDiff=touchPosition-leftStickCenter;
					// Within the radius, the knob follows the finger. Beyond it, the knob is
					// pinned to the rim and the pad drifts toward it (0.5-second smoothing, speed
					// capped at 10), and the center moves with the pad, so the stick follows a
					// finger that slides away.
					leftStickDown = lDiff.sqrMagnitude < padRadiusInPixels*padRadiusInPixels;
		
					// Any offset longer than one pixel is normalized, so movement is a unit
					// direction: a touch 128 pixels right of the center gives (1, 0), with the
					// knob pinned at the rim when the radius is 64.
					if (lDiff.sqrMagnitude>1)
					{
						lDiff.Normalize();
					}	
					
					if (leftStickDown)		
					{
						LeftStick.localPosition=new Vector3(
							LeftStickCenterLocalPosition.x+(touchPosition.x-leftStickCenter.x)/padRadiusInPixels*padRadiusInWorldSpace, 
							LeftStickCenterLocalPosition.y+(touchPosition.y-leftStickCenter.y)/padRadiusInPixels*padRadiusInWorldSpace, 
							LeftStick.localPosition.z);
					}
					else
					{
						LeftStick.localPosition=new Vector3(
							LeftStickCenterLocalPosition.x+lDiff.x*padRadiusInWorldSpace,
							LeftStickCenterLocalPosition.y+lDiff.y*padRadiusInWorldSpace,
							LeftStick.localPosition.z);	
							
							float smoothTime=0.5f;
							
						LeftControlPad.localPosition=new Vector3(
							Mathf.SmoothDamp(LeftControlPad.localPosition.x, LeftStick.localPosition.x, 
								ref velocityLeft.x, smoothTime, 10.0f),
							Mathf.SmoothDamp(LeftControlPad.localPosition.y, LeftStick.localPosition.y, 
								ref velocityLeft.y, smoothTime, 10.0f),							
							LeftControlPad.localPosition.z);		
							
						LeftStickCenterLocalPosition=LeftControlPad.localPosition;
						leftStickCenter=(Vector2)mainCamera.WorldToScreenPoint(LeftControlPad.position);
					}
					
					
					// Tiny offsets, under about 0.03 in length, count as no movement.
					if (lDiff.sqrMagnitude > 0.001f)
					{
						playerControllerOne.MovementDirection=lDiff;
					}
					else
					{
						playerControllerOne.MovementDirection=Vector2.zero;
					}
				}
				
				if (rightStickTouchId==touch.fingerId && playerControllerTwo.IsControllable)
				{
					rDiff=touchPosition-rightStickCenter;
					rightStickDown = rDiff.sqrMagnitude < padRadiusInPixels*padRadiusInPixels;
					
					if (rDiff.sqrMagnitude>1)
					{
						rDiff.Normalize();
					}
					
					if (rightStickDown)	
					{
						RightStick.localPosition=new Vector3(
							RightStickCenterLocalPosition.x+(touchPosition.x-rightStickCenter.x)/padRadiusInPixels*padRadiusInWorldSpace, 
							RightStickCenterLocalPosition.y+(touchPosition.y-rightStickCenter.y)/padRadiusInPixels*padRadiusInWorldSpace, 
							RightStick.localPosition.z);		
					}
					else
					{
						RightStick.localPosition=new Vector3(
							RightStickCenterLocalPosition.x+rDiff.x*padRadiusInWorldSpace, 
							RightStickCenterLocalPosition.y+rDiff.y*padRadiusInWorldSpace, 
							RightStick.localPosition.z);		
						
						float smoothTime=0.5f;
						RightControlPad.localPosition=new Vector3(
							Mathf.SmoothDamp(RightControlPad.localPosition.x, RightStick.localPosition.x, ref velocityRight.x, smoothTime, 10.0f),
							Mathf.SmoothDamp(RightControlPad.localPosition.y, RightStick.localPosition.y, ref velocityRight.y, smoothTime, 10.0f),	
							RightControlPad.localPosition.z);		
						
						RightStickCenterLocalPosition=RightControlPad.localPosition;
						rightStickCenter=(Vector2)mainCamera.WorldToScreenPoint(RightControlPad.position);
					}
					
					if (rDiff.sqrMagnitude>0.001f)
					{
						playerControllerTwo.MovementDirection=rDiff;
					}
					else 
					{
						playerControllerTwo.MovementDirection=Vector2.zero;
					}
				}
			}
			else if (touch.phase==TouchPhase.Ended || touch.phase==TouchPhase.Canceled)
			{
				if (leftStickTouchId==touch.fingerId)
				{		
					leftStickDown = false;
					SetLeftStickActive(false);
					playerControllerOne.MovementDirection=Vector2.zero;
					leftStickTouchId=-1;
				}
				else if (rightStickTouchId==touch.fingerId)
				{		
					rightStickDown = false;
					SetRightStickActive(RightStickMode.None);
					playerControllerTwo.MovementDirection=Vector2.zero;
					rightStickTouchId=-1;
				}
				else if (attackButton_P1_TouchId==touch.fingerId)
				{
					playerControllerOne.StopShooting();
					attackButton_P1_TouchId=-1;
				}
				else if (attackButton_P2_TouchId==touch.fingerId)
				{
					playerControllerTwo.StopShooting();
					attackButton_P2_TouchId=-1;
				}
			}
		}
	}
	
	/// <summary>
	/// Keyboard and joystick input for two players on one screen; each player's axes and buttons
	/// are read by the per-player overload.
	/// </summary>
	private void UpdateSplitScreenKeys()
	{
		if (Paused)
		{
			UpdatePauseMenu();
			return;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) && GUIPauseButtonActive)
		{
			EnterPauseMenu();
		}
	
		UpdateSplitScreenKeys(1, playerControllerOne, PlayerOneUI);
		UpdateSplitScreenKeys(2, playerControllerTwo, PlayerTwoUI);
	}
	
	/// <summary>
	/// Grows the button by 0.2 of scale per second of game time until it reaches
	/// reviveButtonMaxScale. From 0.3 of a full scale of 1, that takes 3.5 seconds.
	/// </summary>
	private IEnumerator ReviveButtonGrow()
	{
		while (ReviveButton.localScale.x<reviveButtonMaxScale)
		{
			float newScale=ReviveButton.localScale.x+Time.deltaTime*0.2f;
			ReviveButton.localScale=Vector3.one*newScale;
			yield return null;
		}	
	}
	
	/// <summary>
	/// Shrinks the button over 0.1 seconds from its current scale to shrinkPercent of full size.
	/// The lerp weight runs from 1 down to 0, so the first frame sits at the starting scale.
	/// </summary>
	private IEnumerator ReviveButtonShrink(float shrinkPercent)
	{
		float shrinkTime=0.1f;
		float initialLocalScale=ReviveButton.localScale.x;
		
		while (shrinkTime>0.0f)
		{
			float newScale=Mathf.Lerp(shrinkPercent*reviveButtonMaxScale, initialLocalScale, shrinkTime/0.1f);
			ReviveButton.localScale=Vector3.one*newScale;
			shrinkTime-=Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Toggles between aiming by stick or mouse and auto aim, saves the choice as PP_AutoAim (1 for
	/// auto aim), and rebuilds the right-hand controls through ShowPads. Split-screen player two is
	/// updated only when auto aim is switched on.
	/// </summary>
	public void SwitchAutoAimMode()
	{
		if (ShootStickMode)
		{
			playerControllerOne.SetAutoAimMode(true);
			
			if (splitScreen)
			{
				playerControllerTwo.SetAutoAimMode(true);		
			}
			
			ShootStickMode=false;
			autoAimButton.renderer.material.color=Color.green;
			EPP.SetInt("PP_AutoAim", 1);
		}
		else
		{
			playerControllerOne.SetAutoAimMode(false);
			ShootStickMode=true;
			autoAimButton.renderer.material.color=Color.red;
			EPP.SetInt("PP_AutoAim", 0);
		}	
		
		ShowPads();
	}
	
	/// <summary>
	/// Fixed-stick touch control. Every touch is measured against both stick centers. A new touch
	/// inside the left radius moves the player, one inside the right radius aims and fires when
	/// aiming by stick, and otherwise the pause, revive, weapon and attack-button areas are checked
	/// in that order.
	/// </summary>
	private void UpdateSinglePlayerTouch()
	{
		if (Paused)
		{
			UpdatePauseMenu();
			return;
		}
		
		int aTouchCount=Input.touchCount;
		
		if (aTouchCount==0)
		{
			if(playerControllerOne.Shooting)
			{
				playerControllerOne.StopShooting();
				Debug.Log("stoped shooting because touch count == 0");
			}
			
			playerControllerOne.MovementDirection=Vector2.zero;
		}
	
		for (int i=0; i<aTouchCount; i++)
		{
			touch=Input.GetTouch(i);
			touchPosition=touch.position;
			
			lDiff=touchPosition-leftStickCenter;
			rDiff=touchPosition-rightStickCenter;	
			
			// leftStickDown and rightStickDown here mean the touch lies within the radius of that
			// stick's fixed center.
			leftStickDown = lDiff.sqrMagnitude < padRadiusInPixels*padRadiusInPixels;
			rightStickDown = rDiff.sqrMagnitude < padRadiusInPixels*padRadiusInPixels;
				
			if (touch.phase==TouchPhase.Began)
			{			
				if (leftStickDown)
				{
					lDiff=touchPosition-leftStickCenter;
					
					if (lDiff.sqrMagnitude>1)
					{
						lDiff.Normalize();
					}					
					
					LeftStick.localPosition=new Vector3(
						LeftStickCenterLocalPosition.x+(touchPosition.x-leftStickCenter.x)/padRadiusInPixels*padRadiusInWorldSpace,
						LeftStickCenterLocalPosition.y+(touchPosition.y-leftStickCenter.y)/padRadiusInPixels*padRadiusInWorldSpace,
						LeftStick.localPosition.z);
					playerControllerOne.MovementDirection=lDiff;					
					leftStickTouchId=touch.fingerId;
				}
				else if (ShootStickMode && rightStickDown)			
				{
					if (rDiff.sqrMagnitude>1)
					{
						rDiff.Normalize();
					}
					
					// A touch almost exactly on the aim center keeps the previous looking
					// direction rather than turning toward a zero vector.
					if (rDiff.sqrMagnitude>0.01f)
					{
						playerControllerOne.LookingDirection=rDiff;
					}
					
					playerControllerOne.StartShooting();

					RightStick.localPosition=new Vector3(
						RightStickCenterLocalPosition.x+(touchPosition.x-rightStickCenter.x)/padRadiusInPixels*padRadiusInWorldSpace,
						RightStickCenterLocalPosition.y+(touchPosition.y-rightStickCenter.y)/padRadiusInPixels*padRadiusInWorldSpace,
						RightStick.localPosition.z);				
					
					rightStickTouchId=touch.fingerId;
				}
				else if (pauseMenuBounds.Contains(touchPosition) && GUIPauseButtonActive)
				{
					if (Utils.IsNetworkGame)
					{
						// In a network game, pausing waits until the other peer has finished
						// loading, and then pauses both peers.
						if (LevelStatus.otherPlayerFinishedLoading)
						{
							levelStatus.StartEnterPauseMenuRPC();
							EnterPauseMenu();	
						}					
					}
					else
					{
						EnterPauseMenu();		
					}
				}
				else if (playerControllerOne.IsControllable)
				{
					if (revivePossible && reviveButtonBounds.Contains(touchPosition))
					{
						StopCoroutine("RevivePressedTimer");
						StartCoroutine("RevivePressedTimer");					
					}
					else if (playerControllerOne.WeaponA>0 && weaponABounds.Contains(touchPosition))
					{
						if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunA)
						{					
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (playerControllerOne.WeaponB>0 && weaponBBounds.Contains(touchPosition))
					{
						if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunB)
						{			
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (playerControllerOne.WeaponC>0 && weaponCBounds.Contains(touchPosition))
					{
						if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunC)
						{										
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (!ShootStickMode && attackStickBounds.Contains(touchPosition))
					{
						playerControllerOne.StartShooting();
						attackButton_P1_TouchId=touch.fingerId;
					}
				}
			}
			else if (touch.phase==TouchPhase.Moved)
			{
				if (leftStickTouchId==touch.fingerId)
				{
					lDiff=touchPosition-leftStickCenter;
					
					if (lDiff.sqrMagnitude>1)
					{
						lDiff.Normalize();
					}
					
					if (leftStickDown)
					{
						LeftStick.localPosition=new Vector3(
							LeftStickCenterLocalPosition.x+(touchPosition.x-leftStickCenter.x)/padRadiusInPixels*padRadiusInWorldSpace, 
							LeftStickCenterLocalPosition.y+(touchPosition.y-leftStickCenter.y)/padRadiusInPixels*padRadiusInWorldSpace, 
							LeftStick.localPosition.z);
					}
					else
					{
						// Beyond the radius, the knob stays on the rim in the finger's direction;
						// the pad does not move in this fixed-stick mode.
						LeftStick.localPosition=new Vector3(
							LeftStickCenterLocalPosition.x+lDiff.x*padRadiusInWorldSpace,
							LeftStickCenterLocalPosition.y+lDiff.y*padRadiusInWorldSpace,
							LeftStick.localPosition.z);					
					}
						
					playerControllerOne.MovementDirection=lDiff;
				}
				
				if (rightStickTouchId==touch.fingerId && ShootStickMode)
				{
					rDiff=touchPosition-rightStickCenter;
					
					if (rDiff.sqrMagnitude>1)
					{
						rDiff.Normalize();
					}
					
					if (rightStickDown)
					{
						RightStick.localPosition=new Vector3(
							RightStickCenterLocalPosition.x+(touchPosition.x-rightStickCenter.x)/padRadiusInPixels*padRadiusInWorldSpace, 
							RightStickCenterLocalPosition.y+(touchPosition.y-rightStickCenter.y)/padRadiusInPixels*padRadiusInWorldSpace, 
							RightStick.localPosition.z);		
					}
					else
					{
						RightStick.localPosition=new Vector3(
							RightStickCenterLocalPosition.x+rDiff.x*padRadiusInWorldSpace, 
							RightStickCenterLocalPosition.y+rDiff.y*padRadiusInWorldSpace, 
							RightStick.localPosition.z);						
					}
					
					if (rDiff.sqrMagnitude>0.01f)
					{
						playerControllerOne.LookingDirection=rDiff;
					}
					
					playerControllerOne.StartShooting();
				}
			}
			else if (touch.phase==TouchPhase.Ended || touch.phase==TouchPhase.Canceled)
			{				
				// Lifting a stick's finger returns the knob to its rest position and stops
				// movement, or stops shooting for the aim stick.
				if (leftStickTouchId==touch.fingerId)
				{					
					leftStickDown = false;					
					LeftStick.localPosition=LeftStickCenterLocalPosition;					
					playerControllerOne.MovementDirection=Vector2.zero;
					leftStickTouchId=-1;
				}
				else if (rightStickTouchId==touch.fingerId && ShootStickMode)
				{		
					rightStickDown = false;
					RightStick.localPosition=RightStickCenterLocalPosition;			
					playerControllerOne.StopShooting();					
					rightStickTouchId=-1;
				}
				else if (attackButton_P1_TouchId==touch.fingerId && !ShootStickMode)
				{
					playerControllerOne.StopShooting();
					attackButton_P1_TouchId=-1;
				}
			}
		}
	}
	
	/// <summary>
	/// Floating-stick touch control for a single player. A new touch on the left half places the
	/// movement stick under the finger, and one on the right half places the aiming pad or, under
	/// auto aim, the attack button. Shooting starts at once, facing up until the finger moves.
	/// </summary>
	private void UpdateSinglePlayerIPad()
	{
		if (paused)
		{
			UpdatePauseMenu();
			return;
		}

		int aTouchCount=Input.touchCount;
		
		if (aTouchCount==0)
		{
			if(playerControllerOne.Shooting)
			{
				playerControllerOne.StopShooting();
				Debug.Log("stoped shooting because touch count == 0");
			}
			
			playerControllerOne.MovementDirection=Vector2.zero;
		}
	
		for (int i=0; i<aTouchCount; i++)
		{
			touch=Input.GetTouch(i);
			touchPosition=touch.position;
			
			if (touch.phase==TouchPhase.Began)
			{			
				if (GUIPauseButtonActive && pauseMenuBounds.Contains(touchPosition))
				{
					if (Utils.IsNetworkGame)
					{
						if (LevelStatus.otherPlayerFinishedLoading)
						{
							levelStatus.StartEnterPauseMenuRPC();
							EnterPauseMenu();	
						}					
					}
					else
					{
						EnterPauseMenu();		
					}
				}
				else if (revivePossible && reviveButtonBounds.Contains(touchPosition))
				{
					StopCoroutine("RevivePressedTimer");
					StartCoroutine("RevivePressedTimer");					
				}
				else if (playerControllerOne.IsControllable)
				{
					if (playerControllerOne.WeaponA>0 && weaponABounds.Contains(touchPosition))
					{
						if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunA)
						{					
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (playerControllerOne.WeaponB>0 && weaponBBounds.Contains(touchPosition))
					{
						if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunB)
						{			
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
					}
					else if (playerControllerOne.WeaponC>0 && weaponCBounds.Contains(touchPosition))
					{
						if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunC)
						{										
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
					}
					else
					{						
						// If it touched the left half of the screen
						if (leftHalfScreenBounds.Contains(touchPosition))
						{							
							if (leftStickTouchId==-1)
							{
								leftStickDown=true;								
								LeftStick.position=mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 0.304062f));
								LeftControlPad.position=LeftStick.position;
								LeftStickCenterLocalPosition=LeftStick.localPosition;
								leftStickCenter=touchPosition;								
								SetLeftStickActive(true);
								playerControllerOne.MovementDirection=Vector2.zero;
								leftStickTouchId=touch.fingerId;
							}
						}
						else 
						{	
							if (rightStickTouchId==-1)
							{
								rightStickDown=true;

								if (ShootStickMode)
								{
									RightStick.position=mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, 
										touchPosition.y, 0.304081f));
									RightControlPad.position=RightStick.position;
									RightStickCenterLocalPosition=RightStick.localPosition;
									rightStickCenter=touchPosition;
									SetRightStickActive(RightStickMode.Pads);		
								
									// Faces up until a drag gives an aim direction, because the
									// new touch is exactly at the stick's center.
									playerControllerOne.LookingDirection=Vector2.up;
									playerControllerOne.StartShooting();								
								}
								else
								{
									AttackStick.position=mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, 
										touchPosition.y,  0.304081f));
									
									playerControllerOne.StartShooting();							
								}
							
								rightStickTouchId=touch.fingerId;								
							}
						}						
					}
				}				
			}
			else if (touch.phase==TouchPhase.Moved || touch.phase==TouchPhase.Stationary)
			{
				if (playerControllerOne.IsControllable)
				{				
					if (leftStickTouchId==touch.fingerId)
					{
						lDiff=touchPosition-leftStickCenter;
						
						leftStickDown = lDiff.sqrMagnitude < padRadiusInPixels*padRadiusInPixels;
						
						if (lDiff.sqrMagnitude>1)
						{
							lDiff.Normalize();
						}					
						
						if (leftStickDown)
						{
							LeftStick.localPosition=new Vector3(
								LeftStickCenterLocalPosition.x+(touchPosition.x-leftStickCenter.x)/padRadiusInPixels*padRadiusInWorldSpace, 
								LeftStickCenterLocalPosition.y+(touchPosition.y-leftStickCenter.y)/padRadiusInPixels*padRadiusInWorldSpace, 
								LeftStick.localPosition.z);
						}
						else
						{
							LeftStick.localPosition=new Vector3(
								LeftStickCenterLocalPosition.x+lDiff.x*padRadiusInWorldSpace, 
								LeftStickCenterLocalPosition.y+lDiff.y*padRadiusInWorldSpace, 
								LeftStick.localPosition.z);	
								
							// The pad follows a finger beyond the radius with a 1-second smoothing
							// time, slower than the 0.5 seconds used in split screen.
							float smoothTime=1.0f;
								
							LeftControlPad.localPosition=new Vector3(
								Mathf.SmoothDamp(LeftControlPad.localPosition.x, LeftStick.localPosition.x, 
									ref velocityLeft.x, smoothTime, 10.0f),
								Mathf.SmoothDamp(LeftControlPad.localPosition.y, LeftStick.localPosition.y, 
									ref velocityLeft.y, smoothTime, 10.0f),							
								LeftControlPad.localPosition.z);		
								
							LeftStickCenterLocalPosition=LeftControlPad.localPosition;
							leftStickCenter=(Vector2)mainCamera.WorldToScreenPoint(LeftControlPad.position);
							
						}
						
						if (lDiff.sqrMagnitude > 0.001f)
						{
							playerControllerOne.MovementDirection=lDiff;
						}
						else
						{
							playerControllerOne.MovementDirection=Vector2.zero;
						}
					}
					
					if (rightStickTouchId==touch.fingerId)
					{
						if (ShootStickMode)
						{
							rDiff=touchPosition-rightStickCenter;
							
							rightStickDown = rDiff.sqrMagnitude < padRadiusInPixels*padRadiusInPixels;
							
							if (rDiff.sqrMagnitude>1)
							{
								rDiff.Normalize();
							}
							
							if (rightStickDown)
							{
								RightStick.localPosition=new Vector3(
									RightStickCenterLocalPosition.x+(touchPosition.x-rightStickCenter.x)/padRadiusInPixels*padRadiusInWorldSpace, 
									RightStickCenterLocalPosition.y+(touchPosition.y-rightStickCenter.y)/padRadiusInPixels*padRadiusInWorldSpace, 
									RightStick.localPosition.z);		
							}
							else
							{
								RightStick.localPosition=new Vector3(
									RightStickCenterLocalPosition.x+rDiff.x*padRadiusInWorldSpace, 
									RightStickCenterLocalPosition.y+rDiff.y*padRadiusInWorldSpace, 
									RightStick.localPosition.z);
									
								float smoothTime=1.0f;
								RightControlPad.localPosition=new Vector3(
									Mathf.SmoothDamp(RightControlPad.localPosition.x, RightStick.localPosition.x, ref velocityRight.x, smoothTime, 10.0f),
									Mathf.SmoothDamp(RightControlPad.localPosition.y, RightStick.localPosition.y, ref velocityRight.y, smoothTime, 10.0f),	
									RightControlPad.localPosition.z);		
								
								RightStickCenterLocalPosition=RightControlPad.localPosition;
								rightStickCenter=(Vector2)mainCamera.WorldToScreenPoint(RightControlPad.position);									
							}
							
							if (rDiff.sqrMagnitude>0.001f)
							{
								playerControllerOne.LookingDirection=rDiff;
							}
							else
							{
								// A finger resting on the aim center clears the looking direction.
								playerControllerOne.LookingDirection=Vector2.zero;
							}					
						}
						else
						{
							// Under auto aim, the attack button follows the finger, and shooting
							// continues while it is held.
							AttackStick.position=mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, 
								touchPosition.y, 0.304081f));
						}
						
						playerControllerOne.StartShooting();						
					}
				}
			}
			else if (touch.phase==TouchPhase.Ended || touch.phase==TouchPhase.Canceled)
			{				
				if (leftStickTouchId==touch.fingerId)
				{					
					leftStickDown = false;					
					SetLeftStickActive(false);					
					playerControllerOne.MovementDirection=Vector2.zero;
					leftStickTouchId=-1;
				}
				else if (rightStickTouchId==touch.fingerId)
				{		
					rightStickDown = false;
					SetRightStickActive(RightStickMode.None);
					playerControllerOne.StopShooting();										
					rightStickTouchId=-1;
				}
			}
		}	
	}	
	
	/// <summary>
	/// With the shop available, the shop is created on first use at the 1P or 2P anchor, both
	/// anchors are destroyed, and the shop opens without freezing time. Otherwise the pause menu
	/// opens with time scale and physics step at 0.
	/// </summary>
	public void EnterPauseMenu()
	{
		Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
		
		if (shopButtonActive)
		{
			if (weaponsShop==null)
			{
				if (splitScreen)
				{
					weaponsShop=(WeaponsShop)Instantiate(weaponsShopPrefab_2P, weaponsShopPosition_2P.position, weaponsShopPosition_2P.rotation);
					weaponsShop.transform.localScale=weaponsShopPosition_2P.transform.localScale;
				}
				else
				{
					weaponsShop=(WeaponsShop)Instantiate(weaponsShopPrefab_1P, weaponsShopPosition_1P.position, weaponsShopPosition_1P.rotation);
					weaponsShop.transform.localScale=weaponsShopPosition_1P.transform.localScale;					
				}
				
				// After the anchors are destroyed, later calls reuse the existing weaponsShop
				// instead of creating another.
				Destroy(weaponsShopPosition_1P.gameObject);
				Destroy(weaponsShopPosition_2P.gameObject);
			}
						
			if (weaponsShop)
			{
				weaponsShop.CameraRayCaster=pauseCamera;
				weaponsShopMenu=true;
				weaponsShop.EnterShop();
				Paused=true;
				pauseCamera.enabled=true;
			}
			else
			{
				Debug.LogError("Weapons Shop Instantiation failed");	
			}
		}
		else
		{
			Paused=true;
			pauseCamera.enabled=true;
			Time.timeScale=0.0f;
			Time.fixedDeltaTime = 0.0f; 
			ShowPauseMainMenu();
		}
	}
	
	private void ShowPauseMainMenu()
	{
		PauseMenuGroup.SetActiveRecursively(true);
		pauseBackground.gameObject.active=true;
		currentPMenuState=PauseMenuState.PauseMenu;
	}

	/// <summary>
	/// Switches the beast flame particles of either player, doing nothing if that player or its
	/// particle system is missing.
	/// </summary>
	public void EmitBeastParticles(bool playerOne, bool emitValue)
	{
		if (playerOne)
		{
			if (playerControllerOne && PlayerOneController.flamesBeastParticles)
			{
				PlayerOneController.flamesBeastParticles.emit=emitValue;
			}
		}
		else
		{
			if(playerControllerTwo && playerControllerTwo.flamesBeastParticles)
			{
				playerControllerTwo.flamesBeastParticles.emit=emitValue;
			}			
		}	
	}

	/// <summary>
	/// Reads one player's input: Input Manager names carry the player number, so player 2 reads
	/// "Fire Player 2" and "Left and Right P2". Fire is held, the switch button cycles weapons on
	/// release, and movement is normalized once it is past a 0.1 squared-length dead zone.
	/// </summary>
	private void UpdateSplitScreenKeys(int aPlayer, PlayerController aPlayerController, PlayerUI aPlayerUI)
	{
		lDiff.x=Input.GetAxis("Left and Right P"+aPlayer);
		lDiff.y=Input.GetAxis("Forward and Backward P"+aPlayer);
		
		if (revivePossible && Input.GetButtonDown("Revive Button P"+aPlayer))
		{
			StopCoroutine("RevivePressedTimer");
			StartCoroutine("RevivePressedTimer");					
		}
		
		if (aPlayerController.IsControllable)
		{
			if (Input.GetButton("Fire Player "+aPlayer))
			{
				if (!aPlayerController.Shooting)
				{
					aPlayerController.StartShooting();
				}
			}
			else
			{
				if (aPlayerController.Shooting)
				{
					aPlayerController.StopShooting();
				}		
			}	
	
			if (Input.GetButtonUp("Switch Weapon P"+aPlayer))
			{
				// Cycles A to B to C to A, skipping empty slots (slot value 0). From GunA with B
				// empty and C owned, the next weapon is GunC; if both others are empty, nothing
				// changes.
				switch (aPlayerController.CurrentWeapon)
				{
					case (int)PlayerController.WeaponMode.GunA:
						if (aPlayerController.WeaponB>0)
						{
							aPlayerController.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							aPlayerUI.UpdateWeaponTextureAtlas();
						}
						else if (aPlayerController.WeaponC>0)
						{
							aPlayerController.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							aPlayerUI.UpdateWeaponTextureAtlas();
						}					
						break;
					case (int)PlayerController.WeaponMode.GunB:
						if (aPlayerController.WeaponC>0)
						{
							aPlayerController.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							aPlayerUI.UpdateWeaponTextureAtlas();
						}
						else if (aPlayerController.WeaponA>0)
						{
							aPlayerController.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							aPlayerUI.UpdateWeaponTextureAtlas();
						}					
						break;
					case (int)PlayerController.WeaponMode.GunC:
						if (aPlayerController.WeaponA>0)
						{
							aPlayerController.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							aPlayerUI.UpdateWeaponTextureAtlas();
						}
						else if (aPlayerController.WeaponB>0)
						{
							aPlayerController.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							aPlayerUI.UpdateWeaponTextureAtlas();
						}					
						break;			
				}
			}
			
			if (lDiff.sqrMagnitude>0.1f)
			{
				lDiff.Normalize();
				aPlayerController.MovementDirection=lDiff;
			}
			else
			{
				aPlayerController.MovementDirection=Vector2.zero;
			}			
		}
	}
	
	/// <summary>
	/// Keyboard and mouse control for player one. The mouse aims relative to the player's screen
	/// position, scaled by mouseSensitivity; the fire button and number keys work through the
	/// controller; and with no weapon equipped the player faces the way it moves.
	/// </summary>
	private void UpdateSinglePlayerKeys()
	{
		lDiff.x=Input.GetAxis("Left and Right P1");
		lDiff.y=Input.GetAxis("Forward and Backward P1");
		
		if (revivePossible && Input.GetButtonDown("Revive Button P1"))
		{
			StopCoroutine("RevivePressedTimer");
			StartCoroutine("RevivePressedTimer");					
		}
		
		if (playerControllerOne.ShootStickMode)
		{
			Vector3 screenPointPlayer=mainCameraController.camera.WorldToScreenPoint(playerControllerOne.Position);
			rDiff=new Vector2(Input.mousePosition.x*mouseSensitivity, Input.mousePosition.y*mouseSensitivity)-new Vector2(screenPointPlayer.x, screenPointPlayer.y);
			// Divides by the larger absolute component, so that component becomes plus or minus 1.
			// A mouse offset of (100, 50) pixels becomes (1, 0.5).
			rDiff/=Mathf.Max(Mathf.Abs(rDiff.x), Mathf.Abs(rDiff.y)); 
		}
		
		if (playerControllerOne.IsControllable)
		{
			if (Input.GetButton("Fire Player 1"))
			{
				if (!playerControllerOne.Shooting)
				{
					// The 3D cursor plays "locked" from its start when firing begins and "open"
					// when it stops.
					mouseCursor3D.animation["locked"].time=0.0f;
					mouseCursor3D.animation.Play("locked");
					mouseCursor3D.animation.Play();
					playerControllerOne.StartShooting();
				}
			}
			else
			{
				if (playerControllerOne.Shooting)
				{
					mouseCursor3D.animation["open"].time=0.0f;
					mouseCursor3D.animation.Play("open");
					playerControllerOne.StopShooting();	
					shooting_P1=false;		
				}		
			}	
			
			if (Input.GetButtonDown("Player1 Weapon 1"))	
			{	
				if (playerControllerOne.WeaponA>0)
				{
					playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
					PlayerOneUI.UpdateWeaponTextureAtlas();
				}
			}
			else if (Input.GetButtonDown("Player1 Weapon 2"))	
			{	
				if (playerControllerOne.WeaponB>0)
				{
					playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
					PlayerOneUI.UpdateWeaponTextureAtlas();
				}
			}
			else if (Input.GetButtonDown("Player1 Weapon 3"))	
			{	
				if (playerControllerOne.WeaponC>0)
				{
					playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
					PlayerOneUI.UpdateWeaponTextureAtlas();
				}
			}
			else if (Input.GetButtonDown("Switch Weapon P1"))
			{
				switch (playerControllerOne.CurrentWeapon)
				{
					case (int)PlayerController.WeaponMode.GunA:
						if (playerControllerOne.WeaponB>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerOne.WeaponC>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}					
						break;
					case (int)PlayerController.WeaponMode.GunB:
						if (playerControllerOne.WeaponC>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerOne.WeaponA>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}					
						break;
					case (int)PlayerController.WeaponMode.GunC:
						if (playerControllerOne.WeaponA>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerOne.WeaponB>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}					
						break;			
				}
			}
			
			if (Input.GetKeyDown(KeyCode.Escape) && GUIPauseButtonActive)
			{
				if (Utils.IsNetworkGame)
				{
					if (LevelStatus.otherPlayerFinishedLoading)
					{
						levelStatus.StartEnterPauseMenuRPC();
						EnterPauseMenu();	
					}
				}
				else
				{
					EnterPauseMenu();
				}
			}
		}
		
		if (lDiff.sqrMagnitude>0.1f)
		{
			if (lDiff.sqrMagnitude>1)
			{
				lDiff.Normalize();
			}					
			lDiff.Normalize();
			playerControllerOne.MovementDirection=lDiff;
			
			// Without a weapon, the player looks where it walks, and mouse aiming below applies
			// only with a weapon equipped.
			if (!playerControllerOne.WeaponEquiped)
			{
				playerControllerOne.LookingDirection=lDiff;
			}
		}
		else
		{
			playerControllerOne.MovementDirection=Vector2.zero;
		}
		
		if (playerControllerOne.ShootStickMode && playerControllerOne.WeaponEquiped)
		{					
			if (rDiff.sqrMagnitude>1)
			{
				playerControllerOne.LookingDirection=rDiff;
			}
		}
	}
	
	/// <summary>
	/// Copies the measured radius and reads both stick centers in screen pixels from the pads'
	/// current world positions.
	/// </summary>
	private void InitControlPadRadius()
	{	
		padRadiusInPixels=initialPadRadiusInPixels;
		leftStickCenter=(Vector2)mainCamera.WorldToScreenPoint(LeftControlPad.position);	
		rightStickCenter=(Vector2)mainCamera.WorldToScreenPoint(RightControlPad.transform.position);
	}

	/// <summary>
	/// Gamepad control for player one. The left stick moves the player, and the right stick aims
	/// and fires when aiming by stick. Held buttons select weapons directly, ending the frame
	/// early, and another button opens the pause menu. While paused, a touch goes to the pause
	/// menu.
	/// </summary>
	private void UpdateSinglePlayerXbox()
	{		
		lDiff.y=Input.GetAxis("Vertical");
		lDiff.x=Input.GetAxis("Horizontal");
		rDiff.y=Input.GetAxis("RVertical");
		rDiff.x=Input.GetAxis("RHorizontal");
		
		if (paused)
		{
			if (Input.touchCount>0)
			{
				touch=Input.GetTouch(0);
				touchPosition=touch.position;		
				UpdatePauseMenu();
			}		
			
			return;
		}
		
		if (playerControllerOne.IsControllable)
		{
			if (Input.GetKey(KeyCode.JoystickButton19) && !ShootStickMode)
			{
				playerControllerOne.StartShooting();
			}
			
			if (playerControllerOne.WeaponA>0 && Input.GetKey(KeyCode.JoystickButton16))
			{
				if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunA)
				{					
					playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
					PlayerOneUI.UpdateWeaponTextureAtlas();
				}
				
				return;
			}
			else if (playerControllerOne.WeaponB>0 && Input.GetKey(KeyCode.JoystickButton17))
			{
				if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunB)
				{			
					playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
					PlayerOneUI.UpdateWeaponTextureAtlas();
				}
				
				return;
			}
			else if (playerControllerOne.WeaponC>0 && Input.GetKey(KeyCode.JoystickButton18))
			{
				if (playerControllerOne.CurrentWeapon!=(int)PlayerController.WeaponMode.GunC)
				{										
					playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
					PlayerOneUI.UpdateWeaponTextureAtlas();
				}
				
				return;
			}
			
			if (Input.GetKey(KeyCode.JoystickButton9) && GUIPauseButtonActive)
			{
				Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
				ShowPauseMainMenu();
				pauseCamera.enabled=true;
				Paused=true;
				Time.timeScale=0.0f;
				Time.fixedDeltaTime = 0.0f; 
				
				return;
			}
		}
		
		if (lDiff.sqrMagnitude>0.1f)
		{
			lDiff.Normalize();
			playerControllerOne.MovementDirection=lDiff;
		}
		else
		{
			playerControllerOne.MovementDirection=Vector2.zero;
		}
		
		// Aiming by stick fires while the right stick is pushed past a 0.1 squared-length dead
		// zone and stops on release. shooting_P1 makes sure StartShooting and StopShooting are
		// called once per push.
		if (ShootStickMode)
		{
			if (rDiff.sqrMagnitude>0.1f)
			{
				playerControllerOne.LookingDirection=rDiff;
				
				if (!shooting_P1)
				{
					playerControllerOne.StartShooting();
					shooting_P1=true;
				}
			}
			else
			{
				if (shooting_P1)
				{
					playerControllerOne.StopShooting();
				}
				
				shooting_P1=false;
			}
		}		
	}
	
	/// <summary>
	/// Gamepad control for split-screen player one: the left trigger fires, a button cycles weapons
	/// or revives, and the left stick moves the player. The on-screen knob eases toward the stick's
	/// deflection with 0.05-second smoothing and returns to center when released.
	/// </summary>
	private void UpdateSplitScreenXboxPlayerOne()
	{
		lDiff.y=Input.GetAxis("Vertical");
		lDiff.x=Input.GetAxis("Horizontal");
		float fireP1_Trigger=Input.GetAxis("LTrigger");
		
		if (Paused)
		{
			if (Input.touchCount>0)
			{
				touch=Input.GetTouch(0);
				touchPosition=touch.position;				
				UpdatePauseMenu();
			}	
			
			return;
		}		
		
		if (revivePossible && Input.GetKeyDown(KeyCode.JoystickButton16))
		{
			StopCoroutine("RevivePressedTimer");
			StartCoroutine("RevivePressedTimer");					
		}
			
		if (playerControllerOne.IsControllable)
		{
			if (fireP1_Trigger>0)
			{
				if (!shooting_P1)
				{	
					playerControllerOne.StartShooting();	
					shooting_P1=true;
				}
			}
			else if (shooting_P1)
			{						
				playerControllerOne.StopShooting();	
				shooting_P1=false;
			}
				
			if (Input.GetKeyDown(KeyCode.JoystickButton13))
			{
				switch (playerControllerOne.CurrentWeapon)
				{
					case (int)PlayerController.WeaponMode.GunA:
						if (playerControllerOne.WeaponB>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerOne.WeaponC>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}					
						break;
					case (int)PlayerController.WeaponMode.GunB:
						if (playerControllerOne.WeaponC>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerOne.WeaponA>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}					
						break;
					case (int)PlayerController.WeaponMode.GunC:
						if (playerControllerOne.WeaponA>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerOne.WeaponB>0)
						{
							playerControllerOne.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerOneUI.UpdateWeaponTextureAtlas();
						}					
						break;			
				}
			}
		
			if (Input.GetKeyDown(KeyCode.JoystickButton9) && GUIPauseButtonActive)
			{
				Utils.PlayClipAtPoint(menuClick, mainCamera.transform.position);
				ShowPauseMainMenu();
				pauseCamera.enabled=true;
				Paused=true;
				Time.timeScale=0.0f;
				Time.fixedDeltaTime = 0.0f; 
				
				return;
			}			
		
			Vector3 tempLocalPostionLeft;
			float tempSmoothTime=0.05f;
			
			if (lDiff.sqrMagnitude>0.1f)
			{
				tempLocalPostionLeft=new Vector3(
					LeftStickCenterLocalPosition.x+lDiff.x*padRadiusInWorldSpace,
					LeftStickCenterLocalPosition.y+lDiff.y*padRadiusInWorldSpace,
					LeftStick.localPosition.z);			
				
				lDiff.Normalize();
				playerControllerOne.MovementDirection=lDiff;
			}
			else
			{
				// return os to initial point
				tempLocalPostionLeft=LeftStickCenterLocalPosition;
				playerControllerOne.MovementDirection=Vector2.zero;
			}
				
			LeftStick.localPosition=new Vector3(
					Mathf.SmoothDamp(LeftStick.localPosition.x, tempLocalPostionLeft.x, ref velocityLeft.x, tempSmoothTime, 10.0f),
					Mathf.SmoothDamp(LeftStick.localPosition.y, tempLocalPostionLeft.y, ref velocityLeft.y, tempSmoothTime, 10.0f),	
					LeftStick.localPosition.z);
		}
	}

	
	/// <summary>
	/// One revive press. The counter goes up, the button shrinks toward a smaller target and the
	/// revive animation and sound play. Once the counter passes the max, whichever partner is
	/// crawling is revived if the other is not dead. After reviveButtonDelayTimer the button
	/// regrows and the counter drops back to 1, unless another press restarts this coroutine first.
	/// </summary>
	private IEnumerator RevivePressedTimer ()
	{
		reviveButtonPressedTimes++;
		StopCoroutine("ReviveButtonGrow");
		StopCoroutine("ReviveButtonShrink");
		// The shrink target is 0.3 + 0.7 × (1 - counter / max). The first press (counter 2 of 8)
		// shrinks to 0.825 of full size, the eighth (counter 9) to about 0.21, which is the press
		// that revives.
		float revivePercent=1f-((float)reviveButtonPressedTimes/(float)reviveButtonPressedTimesMax);
		StartCoroutine("ReviveButtonShrink", 0.3f+0.7f*revivePercent);

		// The standing partner plays the revive animation. Both controllers must exist, so this
		// runs only in two-player modes.
		if (playerControllerOne.Crawling)
		{	
			playerControllerTwo.PlayReviveOtherPlayerAnimation();
		}
		else if (playerControllerTwo.Crawling)
		{
			playerControllerOne.PlayReviveOtherPlayerAnimation();
		}

		if (cameraAudioSource)
		{
			Utils.PlaySoundClip(cameraAudioSource, soundReviveTry);				
		}
		
		if (reviveButtonPressedTimes>reviveButtonPressedTimesMax)
		{
			if (playerControllerOne.Crawling && !playerControllerTwo.Dead)
			{
				if (cameraAudioSource)
				{
					Utils.PlaySoundClip(cameraAudioSource, soundReviveSuccess);				
				}
				
				RevivePossible=false;
				playerControllerOne.ReviveFromCrawling();				
				InitCharacterIcon(currentPlayerOneCharacter, 1);
				ReviveBanner.gameObject.SetActiveRecursively(false);	
			}
			else if (playerControllerTwo.Crawling && !playerControllerOne.Dead)
			{
				if (cameraAudioSource)
				{
					Utils.PlaySoundClip(cameraAudioSource, soundReviveSuccess);				
				}
				
				RevivePossible=false;
				playerControllerTwo.ReviveFromCrawling();		
				InitCharacterIcon(currentPlayerTwoCharacter, 2);
				ReviveBanner.gameObject.SetActiveRecursively(false);		
			}
		}
		
		yield return new WaitForSeconds(reviveButtonDelayTimer);
		StartCoroutine("ReviveButtonGrow");	
		
		reviveButtonPressedTimes=1;
	}
	
	/// <summary>
	/// Gamepad control for split-screen player two on the same pad's right side: the right trigger
	/// fires, a button cycles weapons, and the right stick moves the player, with the right knob
	/// eased toward its deflection the same way as player one's.
	/// </summary>
	private void UpdateSplitScreenXboxPlayerTwo()
	{
		rDiff.y=Input.GetAxis("RVertical");
		rDiff.x=Input.GetAxis("RHorizontal");
		float fireP2_Trigger=Input.GetAxis("RTrigger");		
		
		if (!Paused && playerControllerTwo.IsControllable)
		{
			if (fireP2_Trigger>0)
			{
				if (!shooting_P2)
				{
					playerControllerTwo.StartShooting();
					shooting_P2=true;
				}
			}
			else if (shooting_P2)
			{					
				playerControllerTwo.StopShooting();	
				shooting_P2=false;
			}
	
			if (Input.GetKeyDown(KeyCode.JoystickButton14))
			{
				switch (playerControllerTwo.CurrentWeapon)
				{
					case (int)PlayerController.WeaponMode.GunA:
						if (playerControllerTwo.WeaponB>0)
						{
							playerControllerTwo.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerTwoUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerTwo.WeaponC>0)
						{
							playerControllerTwo.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerTwoUI.UpdateWeaponTextureAtlas();
						}					
						break;
					case (int)PlayerController.WeaponMode.GunB:
						if (playerControllerTwo.WeaponC>0)
						{
							playerControllerTwo.SwitchWeapon((int)PlayerController.WeaponMode.GunC);
							PlayerTwoUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerTwo.WeaponA>0)
						{
							playerControllerTwo.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerTwoUI.UpdateWeaponTextureAtlas();
						}					
						break;
					case (int)PlayerController.WeaponMode.GunC:
						if (playerControllerTwo.WeaponA>0)
						{
							playerControllerTwo.SwitchWeapon((int)PlayerController.WeaponMode.GunA);
							PlayerTwoUI.UpdateWeaponTextureAtlas();
						}
						else if (playerControllerTwo.WeaponB>0)
						{
							playerControllerTwo.SwitchWeapon((int)PlayerController.WeaponMode.GunB);
							PlayerTwoUI.UpdateWeaponTextureAtlas();
						}					
						break;			
				}
			}


			Vector3 tempLocalPostionRight;
			
			if (rDiff.sqrMagnitude>0.1f)
			{				
				tempLocalPostionRight=new Vector3(
					RightStickCenterLocalPosition.x+rDiff.x*padRadiusInWorldSpace,
					RightStickCenterLocalPosition.y+rDiff.y*padRadiusInWorldSpace,
					RightStick.localPosition.z);			
				rDiff.Normalize();
				playerControllerTwo.MovementDirection=rDiff;
			}
			else
			{					
				tempLocalPostionRight=RightStickCenterLocalPosition;
				playerControllerTwo.MovementDirection=Vector2.zero;
			}
			
			float tempSmoothTime=0.05f;
				
			RightStick.localPosition=new Vector3(
				Mathf.SmoothDamp(RightStick.localPosition.x, tempLocalPostionRight.x, ref velocityRight.x, tempSmoothTime, 10.0f),
				Mathf.SmoothDamp(RightStick.localPosition.y, tempLocalPostionRight.y, ref velocityRight.y, tempSmoothTime, 10.0f),	
				RightStick.localPosition.z);
		}
	}
	
	// Update is called once per frame
	private void Update()
	{ 	
		// Screen orientation is reapplied every frame.
		Utils.SetScreenOrientation(true);
		
		// The 2D cursor follows the mouse only while paused, and the 3D cursor only during play.
		if (paused)
		{
			InputGUI.UpdateMouseCursorGUITexture(mouseCursor);
		}
		else
		{
			UpdateMouse3DPosition();
		}
		
		if (playersLoadedInLevel)
		{
			// Split screen always uses the key and axis handler here, whatever inputDeviceP1 says.
			if (splitScreen)
			{
				UpdateSplitScreenKeys();
			}
			else
			{
				switch (inputDeviceP1)
				{
					case InputDevice.XBox:
						UpdateSinglePlayerXbox();
						break;
					case InputDevice.Keys:
						// The Keys handler has no pause check of its own, so the pause menu is
						// chosen here.
						if (paused)
						{
							UpdatePauseMenu();
						}
						else
						{
							UpdateSinglePlayerKeys();
						}
						break;
					case InputDevice.iPhone:
						UpdateSinglePlayerTouch();
						break;
				}					
			}
		}
	}	
	
	/// <summary>
	/// Places the 3D aim cursor under the mouse. The mouse position is scaled by mouseSensitivity,
	/// converted to viewport space and kept within 0.48 of the center horizontally and 0.45
	/// vertically, then projected onto layer 22 by raycast. The cursor sits cameraCloseness short
	/// of the hit and shares the player's yaw.
	/// </summary>
	public void UpdateMouse3DPosition()
	{
		// xz plane direction 
		if (playerControllerOne && playerControllerOne.ShootStickMode)
		{
			Vector3 newPosition=Input.mousePosition*mouseSensitivity;
			Vector3 viewPosition=mainCamera.ScreenToViewportPoint(newPosition);
			
			float dX=viewPosition.x-0.5f;
			float dY=viewPosition.y-0.5f;
			
			// Both offsets are divided by the larger overshoot so the direction keeps its shape.
			// With dX 0.7 and dY 0.1, dX becomes 0.48 and dY 0.1 / (0.7 / 0.45), about 0.064.
			if ((Mathf.Abs(dX)>0.48f) || (Mathf.Abs(dY)>0.45f))
			{			
				float maxAbsoluteMove=Mathf.Max(Mathf.Abs(dX), Mathf.Abs(dY));
				dX/=(maxAbsoluteMove/0.48f);
				dY/=(maxAbsoluteMove/0.45f);
			}
			
			dX+=0.5f;
			dY+=0.5f;
			
			viewPosition.x=dX;
			viewPosition.y=dY;
			
			newPosition=mainCamera.ViewportToScreenPoint(viewPosition);
			
			Ray newRay=mainCamera.ScreenPointToRay(newPosition);
			RaycastHit tempHit;
			
			// With no hit within 10000 units, the cursor stays where it was.
			if (Physics.Raycast(newRay, out tempHit, 10000, 1<<22))
			{
				mouseCursor3D.position=tempHit.point-newRay.direction*cameraCloseness;				
				Vector3 playerYRotation=playerControllerOne.transform.eulerAngles;
				playerYRotation.x=0;
				playerYRotation.z=0;
				mouseCursor3D.eulerAngles=playerYRotation;
			}			
		}		
	}
	
	/// <summary>
	/// Saves survival progress when the application quits mid-run.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (survivalMode)
		{
			SavePPStats();	
		}
	}
	
	/// <summary>
	/// Writes the running state to EPP under survival or campaign keys: health or lives, score,
	/// weapons for both players, elapsed level time and the difficulty or stats counters. A current
	/// weapon of 0 is never saved, so the last saved one stays.
	/// </summary>
	public void SavePPStats()
	{
		if (survivalMode)
		{
			EPP.SetFloat("PPS_Health", playerControllerOne.Health);
			
			if (playerControllerOne.CurrentWeapon!=0)
			{				
				EPP.SetInt("PPS_CurrentWeapon", playerControllerOne.CurrentWeapon);			
			}
			
			EPP.SetInt("PPS_Score", AManager.instance.Score);
			EPP.SetInt("PPS_WeaponA", playerControllerOne.WeaponA);
			EPP.SetInt("PPS_WeaponB", playerControllerOne.WeaponB);
			EPP.SetInt("PPS_WeaponC", playerControllerOne.WeaponC);
			
			if (splitScreen && playerControllerTwo)
			{
				EPP.SetInt("PPS_WeaponA_P2", playerControllerTwo.WeaponA);
				EPP.SetInt("PPS_WeaponB_P2", playerControllerTwo.WeaponB);
				EPP.SetInt("PPS_WeaponC_P2", playerControllerTwo.WeaponC);
				
				if (playerControllerTwo.CurrentWeapon!=0)
				{				
					EPP.SetInt("PPS_CurrentWeapon_P2", playerControllerTwo.CurrentWeapon);							
				}
			}
			
			EPP.SetFloat("PPS_TimeLevel", Time.timeSinceLevelLoad+levelTimeOnLoad);
			EPP.SetInt("PPS_SpawnEnemiesCurrent", AManager.enemiesMaxSpawnCurrent);
			EPP.SetFloat("PPS_CurrentDifficulty", AManager.difficultyLevel);
			EPP.SetInt("PPS_CurrentWave", AManager.CurrentWave);
		}
		else
		{
			EPP.SetInt("PP_Lives", playerControllerOne.Lives);
			
			if (playerControllerOne.CurrentWeapon!=0)
			{				
				EPP.SetInt("PP_CurrentWeapon", playerControllerOne.CurrentWeapon);				
			}
			
			if (splitScreen && playerControllerTwo)
			{	
				if (playerControllerTwo.CurrentWeapon!=0)
				{				
					EPP.SetInt("PP_CurrentWeapon_P2", playerControllerTwo.CurrentWeapon);		
				}
				
				EPP.SetInt("PP_WeaponA_P2", playerControllerTwo.WeaponA);
				EPP.SetInt("PP_WeaponB_P2", playerControllerTwo.WeaponB);
				EPP.SetInt("PP_WeaponC_P2", playerControllerTwo.WeaponC);	
			}
			
			if (AManager.ArcadeMode)
			{
				EPP.SetInt("PP_Score", AManager.instance.Score);
			}
			else 
			{
				EPP.SetInt("PP_TotalScore", AManager.instance.Score);
				
				// A network client outside arcade mode also sends its score to the server.
				if (Utils.IsNetworkGame && Network.isClient)
				{
					LevelStateMachine.SavePPStatsFromClientToServer(AManager.instance.Score);
				}
			}
			
			EPP.SetInt("PP_WeaponA", playerControllerOne.WeaponA);
			EPP.SetInt("PP_WeaponB", playerControllerOne.WeaponB);
			EPP.SetInt("PP_WeaponC", playerControllerOne.WeaponC);	
			
			EPP.SetFloat("PP_TimeLevel", Time.timeSinceLevelLoad+levelTimeOnLoad);	
		
			EPP.SetInt("PP_PowerUpsNumberPicked", playerControllerOne.FoundPowerUps);
			EPP.SetInt("PP_DamageDone", AManager.instance.KilledDamageReceivers);
			EPP.SetInt("PP_ExtraSpawnedEnemies", AManager.instance.ExtraSpawnedDamageReceivers);			
			EPP.SetInt("PP_LivesLost", playerControllerOne.TimesDied);
			
			playerControllerOne.SavePPStats();
		}
		
		EPP.SetInt("PP_ScoreMultiplierNew", AManager.instance.ScoreMultiplier);	
		EPP.SetInt("PPA_TotalEnemiesKilled", AManager.TotalKilledEnemies);
	}
	
	/// <summary>
	/// Server side of a client's restart request: shows the yes/no dialog in the state that
	/// UpdatePauseMenu answers with an RPC.
	/// </summary>
	public void ClientRequestsLevelRestart()
	{
		ActivateConfirmMenu(true, "玩家想要\n重新开始游戏\n重启？");
		currentPMenuState=PauseMenuState.ConfirmClientRequestToRestartLevel;
	}
	
	/// <summary>
	/// Shows the refusal message in place of the pause menu's character for 100 frames, counted in
	/// frames since time may be frozen, then restores the character.
	/// </summary>
	private IEnumerator DisplayServerDeniedRequest()
	{
		textMeshConfirmMessage.gameObject.active=true;
		textMeshConfirmMessage.text="主机拒绝请求";
		pauseBob.active=false;

		Debug.Log("wait for 2 seconds .. .");

		for (int i = 0; i < 100; i++) 
		{
			yield return null;	
		}
		
		Debug.Log(" 2 seconds passed.. .");		
		
		textMeshConfirmMessage.gameObject.active=false;
		pauseBob.active=true;			
	}
	
	/// <summary>
	/// Closes the client's confirm dialog and returns it to the main pause state, so its buttons
	/// respond again while the refusal message is shown.
	/// </summary>
	public void ClientRestartRequestDenied()
	{
		ActivateConfirmMenu(false, string.Empty);
		StartCoroutine(DisplayServerDeniedRequest());
		currentPMenuState=PauseMenuState.PauseMenu;
	}
	
	/// <summary>
	/// States of the pause overlay. Each one limits UpdatePauseMenu to the buttons of one screen,
	/// and WaitingForServerConfirmationToRestart accepts no buttons at all.
	/// </summary>
	public enum PauseMenuState
	{
		PauseMenu, OptionsMenu, StoryStatsMenu, OtherPlayerDisconnected, SurvivalStatsMenu, ConfirmRestartLevel, ConfirmQuit, ConfirmClientRequestToRestartLevel, WaitingForServerConfirmationToRestart
	}
}
