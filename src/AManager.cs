/*
 * Keeps the running game state for one scene: score, score multiplier, kill counts, enemies on
 * fire, and pools of reusable effect and corpse objects. Awake reads saved preferences to pick
 * survival or normal play and arcade or money scoring, restores the score and multiplier, and
 * swaps the bonus power-up textures to match. Start then fills each pool from the children of its
 * parent transform and restores the multiplier threshold. During play other scripts reach the
 * component through the static instance property, so pool requests and score calls must come after
 * Awake and Start have run. Score changes go through UpdateScoreText, which uses an RPC from the
 * server in network games and a direct call otherwise.
 */
using UnityEngine;
using Rcon;
using System.Collections;
using System;
using System.Collections.Generic;

public class AManager : MonoBehaviour {

	#region vars
	//Blood Game Values
	public float timeToDeactivate = 8f;
		
	/// <summary>
	/// The three bonus materials have their _MainTex replaced in Awake, with one set of resource
	/// names in survival mode and another otherwise.
	/// </summary>
	public Material powerupBonus500Material;
	public Material powerupBonus1000Material;
	public Material powerupBonus2000Material;
	#endregion
	
	#region repeatablepoints
	/// <summary>
	/// Each parent's direct children become one round-robin pool in Start; if a parent is left
	/// unassigned, GetPoolObject returns null for that type.
	/// </summary>
	public Transform poolEnemyShootingDeadParent;
	public Transform poolEnemyShootingHelmetDeadParent;
	public Transform poolEnemyBomberDeadParent;
	public Transform poolEnemyFlamerDeadParent;
	public Transform poolExplosionKamikazeParent;
	public Transform poolExplosionRocketParent;
	public Transform poolExplosionBombParent;
	public Transform poolExplosionSmokeParent;
	public Transform poolExplosionMolotovParent;
	public Transform poolFireOnEnemyParent;
	public Transform poolFireAreaTriggerParent;
	public Transform poolStickyArrowsParent;
	public Transform poolBootyParent;
	public Transform poolScoreTextParent;
	[HideInInspector]
	public Transform powerUpMachineGun;
	[HideInInspector]
	public Transform powerUpRocketLauncher;
	[HideInInspector]
	public Transform powerUpFlameThrower;
	[HideInInspector]
	public Transform powerUpMedalBronze;
	[HideInInspector]
	public Transform powerUpMedalSilver;
	[HideInInspector]
	public Transform powerUpMedalGold;
	[HideInInspector]
	public Transform powerUpDamage;
	[HideInInspector]
	public Transform powerUpDefense;
	[HideInInspector]
	public Transform powerUpSpeed;
	[HideInInspector]
	public Transform powerUpHealth;
	[HideInInspector]
	public Transform powerUpMiniHealth;
	[HideInInspector]
	public Transform bossMachinegunDead;
	[HideInInspector]
	public Transform bossChainsawDead;
	[HideInInspector]
	public Transform bossRocketDead;

	/// <summary>
	/// Set in Awake from PPS_Survival_Mode; it picks which preference keys are read for score and
	/// arcade mode and which bonus textures are loaded.
	/// </summary>
	private bool survivalMode = false;
	
	private bool splitScreen = false;
	/// <summary>
	/// Only one of these two bars is used, chosen by splitScreen when BossBottleHealth is read.
	/// </summary>
	public BottleHealth bottleHealthSinglePlayer;
	public BottleHealth bottleHealthCoOp;
	/// <summary>
	/// Reading this property also switches the chosen bar's GameObject on, so even a plain lookup
	/// makes the bar visible.
	/// </summary>
	public BottleHealth BossBottleHealth
	{
		get
		{
			if(splitScreen)
			{
				bottleHealthCoOp.gameObject.active = true;
				return bottleHealthCoOp;
			}
			else
			{
				bottleHealthSinglePlayer.gameObject.active = true;
				return bottleHealthSinglePlayer;
			}
		}
	}
	public bool COOP
	{
		get
		{
			// True for a network game or local split screen, so any shared-play check covers both.
			return Utils.IsNetworkGame || SplitScreen;
		}
	}
	public bool SplitScreen
	{
		get
		{
			return splitScreen;
		}
	}
	public bool SurvivalMode
	{
		get
		{
			return survivalMode;
		}
	}
	
	/// <summary>
	/// Static, so the values carry across scenes; this class never reads or writes them after they
	/// are declared.
	/// </summary>
	public static float difficultyLevel = 0f;
	public static int enemiesMaxSpawnCurrent = 0;
	
	/// <summary>
	/// Each count is the child count of its parent transform. GetPoolObject uses it as the wrap
	/// point for the matching index.
	/// </summary>
	private int poolEnemyShootingDeadCount;
	private int poolEnemyShootingHelmetDeadCount;
	private int poolEnemyBomberDeadCount;
	private int poolEnemyFlamerDeadCount;
	private int poolExplosionKamikazeCount;
	private int poolExplosionRocketCount;
	private int poolExplosionBombCount;
	private int poolExplosionSmokeCount;
	private int poolExplosionMolotovCount;
	private int poolFireOnEnemyCount;
	private int poolFireAreaTriggerCount;
	private int poolStickyArrowsCount;
	private int poolBootyCount;
	private int poolScoreTextCount;
	
	/// <summary>
	/// Pool types passed to GetPoolObject. Booty and score-text objects have no entry here and come
	/// from GetBootyFromPool and GetScoreTextFromPool instead.
	/// </summary>
	public enum PoolObjectType
	{
		EnemyShootingDead,
		EnemyShootingHelmetDead,
		EnemyFlamerDead,
		EnemyBomberDead,
		ExplosionKamikaze,
		ExplosionRocket,
		ExplosionBomb,
		ExplosionSmoke,
		PowerUpBoost,
		PowerUpWeapon,
		BossRocketDead,
		BossChainsawDead,
		BossMachinegunDead,
		StickyArrow,
		ExplosionMolotov,
		FireOnEnemy,
		FireAreaTrigger,
	}
	#endregion
	
	#region leadboard
	public Transform scoreMultiplier2X;
	public Transform scoreMultiplier4X;
	public Transform scoreMultiplier6X;
	public Transform scoreMultiplier8X;
	public Transform scoreMultiplier10X;
	public Transform scoreParent;
	public TextMesh scoreText;
	public Transform SplitScreenScoreMultiplier2X;
	public Transform SplitScreenScoreMultiplier4X;
	public Transform SplitScreenScoreMultiplier6X;
	public Transform SplitScreenScoreMultiplier8X;
	public Transform SplitScreenScoreMultiplier10X;
	public Transform SplitScreenScoreParent;
	public TextMesh SplitScreenScoreText;
	public AudioSource cameraAudioSource;
	public AudioClip soundScoreMultiplierIncrease;
	public AudioClip soundScoreMultiplierReset;
	public AudioSource positionalSoundAudioSourceWithDelay;
	public AudioSource positionalSoundAudioSourceNonLooping;
	/// <summary>
	/// Skips the request while the shared non-looping source is still playing, so overlapping calls
	/// are dropped, not queued.
	/// </summary>
	public void PlayClipAtPointNotLooping(AudioClip soundClip, Vector3 position)
	{
		if(!positionalSoundAudioSourceNonLooping.isPlaying)
		{
			Utils.PlayClipAtPoint(positionalSoundAudioSourceNonLooping, soundClip, position);
		}
	}

