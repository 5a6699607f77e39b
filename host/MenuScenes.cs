// The menu scenes, built in code: the splash screen, MainMenu, GameOver, StoryEnd (LevelSelectMenu is in
// LevelSelectScene.cs).
//
// Each menu has a camera at (0, 0, -10) looking along +z, tagged MainCamera, and every button is a box
// collider on its own cell of a grid on the plane z = 0 in front of it, so that a click at the button's place
// on screen hits that button alone. Groups hold what the scripts show and hide together; what a scene shows
// first is active, the rest inactive. Labels of buttons and texts that only the scene held are plain English.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The next free cell of the button grid in the scene being built.
	/// </summary>
	static int cell;

	/// <summary>
	/// The camera of a menu scene, tagged MainCamera; starts the scene's button grid.
	/// </summary>
	static Camera MenuCamera()
	{
		GameObject go = Obj("Main Camera", null, typeof(Camera), typeof(AudioListener));
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0f, 0f, -10f);
		cell = 0;
		return go.camera;
	}

	/// <summary>
	/// A button: a box collider on the next cell of the grid, with a TextMesh label when label is given (on
	/// child 0 when art is set, else on the button), and child 0 (named art, or name + " art") carrying the
	/// Animation ("appear", "clicked") and the renderer that the menus use.
	/// </summary>
	static Collider Button(string name, Transform parent, string label, bool active = true, string art = null)
	{
		GameObject go = Obj(name, parent);
		go.transform.position = new Vector3(-7.7f + 2.2f * (cell % 8), 5f - 1.25f * (cell / 8), 0f);
		cell++;
		BoxCollider box = Add<BoxCollider>(go);
		box.size = new Vector3(2f, 1.1f, 0.2f);
		GameObject child = Obj(art ?? name + " art", go.transform, typeof(MeshRenderer), typeof(Animation));
		if (label != null)
		{
			GameObject on = art != null ? child : go;
			if (!on.renderer)
			{
				Add<MeshRenderer>(on);
			}
			Add<TextMesh>(on).text = label;
		}
		go.SetActiveRecursively(active);
		return box;
	}

	/// <summary>
	/// An empty group object, active or not.
	/// </summary>
	static GameObject Group(string name, Transform parent, bool active)
	{
		GameObject go = Obj(name, parent);
		go.active = active;
		return go;
	}

	/// <summary>
	/// A text that starts hidden (or shown).
	/// </summary>
	static TextMesh Text(string name, Transform parent, string text, bool active)
	{
		TextMesh t = Text(name, parent, text);
		t.gameObject.active = active;
		return t;
	}

	/// <summary>
	/// The first scene: SplashScreen on the camera, the loading-screen renderer showing a movie, and its audio.
	/// </summary>
	static void BuildSplashScreen()
	{
		Camera cam = MenuCamera();
		AddFilled<SplashScreen>(cam.gameObject, s =>
		{
			GameObject screen = Obj("LoadingScreen", cam.transform, typeof(MeshRenderer), typeof(AudioSource));
			screen.transform.localPosition = new Vector3(0f, 0f, 10f);
			s.loadingScreen = screen.renderer;
			s.loadingScreen.material.mainTexture = new MovieTexture();
		});
	}

	/// <summary>
	/// MainMenu: the menu script with its NetworkView, AudioSource and LanBroadcastService, and every screen
	/// of the menu (main buttons, single/multiplayer choices, mode, survival type, characters, difficulty,
	/// story slides, load slots, options, credits, the LAN lobby, the loading screen with its tips).
	/// </summary>
	static void BuildMainMenu()
	{
		Camera cam = MenuCamera();
		GameObject root = Obj("MainMenu", null, typeof(AudioSource), typeof(NetworkView));
		LanBroadcastService lan = Add<LanBroadcastService>(root);
		lan.broadcastAddress = BroadcastAddress;
		AddFilled<MainMenu>(root, m =>
		{
			Transform r = root.transform;
			m.lanBroadcastService = lan;
			m.mainMenuCamera = cam;
			m.MusicPlayer = Add<AudioSource>(Obj("MusicPlayer", cam.transform));

			// Main screen: the four main buttons; the single player and multiplayer choices beside them.
			m.MainMenuParent = Obj("MainMenuParent", r);
			Transform parent = m.MainMenuParent.transform;
			m.MainMenuGroup = Obj("MainMenuGroup", parent);
			m.MainMenuButtonsGroup = Obj("MainMenuButtonsGroup", m.MainMenuGroup.transform);
			Transform buttons = m.MainMenuButtonsGroup.transform;
			m.buttonSinglePlayer = Button("buttonSinglePlayer", buttons, "Single Player");
			m.buttonMultiPlayer = Button("buttonMultiPlayer", buttons, "Multiplayer");
			m.buttonOptions = Button("buttonOptions", buttons, "Options");
			m.buttonCrystal = Button("buttonCrystal", buttons, "Quit");
			m.buttonLeaderboards = Button("buttonLeaderboards", buttons, "Leaderboards", false);
			m.MainMenuBlackBackground = Group("MainMenuBlackBackground", parent, false);
			m.MainMenuNewLoadGameGroup = Obj("MainMenuNewLoadGameGroup", parent);
			Transform newLoad = m.MainMenuNewLoadGameGroup.transform;
			m.buttonNewGame = Button("buttonNewGame", newLoad, "New Game", false);
			m.buttonLoadGame = Button("buttonLoadGame", newLoad, "Load Game", false);
			m.buttonJoinGame = Button("buttonJoinGame", newLoad, "Join Game", false);
			m.MainMenuMultiplayerModeGroup = Obj("MainMenuMultiplayerModeGroup", parent);
			Transform multi = m.MainMenuMultiplayerModeGroup.transform;
			m.buttonSameDevice = Button("buttonSameDevice", multi, "Same Device", false);
			m.buttonLocalWiFi = Button("buttonLocalWiFi", multi, "Local WiFi", false);
			m.buttonOnline = Button("buttonOnline", multi, "Online", false);

			// Game mode: arcade or mercenary (a first click shows the mode's bubble, a second chooses it), survival.
			m.ArcadeMercenarySelectGroup = Group("ArcadeMercenarySelectGroup", r, false);
			Transform modes = m.ArcadeMercenarySelectGroup.transform;
			m.boundsArcade = Button("boundsArcade", modes, "Arcade", false);
			m.boundsMercenary = Button("boundsMercenary", modes, "Mercenary", false);
			m.ArcadeMercenarySurvivalButton = Button("ArcadeMercenarySurvivalButton", modes, "Survival", false);
			m.ArcadeMercenaryBackButton = Button("ArcadeMercenaryBackButton", modes, "Back", false);
			m.BubbleArcadeInfo = Text("BubbleArcadeInfo", r, "Arcade mode", false).gameObject;
			m.BubbleMercenaryInfo = Text("BubbleMercenaryInfo", r, "Mercenary mode", false).gameObject;
			m.SurvivalModeSelectGroup = Group("SurvivalModeSelectGroup", r, false);
			m.SurvivalButtonClassic = Button("SurvivalButtonClassic", m.SurvivalModeSelectGroup.transform, "Classic Survival", false);
			m.SurvivalButtonWave = Button("SurvivalButtonWave", m.SurvivalModeSelectGroup.transform, "Wave Attack", false);
			m.GameInProgressButtonsGroup = Group("GameInProgressButtonsGroup", r, false);
			Text("GameInProgressQuestion", m.GameInProgressButtonsGroup.transform, "Overwrite the game in progress?", false);
			m.GameInProgressYes = Button("GameInProgressYes", m.GameInProgressButtonsGroup.transform, "Yes", false);
			m.GameInProgressNo = Button("GameInProgressNo", m.GameInProgressButtonsGroup.transform, "No", false);

			// Characters: the locked image lies over John's place while he is locked.
			m.CharacterSelectGroup = Group("CharacterSelectGroup", r, false);
			m.CharacterSelectMenuGroup = Group("CharacterSelectMenuGroup", m.CharacterSelectGroup.transform, false);
			Transform chars = m.CharacterSelectMenuGroup.transform;
			m.characterBob = Button("characterBob", chars, null, false);
			m.characterMiniGore = Button("characterMiniGore", chars, null, false);
			m.characterScottish = Button("characterScottish", chars, null, false);
			m.characterSanta = Button("characterSanta", chars, null, false);
			m.characterSelectBackButton = Button("characterSelectBackButton", chars, "Back", false);
			m.JohnGoreLockedImage = Button("JohnGoreLockedImage", chars, null, false).gameObject;
			m.JohnGoreLockedImage.transform.position = m.characterMiniGore.transform.position;
			m.CharacterTextBob = Text("CharacterTextBob", m.characterBob.transform, "", false);
			m.CharacterTextJohn = Text("CharacterTextJohn", m.characterMiniGore.transform, "", false);
			m.CharacterTextScottish = Text("CharacterTextScottish", m.characterScottish.transform, "", false);
			m.CharacterTextSanta = Text("CharacterTextSanta", m.characterSanta.transform, "", false);
			m.CharacterTextJohnLocked = Text("CharacterTextJohnLocked", chars, "Locked", false);
			m.SelectPlayerOneTwoText = Text("SelectPlayerOneTwoText", chars, "", false);

			// Difficulty (any click but Hard and Back chooses Easy).
			m.DifficultySelectMenuGroup = Group("DifficultySelectMenuGroup", r, false);
			Transform diff = m.DifficultySelectMenuGroup.transform;
			m.boundsEasy = Button("boundsEasy", diff, "Easy", false);
			m.boundsHard = Button("boundsHard", diff, "Hard", false);
			m.boundsDiffBack = Button("boundsDiffBack", diff, "Back", false);
			m.DifficultyEasyGradientMesh = Add<MeshRenderer>(Group("DifficultyEasyGradientMesh", diff, false));
			m.DifficultyHardGradientMesh = Add<MeshRenderer>(Group("DifficultyHardGradientMesh", diff, false));

			// Options: each button's child 0 is what the script colours and animates.
			m.OptionsMenuGroup = Group("OptionsMenuGroup", r, false);
			Transform options = m.OptionsMenuGroup.transform;
			m.boundsMusic = Button("boundsMusic", options, "Music", false, "musicButton");
			m.boundsSfx = Button("boundsSfx", options, "Sound FX", false, "sfxButton");
			m.boundsShowPads = Button("boundsShowPads", options, "Show Pads", false, "showPadsButton");
			m.boundsTellFriend = Button("boundsTellFriend", options, "Tell a Friend", false, "tellFriendButton");
			m.boundsCredits = Button("boundsCredits", options, "Credits", false, "creditsButton");
			m.boundsOptionsBack = Button("boundsOptionsBack", options, "Back", false, "optionsBackButton");
			m.CreditsMenu1Group = Text("CreditsMenu1Group", r, "Credits 1/3", false).gameObject;
			m.CreditsMenu2Group = Text("CreditsMenu2Group", r, "Credits 2/3", false).gameObject;
			m.CreditsMenu3Group = Text("CreditsMenu3Group", r, "Credits 3/3", false).gameObject;
			m.BGCredits = Group("BGCredits", r, false);

			BuildLoadMenu(m, r);
			BuildLobby(m, r);

			// The loading screen (also the story slides) and the tips, drawn by the camera on layer 25 alone.
			m.loadingScreen = Group("loadingScreen", r, false);
			Add<MeshRenderer>(m.loadingScreen);
			m.LoadingText = Text("LoadingText", r, "Loading...", false);
			GameObject tips = Obj("Tips", r);
			m.tips = new Transform[5];
			for (int i = 0; i < m.tips.Length; i++)
			{
				m.tips[i] = Group("Tip" + i, tips.transform, false).transform;
			}
			Add<MeshRenderer>(m.tips[4].gameObject);
			Add<TextMesh>(m.tips[4].gameObject);
			foreach (GameObject go in new[] { m.loadingScreen, m.LoadingText.gameObject, tips })
			{
				go.layer = 25;
			}
			foreach (Transform tip in m.tips)
			{
				tip.gameObject.layer = 25;
			}
		});
	}

	/// <summary>
	/// The load screen of MainMenu: the story and survival autosaves and the save slots 1 to 4 (index 0 of each
	/// slot array exists but is never shown), each with its overwrite question.
	/// </summary>
	static void BuildLoadMenu(MainMenu m, Transform r)
	{
		GameObject menu = Group("saveGameMenuGroup", r, false);
		Transform t = menu.transform;
		m.saveGameMenuGroup = t;
		m.autosaveSlotStoryRectangle = Button("autosaveSlotStoryRectangle", t, null, false);
		m.autosaveSlotStoryHeaderText = Text("autosaveSlotStoryHeaderText", Group("autosaveSlotStory", t, false).transform, "", false);
		m.autosaveSlotStoryText = Text("autosaveSlotStoryText", t, "", false);
		m.autosaveSlotStoryThumb = Group("autosaveSlotStoryThumb", t, false);
		Add<MeshRenderer>(m.autosaveSlotStoryThumb);
		m.emptySlotStory = Text("emptySlotStory", t, "Empty", false).gameObject;
		m.autosaveSlotSurvivalRectangle = Button("autosaveSlotSurvivalRectangle", t, null, false);
		m.autosaveSlotSurvivalHeaderText = Text("autosaveSlotSurvivalHeaderText", Group("autosaveSlotSurvival", t, false).transform, "", false);
		m.autosaveSlotSurvivalText = Text("autosaveSlotSurvivalText", t, "", false);
		m.autosaveSlotSurvivalThumb = Group("autosaveSlotSurvivalThumb", t, false);
		Add<MeshRenderer>(m.autosaveSlotSurvivalThumb);
		m.emptySlotSurvival = Text("emptySlotSurvival", t, "Empty", false).gameObject;
		m.saveBackButton = Button("saveBackButton", t, "Back", false);
		m.saveGameOverwriteGroupBlack = Group("saveGameOverwriteGroupBlack", t, false).transform;
		m.saveSlotRectangle = new Collider[5];
		m.saveSlotHeaderText = new TextMesh[5];
		m.saveSlotText = new TextMesh[5];
		m.saveSlotThumb = new GameObject[5];
		m.emptySlots = new GameObject[5];
		m.saveGameOverwriteGroupSlot = new Transform[5];
		m.saveGameOverwriteYesSlot = new Collider[5];
		m.saveGameOverwriteNoSlot = new Collider[5];
		Transform unused = Group("saveSlot0Unused", r, false).transform;
		for (int i = 0; i < 5; i++)
		{
			t = i == 0 ? unused : menu.transform;
			m.saveSlotRectangle[i] = Button("saveSlotRectangle" + i, t, null, false);
			m.saveSlotHeaderText[i] = Text("saveSlotHeaderText" + i, Group("saveSlot" + i, t, false).transform, "", false);
			m.saveSlotText[i] = Text("saveSlotText" + i, t, "", false);
			m.saveSlotThumb[i] = Group("saveSlotThumb" + i, t, false);
			Add<MeshRenderer>(m.saveSlotThumb[i]);
			m.emptySlots[i] = Text("emptySlot" + i, t, "Empty", false).gameObject;
			GameObject overwrite = Group("saveGameOverwriteGroupSlot" + i, t, false);
			m.saveGameOverwriteGroupSlot[i] = overwrite.transform;
			Text("saveGameOverwriteQuestion" + i, overwrite.transform, "Overwrite the game in progress?", false);
			m.saveGameOverwriteYesSlot[i] = Button("saveGameOverwriteYesSlot" + i, overwrite.transform, "Yes", false);
			m.saveGameOverwriteNoSlot[i] = Button("saveGameOverwriteNoSlot" + i, overwrite.transform, "No", false);
		}
	}

	/// <summary>
	/// The LAN part of MainMenu: the lobby's three host slots (children TextHeader, TextStats,
	/// Slot_Short_Thumb), manual connection, the server info button, the notices and the wifi help text.
	/// </summary>
	static void BuildLobby(MainMenu m, Transform r)
	{
		m.localWifiLobbyGroup = Obj("localWifiLobbyGroup", r);
		Transform lobby = m.localWifiLobbyGroup.transform;
		Transform hosts = Group("HostList", lobby, false).transform;
		m.hostsListButtonColliders = new Collider[3];
		for (int i = 0; i < m.hostsListButtonColliders.Length; i++)
		{
			Collider slot = Button("hostSlot" + i, hosts, null, false);
			Text("TextHeader", slot.transform, "", false);
			Text("TextStats", slot.transform, "", false);
			Add<MeshRenderer>(Group("Slot_Short_Thumb", slot.transform, false));
			m.hostsListButtonColliders[i] = slot;
		}
		m.buttonManualConnect = Button("buttonManualConnect", lobby, "Manual Connect", false);
		m.buttonConnectToIpAddress = Button("buttonConnectToIpAddress", lobby, "Connect", false);
		m.textFieldIPBoundaries = (BoxCollider)Button("textFieldIPBoundaries", lobby, null, false);
		m.textFieldPortBoundaries = (BoxCollider)Button("textFieldPortBoundaries", lobby, null, false);
		m.textSearchingForServers = Text("textSearchingForServers", lobby, "", false);
		m.textNetworkNotifications = Text("textNetworkNotifications", lobby, "", false);
		m.checkFirewallText = Text("checkFirewallText", lobby, "Check the firewall", false);
		m.buttonShowServerInfo = Button("buttonShowServerInfo", r, "Server Info", false);
		m.serverFullGroup = Group("serverFullGroup", r, false);
		Text("Text Server Full", m.serverFullGroup.transform, "", false);
		m.textMeshAboutWifi = Text("textMeshAboutWifi", Group("AboutWifi", r, false).transform, "", false);
	}

	/// <summary>
	/// GameOver: LevelThankYou (continue yes or no) and LocalHighScore (the tables, this run's score added).
	/// </summary>
	static void BuildGameOver()
	{
		MenuCamera();
		GameObject go = Obj("GameOver", null);
		Transform t = go.transform;
		LevelThankYou thanks = AddFilled<LevelThankYou>(go, l =>
		{
			l.gameOverText = Text("gameOverText", t, "GAME OVER").gameObject;
			l.continueText = Text("continueText", t, "CONTINUE?", false).gameObject;
			l.yesButton = Button("yesButton", t, "Yes", false);
			l.noButton = Button("noButton", t, "No", false);
			l.LeaderBoardGroup = Obj("LeaderBoardGroup", t);
		});
		AddFilled<LocalHighScore>(Obj("HighScores", t), h =>
		{
			h.addNewScore = true;
			h.levelGameOverController = thanks;
			HighScoreTexts(thanks.LeaderBoardGroup.transform, out h.mercenaryArcadeMode, out h.easyText, out h.easyLeaderBoard, out h.hardText, out h.hardLeaderBoard, out h.newHighScoreText);
		});
	}

	/// <summary>
	/// The hidden texts of a high-score table that LocalHighScore and StoryEnd reveal one by one.
	/// </summary>
	static void HighScoreTexts(Transform t, out TextMesh mode, out GameObject easyText, out TextMesh easy, out GameObject hardText, out TextMesh hard, out GameObject newHighScore)
	{
		mode = Text("mercenaryArcadeMode", t, "", false);
		easyText = Text("easyText", t, "EASY", false).gameObject;
		easy = Text("easyLeaderBoard", t, "", false);
		hardText = Text("hardText", t, "HARD", false).gameObject;
		hard = Text("hardLeaderBoard", t, "", false);
		newHighScore = Text("newHighScoreText", t, "NEW HIGH SCORE", false).gameObject;
	}

	/// <summary>
	/// StoryEnd: the ending pages (shown one after another by Next), the high-score tables, John Gore unlocked.
	/// </summary>
	static void BuildStoryEnd()
	{
		MenuCamera();
		GameObject go = Obj("StoryEnd", null);
		Transform t = go.transform;
		AddFilled<StoryEnd>(go, s =>
		{
			s.addNewScore = true;
			s.MinigoreMercyGroup = Text("MinigoreMercyGroup", t, "The End: mercy").gameObject;
			s.MinigoreGuerrillaGroup = Text("MinigoreGuerrillaGroup", t, "The End: guerrilla", false).gameObject;
			s.StoryGroup = Text("StoryGroup", t, "The End: story", false).gameObject;
			s.BobBackground = Group("BobBackground", t, false);
			s.MinigoreGuerrillaBackground = Group("MinigoreGuerrillaBackground", t, false);
			s.MiniGoreGroup = Group("MiniGoreGroup", t, false);
			s.johnGoreCharacterUnlockedText = Text("johnGoreCharacterUnlockedText", t, "John Gore unlocked", false).gameObject;
			s.textMeshWaitingForServer = Text("textMeshWaitingForServer", t, "", false);
			s.nextButton = Button("nextButton", t, "Next");
			s.miniGoreButton = Button("miniGoreButton", t, "MiniGore", false);
			s.LeaderBoardGroup = Obj("LeaderBoardGroup", t);
			HighScoreTexts(s.LeaderBoardGroup.transform, out s.mercenaryArcadeMode, out s.easyText, out s.easyLeaderBoard, out s.hardText, out s.hardLeaderBoard, out s.newHighScoreText);
		});
	}
}
