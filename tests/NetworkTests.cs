using System.Reflection;
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// A LAN co-op level hosted on this device. The single-device network stand-in has no peer, so what the client
/// sends is delivered here as it would arrive: RPCs through the level's NetworkView, state updates through the
/// receiving copy's OnSerializeNetworkView.
/// </summary>
[Collection("Engine")]
public class NetworkTests
{
	public NetworkTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// A level of a LAN co-op game hosted here, by default level 1 resumed at its checkpoint (z 30, the two enemies
	/// awake).
	/// </summary>
	static LevelStatus HostLevel(int levelNumber = 1, int respawn = 1)
	{
		EPP.SetInt("PP_Arcade", 0);
		EPP.SetInt("PP_Lives", 9);
		EPP.SetInt("PP_CurrentLevel", levelNumber);
		EPP.SetInt("PP_CurrentRespawn", respawn);
		EPP.SetInt("PP_COOP", 1);
		// As LevelSelectMenu starts a level: the client has not loaded it yet.
		LevelStatus.otherPlayerFinishedLoading = false;
		Network.InitializeServer(1, 25000, false);
		Play.Start("GamePlay");
		Play.Do("wait 30");
		return Play.Find<LevelStatus>();
	}

	/// <summary>
	/// The client has loaded the level and its player arrives here, as its Network.Instantiate would bring it.
	/// </summary>
	static PlayerController ClientJoins(LevelStatus level)
	{
		level.networkView.RPC("OtherPlayerStartedLevelRPC", RPCMode.All);
		Network.Instantiate(level.CachedMainController.NetPlayerPrefabBob, new Vector3(-1f, 0f, -200f), Quaternion.identity, 0);
		Play.Do("wait 1");
		return level.CachedMainController.PlayerTwoController;
	}

	/// <summary>
	/// One state update of a synced object, as the engine calls it on the sending or the receiving copy.
	/// </summary>
	static void Serialize(Component sync, BitStream stream)
	{
		sync.GetType().GetMethod("OnSerializeNetworkView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sync, new object[] { stream, new NetworkMessageInfo() });
	}

	[Fact]
	public void LevelWaitsForTheClientAndPausesWithIt()
	{
		LevelStatus level = HostLevel();
		Assert.Contains("[look] LoadingText: Loading...", Play.Do("look"));
		level.networkView.RPC("OtherPlayerStartedLevelRPC", RPCMode.All);
		Assert.DoesNotContain("Loading...", Play.Do("wait 1", "look"));
		level.networkView.RPC("EnterPauseMenuRPC", RPCMode.All);
		Assert.Contains("[look] resumeButton: Resume", Play.Do("wait 1", "look"));
		Assert.Equal(0f, Time.timeScale);
		level.networkView.RPC("ResumeGameFromPauseMenuRPC", RPCMode.All);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TriggerAndDestructableRPCsActOnTheObjectWithThatNetworkId()
	{
		LevelStatus level = HostLevel();
		ClientJoins(level);
		Play.Do("wait 1");
		level.networkView.RPC("CS_CallDieOnBaseDestructable", RPCMode.All, 1);
		Assert.True(((BaseEnemy)level.DestructablesDictionary[1]).Dead);
		Assert.False(((BaseEnemy)level.DestructablesDictionary[2]).Dead);
		level.networkView.RPC("CS_CallDieOnBaseDestructable", RPCMode.All, 2);
		// The client's copies have died too: the host may remove its own.
		level.networkView.RPC("S_ClientMarkedTheEnemyForDeactivation", RPCMode.All, 1);
		level.networkView.RPC("S_ClientMarkedTheEnemyForDeactivation", RPCMode.All, 2);
		level.networkView.RPC("CS_TriggerActivatedByClient", RPCMode.All, 90, true);
		Assert.Contains("[look] statsLevelClearTexture: Level Clear", Play.Do("wait 200", "look"));
	}

	[Fact]
	public void RemotePlayerAndEnemyFollowWhatThePeerSends()
	{
		LevelStatus level = HostLevel();
		PlayerController client = ClientJoins(level);
		PlayerController host = level.CachedMainController.PlayerOneController;
		// A remote copy reads: its sync is enabled, as OnNetworkInstantiate does for a copy that is not this device's.
		Behaviour clientSync = (Behaviour)client.GetComponent(typeof(NetworkPlayerStatesSync));
		clientSync.enabled = true;
		host.MovementDirection = new Vector2(0f, 1f);
		host.StartShooting();
		BitStream stream = new BitStream { isWriting = true };
		Serialize(host.GetComponent(typeof(NetworkPlayerStatesSync)), stream);
		stream.isWriting = false;
		Serialize(clientSync, stream);

		// The host owns the enemies: the sync of its copy sends the enemy's x and z for the client's copy to follow.
		Transform kamikaze = level.DestructablesDictionary[2].transform;
		stream = new BitStream { isWriting = true };
		Serialize(kamikaze.gameObject.AddComponent(typeof(NetworkEnemySync)), stream);
		stream.isWriting = false;
		float x = 0f, z = 0f;
		stream.Serialize(ref x);
		stream.Serialize(ref z);
		Assert.Equal(kamikaze.position, new Vector3(x, 0f, z));

		Play.Do("wait 1");
		Assert.Equal(host.Position, client.Position);
		Assert.Equal(new Vector2(0f, 1f), client.MovementDirection);
		Assert.True(client.Shooting);
	}

	/// <summary>
	/// Level 7's cut scene at z 8 wakes the mini Gore, inactive until then, through his network id on the host too.
	/// </summary>
	[Fact]
	public void CutSceneWakesItsInactiveBossOnTheHost()
	{
		ClientJoins(HostLevel(7, 0));
		string screen = Play.Do("axis Forward and Backward P1 1", "wait 80", "axis Forward and Backward P1 0", "wait 250", "look");
		Assert.DoesNotContain("Exception", screen);
		Assert.Contains("[look] enemy JohnGore:", screen);
	}

	/// <summary>
	/// Level 6's end-boss trigger at z 10 brings in the excavator, inactive until then, on the host too.
	/// </summary>
	[Fact]
	public void EndBossTriggerBringsTheExcavatorOnTheHost()
	{
		ClientJoins(HostLevel(6, 0));
		Play.Do("axis Forward and Backward P1 1", "wait 100", "axis Forward and Backward P1 0", "wait 5");
		Assert.True(GameObject.Find("ExcavatorBoss").active);
	}

	/// <summary>
	/// Three clovers for the mini Gore, as the client reports them, make him a beast on the host, and beastTime (5 s)
	/// later he is back to himself there.
	/// </summary>
	[Fact]
	public void MiniGoreBeastModeEndsOnTheHost()
	{
		ClientJoins(HostLevel(7, 0));
		Play.Do("axis Forward and Backward P1 1", "wait 80", "axis Forward and Backward P1 0", "wait 250");
		BossJohnGore gore = Play.Find<BossJohnGore>();
		for (int i = 0; i < 3; i++)
		{
			gore.networkView.RPC("AddCloverSimple", RPCMode.All);
		}
		Assert.NotNull(GameObject.Find("beastMesh"));
		Play.Do("wait 260");
		Assert.Null(GameObject.Find("beastMesh"));
	}
}