	/// <summary>
	/// Two gates: a 0.1 second cooldown flag and the source not playing. The flag is cleared before
	/// the coroutine starts, so a second call in the same frame is already blocked.
	/// </summary>
	public void PlayClipAtPointAndAddDelay(AudioClip soundClip, Vector3 position)
	{
		if(canPlaySoundAgain && !positionalSoundAudioSourceWithDelay.isPlaying)
		{
			canPlaySoundAgain = false;
			StartCoroutine(CanPlaySoundAgain());
			Utils.PlayClipAtPoint(positionalSoundAudioSourceWithDelay, soundClip, position);
		}
	}

	private bool canPlaySoundAgain = true;
	/// <summary>
	/// Reopens PlayClipAtPointAndAddDelay after 0.1 seconds.
	/// </summary>
	private IEnumerator CanPlaySoundAgain()
	{
		yield return new WaitForSeconds(0.1f);
		canPlaySoundAgain = true;
	}
	
	/// <summary>
	/// Kills since the multiplier last stepped up. It goes back to 0 on each step and on each
	/// ResetScoreMultiplier call.
	/// </summary>
	private int enemiesKilledBeforeIncreasingScoreMultiplierAgain = 0;
	/// <summary>
	/// Created in Awake. AddEnemyOnFire does no duplicate check, so only SetEnemyOnFire keeps an
	/// enemy from being listed twice.
	/// </summary>
	private ArrayList enemiesOnFire;
	/// <summary>
	/// These lists are replaced with new empty TargetLists the first time the instance property
	/// finds this component.
	/// </summary>
	public TargetList enemyList;
	public TargetList playerList;
	#endregion
	
	#region EnemiesSpawnerSettings
	/// <summary>
	/// Starts with the saved extra-spawn count in Awake (outside survival mode), and
	/// AddDamageReceiver adds one per call.
	/// </summary>
	private int totalDamageReceivers = 0;
	private int extraSpawnedDamageReceivers = 0;
	private int killedDamageReceivers = 0;
	#endregion
	
	#region Pool
	private Transform[] poolEnemyShootingDead;
	private Transform[] poolEnemyShootingHelmetDead;
	private Transform[] poolEnemyBomberDead;
	private Transform[] poolEnemyFlamerDead;
	private Transform[] poolExplosionKamikaze;
	private Transform[] poolExplosionRocket;
	private Transform[] poolExplosionBomb;
	private Transform[] poolExplosionSmoke;
	private Transform[] poolExplosionMolotov;
	private Transform[] poolStickyArrows;
	private Transform[] poolBooty;
	private Transform[] poolFireOnEnemy;
	private Transform[] poolFireAreaTrigger;
	private Transform[] poolScoreText;
	private bool[] poolEnemyShootingDeadAvailable;
	private bool[] poolEnemyShootingHelmetDeadAvailable;
	private bool[] poolEnemyBomberDeadAvailable;
	private bool[] poolEnemyFlamerDeadAvailable;
	/// <summary>
	/// Awake always sets highDetail to true. hardDifficulty comes from the PP_Difficulty
	/// preference.
	/// </summary>
	private static bool highDetail;
	private static bool hardDifficulty;

	[HideInInspector]
	public bool powerUpMachineGunAvailable = true;
	[HideInInspector]
	public bool powerUpRocketLauncherAvailable = true;
	[HideInInspector]
	public bool powerUpFlameThrowerAvailable = true;
	[HideInInspector]
	public bool powerUpMedalBronzeAvailable = true;
	[HideInInspector]
	public bool powerUpMedalSilverAvailable = true;
	[HideInInspector]
	public bool powerUpMedalGoldAvailable = true;
	[HideInInspector]
	public bool powerUpDamageAvailable = true;
	[HideInInspector]
	public bool powerUpDefenseAvailable = true;
	[HideInInspector]
	public bool powerUpSpeedAvailable = true;
	[HideInInspector]
	public bool powerUpHealthAvailable = true;
	[HideInInspector]
	public bool powerUpMiniHealthAvailable = true;
	
	/// <summary>
	/// Index of the next entry each pool hands out. It climbs to count-1 and then wraps to 0, so
	/// the oldest entry is reused whether or not it is still on screen.
	/// </summary>
	private int currentEnemyShootingDeadIndex;
	private int currentEnemyShootingHelmetDeadIndex;
	private int currentEnemyBomberDeadIndex;
	private int currentEnemyFlamerDeadIndex;
	private int currentExplosionKamikazeIndex;
	private int currentExplosionRocketIndex;
	private int currentExplosionBombIndex;
	private int currentExplosionSmokeIndex;
	private int currentExplosionMolotovIndex;
	private int currentStickyArrowsIndex;
	private int currentFireOnEnemyIndex;
	private int currentFireAreaTriggerIndex;
	private int currentBootyIndex;
	private int currentScoreTextIndex;
	#endregion
	
	#region GameStats

	/// <summary>
	/// Static lifetime kill count, loaded from PPA_TotalEnemiesKilled in Awake.
	/// </summary>
	private static int totalEnemiesKilled = 0;
	/// <summary>
	/// AddMoneyBag adds this amount without applying the score multiplier.
	/// </summary>
	public int moneyBagValue = 500;
	
	/// <summary>
	/// Kills needed for the next multiplier step. It starts at 3 and grows by one on each step, so
	/// steps get slower.
	/// </summary>
	private int numberOfEnemiesRequiredToIncreaseScoreMultiplier = 3;
	/// <summary>
	/// Loaded from PP_ScoreMultiplierNew, default 1. Stepping moves it through 1, 2, 4, 6, 8, 10 in
	/// arcade mode and 1, 2, 4 otherwise.
	/// </summary>
	private int scoreMultiplier = 0;
	public int ScoreMultiplier 
	{
		get
		{
			return scoreMultiplier;
		}
	}
	
	private int totalScorePoints = 0;
	
	public int Score 
	{
		get
		{
			return TotalScorePoints;
		}
	}
	public int KilledDamageReceivers 
	{
		get
		{
			return killedDamageReceivers;
		}
		set 
		{
			killedDamageReceivers = value;
		}
	}

	/// <summary>
	/// Every assignment counts as one kill for the multiplier, whatever the new value is. The
	/// achievement fires only when the value lands on exactly 1000.
	/// </summary>
	public static int TotalKilledEnemies 
	{
		get
		{
			return totalEnemiesKilled;
		}
		set 
		{
			instance.IncreaseScoreMultiplierCount();
			totalEnemiesKilled = value;
			
			if(totalEnemiesKilled == 1000)
			{
				Utils.PostAchievement(Utils.Achievement.Veteran);
			}
		}
	}
		
	private int TotalScorePoints
	{
		set{totalScorePoints = value;}
		get{return totalScorePoints;}
	}
	
	/// <summary>
	/// Used below in switches whose cases run 0 to n-1 for Range(0, n), and for a value threshold
	/// check.
	/// </summary>
	private PersonalRNG pRNG = new PersonalRNG();
	private static int currentWave = 1;
	/// <summary>
	/// True while the multiplier is above 1. ResetScoreMultiplier checks it, so a reset at 1 plays
	/// no sound and redraws nothing.
	/// </summary>
	private bool scoreMultiplierActive = false;
	public static int CurrentWave
	{
		set{currentWave = value;}
		get{return currentWave;}
	}
	public static bool HardDifficulty
	{
		get{return hardDifficulty;}
	}
	public static bool ArcadeMode
	{
		get{return arcadeGameMode;}
	}
	
	/// <summary>
	/// Captured in Start. GrowScoreAnimation keeps the score's scale between this and 1.2 times it,
	/// then snaps back to it.
	/// </summary>
	private Vector3 initialScoreLocalScale;
	
