/*
 * Checks the debug tools added to a scene: the frame-rate readout and touch-area overlays in
 * GamePlay, and the buttons that start a UDP server or listen for an announced host. Each test
 * replaces Engine.SceneBuilder so that the tools are built into the scene, starts that scene, then
 * drives it with Play.Do commands or GUI clicks. It then asserts on the returned screen text or on
 * component state.
 */
using System.Threading;
using UnityEngine;
using Rcon;
using Xunit;

/// <summary>
/// The debug tools added to a scene (host DebugScenes.cs): each shows or does what its code says.
/// </summary>
[Collection("Engine")]
public class DebugToolTests
{
	public DebugToolTests()
	{
		Play.Fresh();
	}

	/// <summary>
	/// A left click at a point of the GUI (y down from the top of the 480x320 screen).
	/// </summary>
	static void ClickGui(int x, int y)
	{
		// GUI y counts down from the top, but the mouse command counts up from the bottom, so
		// ClickGui(60, 25) sends "mouse 60 295"; press and release are each followed by one frame.
		Play.Do("mouse " + x + " " + (320 - y), "mousedown", "wait 1", "mouseup", "wait 1");
	}

	[Fact]
	public void FrameRateAndTouchAreasShowInTheGame()
	{
		EPP.SetInt("PP_Lives", 9);
		// Every scene is still built normally, and only GamePlay gets the debug tools on top.
		Engine.SceneBuilder = name =>
		{
			Scenes.Build(name);
			if (name == "GamePlay")
			{
				Scenes.BuildDebugTools();
			}
		};
		Play.Start("GamePlay");
		string screen = Play.Do("wait 60", "look");
		MainController m = Play.Find<MainController>();
		Assert.Contains("[look] FPS: 50", screen);
		// Each overlay's pixelInset must equal the bounds MainController reports, so the drawn
		// area matches the touch region.
		Assert.Equal(m.DebugReviveButtonBounds, GameObject.Find("DebugButtonAreaReviveButton").guiTexture.pixelInset);
		Assert.Equal(m.DebugAttackStickBounds, GameObject.Find("DebugButtonAreaAttackStick").guiTexture.pixelInset);
		Assert.Equal(m.DebugPauseButtonBounds, GameObject.Find("DebugButtonAreaPauseMenu").guiTexture.pixelInset);
	}

	[Fact]
	public void UdpSearcherButtonsStartAServerAndFindAnAnnouncedHost()
	{
		Engine.SceneBuilder = name => Scenes.BuildDebugTools();
		Play.Start("DebugTools");
		LanBroadcastService lan = (LanBroadcastService)GameObject.Find("LanBroadcastService").GetComponent(typeof(LanBroadcastService));
		LanBroadcastService other = (LanBroadcastService)new GameObject("OtherDevice").AddComponent(typeof(LanBroadcastService));
		other.broadcastAddress = Scenes.BroadcastAddress;
		string heard = null;
		other.StartSearchBroadCasting((ip, message) => heard = message);
		ClickGui(60, 25);
		Assert.True(Network.isServer);
		// Polls up to 50 frames with a 20 ms sleep each, giving the broadcast about a second of
		// real time to arrive.
		for (int i = 0; i < 50 && heard == null; i++)
		{
			Engine.Step();
			Thread.Sleep(20);
		}
		Assert.Equal("checkthisout", heard);
		// A second click on the same button turns the server off again.
		ClickGui(60, 25);
		Assert.False(Network.isServer);

		other.StopBroadCasting();
		other.strToSend = "Bob~0~1";
		// The listening button is clicked before the other device announces; lan.Message stays ""
		// until an announcement is heard.
		ClickGui(60, 65);
		other.StartAnnounceBroadCasting();
		for (int i = 0; i < 50 && lan.Message == ""; i++)
		{
			Engine.Step();
			Thread.Sleep(20);
		}
		Assert.Equal("Bob~0~1", lan.Message);
		other.StopBroadCasting();
		lan.StopBroadCasting();
	}
}
