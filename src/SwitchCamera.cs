using UnityEngine;
using System.Collections;

public class SwitchCamera : BaseTrigger 
{
	#region Variables
	private SimpleFollowCamera MainCamera;
 	public GameObject CutSceneCamera, CutSceneBlackBars;
	private AudioListener mainAudioListener, cutSceneAudioListener;
	public GameObject invisibleWallStopper, boss;
	public Transform cameraPointMoveEnd;
	public GameObject[] objectsToActivateList;
	public GameObject CutsceneGUITexture,CutsceneOrthographicCamera;
	public AudioClip CutsceneGUISound;
	public float CutSceneTime = 2.0f, cutSceneCameraSpeed = 4, CutsceneGUITime = 2f;

	#endregion
	#region Methods
	
	// pauses and waits a role seconds and resumes gameplay
	private IEnumerator PauseWaitResume(float pauseDelay)
	{	
		// Near-zero scale rather than zero; the wait runs on real time so it still ends while the
		// game is frozen.
		Time.timeScale = 0.00001f;
	    float pauseEndTime = Time.realtimeSinceStartup + pauseDelay;
	    while (Time.realtimeSinceStartup < pauseEndTime)
	    {
	        yield return null;
	    }
	    
	 	Time.timeScale = 1;
  	}
	#endregion

	#region Methods

	// Initialization dones in awake, because when main camera gets activated it calls the Awake function, so its initialized before hand
	void Awake ()
	{
		MainCamera = (SimpleFollowCamera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(SimpleFollowCamera));
		if(!MainCamera){Debug.LogError ("Main camera not found in SwitchCamera");}
		
	}
	protected override void Start()
	{
		base.Start();
		
		MainCamera.enabled = true;
		mainAudioListener = (AudioListener)MainCamera.GetComponent(typeof(AudioListener));
		mainAudioListener.enabled = true;
		CutSceneCamera.camera.enabled = false;
		cutSceneAudioListener = (AudioListener)CutSceneCamera.GetComponent(typeof(AudioListener));
		cutSceneAudioListener.enabled = false;
		invisibleWallStopper.active = false;
	}
	
	protected override void TriggerEntered()
	{
		base.TriggerEntered();
		StartCoroutine(CutScene());
	}
	#endregion	
	#region Coroutines
	/// <summary>
	/// Cutscene: wakes the boss, locks the players, moves a second camera, can show a paused image,
	/// turns on the listed objects, then gives control and the main camera back.
	/// </summary>
	private IEnumerator CutScene()
	{
		if(boss)
		{

			if(!boss.active)
			{
				if(Utils.IsNetworkGame)
				{
					// Online only the server sends the RPC; it goes to all, so the server also
					// wakes the boss through that call.
					if(Network.isServer)
					{
						Utils.LevelStatusSingleton.networkView.RPC("CS_SetEnemyActiveByNetworkID", RPCMode.All, boss.GetComponent<BaseDestructable>().NetworkID, true);
					}
				}
				else 
				{
					boss.active = true;
					boss.GetComponent<BaseDestructable>().Activate();
				}
				
			}

			boss.SendMessage("CutSceneThreat", SendMessageOptions.DontRequireReceiver);
		}
		// stop controlling the players, disable the current camera, enable the cut scene camera
		mainController.StopControllingPlayers();
		invisibleWallStopper.active = true;
		MainCamera.SetEnabled(false);
		mainAudioListener = (AudioListener)MainCamera.GetComponent(typeof(AudioListener));
		// Only one listener is kept on at a time by turning this one off before the cutscene one
		// is turned on.
		mainAudioListener.enabled = false;
		CutSceneCamera.camera.enabled = true;
		cutSceneAudioListener = (AudioListener)CutSceneCamera.GetComponent(typeof(AudioListener));
		cutSceneAudioListener.enabled = true;
		
		if(CutSceneBlackBars)
		{
			CutSceneBlackBars.SetActiveRecursively(true);
		}
		
		if(cameraPointMoveEnd)
		{
			Vector3 newCameraPosition = CutSceneCamera.transform.localPosition;
			Quaternion newCameraRotation = CutSceneCamera.transform.localRotation;
			float timer = CutSceneTime;
			while ( (cameraPointMoveEnd.localPosition - CutSceneCamera.transform.localPosition).sqrMagnitude > 0.01f)
			{
				// The speed factor makes the ratio fall faster than real time; with speed 4 and
				// time 2, the move ends after about 0.5 s.
				timer -= Time.deltaTime*cutSceneCameraSpeed;
				// Each frame eases from the last position toward the end point, so the movement
				// slows as it gets close; the loop ends within 0.1 units of the end point's local
				// position, the one it moves to.
				newCameraPosition = Vector3.Lerp ( cameraPointMoveEnd.localPosition, newCameraPosition, timer/CutSceneTime) ;
				newCameraRotation = Quaternion.Lerp ( cameraPointMoveEnd.localRotation, newCameraRotation, timer/CutSceneTime);
				CutSceneCamera.transform.localRotation = newCameraRotation;
				CutSceneCamera.transform.localPosition = newCameraPosition; 
				yield return null;
			}
		}
		// else wait seconds)
		else
		{
			yield return new WaitForSeconds(CutSceneTime);
		}

		if(CutsceneGUITexture)
		{
			// play sound
			Utils.PlayClipAtPoint(CutsceneGUISound, CutSceneCamera.transform.position);
			// active gui texture in a small time
			CutsceneOrthographicCamera.gameObject.active = true;
			CutsceneGUITexture.gameObject.active = true;
						
			// pause wait and resume to show the gui texture
			yield return StartCoroutine(PauseWaitResume(CutsceneGUITime));
			
			// dissappear gui texture
			CutsceneGUITexture.gameObject.active = false;
			CutsceneOrthographicCamera.gameObject.SetActiveRecursively(false);
			
			// destroy gui texture
			Destroy(CutsceneGUITexture.gameObject);
			
		}
		yield return null;

		// active other objects if needed ( usually the boss)
		int objectsToActivateListLength = objectsToActivateList.Length;
		if(objectsToActivateListLength != 0)
		{
			for(int i = 0; i < objectsToActivateListLength; ++i)
			{
				if(objectsToActivateList[i] != null)
				{
					// Networked objects that have a BaseDestructable turn on only through the
					// server's RPC; objects without one turn on at once on each machine.
					if(Utils.IsNetworkGame && objectsToActivateList[i].GetComponent<BaseDestructable>() != null)
					{
						// the server orders the activation of the object in the clients
						if(Network.isServer)
						{
							Utils.LevelStatusSingleton.networkView.RPC("CS_SetGameObjectActiveOnNetwork", RPCMode.All, objectsToActivateList[i].GetComponent<BaseDestructable>().NetworkID, true);
						}
					}
					else
					{
				    	objectsToActivateList[i].gameObject.active = true;
					}
				}
		    } 
		}
		
		mainController.ResumeControllingPlayers();
		 
		if(CutSceneBlackBars)
		{
			CutSceneBlackBars.SetActiveRecursively(false);
		}
		MainCamera.SetEnabled(true);
		mainAudioListener = (AudioListener)MainCamera.GetComponent(typeof(AudioListener));
		mainAudioListener.enabled = true;
		
		Destroy(invisibleWallStopper);
		// The wall and the cutscene camera are destroyed, so the cutscene only plays once.
		Destroy(CutSceneCamera);
	}
	#endregion
}