	/// <summary>
	/// Static and true by default. Awake overwrites it from PP_Arcade or PPS_Arcade, where a stored
	/// 0 means arcade scoring and anything else means money scoring.
	/// </summary>
	private static bool arcadeGameMode = true;
	private static AManager s_Instance = null;
	#endregion
	
	#region MonoBehaviour Startup Methods
	/// <summary>
	/// Outside survival mode, arcade mode restores the score from PP_Score and money mode from
	/// PP_TotalScore. The extra-spawn and damage counters are also restored there. Survival mode
	/// reads only PPS_Score. Each bonus material is reloaded from Resources only when its current
	/// texture is missing or has a different name, so a material that already carries the right
	/// texture is left alone.
	/// </summary>
	private void Awake()
	{
		highDetail = true;
		hardDifficulty = EPP.GetInt("PP_Difficulty", Cnst.EASY) == Cnst.HARD;
		totalEnemiesKilled = EPP.GetInt("PPA_TotalEnemiesKilled", 0);
		scoreMultiplier = EPP.GetInt("PP_ScoreMultiplierNew", 1);
		
		survivalMode = EPP.GetInt("PPS_Survival_Mode", 0) == 1;
		
		if(!survivalMode)
		{
			arcadeGameMode = EPP.GetInt("PP_Arcade", 0) == 0;

			if(arcadeGameMode)
			{
				TotalScorePoints = EPP.GetInt("PP_Score", 0);
			}
			else
			{
				TotalScorePoints = EPP.GetInt("PP_TotalScore", 0);
			}

			extraSpawnedDamageReceivers = EPP.GetInt("PP_ExtraSpawnedEnemies", 0);
			// Adds to the field instead of assigning it, so the restored extra spawns count toward
			// the damage-receiver total from the start.
			totalDamageReceivers += extraSpawnedDamageReceivers;
			killedDamageReceivers = EPP.GetInt("PP_DamageDone", 0);
			
			Texture powerupTexture = powerupBonus500Material.GetTexture("_MainTex");
			// Name check against the resource name: on a match, no Resources.Load happens.
			if((powerupTexture == null) || powerupTexture.name != "PowerUP500")
			{
				powerupTexture = (Texture) Resources.Load("PowerUP500", typeof(Texture));
				powerupBonus500Material.SetTexture("_MainTex", powerupTexture);
			}
			
			powerupTexture = powerupBonus1000Material.GetTexture("_MainTex");
			if((powerupTexture == null) || powerupTexture.name != "PowerUP1000")
			{
				powerupTexture = (Texture) Resources.Load("PowerUP1000", typeof(Texture));
				powerupBonus1000Material.SetTexture("_MainTex", powerupTexture);
			}
			
			powerupTexture = powerupBonus2000Material.GetTexture("_MainTex");
			if((powerupTexture == null) || powerupTexture.name != "PowerUP2000")
			{
				powerupTexture = (Texture) Resources.Load("PowerUP2000", typeof(Texture));
				powerupBonus2000Material.SetTexture("_MainTex", powerupTexture);
			}
		}
		else
		{
			arcadeGameMode = EPP.GetInt("PPS_Arcade", 0) == 0;

			TotalScorePoints = EPP.GetInt("PPS_Score", 0);
			
			Texture powerupTexture = powerupBonus500Material.GetTexture("_MainTex");
			if((powerupTexture == null) || powerupTexture.name != "PowerUP50")
			{
				powerupTexture = (Texture) Resources.Load("PowerUP50", typeof(Texture));
				powerupBonus500Material.SetTexture("_MainTex", powerupTexture);
			}

			powerupTexture = powerupBonus1000Material.GetTexture("_MainTex");
			if((powerupTexture == null) || powerupTexture.name != "PowerUP100")
			{
				powerupTexture = (Texture) Resources.Load("PowerUP100", typeof(Texture));
				powerupBonus1000Material.SetTexture("_MainTex", powerupTexture);
			}

			powerupTexture = powerupBonus2000Material.GetTexture("_MainTex");
			if((powerupTexture == null) || powerupTexture.name != "PowerUP200")
			{
				powerupTexture = (Texture) Resources.Load("PowerUP200", typeof(Texture));
				powerupBonus2000Material.SetTexture("_MainTex", powerupTexture);
			}
		}
		
		// Must exist before any fire method runs, so those methods need Awake to have run first.
		enemiesOnFire = new ArrayList();
		
		MainController mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
		if(!mainController)
		{
			Debug.LogError("mainController not initialized in AManager");
		}
		// When no PP_Split_Screen preference is saved, the debug value on MainController decides
		// split screen.
		splitScreen = EPP.GetInt("PP_Split_Screen", mainController.DebugSplitScreenMode) == 1;
	}
	
