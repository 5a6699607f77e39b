using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Finds LAN games over UDP broadcast: a host announces strToSend four times a second, and a
/// searching device hears each announcement and hands it, with the sender's address, to its
/// delegate from Update, on the main thread.
/// </summary>
public class LanBroadcastService : MonoBehaviour
{
	public delegate void delJoinServer(string serverIP, string message);

	/// <summary>
	/// The port announcements are sent to and heard on.
	/// </summary>
	public const int BROADCAST_PORT = 22043;
	/// <summary>
	/// Below the shortest time a listener keeps a host it no longer hears (UDPSearcher's 0.5 s).
	/// </summary>
	private const float ANNOUNCE_INTERVAL = 0.25f;

	/// <summary>
	/// Where announcements go: the LAN broadcast address unless the start sets another.
	/// </summary>
	public string broadcastAddress = "255.255.255.255";

	public string strToSend = string.Empty;

	private string message = string.Empty;
	public string Message
	{
		get { return message; }
	}

	private UdpClient announceClient;
	private UdpClient searchClient;
	private float nextAnnounceTime;
	private delJoinServer joinServer;

	public void StartAnnounceBroadCasting()
	{
		if(announceClient == null)
		{
			announceClient = new UdpClient();
			announceClient.EnableBroadcast = true;
		}
		nextAnnounceTime = 0;
	}

	public void StartSearchBroadCasting(delJoinServer aJoinServer)
	{
		if(searchClient == null)
		{
			searchClient = new UdpClient();
			searchClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			searchClient.Client.Bind(new IPEndPoint(IPAddress.Any, BROADCAST_PORT));
		}
		joinServer = aJoinServer;
	}

	public void StopBroadCasting()
	{
		if(announceClient != null)
		{
			announceClient.Close();
			announceClient = null;
		}
		if(searchClient != null)
		{
			searchClient.Close();
			searchClient = null;
		}
	}

	void Update()
	{
		if(announceClient != null && Time.realtimeSinceStartup >= nextAnnounceTime)
		{
			byte[] data = Encoding.UTF8.GetBytes(strToSend);
			announceClient.Send(data, data.Length, broadcastAddress, BROADCAST_PORT);
			nextAnnounceTime = Time.realtimeSinceStartup + ANNOUNCE_INTERVAL;
		}
		// The delegate may stop the search, so the client is checked again for each message.
		while(searchClient != null && searchClient.Available > 0)
		{
			IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
			message = Encoding.UTF8.GetString(searchClient.Receive(ref sender));
			joinServer(sender.Address.ToString(), message);
		}
	}

	void OnDestroy()
	{
		StopBroadCasting();
	}
}
