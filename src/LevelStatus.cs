using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rcon;

/// <summary>
/// The level's state machine, on the root object "Level" of the GamePlay scene. It loads the
/// environment scene additively and starts the level when that scene's LevelLoadNotifier reports;
/// it keeps the checkpoints, the enemy and key-enemy registries (waking placed enemies as players
/// come near), the environment's enemy pools and the survival waves, and shows the centre-screen
/// text. Its NetworkView carries the game's RPCs, and the handlers below act on this device.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class LevelStatus : MonoBehaviour
{
	private const float TEXT_TIME = 2.0f;
	private const float WAKE_CHECK_TIME = 0.5f;
	private const float CHECKPOINT_SPAWN_TIME = 3.0f;
	private const float SURVIVAL_SPAWN_TIME = 1.5f;
	private const float SURVIVAL_SPAWN_RADIUS = 3.0f;
	/// <summary>
	/// Survival keeps up to SURVIVAL_MIN_ENEMIES plus AManager.enemiesMaxSpawnCurrent spawned
	/// enemies alive; each rise in difficulty adds one, up to SURVIVAL_MAX_EXTRA_ENEMIES.
	/// </summary>
	private const int SURVIVAL_MIN_ENEMIES = 3;
	private const int SURVIVAL_MAX_EXTRA_ENEMIES = 9;
	private const float SURVIVAL_RAMP_TIME = 30.0f;
	private const float DIFFICULTY_STEP = 0.1f;
	/// <summary>
	/// Wave n of Wave Attack has WAVE_BASE_SIZE + WAVE_SIZE_STEP * n enemies.
	/// </summary>
	private const int WAVE_BASE_SIZE = 4;
	private const int WAVE_SIZE_STEP = 2;
	private const float WAVE_BREAK_TIME = 5.0f;
	private const float POWER_UP_BOUNCE = 4.0f;
	
	/// <summary>
	/// Set when the other device has started the same level; cleared by every level load.
	/// </summary>
	public static bool otherPlayerFinishedLoading = false;
	public bool otherPlayerFinishedShopping = false;
	/// <summary>
	/// Par time in seconds for the level-end time bonus.
	/// </summary>
	public float BestLevelCompleteTime = 300.0f;
	/// <summary>
	/// Pool of spawnable bosses, handed over by the environment's LevelLoadNotifier.
	/// </summary>
	[HideInInspector]
	public Transform PoolBossParent;
	
	private Dictionary<int, BaseDestructable> destructablesDictionary = new Dictionary<int, BaseDestructable>();
	private Dictionary<int, BaseTrigger> triggersDictionary = new Dictionary<int, BaseTrigger>();
	private List<GameObject> enemies = new List<GameObject>();
	private List<GameObject> keyEnemies = new List<GameObject>();
	/// <summary>
	/// One pool parent for each SpawnEnemyType; a child that is inactive is free.
	/// </summary>
	private Transform[] enemyPools = new Transform[5];
	private Transform[] respawnPoints = new Transform[0];
	private int currentRespawn = 0;
	private bool additiveLevelLoaded = false;
	private bool survivalMode = false;
	private Transform levelRoot;
	private MainController cachedMainController;
	private SimpleFollowCamera followCamera;
	private TextMesh centreText;
	private EnemySpawnChance spawnChance = new EnemySpawnChance();
	private float spawnRadius = 3.0f;
	private int maxSpawnEnemies = 0;
	private int spawnedThisWave = 0;
	private int killedThisWave = 0;
	
	public MainController CachedMainController
	{
		get
		{
			if (cachedMainController == null)
			{
				cachedMainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
			}
			
			return cachedMainController;
		}
	}
	
	/// <summary>
	/// Network ids of the environment's destructables and pooled enemies, filled by StartLevel.
	/// </summary>
	public Dictionary<int, BaseDestructable> DestructablesDictionary
	{
		get{return destructablesDictionary;}
	}
	
	/// <summary>
	/// Network ids of the synced triggers; each trigger adds itself in Start.
	/// </summary>
	public Dictionary<int, BaseTrigger> TriggersDictionary
	{
		get{return triggersDictionary;}
	}
	
	public bool AdditiveLevelLoaded
	{
		get{return additiveLevelLoaded;}
	}
	
	/// <summary>
	/// Loads the environment scene. The argument is MainController's DebugLevelToLoad, the level
	/// played when PP_CurrentLevel is unset. Survival plays its own environment with the difficulty
	/// and wave it was saved at; the campaign starts at difficulty 0.
	/// </summary>
	public void LoadEnvironmentLevel(int level)
	{
		survivalMode=EPP.GetInt("PPS_Survival_Mode", CachedMainController.DebugSurvivalMode)==1;
		
		if (survivalMode)
		{
			AManager.difficultyLevel=EPP.GetFloat("PPS_CurrentDifficulty", 0.0f);
			AManager.enemiesMaxSpawnCurrent=EPP.GetInt("PPS_SpawnEnemiesCurrent", 0);
			AManager.CurrentWave=EPP.GetInt("PPS_CurrentWave", 1);
			Application.LoadLevelAdditive("LevelSurvival");
		}
		else
		{
			AManager.difficultyLevel=0.0f;
			Application.LoadLevelAdditive("Level"+EPP.GetInt("PP_CurrentLevel", level));
		}
	}
	
	/// <summary>
	/// Called by the environment's LevelLoadNotifier once its scene is in. Respawn points are the
	/// Respawn triggers under levelRoot in hierarchy order (index 0 is the level start); enemy
	/// pools are its children "Pool" + SpawnEnemyType name, holding inactive Spawnable enemies.
	/// </summary>
	public void StartLevel(Transform levelRoot)
	{
		this.levelRoot=levelRoot;
		
		Component[] respawns=levelRoot.GetComponentsInChildren(typeof(Respawn));
		respawnPoints=new Transform[respawns.Length];
		
		for (int i=0; i<respawns.Length; i++)
		{
			respawnPoints[i]=respawns[i].transform;
		}
		
		// The inactive ones too: pooled enemies, and bosses that wait for their cut scene.
		foreach (BaseDestructable destructable in levelRoot.GetComponentsInChildren(typeof(BaseDestructable), true))
		{
			destructablesDictionary[destructable.networkID]=destructable;
		}
		
		for (int i=0; i<enemyPools.Length; i++)
		{
			enemyPools[i]=levelRoot.Find("Pool"+(BaseDestructable.SpawnEnemyType)i);
		}
		
		if (PoolBossParent)
		{
			enemyPools[(int)BaseDestructable.SpawnEnemyType.EnemyBoss]=PoolBossParent;
			
			// The boss pool need not be under levelRoot.
			foreach (Transform enemy in PoolBossParent)
			{
				BaseDestructable destructable=(BaseDestructable)enemy.GetComponent(typeof(BaseDestructable));
				destructablesDictionary[destructable.networkID]=destructable;
			}
		}
		
		currentRespawn=EPP.GetInt("PP_CurrentRespawn", 0);
		
		if (!survivalMode && currentRespawn==0)
		{
			SaveLevelStartSnapshot();
		}
		
		followCamera=(SimpleFollowCamera)CachedMainController.mainCamera.GetComponent(typeof(SimpleFollowCamera));
		Transform respawnPoint=GetCurrentRespawnPoint();
		
		if (respawnPoint)
		{
			followCamera.SetCameraZBackConstraint(respawnPoint.position.z);
		}
		
		// Single player has no edge colliders: SimpleFollowCamera.Start destroys them.
		if (AManager.instance.COOP)
		{
			followCamera.StartUpdatingCollidersPositions();
		}
		
		additiveLevelLoaded=true;
		StartCoroutine(WakeEnemiesNearPlayers());
		StartCoroutine(StartPlaying());
	}
	
	/// <summary>
	/// The PPT_ keys are what a restart goes back to and what the money earned is counted from.
	/// The defaults are the ones MainController.LoadPlayerPrefs falls back to.
	/// </summary>
	private void SaveLevelStartSnapshot()
	{
		MainController mc=CachedMainController;
		
		EPP.SetInt(Cnst.TEMP_WEAPON_A, EPP.GetInt(Cnst.WEAPON_A, mc.DebugWeaponA));
		EPP.SetInt(Cnst.TEMP_WEAPON_B, EPP.GetInt(Cnst.WEAPON_B, mc.DebugWeaponB));
		EPP.SetInt(Cnst.TEMP_WEAPON_C, EPP.GetInt(Cnst.WEAPON_C, mc.DebugWeaponC));
		EPP.SetInt(Cnst.TEMP_CURRENT_WEAPON, EPP.GetInt(Cnst.CURRENT_WEAPON, 1));
		EPP.SetInt(Cnst.TEMP_LIVES, EPP.GetInt(Cnst.LIVES, 0));
		EPP.SetInt(Cnst.TEMP_TOTAL_SCORE, EPP.GetInt(Cnst.TOTAL_SCORE, 0));
		
		EPP.SetInt(Cnst.P2_TEMP_WEAPON_A, EPP.GetInt(Cnst.P2_WEAPON_A, EPP.GetInt(Cnst.WEAPON_A, mc.DebugWeaponA)));
		EPP.SetInt(Cnst.P2_TEMP_WEAPON_B, EPP.GetInt(Cnst.P2_WEAPON_B, EPP.GetInt(Cnst.WEAPON_B, mc.DebugWeaponB)));
		EPP.SetInt(Cnst.P2_TEMP_WEAPON_C, EPP.GetInt(Cnst.P2_WEAPON_C, EPP.GetInt(Cnst.WEAPON_C, mc.DebugWeaponC)));
		EPP.SetInt(Cnst.P2_TEMP_CURRENT_WEAPON, EPP.GetInt(Cnst.P2_CURRENT_WEAPON, 1));
	}
	
	/// <summary>
	/// In a network game the loading screen stays until the other device has started the level
	/// too. Then the destructables' views are ready on both devices, and those the server marked
	/// for destruction meanwhile go on both.
	/// </summary>
	private IEnumerator StartPlaying()
	{
		if (Utils.IsNetworkGame)
		{
			networkView.RPC("OtherPlayerStartedLevelRPC", RPCMode.Others);
			
			while (!otherPlayerFinishedLoading)
			{
				yield return null;
			}
			
			foreach (BaseDestructable destructable in new List<BaseDestructable>(destructablesDictionary.Values))
			{
				destructable.networkViewInitializedOnServer=true;
				destructable.networkViewInitializedOnClient=true;
				
				if (destructable.markedForDestruction)
				{
					destructable.NetworkDestroy();
				}
			}
		}
		
		CachedMainController.HideLoadingScreen();
		
		if (survivalMode)
		{
			StartCoroutine(SurvivalWaves());
		}
	}
	
	/// <summary>
	/// Placed enemies out of range deactivate themselves in Start; they are woken here once a player
	/// comes within their activateDistance.
	/// </summary>
	private IEnumerator WakeEnemiesNearPlayers()
	{
		while (true)
		{
			yield return new WaitForSeconds(WAKE_CHECK_TIME);
			WakeEnemies(enemies);
			WakeEnemies(keyEnemies);
		}
	}
	
	private void WakeEnemies(List<GameObject> registered)
	{
		foreach (GameObject enemy in registered.ToArray())
		{
			if (enemy && !enemy.active)
			{
				BaseDestructable destructable=(BaseDestructable)enemy.GetComponent(typeof(BaseDestructable));
				BaseEnemy baseEnemy=destructable as BaseEnemy;
				float distance=baseEnemy ? baseEnemy.activateDistance : ((SpawnHouse)destructable).activateDistance;
				Transform player=AManager.instance.playerList.GetClosest(enemy.transform.position, false);
				
				if (player && (player.position-enemy.transform.position).sqrMagnitude<distance*distance)
				{
					enemy.active=true;
					destructable.Activate();
				}
			}
		}
	}
	
	public Transform GetCurrentRespawnPoint()
	{
		if (respawnPoints.Length==0)
		{
			return null;
		}
		
		return respawnPoints[Mathf.Min(currentRespawn, respawnPoints.Length-1)];
	}
	
	public void setCurrentRespawnPoint(Transform respawnPoint)
	{
		currentRespawn=System.Array.IndexOf(respawnPoints, respawnPoint);
		EPP.SetInt("PP_CurrentRespawn", currentRespawn);
		followCamera.SetCameraZBackConstraint(respawnPoint.position.z);
	}
	
	/// <summary>
	/// With true, "GO!" is shown as soon as no awake key enemy is left.
	/// </summary>
	public void SetCurrentGo(bool showGo)
	{
		StopCoroutine("ShowGoWhenAreaClear");
		
		if (showGo)
		{
			StartCoroutine("ShowGoWhenAreaClear");
		}
	}
	
	private IEnumerator ShowGoWhenAreaClear()
	{
		bool keyEnemyAwake=true;
		
		while (keyEnemyAwake)
		{
			keyEnemyAwake=false;
			
			foreach (GameObject keyEnemy in keyEnemies)
			{
				if (keyEnemy && keyEnemy.active)
				{
					keyEnemyAwake=true;
				}
			}
			
			yield return new WaitForSeconds(WAKE_CHECK_TIME);
		}
		
		ShowText("GO!");
	}
	
	/// <summary>
	/// Spawns up to maxEnemies enemies, one every CHECKPOINT_SPAWN_TIME seconds, within radius of
	/// the current checkpoint's spawn points (the children of its child 0, as Respawn draws them).
	/// </summary>
	public void setSpawnChance(EnemySpawnChance chance, float radius, int maxEnemies)
	{
		spawnChance=chance;
		spawnRadius=radius;
		maxSpawnEnemies=maxEnemies;
		
		StopCoroutine("SpawnAroundCheckpoint");
		StartCoroutine("SpawnAroundCheckpoint");
	}
	
	private IEnumerator SpawnAroundCheckpoint()
	{
		int spawned=0;
		
		while (spawned<maxSpawnEnemies)
		{
			yield return new WaitForSeconds(CHECKPOINT_SPAWN_TIME);
			
			// Read after the wait: Respawn sets the chances before it becomes the current point.
			Transform spawnPoints=GetCurrentRespawnPoint().GetChild(0);
			
			if (spawnPoints.childCount==0)
			{
				yield break;
			}
			
			if (!CachedMainController.Paused && SpawnEnemyAtPosition(RandomSpawnPosition(spawnPoints, spawnRadius), PickEnemyType(spawnChance)))
			{
				spawned++;
			}
		}
	}
	
	/// <summary>
	/// Classic survival spawns without end, and every SURVIVAL_RAMP_TIME seconds the enemies get
	/// tougher and more come at once. Wave Attack spawns the wave's enemies; once all are dead the
	/// shop opens, and the next, tougher wave starts after WAVE_BREAK_TIME seconds out of pause.
	/// Demolition, bomber and flamer enemies join once the survival time passes
	/// Cnst.TIME_CAN_SPAWN_*. Enemies come from the points under the environment's "SpawnPoints".
	/// </summary>
	private IEnumerator SurvivalWaves()
	{
		MainController mc=CachedMainController;
		Transform spawnPoints=levelRoot.Find("SpawnPoints");
		float timeOnLoad=EPP.GetFloat("PPS_TimeLevel", 0.0f);
		float nextRampTime=timeOnLoad+SURVIVAL_RAMP_TIME;
		bool waveMode=!AManager.ArcadeMode;
		
		if (waveMode)
		{
			ShowText("Wave "+AManager.CurrentWave);
		}
		
		while (true)
		{
			yield return new WaitForSeconds(SURVIVAL_SPAWN_TIME);
			
			float survivalTime=Time.timeSinceLevelLoad+timeOnLoad;
			int waveSize=WAVE_BASE_SIZE+WAVE_SIZE_STEP*AManager.CurrentWave;
			
			if (waveMode && killedThisWave>=waveSize)
			{
				AManager.CurrentWave++;
				RaiseDifficulty();
				ShowText("Wave cleared!");
				mc.ShopSetAvailable();
				yield return new WaitForSeconds(WAVE_BREAK_TIME);
				
				while (mc.Paused)
				{
					yield return null;
				}
				
				spawnedThisWave=0;
				killedThisWave=0;
				ShowText("Wave "+AManager.CurrentWave);
			}
			else if (!waveMode && survivalTime>=nextRampTime)
			{
				nextRampTime+=SURVIVAL_RAMP_TIME;
				RaiseDifficulty();
			}
			
			if (!mc.Paused && (!waveMode || spawnedThisWave<waveSize) && ActiveSpawnedEnemies()<SURVIVAL_MIN_ENEMIES+AManager.enemiesMaxSpawnCurrent)
			{
				EnemySpawnChance available=new EnemySpawnChance(
					survivalTime>=Cnst.TIME_CAN_SPAWN_DEMOLITION ? 1.0f : 0.0f, 1.0f,
					survivalTime>=Cnst.TIME_CAN_SPAWN_FLAMER ? 1.0f : 0.0f,
					survivalTime>=Cnst.TIME_CAN_SPAWN_BOMBER ? 1.0f : 0.0f);
				SpawnEnemyAtPosition(RandomSpawnPosition(spawnPoints, SURVIVAL_SPAWN_RADIUS), PickEnemyType(available));
			}
		}
	}
	
	private void RaiseDifficulty()
	{
		AManager.difficultyLevel+=DIFFICULTY_STEP;
		AManager.enemiesMaxSpawnCurrent=Mathf.Min(AManager.enemiesMaxSpawnCurrent+1, SURVIVAL_MAX_EXTRA_ENEMIES);
	}
	
	private int ActiveSpawnedEnemies()
	{
		int count=0;
		
		foreach (Transform pool in enemyPools)
		{
			if (pool)
			{
				foreach (Transform enemy in pool)
				{
					if (enemy.gameObject.active)
					{
						count++;
					}
				}
			}
		}
		
		return count;
	}
	
	private Vector3 RandomSpawnPosition(Transform spawnPoints, float radius)
	{
		Vector3 offset=Random.insideUnitSphere*radius;
		offset.y=0.0f;
		
		return spawnPoints.GetChild(Random.Range(0, spawnPoints.childCount)).position+offset;
	}
	
	/// <summary>
	/// Picks a type with probability proportional to its chance.
	/// </summary>
	private BaseDestructable.SpawnEnemyType PickEnemyType(EnemySpawnChance chance)
	{
		float roll=Random.value*(chance.Demolition+chance.Shooter+chance.Flamer+chance.Bomber);
		
		if (roll<chance.Demolition)
		{
			return BaseDestructable.SpawnEnemyType.EnemyDemolition;
		}
		
		if (roll<chance.Demolition+chance.Shooter)
		{
			return BaseDestructable.SpawnEnemyType.EnemyShooting;
		}
		
		if (roll<chance.Demolition+chance.Shooter+chance.Flamer)
		{
			return BaseDestructable.SpawnEnemyType.EnemyFlamer;
		}
		
		return BaseDestructable.SpawnEnemyType.EnemyBomber;
	}
	
	/// <summary>
	/// Takes a free enemy of that type from the pool, places and activates it, or returns null when
	/// none is free.
	/// </summary>
	public Transform SpawnEnemyAtPosition(Vector3 position, BaseDestructable.SpawnEnemyType enemyType)
	{
		Transform pool=enemyPools[(int)enemyType];
		
		if (pool)
		{
			for (int i=0; i<pool.childCount; i++)
			{
				if (!pool.GetChild(i).gameObject.active)
				{
					return ActivatePooledEnemy(position, (int)enemyType, i);
				}
			}
		}
		
		return null;
	}
	
	private Transform ActivatePooledEnemy(Vector3 position, int enemyType, int enemyIndex)
	{
		Transform enemy=enemyPools[enemyType].GetChild(enemyIndex);
		
		enemy.position=position;
		enemy.gameObject.SetActiveRecursively(true);
		((BaseDestructable)enemy.GetComponent(typeof(BaseDestructable))).Activate(enemyIndex);
		spawnedThisWave++;
		
		return enemy;
	}
	
	/// <summary>
	/// A spawned enemy has died: its slot is free again and it counts toward the wave. Outside a
	/// network game the slot is switched off here too; online the enemy's own deactivation does it.
	/// </summary>
	public void EnemyDied(int enemyIndex, BaseDestructable.SpawnEnemyType enemyType)
	{
		if (!Utils.IsNetworkGame)
		{
			enemyPools[(int)enemyType].GetChild(enemyIndex).gameObject.SetActiveRecursively(false);
		}
		
		killedThisWave++;
	}
	
	public void AddEnemy(GameObject enemy)
	{
		enemies.Add(enemy);
	}
	
	public void RemoveEnemy(GameObject enemy)
	{
		enemies.Remove(enemy);
	}
	
	public void AddKeyEnemy(GameObject enemy)
	{
		keyEnemies.Add(enemy);
	}
	
	public void RemoveKeyEnemy(GameObject enemy)
	{
		keyEnemies.Remove(enemy);
	}
	
	/// <summary>
	/// A placed damage receiver was killed: counts for the damage stat and the kill multiplier.
	/// </summary>
	public void AddKilledDamageReceiver()
	{
		AManager.instance.KilledDamageReceivers++;
		AManager.TotalKilledEnemies++;
	}
	
	/// <summary>
	/// At the level's end: every registered enemy and every spawned one still out is told to
	/// AutoKill, and the checkpoint spawns stop.
	/// </summary>
	public void AutoKillEnemies()
	{
		StopCoroutine("SpawnAroundCheckpoint");
		
		List<GameObject> targets=new List<GameObject>(enemies);
		targets.AddRange(keyEnemies);
		
		foreach (Transform pool in enemyPools)
		{
			if (pool)
			{
				foreach (Transform enemy in pool)
				{
					targets.Add(enemy.gameObject);
				}
			}
		}
		
		foreach (GameObject enemy in targets)
		{
			if (enemy && enemy.active)
			{
				enemy.SendMessage("AutoKill", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Shows the centre-screen message (the TextMesh on the child "CentreText") for TEXT_TIME
	/// seconds.
	/// </summary>
	public void ShowText(string text)
	{
		if (centreText == null)
		{
			centreText=(TextMesh)transform.Find("CentreText").GetComponent(typeof(TextMesh));
		}
		
		centreText.text=text;
		centreText.gameObject.active=true;
		StopCoroutine("HideText");
		StartCoroutine("HideText");
	}
	
	private IEnumerator HideText()
	{
		yield return new WaitForSeconds(TEXT_TIME);
		centreText.gameObject.active=false;
	}
	
	[RPC]
	public void DropPowerUpAtPosition(int poolObjectType, Vector3 position, Vector3 direction, float random)
	{
		Transform powerUp=AManager.instance.GetPoolObject((AManager.PoolObjectType)poolObjectType);
		
		if (powerUp)
		{
			powerUp.position=position;
			powerUp.gameObject.SetActiveRecursively(true);
			((PowerUpDrop)powerUp.GetComponent(typeof(PowerUpDrop))).Bounce(direction*POWER_UP_BOUNCE*(1.0f+random));
		}
	}
	
	/// <summary>
	/// The senders below run on one device and reach the other through its RPC handler.
	/// </summary>
	public void StartEnterPauseMenuRPC()
	{
		networkView.RPC("EnterPauseMenuRPC", Utils.OtherNetworkPlayer);
	}
	
	public void StartResumeGameFromPauseMenuRPC()
	{
		networkView.RPC("ResumeGameFromPauseMenuRPC", Utils.OtherNetworkPlayer);
	}
	
	public void StartOtherPlayerFinishedShoppingRPC()
	{
		networkView.RPC("OtherPlayerFinishedShoppingRPC", Utils.OtherNetworkPlayer);
	}
	
	/// <summary>
	/// The client's total score, kept on the server as player two's.
	/// </summary>
	public void SaveClientScoreRPC(int totalScore)
	{
		networkView.RPC("SaveClientScoreOnServerRPC", Utils.OtherNetworkPlayer, totalScore);
	}
	
	public void SavePPStatsFromClientToServer(int totalScore)
	{
		SaveClientScoreRPC(totalScore);
	}
	
	#region RPC handlers: level flow
	[RPC]
	public void OtherPlayerStartedLevelRPC()
	{
		// Answered once, in case this device's own message arrived before the other had loaded.
		if (!otherPlayerFinishedLoading && additiveLevelLoaded)
		{
			networkView.RPC("OtherPlayerStartedLevelRPC", RPCMode.Others);
		}
		
		otherPlayerFinishedLoading=true;
	}
	
	[RPC]
	public void EnterPauseMenuRPC()
	{
		if (!CachedMainController.Paused)
		{
			CachedMainController.EnterPauseMenu();
		}
	}
	
	[RPC]
	public void ResumeGameFromPauseMenuRPC()
	{
		CachedMainController.ResumeGameFromPauseMenu();
	}
	
	[RPC]
	public void OtherPlayerFinishedShoppingRPC()
	{
		otherPlayerFinishedShopping=true;
	}
	
	[RPC]
	public void SaveClientScoreOnServerRPC(int totalScore)
	{
		EPP.SetInt(Cnst.P2_TOTAL_SCORE, totalScore);
	}
	
	[RPC]
	public void StartWinLevelCoroutineRPC()
	{
		CachedMainController.WinNonSurvivalLevel();
	}
	
	[RPC]
	public void ResetPrefsForLevelRestartRPC()
	{
		CachedMainController.ResetPlayerPrefsRestartLevel();
	}
	
	[RPC]
	public void ClientRequestsLevelRestartRPC()
	{
		EnterPauseMenuRPC();
		CachedMainController.ClientRequestsLevelRestart();
	}
	
	[RPC]
	public void ClientRestartRequestDeniedRPC()
	{
		CachedMainController.ClientRestartRequestDenied();
	}
	
	[RPC]
	public void C_ShowLoadingScreen()
	{
		CachedMainController.ShowLoadingScreen();
	}
	
	[RPC]
	public void CS_HidePlayerCharacters()
	{
		CachedMainController.PlayerOneController.gameObject.SetActiveRecursively(false);
		
		if (CachedMainController.PlayerTwoController)
		{
			CachedMainController.PlayerTwoController.gameObject.SetActiveRecursively(false);
		}
		
		CachedMainController.CheckIfPlayerCharactersAreHidden();
	}
	
	[RPC]
	public void S_OtherDeviceFinishedHidingPlayers()
	{
		CachedMainController.PlayersAreHiddenOnClient=true;
	}
	
	[RPC]
	public void CS_LoadLevel(string levelToLoad)
	{
		otherPlayerFinishedLoading=false;
		Application.LoadLevel(levelToLoad);
	}
	
	[RPC]
	public void ResumeControllingRemoteRPC()
	{
		CachedMainController.ResumeControllingPlayers();
	}
	
	/// <summary>
	/// On the server the client's shop purchases are kept as player two's.
	/// </summary>
	[RPC]
	public void SendPrefsToServerPurchasedWeaponsSurvivalRPC(int weaponNumber, int weaponIsPurchased)
	{
		EPP.SetInt(Cnst.P2_SURVIVAL_WEAPON_PURCHASED+weaponNumber, weaponIsPurchased);
	}
	
	[RPC]
	public void SendPrefsToServerWeaponsSurvivalRPC(int weaponA, int weaponB, int weaponC, int currentWeapon, int score)
	{
		EPP.SetInt(Cnst.P2_SURVIVAL_WEAPON_A, weaponA);
		EPP.SetInt(Cnst.P2_SURVIVAL_WEAPON_B, weaponB);
		EPP.SetInt(Cnst.P2_SURVIVAL_WEAPON_C, weaponC);
		EPP.SetInt(Cnst.P2_SURVIVAL_CURRENT_WEAPON, currentWeapon);
		EPP.SetInt(Cnst.P2_SURVIVAL_SCORE, score);
	}
	#endregion
	
	#region RPC handlers: destructables, enemies and triggers by network id
	/// <summary>
	/// Null when the id is not (or no longer) registered.
	/// </summary>
	private BaseDestructable FindDestructable(int networkID)
	{
		BaseDestructable destructable;
		destructablesDictionary.TryGetValue(networkID, out destructable);
		
		return destructable;
	}
	
	[RPC]
	public void CS_SetActiveRecursivelyOnNetwork(int networkID, bool value)
	{
		BaseDestructable destructable=FindDestructable(networkID);
		
		destructable.gameObject.SetActiveRecursively(value);
	}
	
	[RPC]
	public void CS_SetGameObjectActiveOnNetwork(int networkID, bool value)
	{
		BaseDestructable destructable=FindDestructable(networkID);
		
		destructable.gameObject.active=value;
	}
	
	/// <summary>
	/// Wakes an enemy as a cut scene does: active, Activate, then its threat pose.
	/// </summary>
	[RPC]
	public void CS_SetEnemyActiveByNetworkID(int networkID, bool value)
	{
		BaseDestructable destructable=FindDestructable(networkID);
		
		destructable.gameObject.active=value;
		
		if (value)
		{
			destructable.Activate();
			destructable.SendMessage("CutSceneThreat", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	[RPC]
	public void S_ClientMarkedTheEnemyForDeactivation(int networkID)
	{
		BaseDestructable destructable=FindDestructable(networkID);
		
		destructable.ClientMarkedForDestruction=true;
	}
	
	[RPC]
	public void DestroyOnNetworkOnBothClientAndServerAtTheSameTime(int networkID)
	{
		BaseDestructable destructable=FindDestructable(networkID);
		
		destructablesDictionary.Remove(networkID);
		Destroy(destructable.gameObject);
	}
	
	[RPC]
	public void CS_CallDieOnBaseDestructable(int networkID)
	{
		BaseDestructable destructable=FindDestructable(networkID);
		
		destructable.Kill();
	}
	
	/// <summary>
	/// On the server: a kill on the client becomes a kill on both devices.
	/// </summary>
	[RPC]
	public void C_TellServerTheClientKilledABaseDestructable(int networkID)
	{
		networkView.RPC("CS_CallDieOnBaseDestructable", RPCMode.All, networkID);
	}
	
	[RPC]
	public void C_SyncEnemyAttackSpeed(int networkID, float attackSpeed)
	{
		BaseEnemy enemy=(BaseEnemy)FindDestructable(networkID);
		
		enemy.attackSpeed=attackSpeed;
	}
	
	[RPC]
	public void C_SyncEnemyAttackShootDistance(int networkID, float attackShootDistance)
	{
		BaseEnemy enemy=(BaseEnemy)FindDestructable(networkID);
		
		enemy.attackShootDistance=attackShootDistance;
	}
	
	[RPC]
	public void C_SyncEnemyShootRate(int networkID, float shootRateSeconds)
	{
		ShootingEnemy enemy=(ShootingEnemy)FindDestructable(networkID);
		
		enemy.shootRateSeconds=shootRateSeconds;
	}
	
	[RPC]
	public void CS_SynchronizeEnemyState(int networkID, int enemyState)
	{
		BaseEnemy enemy=(BaseEnemy)FindDestructable(networkID);
		
		enemy.CurrentState=(BaseEnemy.EnemyState)enemyState;
	}
	
	/// <summary>
	/// The server's choice of target; a client also takes it as its most aggressive player.
	/// </summary>
	[RPC]
	public void CS_SynchronizeEnemyCurrentTarget(int networkID, int playerIndex)
	{
		BaseEnemy enemy=(BaseEnemy)FindDestructable(networkID);
		
		enemy.CurrentTarget=AManager.instance.playerList[playerIndex];
		
		if (Network.isClient)
		{
			TargetList.SetMostAggressivePlayerForClient(playerIndex);
		}
	}
	
	[RPC]
	public void CS_ReparentBombOnNetworkByID(int networkID)
	{
		BomberEnemy bomber=(BomberEnemy)FindDestructable(networkID);
		
		bomber.ReparentBombAndHideIt();
	}
	
	/// <summary>
	/// Player one is each device's own player, so the server's activation is player one on the
	/// server and player two on the client, and the other way round for the client's.
	/// </summary>
	[RPC]
	public void CS_TriggerActivatedByServer(int networkID, bool value)
	{
		SetTriggerActivated(networkID, Network.isServer ? 1 : 2, value);
	}
	
	[RPC]
	public void CS_TriggerActivatedByClient(int networkID, bool value)
	{
		SetTriggerActivated(networkID, Network.isServer ? 2 : 1, value);
	}
	
	/// <summary>
	/// A trigger that has fired has left the dictionary, so a late activation is ignored.
	/// </summary>
	private void SetTriggerActivated(int networkID, int playerNumber, bool value)
	{
		if (triggersDictionary.ContainsKey(networkID))
		{
			triggersDictionary[networkID].SetActivatedByPlayer(playerNumber, value);
		}
	}
	#endregion
}