	/// <summary>
	/// Restores the kill threshold to match a saved multiplier. Saved 6: minusOne is 0, the
	/// multiplier is active, and the threshold becomes 3 + 6/2 = 6, the same value reached by
	/// stepping 1→2→4→6 during play (thresholds 4, 5, 6). Saved 1: it drops briefly to 0, fails the
	/// &gt; 0 test, stays inactive and goes back to 1 with the threshold still at 3.
	/// </summary>
	private void Start()
	{
		initialScoreLocalScale = scoreParent.localScale;
		
		// This runs after initialScoreLocalScale is captured, because UpdateScoreText starts
		// GrowScoreAnimation, which clamps against that scale.
		UpdateScoreText(TotalScorePoints);

		int minusOne = scoreMultiplier == 1? 1:0;
		scoreMultiplier -= minusOne;

		if(scoreMultiplier > 0)
		{
			scoreMultiplierActive = true;

			numberOfEnemiesRequiredToIncreaseScoreMultiplier += scoreMultiplier / 2;
		}

		scoreMultiplier += minusOne;
		
		UpdateScoreMultiplier(scoreMultiplier);
		
		//Populates EnemyShootingDead
		if(poolEnemyShootingDeadParent)
		{
			// Arrays are sized to the child count, and child order is the order in which
			// GetPoolObject hands entries out.
			poolEnemyShootingDeadCount = poolEnemyShootingDeadParent.childCount;
			poolEnemyShootingDead = new Transform[poolEnemyShootingDeadCount];
			poolEnemyShootingDeadAvailable = new bool[poolEnemyShootingDeadCount];
			for(int i = 0; i < poolEnemyShootingDeadCount; ++i)
			{
				poolEnemyShootingDead[i] = poolEnemyShootingDeadParent.GetChild(i);
				poolEnemyShootingDeadAvailable[i] = true;
			}
		}
		
		//Populates EnemyShootingHelmetDead
		if(poolEnemyShootingHelmetDeadParent)
		{
			poolEnemyShootingHelmetDeadCount = poolEnemyShootingHelmetDeadParent.childCount;
			poolEnemyShootingHelmetDead = new Transform[poolEnemyShootingHelmetDeadCount];
			poolEnemyShootingHelmetDeadAvailable = new bool[poolEnemyShootingHelmetDeadCount];
			for(int i = 0; i < poolEnemyShootingHelmetDeadCount; ++i)
			{
				poolEnemyShootingHelmetDeadAvailable[i] = true;
				poolEnemyShootingHelmetDead[i] = poolEnemyShootingHelmetDeadParent.GetChild(i);
			}
		}
		
		//Populates BomberDead
		if(poolEnemyBomberDeadParent)
		{
			poolEnemyBomberDeadCount = poolEnemyBomberDeadParent.childCount;
			poolEnemyBomberDead = new Transform[poolEnemyBomberDeadCount];
			poolEnemyBomberDeadAvailable = new bool[poolEnemyBomberDeadCount];
			for(int i = 0; i < poolEnemyBomberDeadCount; ++i)
			{
				poolEnemyBomberDead[i] = poolEnemyBomberDeadParent.GetChild(i);
				poolEnemyBomberDeadAvailable[i] = true;
			}
		}
		
		//Populates FlamerDead
		if(poolEnemyFlamerDeadParent)
		{
			poolEnemyFlamerDeadCount = poolEnemyFlamerDeadParent.childCount;
			poolEnemyFlamerDead = new Transform[poolEnemyFlamerDeadCount];
			poolEnemyFlamerDeadAvailable = new bool[poolEnemyFlamerDeadCount];
			for(int i = 0; i < poolEnemyFlamerDeadCount; ++i)
			{
				poolEnemyFlamerDead[i] = poolEnemyFlamerDeadParent.GetChild(i);
				poolEnemyFlamerDeadAvailable[i] = true;
			}
		}
		
		//Populates ExplosionKamikaze
		if(poolExplosionKamikazeParent)
		{
			// Effect pools have no availability array; GetPoolObject only cycles their index.
			poolExplosionKamikazeCount = poolExplosionKamikazeParent.childCount;
			poolExplosionKamikaze = new Transform[poolExplosionKamikazeCount];
			
			for(int i = 0; i < poolExplosionKamikazeCount; ++i)
			{
				poolExplosionKamikaze[i] = poolExplosionKamikazeParent.GetChild(i);
			}
		}
		
		
		//Populates ExplosionRocket
		if(poolExplosionRocketParent)
		{
			poolExplosionRocketCount = poolExplosionRocketParent.childCount;
			poolExplosionRocket = new Transform[poolExplosionRocketCount];
			
			for(int i = 0; i < poolExplosionRocketCount; ++i)
			{
				poolExplosionRocket[i] = poolExplosionRocketParent.GetChild(i);
			}
		}
		
		//Populates ExplosionBomb
		if(poolExplosionBombParent)
		{
			poolExplosionBombCount = poolExplosionBombParent.childCount;
			poolExplosionBomb = new Transform[poolExplosionBombCount];
			
			for(int i = 0; i < poolExplosionBombCount; ++i)
			{
				poolExplosionBomb[i] = poolExplosionBombParent.GetChild(i);
			}
		}
		
		
		//Populates FireOnEnemy
		if(poolFireOnEnemyParent)
		{
			poolFireOnEnemyCount = poolFireOnEnemyParent.childCount;
			poolFireOnEnemy = new Transform[poolFireOnEnemyCount];
			
			for(int i = 0; i < poolFireOnEnemyCount; ++i)
			{
				poolFireOnEnemy[i] = poolFireOnEnemyParent.GetChild(i);
			}
		}
		
		//Populates FireAreaTrigger
		if(poolFireAreaTriggerParent)
		{
			poolFireAreaTriggerCount = poolFireAreaTriggerParent.childCount;
			poolFireAreaTrigger = new Transform[poolFireAreaTriggerCount];
			
			for(int i = 0; i < poolFireAreaTriggerCount; ++i)
			{
				poolFireAreaTrigger[i] = poolFireAreaTriggerParent.GetChild(i);
			}
		}
		
		//Populates ExplosionSmoke
		if(poolExplosionSmokeParent)
		{
			poolExplosionSmokeCount = poolExplosionSmokeParent.childCount;
			poolExplosionSmoke = new Transform[poolExplosionSmokeCount];
			
			for(int i = 0; i < poolExplosionSmokeCount; ++i)
			{
				poolExplosionSmoke[i] = poolExplosionSmokeParent.GetChild(i);
			}
		}
		
		//Populates ExplosionMolotov
		if(poolExplosionMolotovParent)
		{
			poolExplosionMolotovCount = poolExplosionMolotovParent.childCount;
			poolExplosionMolotov = new Transform[poolExplosionMolotovCount];
			
			for(int i = 0; i < poolExplosionMolotovCount; ++i)
			{
				poolExplosionMolotov[i] = poolExplosionMolotovParent.GetChild(i);
			}
		}
		
		//Populates StickyArrows
		if(poolStickyArrowsParent)
		{
			poolStickyArrowsCount = poolStickyArrowsParent.childCount;
			poolStickyArrows = new Transform[poolStickyArrowsCount];
			
			for(int i = 0; i < poolStickyArrowsCount; ++i)
			{
				poolStickyArrows[i] = poolStickyArrowsParent.GetChild(i);
			}
		}
		
		//Populates Booty
		if(poolBootyParent)
		{
			poolBootyCount = poolBootyParent.childCount;
			poolBooty = new Transform[poolBootyCount];
			
			for(int i = 0; i < poolBootyCount; ++i)
			{
				poolBooty[i] = poolBootyParent.GetChild(i);
			}
		}
		
		//Populates ScoreText
		if(poolScoreTextParent)
		{
			poolScoreTextCount = poolScoreTextParent.childCount;
			poolScoreText = new Transform[poolScoreTextCount];
			
			for(int i = 0; i < poolScoreTextCount; ++i)
			{
				poolScoreText[i] = poolScoreTextParent.GetChild(i);
			}
		}
	}
	#endregion
	
	#region Singleton
	/// <summary>
	/// Finds the scene's AManager with FindObjectOfType on first use and caches it until
	/// OnApplicationQuit clears it; returns null if none exists. On that first find it also
	/// replaces enemyList and playerList with new empty lists.
	/// </summary>
	public static AManager instance 
	{
		get 
		{
			if(s_Instance == null) 
			{
				s_Instance = FindObjectOfType(typeof (AManager)) as AManager;
				if (s_Instance != null)
				{
					s_Instance.enemyList = new TargetList();
					s_Instance.playerList = new TargetList();
				}
			}
			return s_Instance;
		}
	}
	
	public void AddDamageReceiver()
	{
		// Counts one more damage receiver toward the total returned by TotalDamageReceivers.
		totalDamageReceivers++;
	}
	
	public int TotalDamageReceivers
	{
		get { return totalDamageReceivers; }
	}
	
	public int ExtraSpawnedDamageReceivers
	{
		get { return extraSpawnedDamageReceivers; }
		set 
		{
			extraSpawnedDamageReceivers = value;
		}
	}
	
	/// <summary>
	/// The kill streak is always cleared. The multiplier, threshold, sound and badge are reset only
	/// if the multiplier was active, so repeated calls at 1 only zero the streak.
	/// </summary>
	public void ResetScoreMultiplier()
	{
		enemiesKilledBeforeIncreasingScoreMultiplierAgain = 0;
		if(scoreMultiplierActive)
		{
			scoreMultiplierActive = false;
			numberOfEnemiesRequiredToIncreaseScoreMultiplier = 3;
			scoreMultiplier = 1;
			Utils.PlaySoundClip(cameraAudioSource, soundScoreMultiplierReset);
			UpdateScoreMultiplier(scoreMultiplier);
		}
	}
	
