using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// LAN discovery: announcements over UDP on this machine.
/// </summary>
[Collection("Engine")]
public class LanTests
{
	public LanTests()
	{
		Play.Fresh();
	}

	[Fact]
	public void SearcherHearsTheAnnouncementAndItsSender()
	{
		LanBroadcastService host = (LanBroadcastService)new GameObject("Host").AddComponent(typeof(LanBroadcastService));
		LanBroadcastService client = (LanBroadcastService)new GameObject("Client").AddComponent(typeof(LanBroadcastService));
		host.broadcastAddress = "127.255.255.255";
		string heardFrom = null;
		client.StartSearchBroadCasting((ip, message) => heardFrom = ip);
		host.strToSend = "Bob~0~1";
		host.StartAnnounceBroadCasting();
		for (int i = 0; i < 50 && heardFrom == null; i++)
		{
			Engine.Step();
			Thread.Sleep(20);
		}
		Assert.Equal("Bob~0~1", client.Message);
		Assert.StartsWith("127.", heardFrom);
		host.StopBroadCasting();
		client.StopBroadCasting();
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
		using (UdpClient ear = new UdpClient())
		{
			ear.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			ear.Client.Bind(new IPEndPoint(IPAddress.Any, LanBroadcastService.BROADCAST_PORT));
			ear.Client.ReceiveTimeout = 3000;
			Play.Start("MainMenu");
			Play.Do("wait 30", "click buttonMultiPlayer", "wait 30", "click buttonLocalWiFi", "wait 30", "click buttonNewGame", "wait 30",
				"click boundsMercenary", "wait 5", "click boundsMercenary", "wait 10", "click characterSanta", "wait 20", "click boundsHard", "wait 30");
			Assert.True(Network.isServer);
			Assert.Contains("[scene] LevelSelectMenu", Play.Screen);
			IPEndPoint from = null;
			Assert.Equal(Utils.DeviceName + "~6~2~1~1~0~0~1~25000~14", Encoding.UTF8.GetString(ear.Receive(ref from)));
		}
	}
}
