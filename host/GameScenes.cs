// The gameplay scenes, built in code: GamePlay (the root "Level" with LevelStatus, AManager, VoiceManager, the
// follow camera with the HUD, MainController with its pause menus), the Player_* character scenes, and the one
// plain level environment that LevelStatus loads for every level number ("Level1", "Level2", ..., "LevelSurvival").
//
// The world is the x/z plane with y up; a level runs along +z from its start at the origin. The HUD hangs in front
// of the main camera (its children are what MainController measures on screen); the pause, results and loading
// screens stand in front of the pause camera, far off at x = PauseX, each button a box collider as in the menus.
// Scripts are added with AddFilled, so that under a scene load they wake when the builder returns: MainController
// and AManager look each other up in Awake, and both must exist by then, as in a Unity scene.
using System;
using Rcon;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// Where the pause camera and its screens stand, out of the main camera's sight.
	/// </summary>
	const float PauseX = 1000f;

	/// <summary>
	/// The layers the pause camera renders (menus, loading screen, shop, error messages) and the main camera not.
	/// </summary>
	const int PauseLayers = 1 << Cnst.LAYER_GUI_MAIN | 1 << Cnst.LAYER_GUI_LOADING_SCREEN | 1 << Cnst.LAYER_GUI_WEAPONS_SHOP | 1 << Cnst.LAYER_GUI_ERROR_MESSAGES;

	static void SetLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		foreach (Transform child in t)
		{
			SetLayer(child, layer);
		}
	}

	/// <summary>
	/// An object at the given local position under parent.
	/// </summary>
	static GameObject At(string name, Transform parent, float x, float y, float z, params Type[] components)
	{
		GameObject go = Obj(name, parent, components);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// GamePlay: "/Level" (LevelStatus, NetworkView, the centre text "CentreText"), "Collider_Ground" (layer 22),
	/// the "Main Camera" (SimpleFollowCamera, music AudioSource, AudioListener, the child "GUICamera" and the HUD),
	/// "AManager" with its pools, "VoiceManager", and "MainController" (named and tagged so) with every reference
	/// its code reads: HUD, sticks, pause camera and screens, cursors, and the network player prefab; its input
	/// device for both players is InputDevice.
	/// </summary>
	static void BuildGamePlay()
	{
		GameObject level = Obj("Level", null, typeof(NetworkView));
		AddFilled<LevelStatus>(level);
		Text("CentreText", level.transform, "", false);

		BoxCollider ground = Add<BoxCollider>(Obj("Collider_Ground", null));
		ground.gameObject.layer = 22;
		ground.size = new Vector3(400f, 1f, 400f);
		ground.center = new Vector3(0f, -0.5f, 0f);

		GameObject camera = Obj("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(AudioListener));
		camera.tag = "MainCamera";
		// 12 m above and 8.8 m behind the player, looking down at 54 degrees: the ground is on screen from 7.5 m
		// behind the player to 18 m ahead of him, beyond the enemies' shooting range (12 m, give or take 3).
		camera.transform.position = new Vector3(0f, 12f, -8.8f);
		camera.transform.rotation = Quaternion.Euler(54f, 0f, 0f);
		camera.camera.cullingMask = ~PauseLayers;
		Camera guiCamera = Obj("GUICamera", camera.transform, typeof(Camera)).camera;
		guiCamera.cullingMask = 1 << Cnst.LAYER_GUI_MAIN;
		GameObject cameraAudio = Obj("CameraAudioSource", camera.transform, typeof(AudioSource));
		cameraAudio.tag = "CameraAudioSource";
		AddFilled<SimpleFollowCamera>(camera, f =>
		{
			f.GUICamera = guiCamera;
			f.height = 12f;
			f.distance = 8.8f;
			f.collidersPlayerFront = Obj("collidersPlayerFront", null).transform;
			Obj("collidersPlayerFrontChild", f.collidersPlayerFront);
			f.collidersPlayerBack = Obj("collidersPlayerBack", null).transform;
			f.collidersPlayerLeft = Obj("collidersPlayerLeft", null).transform;
			f.collidersPlayerRight = Obj("collidersPlayerRight", null).transform;
		});

		// The HUD, seen by the GUI camera one unit ahead of the main camera. In single player MainController
		// destroys COOP_UI_Parent, in split screen SinglePlayer_UI_Parent.
		Transform hud = Obj("HUD", camera.transform).transform;
		Transform single = Obj("SinglePlayer_UI_Parent", hud).transform;
		Transform coop = Obj("COOP_UI_Parent", hud).transform;
		Texture2D atlas = new Texture2D(256, 128);
		Texture2D[] icons = new Texture2D[24];
		for (int i = 0; i < icons.Length; i++)
		{
			icons[i] = new Texture2D(64, 64);
		}

		GameObject manager = Obj("AManager", null, typeof(NetworkView));
		AddFilled<AManager>(manager, a =>
		{
			a.cameraAudioSource = cameraAudio.audio;
			ScoreTexts(single, a, false);
			ScoreTexts(coop, a, true);
			foreach (string pool in new[] { "poolEnemyShootingDeadParent", "poolEnemyShootingHelmetDeadParent", "poolEnemyBomberDeadParent",
				"poolEnemyFlamerDeadParent", "poolExplosionKamikazeParent", "poolExplosionRocketParent", "poolExplosionBombParent",
				"poolExplosionSmokeParent", "poolExplosionMolotovParent", "poolFireOnEnemyParent", "poolFireAreaTriggerParent",
				"poolStickyArrowsParent", "poolScoreTextParent", "poolBootyParent" })
			{
				Transform parent = Obj(pool, manager.transform).transform;
				typeof(AManager).GetField(pool).SetValue(a, parent);
				// The oldest bag is reused first: 20 keep the bags of Wave Attack's first two waves (6 + 8 kills)
				// on the ground until picked up.
				for (int i = 0; i < (pool == "poolBootyParent" ? 20 : 3); i++)
				{
					GameObject item = Obj(pool + i, parent);
					if (pool == "poolScoreTextParent")
					{
						Add<MeshRenderer>(item);
						Add<TextMesh>(item);
						Add<ScoreTextPopUp>(item);
					}
					else if (pool == "poolBootyParent")
					{
						Add<SphereCollider>(item).isTrigger = true;
						AddFilled<Booty>(item);
					}
					else if (pool == "poolFireAreaTriggerParent")
					{
						Add<BoxCollider>(item).isTrigger = true;
						((BoxCollider)item.collider).size = new Vector3(3f, 1f, 3f);
						AddFilled<FireAreaTrigger>(item);
					}
					item.active = false;
				}
			}
			a.bottleHealthSinglePlayer = AddFilled<BottleHealth>(At("bottleHealthSinglePlayer", single, 0f, -0.45f, 1f, typeof(MeshRenderer)));
			a.bottleHealthCoOp = AddFilled<BottleHealth>(At("bottleHealthCoOp", coop, 0f, -0.45f, 1f, typeof(MeshRenderer)));
			a.bottleHealthSinglePlayer.gameObject.active = false;
			a.bottleHealthCoOp.gameObject.active = false;
		});
		AddFilled<VoiceManager>(Obj("VoiceManager", null));

		GameObject pauseCamera = Obj("PauseCamera", null, typeof(Camera));
		pauseCamera.transform.position = new Vector3(PauseX, 0f, -10f);
		pauseCamera.camera.cullingMask = PauseLayers;
		// Orthographic as in the game's scene; 6 units half-high, wide enough for the grid's 8 columns.
		pauseCamera.camera.orthographic = true;
		pauseCamera.camera.orthographicSize = 6f;

		GameObject main = Obj("MainController", null);
		main.tag = "MainController";
		AddFilled<MainController>(main, m =>
		{
			m.mainCamera = camera.camera;
			m.pauseCamera = pauseCamera.camera;
			m.inputDeviceP1 = m.inputDeviceP2 = InputDevice;
			m.cameraAudioSource = cameraAudio.audio;
			m.SinglePlayer_UI_Parent = single.gameObject;
			m.COOP_UI_Parent = coop.gameObject;
			m.PlayerOneUI = BuildPlayerUI("PlayerOneUI", single, -0.7f, atlas, icons);
			m.CoOpPlayer1UI = BuildPlayerUI("CoOpPlayer1UI", coop, -0.7f, atlas, icons);
			m.PlayerTwoUI = BuildPlayerUI("PlayerTwoUI", coop, 0.3f, atlas, icons);
			m.LeftControlPad = At("LeftControlPad", single, -0.6f, -0.35f, 1f, typeof(BoxCollider)).transform;
			((BoxCollider)m.LeftControlPad.collider).size = new Vector3(0.25f, 0.25f, 0.01f);
			m.LeftStick = At("LeftStick", single, -0.6f, -0.35f, 1f).transform;
			m.RightControlPad = At("RightControlPad", single, 0.6f, -0.35f, 1f).transform;
			m.RightStick = At("RightStick", single, 0.6f, -0.35f, 1f).transform;
			m.PauseButton = At("PauseButton", single, 0.78f, 0.5f, 1f).transform;
			m.CO_LeftControlPad = At("CO_LeftControlPad", coop, -0.6f, -0.35f, 1f, typeof(BoxCollider)).transform;
			((BoxCollider)m.CO_LeftControlPad.collider).size = new Vector3(0.25f, 0.25f, 0.01f);
			m.CO_LeftStick = At("CO_LeftStick", coop, -0.6f, -0.35f, 1f).transform;
			m.CO_RightControlPad = At("CO_RightControlPad", coop, 0.6f, -0.35f, 1f).transform;
			m.CO_RightStick = At("CO_RightStick", coop, 0.6f, -0.35f, 1f).transform;
			m.CO_PauseButton = At("CO_PauseButton", coop, 0f, 0.5f, 1f).transform;
			m.AttackStick = At("AttackStick", hud, 0.6f, -0.35f, 1f, typeof(MeshRenderer)).transform;
			// Under the GUI camera, which the results switch off.
			m.ReviveButton = Text("ReviveButton", guiCamera.transform, "Revive").transform;
			m.ReviveButton.localPosition = new Vector3(0f, -0.3f, 1f);
			m.ShopEnterButton = Text("ShopEnterButton", hud, "Shop").gameObject;
			m.ShopEnterButton.transform.localPosition = new Vector3(0.5f, 0.5f, 1f);
			m.CO_ShopEnterButton = Text("CO_ShopEnterButton", hud, "Shop").gameObject;
			m.CO_ShopEnterButton.transform.localPosition = new Vector3(0.5f, 0.5f, 1f);
			m.mouseCursor = Add<GUITexture>(Obj("mouseCursor", null));
			m.mouseCursor3D = Obj("mouseCursor3D", null, typeof(Animation)).transform;
			m.mouseCursor3DBase = Obj("mouseCursor3DBase", m.mouseCursor3D).transform;
			m.mouseCursor3DCross = Obj("mouseCursor3DCross", m.mouseCursor3D).transform;
			m.ReviveBanner = AddFilled<TriangleTarget>(Obj("ReviveBanner", null));
			m.ReviveBanner.gameObject.active = false;
			BuildPauseScreens(m);
			// The shop kept out of the scene (ShopScenes.cs); both players' slots are on the one prefab.
			m.weaponsShopPrefab_1P = m.weaponsShopPrefab_2P = (WeaponsShop)BuildWeaponsShopPrefab().GetComponent(typeof(WeaponsShop));
			GameObject net = Engine.Prefab("NetPlayer");
			BuildPlayerObject(net);
			AddFilled<NetworkPlayerStatesSync>(net);
			m.NetPlayerPrefabBob = m.NetPlayerPrefabJohn = m.NetPlayerPrefabScottish = m.NetPlayerPrefabSanta = net.transform;
		});
		SetLayer(hud, Cnst.LAYER_GUI_MAIN);
	}

	/// <summary>
	/// The score ("scoreText" under "scoreParent") and the 2X to 10X badges of one HUD; the split-screen set goes
	/// to AManager's SplitScreen fields.
	/// </summary>
	static void ScoreTexts(Transform parent, AManager a, bool split)
	{
		Transform score = At(split ? "SplitScreenScoreParent" : "scoreParent", parent, 0f, 0.5f, 1f).transform;
		TextMesh text = Text(split ? "SplitScreenScoreText" : "scoreText", score, "", false);
		if (split)
		{
			a.SplitScreenScoreParent = score;
			a.SplitScreenScoreText = text;
		}
		else
		{
			a.scoreParent = score;
			a.scoreText = text;
		}
		foreach (int x in new[] { 2, 4, 6, 8, 10 })
		{
			string field = (split ? "SplitScreenScoreMultiplier" : "scoreMultiplier") + x + "X";
			typeof(AManager).GetField(field).SetValue(a, Text(field, score, x + "X", false).transform);
		}
	}

	/// <summary>
	/// One player's HUD: weapon slots with their overheat gauges, the health cigar (a MeshFilter), lives, icon, and
	/// the bonus and boost labels as texts; the GUI atlas and the 64x64 weapon icons are shared.
	/// </summary>
	static PlayerUI BuildPlayerUI(string name, Transform parent, float x, Texture2D atlas, Texture2D[] icons)
	{
		GameObject go = At(name, parent, x, 0.42f, 1f);
		return AddFilled<PlayerUI>(go, ui =>
		{
			ui.GuiAtlas = atlas;
			ui.WeaponTextures = icons;
			ui.WeaponSlotA = At("WeaponSlotA", go.transform, 0f, -0.1f, 0f, typeof(MeshRenderer)).transform;
			ui.WeaponSlotB = At("WeaponSlotB", go.transform, 0.12f, -0.1f, 0f, typeof(MeshRenderer)).transform;
			ui.WeaponSlotC = At("WeaponSlotC", go.transform, 0.24f, -0.1f, 0f, typeof(MeshRenderer)).transform;
			ui.healthCigar = Obj("healthCigar", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).transform;
			ui.playerLives = Text("playerLives", go.transform, "", false);
			ui.bonus500Prefab = Text("bonus500Prefab", go.transform, "Bonus", false).transform;
			ui.bonus1000Prefab = Text("bonus1000Prefab", go.transform, "Bonus", false).transform;
			ui.bonus2000Prefab = Text("bonus2000Prefab", go.transform, "Bonus", false).transform;
			ui.boostSpeedPrefab = Text("boostSpeedPrefab", go.transform, "Speed", false).transform;
			ui.boostDamagePrefab = Text("boostDamagePrefab", go.transform, "Damage", false).transform;
			ui.boostArmorPrefab = Text("boostArmorPrefab", go.transform, "Armor", false).transform;
		});
	}

	/// <summary>
	/// What the pause camera shows: the loading screen (shown first), the pause menu, options, confirm, results
	/// and survival results groups, the disconnection message and the achievement pop-up, all hidden but the
	/// first. Buttons are laid out on the menus' grid, moved to PauseX.
	/// </summary>
	static void BuildPauseScreens(MainController m)
	{
		cell = 0;
		Func<string, Transform> group = name =>
		{
			GameObject g = Obj(name, null);
			g.transform.position = new Vector3(PauseX, 0f, 0f);
			return g.transform;
		};
		Func<string, Transform, string, Collider> button = (name, parent, label) =>
		{
			Collider b = Button(name, parent, label);
			b.transform.position += new Vector3(PauseX, 0f, 0f);
			return b;
		};
		Transform loading = group("loadingScreenBackground");
		Text("LoadingText", loading, "Loading...");
		m.loadingScreenBackground = loading.gameObject;
		SetLayer(loading, Cnst.LAYER_GUI_LOADING_SCREEN);

		Transform pause = group("PauseMenuGroup");
		m.PauseMenuGroup = pause.gameObject;
		m.resumeButton = button("resumeButton", pause, "Resume");
		m.restartButton = button("restartButton", pause, "Restart");
		m.optionsButton = button("optionsButton", pause, "Options");
		m.quitButton = button("quitButton", pause, "Quit");
		m.pauseBob = Obj("pauseBob", pause);
		m.pauseBackground = Obj("pauseBackground", null);

		Transform options = group("OptionsMenuGroup");
		m.OptionsMenuGroup = options.gameObject;
		m.autoAimButton = button("autoAimButton", options, "Auto Aim");
		m.musicButton = button("musicButton", options, "Music");
		m.sfxButton = button("sfxButton", options, "Sound");
		m.vfxButton = button("vfxButton", options, "Voice");
		m.showPadsButton = button("showPadsButton", options, "Pads");
		m.optionsBackButton = button("optionsBackButton", options, "Back");
		// The sensitivity slider slides along x about its parent, alone on its row.
		Transform bar = group("SensitivityBar");
		bar.parent = options;
		bar.position = new Vector3(PauseX, -4f, 0f);
		BoxCollider slider = Add<BoxCollider>(Obj("buttonSensitivitySlider", bar, typeof(MeshRenderer)));
		slider.size = new Vector3(2f, 0.5f, 0.2f);
		m.buttonSensitivitySlider = slider;

		Transform confirm = group("ConfirmMenu");
		m.buttonYesConfirm = button("buttonYesConfirm", confirm, "Yes");
		m.buttonNoConfirm = button("buttonNoConfirm", confirm, "No");
		m.textMeshConfirmMessage = Text("textMeshConfirmMessage", confirm, "");

		Transform stats = group("StatsScreen");
		m.statsTextLeft = Text("statsTextLeft", stats, "");
		m.statsTextMiddle = Text("statsTextMiddle", stats, "");
		m.statsTextRight = Text("statsTextRight", stats, "");
		m.statsTextPlusSign = Text("statsTextPlusSign", stats, "");
		m.statsLevelClearTexture = Text("statsLevelClearTexture", stats, "Level Clear").gameObject;
		m.statsExtraLife1Texture = Text("statsExtraLife1Texture", stats, "+1 Life").gameObject;
		m.statsExtraLife2Texture = Text("statsExtraLife2Texture", stats, "+1 Life").gameObject;

		Transform survival = group("SurvivalResults");
		m.buttonSurvivalRetry = button("buttonSurvivalRetry", survival, "Retry");
		m.buttonSurvivalQuit = button("buttonSurvivalQuit", survival, "Quit");
		m.statsSurvivalEndText = Text("statsSurvivalEndText", survival, "");

		Transform disconnection = group("DisconnectionMessage");
		m.buttonOkUnderstoodServerClosed = button("buttonOkUnderstoodServerClosed", disconnection, "OK");
		m.textDisconnectionMessage = Text("textDisconnectionMessage", disconnection, "");
		SetLayer(disconnection, Cnst.LAYER_GUI_ERROR_MESSAGES);

		Transform achievement = group("achievementPopup");
		Text("AchievementText", achievement, "");
		m.achievementPopup = achievement.gameObject;
		m.weaponsShopPosition_1P = group("weaponsShopPosition_1P");
		m.weaponsShopPosition_2P = group("weaponsShopPosition_2P");

		foreach (Transform t in new[] { pause, m.pauseBackground.transform, options, confirm, stats, survival, achievement })
		{
			SetLayer(t, Cnst.LAYER_GUI_MAIN);
		}
		foreach (Transform t in new[] { pause, m.pauseBackground.transform, options, confirm, stats, survival, disconnection, achievement })
		{
			t.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// A character scene: the player object, named after the scene, off the level at z -200 (where
	/// InstantiateNetworkPlayers puts a network player) until MainController places it at the respawn point.
	/// </summary>
	static void BuildPlayer(string sceneName)
	{
		BuildPlayerObject(Obj(sceneName, null)).transform.position = new Vector3(0f, 0f, -200f);
	}

	/// <summary>
	/// The player (tag "Player", layer 12): CharacterController, NetworkView, Animation, AudioSource, the disabled
	/// PlayerHitRocks and PlayerHitGore, the child "ReviveTrigger", one child emitter for each bullet and flame
	/// type (BulletParticle / FireParticle, aiming along the player's forward), the grenade and arrow templates,
	/// and PlayerController, whose Start registers it with MainController.
	/// </summary>
	static PlayerController BuildPlayerObject(GameObject go)
	{
		go.tag = "Player";
		go.layer = Cnst.LAYER_PLAYER;
		Add<CharacterController>(go).center = new Vector3(0f, 1f, 0f);
		Add<NetworkView>(go);
		Add<Animation>(go);
		Add<AudioSource>(go);
		AddFilled<PlayerHitRocks>(go).enabled = false;
		AddFilled<PlayerHitGore>(go).enabled = false;
		GameObject revive = Obj("ReviveTrigger", go.transform, typeof(SphereCollider), typeof(ReviveTrigger));
		SphereCollider reach = (SphereCollider)revive.collider;
		reach.isTrigger = true;
		reach.radius = 1.5f;
		reach.center = new Vector3(0f, 1f, 0f);
		revive.layer = 2;
		foreach (BulletParticle.BulletType type in Enum.GetValues(typeof(BulletParticle.BulletType)))
		{
			if (type != BulletParticle.BulletType.EnemyBullet)
			{
				AddFilled<BulletParticle>(At("Bullets" + type, go.transform, 0f, 1f, 0.6f, typeof(ParticleEmitter)), b => b.bulletType = type);
			}
		}
		foreach (FireParticle.FireParticleType type in Enum.GetValues(typeof(FireParticle.FireParticleType)))
		{
			if (type != FireParticle.FireParticleType.EnemyFire)
			{
				AddFilled<FireParticle>(At("Flames" + type, go.transform, 0f, 1f, 0.6f, typeof(ParticleEmitter)), f => f.fireParticleType = type);
			}
		}
		return AddFilled<PlayerController>(go, p =>
		{
			p.grenadePrefab = Projectile<GrenadeReact>("Grenade");
			p.arrowPrefab = Projectile<ArrowReact>("Arrow");
		});
	}

	/// <summary>
	/// A projectile template (tag "ProjectileWeapon", its collision check as child 0): kept out of the scene, cloned by
	/// PlayerController.
	/// </summary>
	static T Projectile<T>(string name) where T : Component
	{
		GameObject go = Engine.Prefab(name);
		go.tag = "ProjectileWeapon";
		Obj("CollisionCheck", go.transform);
		Add<Rigidbody>(go);
		Add<SphereCollider>(go).radius = 0.2f;
		Add<AudioSource>(go);
		return AddFilled<T>(go);
	}

	/// <summary>
	/// The level environments LevelStatus loads: "Level" + a level number, and "LevelSurvival".
	/// </summary>
	static bool IsLevelScene(string name)
	{
		int number;
		return name == "LevelSurvival" || name.StartsWith("Level") && int.TryParse(name.Substring(5), out number);
	}

	/// <summary>
	/// The one plain environment, under a root named after the scene: the ground, the start checkpoint "Respawn0" at
	/// the origin; for the campaign the checkpoint "Respawn1" at z 30, "ShootingEnemy" at (-3, 0, 55) and
	/// "KamikazeEnemy" at (3, 0, 60) (asleep until a player comes within 40), and the win trigger "CheckDeadEnemies" at
	/// z 80 listing both (synced in a network game, id 90); "HealthPickup" at (4, 0, 10); "SpawnPoints" and the pools
	/// "PoolEnemyShooting", "PoolEnemyDemolition", "PoolEnemyBomber" and "PoolEnemyFlamer" for survival, whose kills
	/// pay 150 (shooters, kamikazes) or 200 (bombers, flamers); and LevelLoadNotifier with the drop templates, added
	/// last so that it starts the level once the rest is in place.
	/// </summary>
	static void BuildLevel(string sceneName)
	{
		GameObject root = Obj(sceneName, null);
		GameObject ground = At("Ground", root.transform, 0f, 0f, 40f, typeof(MeshFilter), typeof(MeshRenderer));
		ground.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		ground.transform.localScale = new Vector3(40f, 120f, 1f);
		Checkpoint(root.transform, "Respawn0", 0f);
		if (sceneName != "LevelSurvival")
		{
			Checkpoint(root.transform, "Respawn1", 30f);
			ShootingEnemy shooter = Enemy<ShootingEnemy>(root.transform, "ShootingEnemy", new Vector3(-3f, 0f, 55f), 1);
			KamikazeEnemy kamikaze = Enemy<KamikazeEnemy>(root.transform, "KamikazeEnemy", new Vector3(3f, 0f, 60f), 2);
			BoxCollider end = Add<BoxCollider>(At("CheckDeadEnemies", root.transform, 0f, 0f, 80f));
			end.isTrigger = true;
			end.size = new Vector3(20f, 4f, 2f);
			end.center = new Vector3(0f, 1f, 0f);
			AddFilled<CheckDeadEnemies>(end.gameObject, c =>
			{
				c.checkList = new[] { shooter.gameObject, kamikaze.gameObject };
				c.shouldSyncOnNetwork = true;
				c.networkID = 90;
			});
		}
		Transform health = At("HealthPickup", root.transform, 4f, 0f, 10f).transform;
		PickupObject(health, Pickup.PickupType.Health, false).center = new Vector3(0f, 1f, 0f);

		Transform spawnPoints = Obj("SpawnPoints", root.transform).transform;
		At("SpawnPoint0", spawnPoints, -8f, 0f, 12f);
		At("SpawnPoint1", spawnPoints, 8f, 0f, 12f);
		At("SpawnPoint2", spawnPoints, 0f, 0f, 20f);
		Transform shooters = Obj("Pool" + BaseDestructable.SpawnEnemyType.EnemyShooting, root.transform).transform;
		Transform demolition = Obj("Pool" + BaseDestructable.SpawnEnemyType.EnemyDemolition, root.transform).transform;
		Transform bombers = Obj("Pool" + BaseDestructable.SpawnEnemyType.EnemyBomber, root.transform).transform;
		Transform flamers = Obj("Pool" + BaseDestructable.SpawnEnemyType.EnemyFlamer, root.transform).transform;
		Action<BaseEnemy, int> pooled = (e, points) =>
		{
			e.spawnMode = BaseEnemy.SpawnMode.Spawnable;
			e.scorePoints = points;
			e.gameObject.SetActiveRecursively(false);
		};
		for (int i = 0; i < 3; i++)
		{
			pooled(Enemy<ShootingEnemy>(shooters, "PooledShooter" + i, Vector3.zero, 10 + i), 150);
			pooled(Enemy<SurvivalKamikaze>(demolition, "PooledKamikaze" + i, Vector3.zero, 20 + i), 150);
			pooled(Enemy<BomberEnemy>(bombers, "PooledBomber" + i, Vector3.zero, 50 + i), 200);
			pooled(Enemy<FlamerEnemy>(flamers, "PooledFlamer" + i, Vector3.zero, 60 + i), 200);
		}

		LevelPieces(sceneName, root.transform);
		AddFilled<LevelLoadNotifier>(root, n =>
		{
			Func<string, Pickup.PickupType, Transform> drop = (name, type) =>
			{
				GameObject d = Obj(name, root.transform);
				AddFilled<PowerUpDrop>(d, p => p.collisionMask = 1 << 22);
				PickupObject(d.transform, type, true);
				d.SetActiveRecursively(false);
				return d.transform;
			};
			n.powerUpMachineGun = drop("powerUpMachineGun", Pickup.PickupType.MachineGun);
			n.powerUpRocketLauncher = drop("powerUpRocketLauncher", Pickup.PickupType.RocketLauncher);
			n.powerUpFlameThrower = drop("powerUpFlameThrower", Pickup.PickupType.FlameThrower);
			n.powerUpMedalBronze = drop("powerUpMedalBronze", Pickup.PickupType.MedalBronze);
			n.powerUpMedalSilver = drop("powerUpMedalSilver", Pickup.PickupType.MedalSilver);
			n.powerUpMedalGold = drop("powerUpMedalGold", Pickup.PickupType.MedalGold);
			n.powerUpDamage = drop("powerUpDamage", Pickup.PickupType.Damage);
			n.powerUpDefense = drop("powerUpDefense", Pickup.PickupType.Defense);
			n.powerUpSpeed = drop("powerUpSpeed", Pickup.PickupType.Speed);
			n.powerUpHealth = drop("powerUpHealth", Pickup.PickupType.Health);
			n.powerUpMiniHealth = drop("powerUpMiniHealth", Pickup.PickupType.MiniHealth);
		});
	}

	/// <summary>
	/// A checkpoint across the level (a 20 m wide trigger) at z, with its invisible wall as child 0, 3 m behind.
	/// </summary>
	static void Checkpoint(Transform root, string name, float z)
	{
		GameObject go = At(name, root, 0f, 0f, z, typeof(BoxCollider));
		BoxCollider box = (BoxCollider)go.collider;
		box.isTrigger = true;
		box.size = new Vector3(20f, 4f, 2f);
		box.center = new Vector3(0f, 1f, 0f);
		GameObject wall = At("InvisibleWall", go.transform, 0f, 1f, -3f, typeof(BoxCollider));
		((BoxCollider)wall.collider).size = new Vector3(20f, 2f, 0.5f);
		wall.active = false;
		AddFilled<Respawn>(go, r => r.invisibleWall = wall.transform);
	}

	/// <summary>
	/// A pick-up: the child "Pickup" (trigger sphere, AudioSource, Animation) of parent, which it destroys or
	/// hides once used.
	/// </summary>
	static SphereCollider PickupObject(Transform parent, Pickup.PickupType type, bool droppable)
	{
		GameObject go = Obj("Pickup", parent, typeof(SphereCollider), typeof(AudioSource), typeof(Animation));
		SphereCollider sphere = (SphereCollider)go.collider;
		sphere.isTrigger = true;
		AddFilled<Pickup>(go, p =>
		{
			p.pickupType = type;
			p.droppable = droppable;
		});
		return sphere;
	}

	/// <summary>
	/// An enemy on layer 11: AudioSource, CharacterController, Animation, NetworkView, the renderer child "Model"; for
	/// a ShootingEnemy the child emitter "Bullets" with BulletParticleHitPlayer (it has no raft), for a BomberEnemy its
	/// bomb (the ring "bombAO" with the bomb as its child), for a FlamerEnemy its flame emitter.
	/// </summary>
	static T Enemy<T>(Transform parent, string name, Vector3 position, int networkID) where T : BaseEnemy
	{
		GameObject go = Obj(name, parent, typeof(AudioSource), typeof(CharacterController), typeof(Animation), typeof(NetworkView));
		go.transform.position = position;
		go.layer = Cnst.LAYER_ENEMIES;
		((CharacterController)go.collider).center = new Vector3(0f, 1f, 0f);
		GameObject model = Obj("Model", go.transform, typeof(MeshRenderer));
		T enemy = AddFilled<T>(go, e =>
		{
			e.networkID = networkID;
			e.childRootWithMaterial = model.transform;
			ShootingEnemy shooter = e as ShootingEnemy;
			if (shooter)
			{
				GameObject bullets = At("Bullets", go.transform, 0f, 1f, 0.6f, typeof(ParticleEmitter));
				Add<BulletParticleHitPlayer>(bullets);
				shooter.particleBulletsEmitter = bullets.particleEmitter;
			}
		});
		ShootingEnemy placed = enemy as ShootingEnemy;
		if (placed)
		{
			Object.DestroyImmediate(placed.Raft.gameObject);
			placed.Raft = null;
		}
		BomberEnemy bomber = enemy as BomberEnemy;
		if (bomber)
		{
			Add<MeshRenderer>(bomber.bombAO.gameObject);
			Obj("Bomb", bomber.bombAO, typeof(MeshRenderer));
		}
		FlamerEnemy flamer = enemy as FlamerEnemy;
		if (flamer)
		{
			flamer.particleFlamerEmitter.transform.localPosition = new Vector3(0f, 1f, 0.6f);
			Add<FireParticle>(flamer.particleFlamerEmitter.gameObject);
		}
		return enemy;
	}
}