	/// <summary>
	/// Called on each TotalKilledEnemies assignment. Arcade trace: multiplier 1, threshold 3. The
	/// third kill gives 3 % 3 == 0; minusOne turns 1 into 0, and +2 gives 2. The threshold becomes
	/// 4 and the streak resets. Four more kills give 4, then 6, 8 and 10. The minusOne step keeps
	/// values even so they match the badges. At the cap the streak keeps growing, but the cap check
	/// blocks any change.
	/// </summary>
	public void IncreaseScoreMultiplierCount()
	{
		enemiesKilledBeforeIncreasingScoreMultiplierAgain++;

		if(enemiesKilledBeforeIncreasingScoreMultiplierAgain % numberOfEnemiesRequiredToIncreaseScoreMultiplier == 0 && enemiesKilledBeforeIncreasingScoreMultiplierAgain > 0)
		{
			if(arcadeGameMode)
			{
				if(scoreMultiplier < 10)
				{
					scoreMultiplierActive = true;
					Utils.PlaySoundClip(cameraAudioSource, soundScoreMultiplierIncrease);
					int minusOne = scoreMultiplier == 1? 1:0;
					scoreMultiplier -= minusOne;
					// Clamp keeps the arcade multiplier at 10 or below; the money-mode branch
					// below caps it at 4.
					scoreMultiplier = Mathf.Clamp(scoreMultiplier + 2, 1, 10);
					numberOfEnemiesRequiredToIncreaseScoreMultiplier++;
					enemiesKilledBeforeIncreasingScoreMultiplierAgain = 0;
					UpdateScoreMultiplier(scoreMultiplier);
				}
			}
			else
			{
				if(scoreMultiplier < 4)
				{
					scoreMultiplierActive = true;
					Utils.PlaySoundClip(cameraAudioSource, soundScoreMultiplierIncrease);
					int minusOne = scoreMultiplier == 1? 1:0;
					scoreMultiplier -= minusOne;
					scoreMultiplier = Mathf.Clamp(scoreMultiplier + 2, 1, 4);
					numberOfEnemiesRequiredToIncreaseScoreMultiplier++;
					enemiesKilledBeforeIncreasingScoreMultiplierAgain = 0;
					UpdateScoreMultiplier(scoreMultiplier);
				}
			}
		}
	}

	public static bool HighDetail
	{
		get { return highDetail; }
	}
	
	/// <summary>
	/// Shows the badge for 2, 4, 6, 8 or 10 and hides all five for 1. Any other value matches no
	/// case and leaves the badges as they were.
	/// </summary>
	private void UpdateScoreMultiplier(int scoreMult)
	{
		switch(scoreMult)
		{
			case 1:
				scoreMultiplier2X.gameObject.active = false;
				scoreMultiplier4X.gameObject.active = false;
				scoreMultiplier6X.gameObject.active = false;
				scoreMultiplier8X.gameObject.active = false;
				scoreMultiplier10X.gameObject.active = false;
				break;
			case 2:
				scoreMultiplier2X.gameObject.active = true;
				scoreMultiplier4X.gameObject.active = false;
				scoreMultiplier6X.gameObject.active = false;
				scoreMultiplier8X.gameObject.active = false;
				scoreMultiplier10X.gameObject.active = false;
				break;
			case 4:
				scoreMultiplier2X.gameObject.active = false;
				scoreMultiplier4X.gameObject.active = true;
				scoreMultiplier6X.gameObject.active = false;
				scoreMultiplier8X.gameObject.active = false;
				scoreMultiplier10X.gameObject.active = false;
				break;
			case 6:
				scoreMultiplier2X.gameObject.active = false;
				scoreMultiplier4X.gameObject.active = false;
				scoreMultiplier6X.gameObject.active = true;
				scoreMultiplier8X.gameObject.active = false;
				scoreMultiplier10X.gameObject.active = false;
				break;
			case 8:
				scoreMultiplier2X.gameObject.active = false;
				scoreMultiplier4X.gameObject.active = false;
				scoreMultiplier6X.gameObject.active = false;
				scoreMultiplier8X.gameObject.active = true;
				scoreMultiplier10X.gameObject.active = false;
				break;
			case 10:
				scoreMultiplier2X.gameObject.active = false;
				scoreMultiplier4X.gameObject.active = false;
				scoreMultiplier6X.gameObject.active = false;
				scoreMultiplier8X.gameObject.active = false;
				scoreMultiplier10X.gameObject.active = true;
				break;
		}
	}

	#region FireEnemies
	public void AddEnemyOnFire(Transform newEnemyOnFire)
	{
		// No duplicate check: callers that add directly can list an enemy twice.
		enemiesOnFire.Add(newEnemyOnFire);
	}
	
	public void RemoveEnemyOnFire(Transform enemyOnFireToRemove)
	{
		// ArrayList.Remove takes out only the first matching entry.
		enemiesOnFire.Remove(enemyOnFireToRemove);
	}
	
