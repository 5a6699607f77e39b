/*
 * Runs one of three excavator cutscenes when the player enters this trigger, chosen by the trigger
 * type. Each cutscene takes control away from the players and raises an invisible wall. It then
 * swaps the follow camera and its audio listener for a cutscene camera, shows black bars, and
 * afterwards restores control and destroys the wall. On entry, the canyon types look up the
 * PlayerHitRocks component on each player and switch it on or off. In network games only the
 * server activates or hides the excavator, through an RPC sent to every peer. The coroutines rely
 * on the audio listeners cached in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeCameraAngle : BaseTrigger
{
	/// <summary>
	/// Selects which cutscene runs, and whether the rock-hit checks are switched on (BeforeCanyon)
	/// or off (AfterCanyon).
	/// </summary>
	public enum CanyonTriggerType
	{
	    BeforeCanyon,
	    AfterCanyon,
	    EndBoss
	}

    public CanyonTriggerType triggerType;
	
	/// <summary>
	/// Every cutscene waits this many seconds before its next step.
	/// </summary>
	public float cameraPosTime1 = 1.5f;
	/// <summary>
	/// Scales the camera pan in ExcavatorBeforeCanyonCutScene, together with cutSceneCameraSpeed.
	/// </summary>
	public float cameraPosTime2 = 3.0f;
	public float cameraPosTime3 = 0.3f;
	/// <summary>
	/// How long the before-canyon cutscene holds on the third waypoint before handing control back.
	/// </summary>
	public float cameraPosTime4 = 1.5f;
	public float CutSceneTime = 10.0f;
	/// <summary>
	/// Divides the pan duration: with the defaults, the pan lasts 3.0 / 4.0 = 0.75 seconds.
	/// </summary>
	public float cutSceneCameraSpeed = 4.0f;

	/// <summary>
	/// Applied to the follow camera on every trigger entry, whatever the type; newAngle is used
	/// only when modifyCameraAngle is set.
	/// </summary>
	public float newHeight = 8.0f;
	public float newDistance = 7.0f;
	public float newAngle = 47.0f;
	
	public SimpleFollowCamera MainCamera;
	public GameObject CutSceneCamera;
    public GameObject invisibleWallStopper;

    public Transform roadBlocksEnd;
    public Transform excavatorCup;
	
	public Transform wayPointCamera2;
	public Transform wayPointCamera3;

	public GameObject CutSceneBlackBars;
    public GameObject excavator;

    /// <summary>
    /// Filled in TriggerEntered; the second player's component is looked up only in split-screen or
    /// network games, so otherwise it stays null.
    /// </summary>
    private PlayerHitRocks playerRocksCheck_P1;
    private PlayerHitRocks playerRocksCheck_P2;

    public bool modifyCameraAngle;
    public AudioClip chainsawStart;

    public GameObject CutsceneGUITexture;
	public GameObject CutsceneOrthographicCamera;
	public AudioClip CutsceneGUISound;
    public float CutsceneGUITime = 2.0f;
	
	private AudioListener mainAudioListener;
	private AudioListener cutSceneAudioListener;
	
	
	
	/// <summary>
	/// A near-zero timeScale freezes scaled-time gameplay, while realtimeSinceStartup keeps
	/// advancing and the loop still runs every frame. With a 2.0 delay, play resumes after about
	/// two real seconds. timeScale is then set to 1, whatever it was before.
	/// </summary>
	IEnumerator PauseWaitResume( float pauseDelay )
	{
		Time.timeScale = 0.00001f;
		float pauseEndTime = Time.realtimeSinceStartup + pauseDelay;
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return null;
		}
		Time.timeScale = 1;
	}

	void Awake()
	{
		// Replaces any inspector-assigned MainCamera with the SimpleFollowCamera on the object
		// tagged MainCamera; a missing component is only logged.
		MainCamera = (SimpleFollowCamera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(SimpleFollowCamera));
		if( !MainCamera )
		{
			Debug.LogError("main camera object not found in ChangeCameraAngle");
		}
	}
	
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		
		// Sets the starting state: the follow camera and its listener are on, and the cutscene
		// camera and its listener are off, so one listener is active. The wall stays hidden until
		// a cutscene raises it.
		MainCamera.SetEnabled( true );
		mainAudioListener = (AudioListener)MainCamera.GetComponent( typeof(AudioListener) );
		mainAudioListener.enabled = true;
		
		CutSceneCamera.camera.enabled = false;
		cutSceneAudioListener = (AudioListener)CutSceneCamera.GetComponent( typeof(AudioListener) );
		cutSceneAudioListener.enabled = false;
	    invisibleWallStopper.active = false;
	}
	
	protected override void TriggerEntered()
	{
		base.TriggerEntered();

        if(triggerType == CanyonTriggerType.AfterCanyon || triggerType == CanyonTriggerType.BeforeCanyon)
        {
            // get the playerHitRocks component and set the excavator cup on it
            playerRocksCheck_P1 = (PlayerHitRocks)this.mainController.PlayerOneTransform.GetComponent(typeof(PlayerHitRocks));
            if (!playerRocksCheck_P1)
            {
                Debug.LogError("PlayerHitRocks not set right in trigger before canyon");
            }
            // A second player exists only in split-screen or network games.
            if (AManager.instance.SplitScreen || Utils.IsNetworkGame)
            {
                playerRocksCheck_P2 = (PlayerHitRocks)this.mainController.PlayerTwoTransform.GetComponent(typeof(PlayerHitRocks));
                if (!playerRocksCheck_P2)
                {
                    Debug.LogError("PlayerHitRocks not set right in trigger before canyon");
                }
            }

            // Only BeforeCanyon hands the excavator cup to the rock checks; AfterCanyon just
            // switches them off below.
            if( playerRocksCheck_P1 && triggerType == CanyonTriggerType.BeforeCanyon )
            {
                playerRocksCheck_P1.ExcavatorCup = excavatorCup;
                if (playerRocksCheck_P2)
                {
                    playerRocksCheck_P2.ExcavatorCup = excavatorCup;
                }
            }
        }

        switch (triggerType)
        {
            case CanyonTriggerType.BeforeCanyon:
                // Only the server sends the RPC, and RPCMode.All makes it run on the server too,
                // so clients change nothing locally and wait for it.
                if (Utils.IsNetworkGame)
                {
                    // In a network game only the server sends the RPC, to both devices.
                    if (Network.isServer)
                    {
                        Utils.LevelStatusSingleton.networkView.RPC("CS_SetActiveRecursivelyOnNetwork", RPCMode.All,
                                                                   excavator.GetComponent<BaseDestructable>().NetworkID, true);
                    }
                }
                else
                {
		            excavator.gameObject.SetActiveRecursively(true);
                }
                playerRocksCheck_P1.enabled = true;
                if(playerRocksCheck_P2)
                    playerRocksCheck_P2.enabled = true;
                StartCoroutine(ExcavatorBeforeCanyonCutScene());
                break;
            case CanyonTriggerType.AfterCanyon:
                playerRocksCheck_P1.enabled = false;
                if (playerRocksCheck_P2)
                    playerRocksCheck_P2.enabled = false;
                // If the excavator is no longer active, no after-canyon cutscene plays, but the
                // rock checks are still disabled and the camera settings below still apply.
                if( excavator.gameObject.active )
                    StartCoroutine(ExcavatorAfterCanyonCutScene());
                break;
            case CanyonTriggerType.EndBoss:
                if (Utils.IsNetworkGame)
                {
                    if (Network.isServer)
                    {
                        Utils.LevelStatusSingleton.networkView.RPC("CS_SetActiveRecursivelyOnNetwork", RPCMode.All,
                                                                   excavator.GetComponent<BaseDestructable>().NetworkID, true);
                    }
                }
                else
                {
                    excavator.gameObject.SetActiveRecursively(true);
                }
                StartCoroutine(ExcavatorEndBossCutScene());
                break;
        }
        
		// StartCoroutine runs the coroutine up to its first yield before returning, so the follow
		// camera is already disabled here. These values take effect once the cutscene re-enables
		// it.
		MainCamera.distance = newDistance;
		MainCamera.height = newHeight;
        
        if( modifyCameraAngle )
		    MainCamera.ChangeCameraXAngle( newAngle );
	}
	
	/// <summary>
	/// Order: freeze players, cut to the cutscene camera, wait, pan to waypoint 2, optionally show
	/// a paused overlay, cut to waypoint 3, hold, then restore. Unlike the other two cutscenes, the
	/// cutscene camera is only disabled here, not destroyed.
	/// </summary>
	IEnumerator ExcavatorBeforeCanyonCutScene()
	{
		this.mainController.StopControllingPlayers();
        Utils.PlaySoundClip(this.audio, this.chainsawStart);
	    this.invisibleWallStopper.active = true;

		MainCamera.SetEnabled( false );
        mainAudioListener.enabled = false;
		
		CutSceneCamera.camera.enabled = true;
		cutSceneAudioListener.enabled = true;

		if( CutSceneBlackBars )
		{
			CutSceneBlackBars.SetActiveRecursively( true );
		}
		
		yield return new WaitForSeconds( cameraPosTime1 );
		
        Vector3 newCameraPosition = CutSceneCamera.transform.localPosition;
		Quaternion newCameraRotation = CutSceneCamera.transform.localRotation;
		// The timer counts down at cutSceneCameraSpeed times frame time; the pan ends when it
		// reaches zero or below.
		float timer = cameraPosTime2;

		while( timer > 0 )
		{
			timer -= Time.deltaTime * cutSceneCameraSpeed;
			
			// Each frame the camera moves the fraction 1 - timer/cameraPosTime2 of the remaining
			// gap toward the waypoint. This eases out the motion. For example, with dt 0.1 the
			// timer drops from 3.0 to 2.6, so t is about 0.867 and the camera covers about 13% of
			// the gap. Lerp clamps t at zero, so the last frame lands exactly on the waypoint.
			newCameraPosition = Vector3.Lerp( wayPointCamera2.localPosition, newCameraPosition, timer/cameraPosTime2 );
			newCameraRotation = Quaternion.Lerp( wayPointCamera2.localRotation, newCameraRotation, timer/cameraPosTime2 );
			
			CutSceneCamera.transform.localRotation = newCameraRotation;
			CutSceneCamera.transform.localPosition = newCameraPosition;

			yield return null;
		}
		
		// The overlay is shown with gameplay frozen by PauseWaitResume; the orthographic camera is
		// switched off again and the texture object is destroyed afterwards.
		if( CutsceneGUITexture )
		{
			Utils.PlayClipAtPoint( CutsceneGUISound, CutSceneCamera.transform.position );
			CutsceneOrthographicCamera.gameObject.SetActiveRecursively(true);
			
			yield return StartCoroutine(PauseWaitResume( CutsceneGUITime ));

			CutsceneOrthographicCamera.gameObject.SetActiveRecursively(false);
			CutsceneGUITexture.gameObject.active = false;
			Destroy( CutsceneGUITexture.gameObject );
		}		
		yield return null;
		
		// Cuts straight to the third waypoint instead of panning.
		CutSceneCamera.transform.localRotation = wayPointCamera3.localRotation;
		CutSceneCamera.transform.localPosition = wayPointCamera3.localPosition;
		
		yield return new WaitForSeconds( cameraPosTime4 );

		if( CutSceneBlackBars )
		{
			CutSceneBlackBars.SetActiveRecursively( false );
		}

		this.mainController.ResumeControllingPlayers();
        this.MainCamera.SetEnabled(true);
        mainAudioListener.enabled = true;

        CutSceneCamera.camera.enabled = false;
        cutSceneAudioListener.enabled = false;
        // Destroying the wall frees the path that was blocked during the cutscene.
        Destroy(this.invisibleWallStopper);
		yield return null;
	}

    IEnumerator ExcavatorAfterCanyonCutScene()
    {
        this.mainController.StopControllingPlayers();
        Utils.PlaySoundClip(this.audio, this.chainsawStart);
        excavator.SendMessage("PlaySoundEngineStart", SendMessageOptions.DontRequireReceiver);
        this.invisibleWallStopper.active = true;

        MainCamera.SetEnabled(false);
        mainAudioListener.enabled = false;

        CutSceneCamera.camera.enabled = true;
        cutSceneAudioListener.enabled = true;

        if (CutSceneBlackBars)
        {
            CutSceneBlackBars.SetActiveRecursively(true);
        }

        // RockDodger is posted only if no player was hit by the excavator; in split-screen both
        // players must be unhit, otherwise only player one is checked.
        if (AManager.instance.SplitScreen)
        {
            if (!playerRocksCheck_P1.achievementWasHitByExcavator && !playerRocksCheck_P2.achievementWasHitByExcavator)
            {
                Utils.PostAchievement(Utils.Achievement.RockDodger);
            }
        }
        else if (!playerRocksCheck_P1.achievementWasHitByExcavator)
        {
            Utils.PostAchievement(Utils.Achievement.RockDodger);
        }

        // Takes the waypoint's local position but its world rotation.
        CutSceneCamera.transform.localPosition = wayPointCamera2.localPosition;
        CutSceneCamera.transform.rotation = wayPointCamera2.transform.rotation;

        yield return new WaitForSeconds(cameraPosTime1);

        // The excavator is hidden after the first wait, with the same server-only RPC rule used
        // when it was shown.
        if (Utils.IsNetworkGame)
        {
            if (Network.isServer)
            {
                Utils.LevelStatusSingleton.networkView.RPC("CS_SetActiveRecursivelyOnNetwork", RPCMode.All,
                                                           excavator.GetComponent<BaseDestructable>().NetworkID, false);
            }
        }
        else
        {
            excavator.gameObject.SetActiveRecursively(false);
        }

        if (CutSceneBlackBars)
        {
            CutSceneBlackBars.SetActiveRecursively(false);
        }

        this.mainController.ResumeControllingPlayers();
        this.MainCamera.SetEnabled(true);
        mainAudioListener.enabled = true;
        Destroy(this.invisibleWallStopper);
        // The cutscene camera object, with its listener, is destroyed rather than disabled.
        Destroy(CutSceneCamera);
        yield return null;
    }

    IEnumerator ExcavatorEndBossCutScene()
    {
        this.mainController.StopControllingPlayers();
        Utils.PlaySoundClip(this.audio, this.chainsawStart);
        this.invisibleWallStopper.active = true;

        MainCamera.SetEnabled(false);
        mainAudioListener.enabled = false;

        CutSceneCamera.camera.enabled = true;
        cutSceneAudioListener.enabled = true;

        if (CutSceneBlackBars)
        {
            CutSceneBlackBars.SetActiveRecursively(true);
        }

        yield return new WaitForSeconds(cameraPosTime1);

        // The end road blocks appear while the cutscene camera is still showing, before control
        // returns.
        if (roadBlocksEnd)
        {
            roadBlocksEnd.gameObject.SetActiveRecursively(true);
        }

        if (CutSceneBlackBars)
        {
            CutSceneBlackBars.SetActiveRecursively(false);
        }

        this.mainController.ResumeControllingPlayers();
        this.MainCamera.SetEnabled(true);
        mainAudioListener.enabled = true;
        Destroy(this.invisibleWallStopper);
        Destroy(CutSceneCamera);
        yield return null;
    }
}
