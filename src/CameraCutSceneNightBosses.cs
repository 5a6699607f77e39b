/*
 * Plays a boss intro cutscene when the trigger is entered. Start leaves the main camera and its
 * listener on, and the cutscene camera, its listener and an invisible wall off. TriggerEntered
 * brings in the first boss, times the second, stops player control and swaps to the cutscene
 * camera. CutScene then eases that camera to an end point, hands control back and destroys the
 * wall and the cutscene camera.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class CameraCutSceneNightBosses : BaseTrigger
{
	private SimpleFollowCamera MainCamera;
	public GameObject CutSceneCamera;
	public GameObject CutSceneGUI;
	
	private AudioListener mainAudioListener = null; 
	private AudioListener cutSceneAudioListener = null; 
	
	public GameObject invisibleWallStopper;
	public GameObject boss1;
	public GameObject boss_chainsaw;
	
	public Transform cameraPointMoveEnd;
	
	public AudioClip soundPop;
	
	public float CutSceneTime = 2.0f;
	public float cutSceneCameraSpeed = 0.05f;
	
	public float showSecondBossTime = 1.0f;
	
	
	/// <summary>
	/// Looks the camera up by the MainCamera tag before Start uses it.
	/// </summary>
	void Awake()
	{
		if(!MainCamera)
		{
			MainCamera = (SimpleFollowCamera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(SimpleFollowCamera));
		}
		
		if(!MainCamera)
		{
			Debug.LogError("main camera object not found in ChangeCameraAngle");
		}
	}
	
	
	
	protected override void Start()
	{ 
		base.Start();
		MainCamera.SetEnabled(true);
		mainAudioListener = (AudioListener)MainCamera.GetComponent(typeof(AudioListener));
		mainAudioListener.enabled = true;
		
		CutSceneCamera.camera.enabled = false;
		cutSceneAudioListener = (AudioListener)CutSceneCamera.GetComponent(typeof(AudioListener));
		cutSceneAudioListener.enabled = false;
		
		invisibleWallStopper.active = false;
	}
	
	/// <summary>
	/// After showSecondBossTime seconds the chainsaw boss is activated for all peers from the
	/// server, or directly offline; the pop sound plays on every peer.
	/// </summary>
	IEnumerator ShowSecondBoss()
	{
		yield return new WaitForSeconds(showSecondBossTime);
		
		if(Utils.IsNetworkGame)
		{
			if(Network.isServer)
			{
				Utils.LevelStatusSingleton.networkView.RPC("CS_SetActiveRecursivelyOnNetwork", RPCMode.All, boss_chainsaw.GetComponent<BaseDestructable>().NetworkID, true);
			}
		}
		else
		{
			boss_chainsaw.gameObject.SetActiveRecursively(true);
		}
		
		Utils.PlaySoundClip(audio, soundPop);
	}
	
	protected override void TriggerEntered() 
	{
		base.TriggerEntered();
		
		// Offline the boss is activated and sent CutSceneThreat here; in network games only the
		// server acts, through an RPC carrying the boss's NetworkID.
		if(Utils.IsNetworkGame)
		{
			if(Network.isServer)
			{
				Utils.LevelStatusSingleton.networkView.RPC("CS_SetEnemyActiveByNetworkID", RPCMode.All, boss1.GetComponent<BaseDestructable>().NetworkID, true);
			}
		}
		else
		{
			boss1.gameObject.active = true;
			boss1.GetComponent<BaseDestructable>().Activate();
			boss1.SendMessage("CutSceneThreat", SendMessageOptions.DontRequireReceiver);
		}
		
		Utils.PlaySoundClip(audio, soundPop);
		
		StartCoroutine(ShowSecondBoss());
		
		mainController.StopControllingPlayers();
		
		invisibleWallStopper.active = true;
		
		//switch cámeras
		MainCamera.SetEnabled(false);
		mainAudioListener = (AudioListener)MainCamera.GetComponent(typeof(AudioListener));
		mainAudioListener.enabled = false;
		CutSceneCamera.camera.enabled = true;
		cutSceneAudioListener = (AudioListener)CutSceneCamera.GetComponent(typeof(AudioListener));
		cutSceneAudioListener.enabled = true;
		CutSceneGUI.SetActiveRecursively(true);
		
		StartCoroutine(CutScene());
	}
	
	IEnumerator CutScene()
	{
		//mover c·mara poco a poco
		if(cameraPointMoveEnd)
		{
			// Each frame timer falls by deltaTime times cutSceneCameraSpeed, and the camera moves
			// a fraction 1 - timer/CutSceneTime of the remaining way to the end point. With
			// CutSceneTime 2, speed 0.05 and 0.02-second frames, timer falls 0.001 a frame, so the
			// first step covers 0.05% of the gap and later steps grow. Once timer reaches 0, Lerp
			// clamps the fraction and the camera lands on the end point.
			Vector3 newCameraPosition = CutSceneCamera.transform.localPosition;
			Quaternion newCameraRotation = CutSceneCamera.transform.localRotation;
			
			float timer = CutSceneTime;
			
			
			// The loop ends only when the camera is within 0.1 units (0.01 squared) of the end
			// point's local position, the one it moves to.
			while( (cameraPointMoveEnd.localPosition-CutSceneCamera.transform.localPosition).sqrMagnitude > 0.01f)
			{
				timer -= Time.deltaTime * cutSceneCameraSpeed;
				newCameraPosition = Vector3.Lerp(cameraPointMoveEnd.localPosition,newCameraPosition, timer/CutSceneTime);
				newCameraRotation = Quaternion.Lerp (cameraPointMoveEnd.localRotation, newCameraRotation, timer/CutSceneTime);
				
				CutSceneCamera.transform.localRotation = newCameraRotation;
				CutSceneCamera.transform.localPosition = newCameraPosition;
				
				yield return null;
			}
		}
		else
		{
			// Without an end point the cutscene simply holds for CutSceneTime seconds.
			yield return new WaitForSeconds(CutSceneTime);
		}
		
		
		mainController.ResumeControllingPlayers();
		
		CutSceneGUI.SetActiveRecursively(false);
		
		//switch cámeras
		MainCamera.SetEnabled(true);
		mainAudioListener = (AudioListener)MainCamera.GetComponent(typeof(AudioListener));
		mainAudioListener.enabled = true;
		// The wall and cutscene camera are destroyed rather than disabled once the cutscene ends.
		Destroy(invisibleWallStopper);
		Destroy(CutSceneCamera);
	}
}
