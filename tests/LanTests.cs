using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// LAN discovery and joining: announcements over UDP on this machine, and what a joining client's messages do to
/// the host.
/// </summary>
[Collection("Engine")]
public class LanTests
{
	public LanTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// Another device on this machine announcing a game, as MainMenu's host does: name, character, mode,
	/// difficulty, level, score or money, survival time, wave, port, version.
	/// </summary>
	static LanBroadcastService OtherHost(string announcement)
	{
		LanBroadcastService other = (LanBroadcastService)new GameObject("OtherDevice").AddComponent(typeof(LanBroadcastService));
		other.broadcastAddress = "127.255.255.255";
		other.strToSend = announcement;
		other.StartAnnounceBroadCasting();
		return other;
	}

	/// <summary>
	/// MainMenu > Multiplayer > Local WiFi > Join Game: the lobby searching for hosts.
	/// </summary>
	static void Lobby()
	{
		Play.Start("MainMenu");
		Play.Do("wait 30", "click buttonMultiPlayer", "wait 30", "click buttonLocalWiFi", "wait 30", "click buttonJoinGame", "wait 20");
	}

	/// <summary>
	/// Runs frames in real time (announcements and the lobby's time-out are real time) until look shows text.
	/// </summary>
	static string Until(string text)
	{
		string screen = "";
		for (int i = 0; i < 150 && !screen.Contains(text); i++)
		{
			Thread.Sleep(20);
			screen = Play.Do("wait 5", "look");
		}
		return screen;
	}

	[Fact]
	public void LobbyListsAHostDropsItWhenQuietAndATapTriesToConnect()
	{
		Lobby();
		LanBroadcastService other = OtherHost("Pad~6~2~1~3~4500~0~1~25000~14");
		Assert.Contains("[look] TextStats: Santa | Mercenary L3 | HARD | | $4500", Until("TextHeader: Pad"));
		other.StopBroadCasting();
		Assert.DoesNotContain("TextHeader", Until("textSearchingForServers: 搜索主机"));
		other.StartAnnounceBroadCasting();
		Until("TextHeader: Pad");
		Assert.Contains("textNetworkNotifications: Connecting...", Play.Do("click hostSlot0", "wait 20", "look"));
		Assert.Contains("textNetworkNotifications: Server connection timed out", Play.Do("wait 230", "look"));
		other.StopBroadCasting();
	}

	[Fact]
	public void AnOutdatedHostsMessageEndsAndTheLobbyAnswersAgain()
	{
		Lobby();
		LanBroadcastService other = OtherHost("Pad~6~2~1~3~4500~0~1~25000~13");
		Until("TextHeader: Pad");
		Assert.Contains("textNetworkNotifications: Server should update game", Play.Do("click hostSlot0", "wait 20", "look"));
		other.StopBroadCasting();
		Assert.DoesNotContain("textNetworkNotifications", Play.Do("wait 100", "look"));
		Assert.Contains("textNetworkNotifications: Enter Server IP address:", Play.Do("click buttonManualConnect", "wait 20", "look"));
	}

	[Fact]
	public void HostingAnnouncesTheGameThenLevelSelectLoads()
	{
		using (UdpClient ear = Ear())
		{
			Play.Start("MainMenu");
			Play.Do("wait 30", "click buttonMultiPlayer", "wait 30", "click buttonLocalWiFi", "wait 30", "click buttonNewGame", "wait 30",
				"click boundsMercenary", "wait 5", "click boundsMercenary", "wait 10", "click characterSanta", "wait 20", "click boundsHard", "wait 30");
			Assert.True(Network.isServer);
			Assert.Contains("[scene] LevelSelectMenu", Play.Screen);
			IPEndPoint from = null;
			Assert.Equal(Utils.DeviceName + "~6~2~1~1~0~0~1~25000~14", Encoding.UTF8.GetString(ear.Receive(ref from)));
		}
	}

	/// <summary>
	/// A socket hearing the announcements made on this machine.
	/// </summary>
	static UdpClient Ear()
	{
		UdpClient ear = new UdpClient();
		ear.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		ear.Client.Bind(new IPEndPoint(IPAddress.Any, LanBroadcastService.BROADCAST_PORT));
		ear.Client.ReceiveTimeout = 3000;
		return ear;
	}

	/// <summary>
	/// How many times the ear hears the announcement while the game runs that many frames.
	/// </summary>
	static int Heard(UdpClient ear, int frames, string announcement)
	{
		Play.Do("wait " + frames);
		Thread.Sleep(100);
		int heard = 0;
		IPEndPoint from = null;
		while (ear.Available > 0)
		{
			heard += Encoding.UTF8.GetString(ear.Receive(ref from)) == announcement ? 1 : 0;
		}
		return heard;
	}

	/// <summary>
	/// A campaign host waiting in LevelSelectMenu (Mercenary, John, $700) is announced more often than its
	/// listeners' shortest time-out (0.5 s, 25 frames) until the client connects.
	/// </summary>
	[Fact]
	public void CampaignHostAnnouncesFromLevelSelectUntilTheClientConnects()
	{
		EPP.SetInt("PP_Arcade", 1);
		EPP.SetInt("PP_Character", 1);
		EPP.SetInt("PP_TotalScore", 700);
		Network.InitializeServer(32, 25002, false);
		using (UdpClient ear = Ear())
		{
			Play.Start("LevelSelectMenu");
			string announcement = Utils.DeviceName + "~1~2~0~7~700~0~1~25002~14";
			Assert.Equal(2, Heard(ear, 25, announcement));
			Play.Find<LevelSelectMenu>().SendMessage("OnPlayerConnected", Network.player);
			Assert.Equal(0, Heard(ear, 50, announcement));
		}
	}

	/// <summary>
	/// The client's campaign character, sent from its MainMenu while the host is in LevelSelectMenu.
	/// </summary>
	[Fact]
	public void CampaignHostTakesTheClientsCharacterAsPlayerTwo()
	{
		Network.InitializeServer(32, 25000, false);
		Play.Start("LevelSelectMenu");
		Play.Find<LevelSelectMenu>().networkView.RPC("SendPrefsToServerCharacterCampaignRPC", RPCMode.All, 6);
		Assert.Equal(6, EPP.GetInt("PP_Character_P2", 0));
	}
}
