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
}
