/*
 * Runs a LAN lobby as an OnGUI state machine. From the main menu the user either starts a server
 * that broadcasts an announcement, or starts searching. While searching, replies arrive through
 * OnJoinedServer into a host list, and RefreshHostList drops hosts that have been silent longer
 * than serverSlotTimeout. Clicking a listed host stops broadcasting and calls Network.Connect on
 * listenPort. Start creates the list and the delegate, so it must run before either is used.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
public class UDPSearcher : MonoBehaviour {

 public LanBroadcastService lanBroadcastService;
 #region Private Fields

 /// <summary>
 /// One entry per server IP; messageReceivedTime holds the local clock at the latest reply and is
 /// used for the timeout.
 /// </summary>
 class HostInfo
 {
  public string serverIP;
  public string serverInfo;
  public System.DateTime messageReceivedTime;
 }

 enum MenuState : int
 {
  ClientSearchingForServers = 0,
  ServerWaitingForClient = 1,
  MainMenu = 2,
  ClientConnected = 3,
 }

 /// <summary>
 /// Passed to Network.InitializeServer as the connection limit.
 /// </summary>
 const int MAX_CLIENT_COUNT = 32;

 int listenPort = 25001;
 MenuState menuState = MenuState.MainMenu;
 List<HostInfo> hostInfoMessagesReceived;
 string statusMessage = string.Empty;
 LanBroadcastService.delJoinServer delegateJoinServer;

 #endregion

 public float serverSlotTimeout = .5F;
 public float intervalHostListRefresh = 0.2f;

 #region Unity Event Functions

 void OnJoinedServer(string serverIP, string message)
 {
  statusMessage = "Client received: " + message;
  bool isHostNew = true;
  // A matching IP refreshes the existing entry in place, so a server that keeps replying stays
  // listed with a fresh timestamp.
  for (int i = 0; i < hostInfoMessagesReceived.Count; i++)
  {
   if (hostInfoMessagesReceived[i].serverIP.Equals(serverIP))
   {
    isHostNew = false;
    hostInfoMessagesReceived[i].serverInfo = message;
    hostInfoMessagesReceived[i].messageReceivedTime = System.DateTime.Now;
   }
  }

  if (isHostNew)
  {
   HostInfo newHostInfo = new HostInfo();
   newHostInfo.messageReceivedTime = System.DateTime.Now;
   newHostInfo.serverIP = serverIP;
   newHostInfo.serverInfo = message;

   hostInfoMessagesReceived.Add(newHostInfo);
  }
 }

 void Start(){
  // Built once, so every search start passes the same handler.
  delegateJoinServer = new LanBroadcastService.delJoinServer(OnJoinedServer);
  hostInfoMessagesReceived = new List<HostInfo>();
 }

 IEnumerator RefreshHostList()
 {

  while (menuState == MenuState.ClientSearchingForServers)
  {
   bool bLoopedAll = false;
   // Removing from a List inside foreach invalidates the enumerator, so each removal breaks out
   // and rescans from the start. bLoopedAll ends the pass when the last element is reached without
   // a removal. For example, with [A stale, B fresh], the first scan removes A and breaks; the
   // second reaches B, the last item, and stops.
   while (!bLoopedAll && hostInfoMessagesReceived.Count > 0)
   {
    foreach (HostInfo hostMessage in hostInfoMessagesReceived)
    {
     System.DateTime timeNow = System.DateTime.Now;
     System.TimeSpan duration = timeNow - hostMessage.messageReceivedTime;
     if (duration.TotalSeconds > serverSlotTimeout)
     {
      hostInfoMessagesReceived.Remove(hostMessage);
      break;
     }
     else
     {
      // HostInfo does not override Equals, so this compares references.
      if (hostInfoMessagesReceived[hostInfoMessagesReceived.Count - 1].Equals(hostMessage))
      {
       bLoopedAll = true;
      }
     }
    }
   }

   // The outer loop rechecks menuState after each wait and ends once searching stops.
   yield return new WaitForSeconds(intervalHostListRefresh);
  }
 }

 void OnGUI(){
  GUI.Label(new Rect(10, 200, 200, 30), statusMessage);
  
  GUI.Label(new Rect(10, 290, 200, 30), lanBroadcastService.Message);
  switch (menuState)
  {
   case MenuState.MainMenu:
    if (GUI.Button(new Rect(10, 10, 100, 30), "Start Server"))
    {
     Network.InitializeServer(MAX_CLIENT_COUNT, listenPort, false);
     lanBroadcastService.strToSend = "checkthisout";
     lanBroadcastService.StartAnnounceBroadCasting();
     menuState = MenuState.ServerWaitingForClient;
    }
    if (GUI.Button(new Rect(10, 50, 100, 30), "Poll Host List"))
    {
     // Hosts from an earlier search are cleared so that only new replies are listed.
     hostInfoMessagesReceived.Clear();
     lanBroadcastService.StartSearchBroadCasting(delegateJoinServer);
     menuState = MenuState.ClientSearchingForServers;
     base.StartCoroutine(this.RefreshHostList());
    }

    break;

   case MenuState.ClientSearchingForServers:
    if (hostInfoMessagesReceived.Count > 0)
    {
     for (int i = 0; i < hostInfoMessagesReceived.Count; i++)
     {
      // One button per host, stacked 50 pixels apart.
      if (GUI.Button(new Rect(20, 100 + i * 50, 200, 50), hostInfoMessagesReceived[i].serverIP))
      {
       lanBroadcastService.StopBroadCasting();
       Network.Connect(hostInfoMessagesReceived[i].serverIP, listenPort);
       menuState = MenuState.ClientConnected;
      }
     }
    }

    if (GUI.Button(new Rect(10, 10, 130, 30), "Stop Searching"))
    {
     hostInfoMessagesReceived.Clear();
     lanBroadcastService.StopBroadCasting();
     menuState = MenuState.MainMenu;
    }
    break;

   case MenuState.ServerWaitingForClient:
    if (GUI.Button(new Rect(10, 10, 100, 30), "Disconnect"))
    {
     lanBroadcastService.StopBroadCasting();
     Network.Disconnect();
     menuState = MenuState.MainMenu;
    }
    break;

   case MenuState.ClientConnected:
    break;
  }
 }

 #endregion
}
