// Stand-in for the Unity engine: legacy networking, for a single device. This device can be a server that no one joins;
// connecting to another fails as it does when nothing answers. Nothing is sent over the network.
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace UnityEngine
{
	/// <summary>
	/// The connection state of this device. Its messages (OnServerInitialized, OnFailedToConnect,
	/// OnDisconnectedFromServer) go to every live MonoBehaviour, as in Unity.
	/// </summary>
	public static class Network
	{
		static int port;

		public static NetworkPeerType peerType { get; private set; }

		public static bool isServer
		{
			get { return peerType == NetworkPeerType.Server; }
		}

		public static bool isClient
		{
			get { return peerType == NetworkPeerType.Client; }
		}

		public static int maxConnections { get; set; }

		/// <summary>
		/// No other device ever connects.
		/// </summary>
		public static NetworkPlayer[] connections
		{
			get { return new NetworkPlayer[0]; }
		}

		/// <summary>
		/// This device: its first IPv4 address that is not the loopback one (127.0.0.1 if there is none), and the port it
		/// serves on.
		/// </summary>
		public static NetworkPlayer player
		{
			get
			{
				foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
				{
					foreach (UnicastIPAddressInformation a in n.GetIPProperties().UnicastAddresses)
					{
						if (a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address))
						{
							return new NetworkPlayer(a.Address.ToString(), port);
						}
					}
				}
				return new NetworkPlayer("127.0.0.1", port);
			}
		}

		public static void InitializeSecurity()
		{
		}

		/// <summary>
		/// Makes this device a server listening on listenPort (no one will join).
		/// </summary>
		public static void InitializeServer(int connections, int listenPort, bool useNat)
		{
			peerType = NetworkPeerType.Server;
			port = listenPort;
			SendToAll("OnServerInitialized", null);
		}

		/// <summary>
		/// No other device answers here, so the attempt fails at once.
		/// </summary>
		public static void Connect(string IP, int remotePort)
		{
			SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
		}

		public static void Disconnect(int timeout = 200)
		{
			if (peerType != NetworkPeerType.Disconnected)
			{
				peerType = NetworkPeerType.Disconnected;
				port = 0;
				SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			}
		}

		/// <summary>
		/// Object.Instantiate, then OnNetworkInstantiate to the new object (no peer gets a copy).
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			Object o = Object.Instantiate(prefab, position, rotation);
			GameObject go = o is Component ? ((Component)o).gameObject : (GameObject)o;
			go.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo(), SendMessageOptions.DontRequireReceiver);
			return o;
		}

		public static void DestroyPlayerObjects(NetworkPlayer playerToDestroy)
		{
		}

		public static void RemoveRPCs(NetworkPlayer playerToRemove)
		{
		}

		public static void SetSendingEnabled(int group, bool enabled)
		{
		}

		static void SendToAll(string message, object value)
		{
			foreach (GameObject go in new List<GameObject>(GameObject.All))
			{
				if (go.IsLive)
				{
					if (value == null)
					{
						go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
					}
					else
					{
						go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}

	/// <summary>
	/// A device in the game.
	/// </summary>
	public struct NetworkPlayer
	{
		internal NetworkPlayer(string ipAddress, int port)
		{
			this.ipAddress = ipAddress;
			this.port = port;
		}

		public string ipAddress { get; }

		public int port { get; }
	}

	/// <summary>
	/// Sent with an RPC or a state update; timestamp is when it was sent.
	/// </summary>
	public struct NetworkMessageInfo
	{
		public double timestamp;
	}

	public enum NetworkPeerType
	{
		Disconnected,
		Server,
		Client
	}

	public enum NetworkDisconnection
	{
		LostConnection,
		Disconnected
	}

	public enum NetworkConnectionError
	{
		ConnectionFailed
	}
}