	/// <summary>
	/// Records the enemy before fetching the fire effect, so it counts as on fire even when the
	/// FireOnEnemy pool has nothing to give. The effect receives the enemy through an Activate
	/// message, and a missing receiver is ignored.
	/// </summary>
	public void SetEnemyOnFire(Transform enemyToSetOnFire)
	{
		if(!EnemyIsOnFire(enemyToSetOnFire))
		{
			AddEnemyOnFire(enemyToSetOnFire);
			Transform poolObject = GetPoolObject(AManager.PoolObjectType.FireOnEnemy);
			if(poolObject)
			{
				poolObject.gameObject.active = true;
				poolObject.SendMessage("Activate", enemyToSetOnFire, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	#endregion
	
	public bool EnemyIsOnFire(Transform enemyToCheck)
	{
		// Linear search of the on-fire list.
		return enemiesOnFire.Contains(enemyToCheck);
	}
	
	#region Score
	/// <summary>
	/// Sets the total and redraws the text. Arcade mode pads to six digits, and money mode adds a
	/// dollar sign. Example: 1234 shows as 001234 or $001234. Scores above 999999 show all their
	/// digits.
	/// </summary>
	[RPC]
	public void UpdateScoreTextSimple(int aScore)
	{
		TotalScorePoints = aScore;
		if(arcadeGameMode)
		{
			scoreText.text = (TotalScorePoints).ToString("000000");
		}
		else
		{
			scoreText.text = "$" + (TotalScorePoints).ToString("000000");
		}
	}

	/// <summary>
	/// In a network game only the server sends the RPC, with RPCMode.All, so the server and all
	/// clients redraw. On a client, the call changes neither the total nor the text. The grow
	/// animation starts on every call, including on clients.
	/// </summary>
	public void UpdateScoreText (int score)
	{
		if(Utils.IsNetworkGame)
		{
			if(Network.isServer)
			{
				networkView.RPC("UpdateScoreTextSimple", RPCMode.All, score);
			}
		}
		else
		{
			UpdateScoreTextSimple(score);
		}
		
		StartCoroutine(GrowScoreAnimation());
	}

	/// <summary>
	/// Redraws the current total in the same format as UpdateScoreTextSimple, without changing it
	/// or animating.
	/// </summary>
	public void RefreshScoreText()
	{
		if(arcadeGameMode)
		{
			scoreText.text = (TotalScorePoints).ToString("000000");
		}
		else
		{
			scoreText.text = "$" + (TotalScorePoints).ToString("000000");
		}
	}

	/// <summary>
	/// Adds the flat money-bag value, then shows it on a score-text popup at the pickup position
	/// using the SetTextValueMoney message.
	/// </summary>
	public void AddMoneyBag (Vector3 positionPopUp)
	{
		TotalScorePoints += moneyBagValue;
		
		UpdateScoreText(TotalScorePoints);

		UpdateScoreText(TotalScorePoints);

		Transform poolObject = GetScoreTextFromPool();
		if(poolObject)
		{
			poolObject.transform.position = positionPopUp;
			poolObject.gameObject.SetActiveRecursively(true);
			poolObject.SendMessage("SetTextValueMoney", moneyBagValue, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// The killer argument is not used; the points are multiplied and added right away.
	/// </summary>
	public void ScoreAdd(int scorePoints, AttackerInfo killer)
	{
		TotalScorePoints += scorePoints * scoreMultiplier;
		
		UpdateScoreText (TotalScorePoints);
	}
	
	/// <summary>
	/// Does nothing when killer is null. In arcade mode the multiplied points are added now and
	/// shown on a popup; for example, 100 points at 4x add and show 400. In money mode the total is
	/// not changed here: a Booty object is placed, given the multiplied value, and optionally sent
	/// toward the killer if it is in playerList, or else toward the closest player.
	/// </summary>
	public void ScoreAdd(int scorePoints, Vector3 positionPopUp, bool seekPlayer, AttackerInfo killer)
	{
		if (killer != null)
		{
			if(arcadeGameMode)
			{
				TotalScorePoints += scorePoints * scoreMultiplier;

				UpdateScoreText(TotalScorePoints);

				Transform poolObject = GetScoreTextFromPool();
				if(poolObject)
				{
					poolObject.transform.position = positionPopUp;
					poolObject.gameObject.SetActiveRecursively(true);
					poolObject.SendMessage("SetTextValue", scorePoints * scoreMultiplier, SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				Transform poolObject = GetBootyFromPool();
				Booty poolObjectBooty = null;
				if(poolObject)
				{
					poolObjectBooty = poolObject.GetComponent<Booty>();
				}
				
				if(poolObjectBooty)
				{
					poolObjectBooty.transform.position = positionPopUp;
					poolObject.gameObject.SetActiveRecursively(true);
					poolObjectBooty.SetBootyValue(scorePoints * scoreMultiplier);
					if(seekPlayer)
					{
						poolObjectBooty.GoToPlayer(playerList.Contains(killer)? killer.Transform :playerList.GetClosest(poolObjectBooty.transform.position, false));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Lets callers skip the multiplier, for example for fixed bonuses.
	/// </summary>
	public void ScoreAdd(int scorePoints, bool useMultiplier)
	{
		if (useMultiplier)
		{
			TotalScorePoints += scorePoints * scoreMultiplier;
		}
		else
		{
			TotalScorePoints += scorePoints;
		}
		
		UpdateScoreText (TotalScorePoints);
	}

	/// <summary>
	/// Grows the score by 7% per frame for about 0.15 seconds, clamped to 1.2 times the starting
	/// scale, then shrinks by the same factor for 0.15 seconds. At 60 fps that is about 9 frames
	/// per phase, and 1.07³ ≈ 1.225, so growth reaches the cap by the third frame. The final line
	/// restores the exact starting scale after any rounding.
	/// </summary>
	private IEnumerator GrowScoreAnimation()
	{
		float timer = 0.15f;

		while(timer > 0f)
		{
			float newScaleX = scoreParent.localScale.x * 1.07f;
			float newScaleY = scoreParent.localScale.y * 1.07f;
			
			newScaleX = Mathf.Clamp(newScaleX, initialScoreLocalScale.x,  initialScoreLocalScale.x * 1.2f);
			newScaleY = Mathf.Clamp(newScaleY, initialScoreLocalScale.x,  initialScoreLocalScale.x * 1.2f);
			scoreParent.localScale = new Vector3(newScaleX, newScaleY, 1f);
			
			timer -= Time.deltaTime;
			yield return null;
		}
		
		timer = 0.15f;
		
		while(timer > 0f)
		{
			float newScaleX = scoreParent.localScale.x / 1.07f;
			float newScaleY = scoreParent.localScale.y / 1.07f;
			
			newScaleX = Mathf.Clamp(newScaleX, initialScoreLocalScale.x,  initialScoreLocalScale.x * 1.2f);
			newScaleY = Mathf.Clamp(newScaleY, initialScoreLocalScale.x,  initialScoreLocalScale.x * 1.2f);
			scoreParent.localScale = new Vector3(newScaleX, newScaleY, 1f);
			
			timer -= Time.deltaTime;
			yield return null;
		}

		scoreParent.localScale = initialScoreLocalScale;
	}
	#endregion
	
	#region Boost
	/// <summary>
	/// Uses the multiplier in force when this is called, not the one in force when the points were
	/// earned.
	/// </summary>
	public void BootyAdd(int bootyPoints)
	{
		TotalScorePoints += bootyPoints * scoreMultiplier;
		
		UpdateScoreText (TotalScorePoints);
	}
	#endregion
	
	#region Pool
	/// <summary>
	/// Returns null when the type's parent or object is unassigned, or when a chosen power-up is
	/// already used. Corpse and boss types schedule Deactivate on every hand-out. Activating and
	/// placing the returned object is left to the caller.
	/// </summary>
	public Transform GetPoolObject(PoolObjectType poolObjectType)
	{
		Transform newPoolObject = null;
		switch(poolObjectType)
		{
			case PoolObjectType.EnemyShootingDead:
			{
				if(poolEnemyShootingDeadParent)
				{
					newPoolObject = poolEnemyShootingDead[currentEnemyShootingDeadIndex];
					StartCoroutine(Deactivate(newPoolObject, timeToDeactivate));
					if(currentEnemyShootingDeadIndex < poolEnemyShootingDeadCount-1 )
						currentEnemyShootingDeadIndex++;
					else
						currentEnemyShootingDeadIndex = 0;
				}
				break;
			}
			case PoolObjectType.EnemyShootingHelmetDead:
			{	
				if(poolEnemyShootingHelmetDeadParent)
				{
					newPoolObject = poolEnemyShootingHelmetDead[currentEnemyShootingHelmetDeadIndex];
					StartCoroutine(Deactivate(newPoolObject, timeToDeactivate));
					if(currentEnemyShootingHelmetDeadIndex < poolEnemyShootingHelmetDeadCount-1 )
						currentEnemyShootingHelmetDeadIndex++;
					else
						currentEnemyShootingHelmetDeadIndex = 0;
				}
				break;
			}
			case PoolObjectType.EnemyBomberDead:
			{	
				if(poolEnemyBomberDeadParent)
				{
					newPoolObject = poolEnemyBomberDead[currentEnemyBomberDeadIndex];
					StartCoroutine(Deactivate(newPoolObject, timeToDeactivate));
					if(currentEnemyBomberDeadIndex < poolEnemyBomberDeadCount-1 )
						currentEnemyBomberDeadIndex++;
					else
						currentEnemyBomberDeadIndex = 0;
				}
				break;
			}
			
			case PoolObjectType.EnemyFlamerDead:
			{	
				if(poolEnemyFlamerDeadParent)
				{
					newPoolObject = poolEnemyFlamerDead[currentEnemyFlamerDeadIndex];
					StartCoroutine(Deactivate(newPoolObject, timeToDeactivate));
					if(currentEnemyFlamerDeadIndex < poolEnemyFlamerDeadCount-1 )
						currentEnemyFlamerDeadIndex++;
					else
						currentEnemyFlamerDeadIndex = 0;
				}
				break;
			}
			
			case PoolObjectType.ExplosionKamikaze:
			{	
				if(poolExplosionKamikazeParent)
				{
					newPoolObject = poolExplosionKamikaze[currentExplosionKamikazeIndex];
					if(currentExplosionKamikazeIndex < poolExplosionKamikazeCount-1 )
						currentExplosionKamikazeIndex++;
					else
						currentExplosionKamikazeIndex = 0;
				}
				break;
			}
			
			case PoolObjectType.FireOnEnemy:
			{	
				if(poolFireOnEnemyParent)
				{
					newPoolObject = poolFireOnEnemy[currentFireOnEnemyIndex];
					if(currentFireOnEnemyIndex < poolFireOnEnemyCount-1 )
						currentFireOnEnemyIndex++;
					else
						currentFireOnEnemyIndex = 0;
				}
				break;
			}
			case PoolObjectType.FireAreaTrigger:
			{	
				if(poolFireAreaTriggerParent)
				{
					newPoolObject = poolFireAreaTrigger[currentFireAreaTriggerIndex];
					if(currentFireAreaTriggerIndex < poolFireAreaTriggerCount-1 )
						currentFireAreaTriggerIndex++;
					else
						currentFireAreaTriggerIndex = 0;
				}
				break;
			}
			
			case PoolObjectType.ExplosionRocket:
			{	
				if(poolExplosionRocketParent)
				{
					newPoolObject = poolExplosionRocket[currentExplosionRocketIndex];
					if(currentExplosionRocketIndex < poolExplosionRocketCount-1 )
						currentExplosionRocketIndex++;
					else
						currentExplosionRocketIndex = 0;
				}
				break;
			}
			
			case PoolObjectType.ExplosionBomb:
			{	
				if(poolExplosionBombParent)
				{
					newPoolObject = poolExplosionBomb[currentExplosionBombIndex];
					if(currentExplosionBombIndex < poolExplosionBombCount-1 )
						currentExplosionBombIndex++;
					else
						currentExplosionBombIndex = 0;
				}
				break;
			}
			
			case PoolObjectType.ExplosionSmoke:
			{	
				if(poolExplosionSmokeParent)
				{
					newPoolObject = poolExplosionSmoke[currentExplosionSmokeIndex];
					if(currentExplosionSmokeIndex < poolExplosionSmokeCount-1 )
						currentExplosionSmokeIndex++;
					else
						currentExplosionSmokeIndex = 0;
				}
				break;
			}
			
			case PoolObjectType.ExplosionMolotov:
			{	
				if(poolExplosionMolotovParent)
				{
					newPoolObject = poolExplosionMolotov[currentExplosionMolotovIndex];
					if(currentExplosionMolotovIndex < poolExplosionMolotovCount-1 )
						currentExplosionMolotovIndex++;
					else
						currentExplosionMolotovIndex = 0;
				}
				break;
			}
			case PoolObjectType.StickyArrow:
			{	
				if(poolStickyArrowsParent)
				{
					newPoolObject = poolStickyArrows[currentStickyArrowsIndex];
					if(currentStickyArrowsIndex < poolStickyArrowsCount-1 )
						currentStickyArrowsIndex++;
					else
						currentStickyArrowsIndex = 0;
				}
				break;
			}
			
			// Arcade mode reads three weapon preferences. Nonzero B is lowered by 3 and nonzero C
			// by 6; for example, a stored 4 becomes 1 and a stored 7 becomes 1. The three values
			// then choose one power-up or a random pick among two or three. A picked power-up that
			// is already used gives null; there is no retry with another candidate.
			case PoolObjectType.PowerUpWeapon:
			{	
				if(arcadeGameMode)
				{
					int setWeapon0 = EPP.GetInt("PPS_WeaponA", 1);
					int setWeapon1 = EPP.GetInt("PPS_WeaponB", 0);
					int setWeapon2 = EPP.GetInt("PPS_WeaponC", 0);
					if(setWeapon1 != 0)
						setWeapon1-=3;
					if(setWeapon2 != 0)
						setWeapon2-=6;
					
					if(setWeapon0 == 1)
					{
						if(setWeapon1 == 0)
						{
							if(setWeapon2 == 0)
							{
								//Generic
								switch(pRNG.Range(0,2))
								{
								case 0://FT
									if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
									{
										newPoolObject = powerUpFlameThrower;
										powerUpFlameThrowerAvailable = false;
									}
									break;
								case 1://RL
									if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
									{
										newPoolObject = powerUpRocketLauncher;
										powerUpRocketLauncherAvailable = false;
									}
									break;
								}
							}
							else //setWeapon2 == 1
							{
								if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
								{
									newPoolObject = powerUpRocketLauncher;
									powerUpRocketLauncherAvailable = false;
								}
							}
						}
						else if(setWeapon1 == 1)
						{
							if(setWeapon2 == 0)
							{
								if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
								{
									newPoolObject = powerUpFlameThrower;
									powerUpFlameThrowerAvailable = false;
								}
							}
							else if(setWeapon2 == 1)
							{
								switch(pRNG.Range(0,3))
								{
								case 0://MG
									if(powerUpMachineGunAvailable && powerUpMachineGun)
									{
										newPoolObject = powerUpMachineGun;
										powerUpMachineGunAvailable = false;
									}
									break;
								case 1://RL
									if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
									{
										newPoolObject = powerUpRocketLauncher;
										powerUpRocketLauncherAvailable = false;
									}
									break;
								case 2://FT
									if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
									{
										newPoolObject = powerUpFlameThrower;
										powerUpFlameThrowerAvailable = false;
									}
									break;
								}
							}
							else
							{
								switch(pRNG.Range(0,2))
								{
								case 0://MG
									if(powerUpMachineGunAvailable && powerUpMachineGun)
									{
										newPoolObject = powerUpMachineGun;
										powerUpMachineGunAvailable = false;
									}
									break;
								case 1://RL
									if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
									{
										newPoolObject = powerUpRocketLauncher;
										powerUpRocketLauncherAvailable = false;
									}
									break;
								}
							}
						}
						else
						{
							if(setWeapon2 == 1)
							{
								switch(pRNG.Range(0,2))
								{
								case 0://MG
									if(powerUpMachineGunAvailable && powerUpMachineGun)
									{
										newPoolObject = powerUpMachineGun;
										powerUpMachineGunAvailable = false;
									}
									break;
								case 1://FT
									if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
									{
										newPoolObject = powerUpFlameThrower;
										powerUpFlameThrowerAvailable = false;
									}
									break;
								}
							}
							else
							{
								if(powerUpMachineGunAvailable && powerUpMachineGun)
								{
									newPoolObject = powerUpMachineGun;
									powerUpMachineGunAvailable = false;
								}
							}
						}
					}
					else if(setWeapon0 == 2)
					{
						if(setWeapon1 == 1)
						{
							if(setWeapon2 == 1)
							{
								switch(pRNG.Range(0,2))
								{
								case 0://FT
									if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
									{
										newPoolObject = powerUpFlameThrower;
										powerUpFlameThrowerAvailable = false;
									}
									break;
								case 1://RL
									if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
									{
										newPoolObject = powerUpRocketLauncher;
										powerUpRocketLauncherAvailable = false;
									}
									break;
								}
							}
							else //setWeapon2 == 2
							{
								if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
								{
									newPoolObject = powerUpRocketLauncher;
									powerUpRocketLauncherAvailable = false;
								}
							}
						}
						else if(setWeapon1 == 2)
						{
							if(setWeapon2 == 1)
							{
								if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
								{
									newPoolObject = powerUpFlameThrower;
									powerUpFlameThrowerAvailable = false;
								}
							}
							else if(setWeapon2 == 2)
							{
								switch(pRNG.Range(0,3))
								{
								case 0://MG
									if(powerUpMachineGunAvailable && powerUpMachineGun)
									{
										newPoolObject = powerUpMachineGun;
										powerUpMachineGunAvailable = false;
									}
									break;
								case 1://RL
									if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
									{
										newPoolObject = powerUpRocketLauncher;
										powerUpRocketLauncherAvailable = false;
									}
									break;
								case 2://FT
									if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
									{
										newPoolObject = powerUpFlameThrower;
										powerUpFlameThrowerAvailable = false;
									}
									break;
								}
							}
							else
							{
								switch(pRNG.Range(0,2))
								{
								case 0://MG
									if(powerUpMachineGunAvailable && powerUpMachineGun)
									{
										newPoolObject = powerUpMachineGun;
										powerUpMachineGunAvailable = false;
									}
									break;
								case 1://RL
									if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
									{
										newPoolObject = powerUpRocketLauncher;
										powerUpRocketLauncherAvailable = false;
									}
									break;
								}
							}
						}
						else
						{
							if(setWeapon2 == 2)
							{
								switch(pRNG.Range(0,2))
								{
								case 0://MG
									if(powerUpMachineGunAvailable && powerUpMachineGun)
									{
										newPoolObject = powerUpMachineGun;
										powerUpMachineGunAvailable = false;
									}
									break;
								case 1://FT
									if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
									{
										newPoolObject = powerUpFlameThrower;
										powerUpFlameThrowerAvailable = false;
									}
									break;
								}
							}
							else
							{
								if(powerUpMachineGunAvailable && powerUpMachineGun)
								{
									newPoolObject = powerUpMachineGun;
									powerUpMachineGunAvailable = false;
								}
							}
						}
					}
					
					else
					{
						if(setWeapon1 == 2)
						{
							if(setWeapon2 == 2)
							{
								switch(pRNG.Range(0,2))
								{
								case 0://FT
									if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
									{
										newPoolObject = powerUpFlameThrower;
										powerUpFlameThrowerAvailable = false;
									}
									break;
								case 1://RL
									if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
									{
										newPoolObject = powerUpRocketLauncher;
										powerUpRocketLauncherAvailable = false;
									}
									break;
								}
							}
							else //setWeapon2 == 1
							{
								if(powerUpRocketLauncherAvailable && powerUpRocketLauncher)
								{
									newPoolObject = powerUpRocketLauncher;
									powerUpRocketLauncherAvailable = false;
								}
							}
						}
						else if(setWeapon1 == 3)
						{
							if(setWeapon2 == 2)
							{
								if(powerUpFlameThrowerAvailable && powerUpFlameThrower)
								{
									newPoolObject = powerUpFlameThrower;
									powerUpFlameThrowerAvailable = false;
								}
							}
							else if(setWeapon2 == 3)
							{
								switch(pRNG.Range(0,2))
								{
								case 0://Health
									if(powerUpHealthAvailable && powerUpHealth)
									{
										newPoolObject = powerUpHealth;
										powerUpHealthAvailable = false;
									}
									break;
								case 1://MiniHealth
									if(powerUpMiniHealthAvailable && powerUpMiniHealth)
									{
										newPoolObject = powerUpMiniHealth;
										powerUpMiniHealthAvailable = false;
									}
									break;
								}
							}
						}
					}
				}
				else
				{
					// Outside arcade mode, about half the calls return the mini-health object.
					// This branch neither checks nor clears powerUpMiniHealthAvailable.
					if(pRNG.value > 0.5f)
						newPoolObject = powerUpMiniHealth;
				}
				break;
			}
			
			// Picks one of eight slots. Medal slots give something only in arcade mode, and a used
			// or unassigned slot gives null, with no second draw.
			case PoolObjectType.PowerUpBoost:
			{
				switch(pRNG.Range(0,8))
				{
				case 0:
					if(powerUpDamageAvailable && powerUpDamage)
					{
						newPoolObject = powerUpDamage;
						powerUpDamageAvailable = false;
					}
					break;
				case 1:
					if(powerUpSpeedAvailable && powerUpSpeed)
					{
						newPoolObject = powerUpSpeed;
						powerUpSpeedAvailable = false;
					}
					break;
				case 2:
					if(powerUpDefenseAvailable && powerUpDefense)
					{
						newPoolObject = powerUpDefense;
						powerUpDefenseAvailable = false;
					}
					break;
				case 3:
					if(powerUpMedalBronzeAvailable && powerUpMedalBronze && arcadeGameMode)
					{
						newPoolObject = powerUpMedalBronze;
						powerUpMedalBronzeAvailable = false;
					}
					break;
				case 4:
					if(powerUpMedalGoldAvailable && powerUpMedalGold && arcadeGameMode)
					{
						newPoolObject = powerUpMedalGold;
						powerUpMedalGoldAvailable = false;
					}
					break;
				case 5:
					if(powerUpHealthAvailable && powerUpHealth)
					{
						newPoolObject = powerUpHealth;
						powerUpHealthAvailable = false;
					}
					break;
				case 6:
					if(powerUpMedalSilverAvailable && powerUpMedalSilver && arcadeGameMode)
					{
						newPoolObject = powerUpMedalSilver;
						powerUpMedalSilverAvailable = false;
					}
					break;
				case 7:
					if(powerUpMiniHealthAvailable && powerUpMiniHealth)
					{
						newPoolObject = powerUpMiniHealth;
						powerUpMiniHealthAvailable = false;
					}
					break;
				}
				break;
			}
			
			
			// Boss corpses are single objects, and each hand-out schedules them to hide after
			// timeToDeactivate.
			case PoolObjectType.BossChainsawDead:
			{	
				if(bossChainsawDead)
				{
					newPoolObject = bossChainsawDead;
					StartCoroutine(Deactivate(newPoolObject, timeToDeactivate));
				}
				break;
			}
			case PoolObjectType.BossMachinegunDead:
			{
				if(bossMachinegunDead)
				{
					newPoolObject = bossMachinegunDead;
					StartCoroutine(Deactivate(newPoolObject, timeToDeactivate));
				}
				break;
			}
			case PoolObjectType.BossRocketDead:
			{	
				if(bossRocketDead)
				{
					newPoolObject = bossRocketDead;
					StartCoroutine(Deactivate(newPoolObject, timeToDeactivate));
				}
				break;
			}
		}
		return newPoolObject;
	}
	
	/// <summary>
	/// Waits the given seconds, then hides the object and all its children.
	/// </summary>
	private IEnumerator Deactivate(Transform objectToDeactivate, float timeLeft)
	{
		yield return new WaitForSeconds(timeLeft);
		objectToDeactivate.gameObject.SetActiveRecursively(false);
	}
	
	#region POOL BOOTY
	/// <summary>
	/// Returns the current booty entry and moves the index on, wrapping to 0. No deactivation timer
	/// is set.
	/// </summary>
	private Transform GetBootyFromPool()
	{
		if(poolBootyParent)
		{
			int bootyIndex = currentBootyIndex;
			if(currentBootyIndex < poolBootyCount - 1)
				currentBootyIndex++;
			else
				currentBootyIndex = 0;
			return poolBooty[bootyIndex];
		}
		return null;
	}
	
	/// <summary>
	/// Same round-robin as booty, for the floating score-text popups.
	/// </summary>
	private Transform GetScoreTextFromPool()
	{
		if(poolScoreTextParent)
		{
			int scoreTextIndex = currentScoreTextIndex;
			if(currentScoreTextIndex < poolScoreTextCount - 1 )
				currentScoreTextIndex++;
			else
				currentScoreTextIndex = 0;
			return poolScoreText[scoreTextIndex];
		}
		return null;
	}
	#endregion
	#endregion
	#endregion
	
	/// <summary>
	/// Clears the cached singleton so the next instance lookup searches the scene again.
	/// </summary>
	private void OnApplicationQuit()
	{
		s_Instance = null;
	}
	
	
}
