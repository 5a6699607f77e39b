/*
 * Once its BaseTrigger condition is met, this trigger plays a one-shot cutscene in place of the
 * follow camera. It switches to a dedicated cutscene camera that glides toward zoomPosition while
 * the head Transform turns toward targetHeadRotation, optionally shows a GUI image with game time
 * nearly frozen, then restores player control. Afterwards it reconfigures and re-enables the main
 * camera, activates JohnGore and the clover field. Start and the cutscene toggle the two
 * AudioListeners together so one listener is active at a time, and the cutscene ends by destroying
 * the wall and cutscene camera.
 */
using UnityEngine;
using Rcon;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class CameraCutSceneMiniGore : BaseTrigger {
    public GameObject JohnGore;
    public CloverField BH_CloverField;
    public UIClovers uiClovers;
    public AudioClip horrorSound;

    /// <summary>
    /// Seconds from head rotation start to the GUI step; with defaults the GUI appears 1.5 + 2.8 =
    /// 4.3 seconds after the cutscene begins.
    /// </summary>
    public float CutSceneTime = 2.8f;
    public GameObject CutSceneBlackBars;

    private SimpleFollowCamera MainCamera;
    public GameObject CutSceneCamera;
    public GameObject invisibleWallStopper;
    public Transform JohnGoreHead;

    public float HeadRotateTime = 1.5f;
    public float HeadRotateStartTime = 1.5f;
    public GameObject CutsceneGUITexture;
    public GameObject CutsceneOrthographicCamera;
    public AudioClip CutsceneGUISound;

    public Vector3 zoomPosition = new Vector3(6.647269f, 1.993986f,326.2098f);
    /// <summary>
    /// ZoomCamera compares squared distances, so 0.5 becomes 0.25.
    /// </summary>
    public float zoomPositionThreshold = 0.5f;
    public float smoothLag = 0.2f;
    public float maxSpeed = 10.0f;
    /// <summary>
    /// Per-axis SmoothDamp state that must persist across frames of ZoomCamera.
    /// </summary>
    private Vector3 velocity = Vector3.zero;

    public float rotationDamping = 0.5f;
    public Quaternion targetHeadRotation = Quaternion.identity;

    public float newHeight = 8f;
    public float newDistance = 7f;
    public float newAngle = 47;
    public float CutsceneGUITime = 2f;

    private Quaternion initialHeadRotation;

    private AudioListener mainAudioListener;
    private AudioListener cutSceneAudioListener;

    /// <summary>
    /// Awake runs before Start, so MainCamera is available when Start configures the listeners.
    /// </summary>
    private void Awake() {
        MainCamera = (SimpleFollowCamera) GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(SimpleFollowCamera));
        if (!MainCamera) {
            Debug.LogError("main camera object not found in cameraCutSceneMinigore");
        }
    }

    override protected void Start() {
        base.Start();
        MainCamera.SetEnabled(true);

        mainAudioListener = (AudioListener)MainCamera.GetComponent(typeof(AudioListener));
        mainAudioListener.enabled = true;

        CutSceneCamera.camera.enabled = false;
        cutSceneAudioListener = (AudioListener)CutSceneCamera.GetComponent(typeof(AudioListener));
        cutSceneAudioListener.enabled = false;

        invisibleWallStopper.active = false;
    }

    override protected void TriggerEntered() {
        base.TriggerEntered();
        StartCoroutine(MiniGoreCutScene());
    }

    /// <summary>
    /// Scale stays just above zero; realtimeSinceStartup measures the pause since scaled waits
    /// would barely advance; e.g. pauseDelay 2 resumes after 2 real seconds, always resetting the
    /// scale to 1.
    /// </summary>
    IEnumerator PauseWaitResume(float pauseDelay) {
        Time.timeScale = 0.00001f;
        float pauseEndTime = Time.realtimeSinceStartup + pauseDelay;
        while(Time.realtimeSinceStartup < pauseEndTime){
            yield return null;
        } 
        Time.timeScale = 1f; 
    }

    IEnumerator MiniGoreCutScene() {
        Utils.PlaySoundClip(audio, horrorSound);
        mainController.StopControllingPlayers();

        // ZoomCamera runs in parallel with the rest of this sequence.
        StartCoroutine(ZoomCamera());

        invisibleWallStopper.active = true;
        MainCamera.SetEnabled(false);
        mainAudioListener.enabled = false;
        CutSceneCamera.camera.enabled = true;
        cutSceneAudioListener.enabled = true;
        if (CutSceneBlackBars) {
            CutSceneBlackBars.SetActiveRecursively(true);
        }

        // Saved so the head can be put back after the cutscene.
        initialHeadRotation = JohnGoreHead.rotation;
        yield return new WaitForSeconds(HeadRotateStartTime);
        StartCoroutine(RotateHead());
        yield return new WaitForSeconds(CutSceneTime);

        if(CutsceneGUITexture) {
            Utils.PlayClipAtPoint(CutsceneGUISound, CutSceneCamera.transform.position);
            CutsceneOrthographicCamera.gameObject.active = true;
            CutsceneGUITexture.gameObject.active = true;
            // Yielding the started coroutine waits for the full pause before the GUI is hidden.
            yield return StartCoroutine(PauseWaitResume(CutsceneGUITime));
            CutsceneOrthographicCamera.gameObject.SetActiveRecursively(false);
            CutsceneGUITexture.gameObject.active = false;
            Destroy(CutsceneGUITexture.gameObject);
        }
        yield return null;

        // Music plays unless the stored preference, defaulting to 1, is off.
        if (EPP.GetInt("PP_MusicOn", 1) == 1) {
            MainCamera.StartMusic();
        }

        mainController.ResumeControllingPlayers();
        JohnGoreHead.rotation = initialHeadRotation;

        if (CutSceneBlackBars) {
            CutSceneBlackBars.SetActiveRecursively(false);
        }
        // New framing values are applied before the camera is re-enabled, so it resumes with them.
        MainCamera.sideConstrained = true;
        MainCamera.distance = newDistance;
        MainCamera.height = newHeight;
        MainCamera.ChangeCameraXAngle(newAngle);
        
        MainCamera.SetEnabled(true);
        mainAudioListener.enabled = true;
        

        // In network games only the server sends the activation RPC to all peers; offline games
        // activate the object directly.
        if (Utils.IsNetworkGame) {
            if (Network.isServer) {
                Utils.LevelStatusSingleton.networkView.RPC("CS_SetGameObjectActiveOnNetwork", RPCMode.All, JohnGore.GetComponent<BaseDestructable>().NetworkID, true);
            } 
        } else {
            JohnGore.active = true;
        }

        BH_CloverField.enabled = true;
        uiClovers.ShowMinigoreHead();

        Destroy (invisibleWallStopper);
        Destroy (CutSceneCamera);

        yield return null;
    }

    IEnumerator ZoomCamera(){
        Vector3 newCameraPosition = CutSceneCamera.transform.position;
         // Loops on the transform's real position, moving each axis with SmoothDamp capped at
         // maxSpeed.
         while((CutSceneCamera.transform.position - zoomPosition).sqrMagnitude > (zoomPositionThreshold * zoomPositionThreshold)) {
             newCameraPosition.x = Mathf.SmoothDamp(newCameraPosition.x, zoomPosition.x, ref velocity.x, smoothLag, maxSpeed);
             newCameraPosition.y = Mathf.SmoothDamp(newCameraPosition.y, zoomPosition.y, ref velocity.y, smoothLag, maxSpeed);
             newCameraPosition.z = Mathf.SmoothDamp(newCameraPosition.z, zoomPosition.z, ref velocity.z, smoothLag, maxSpeed);

             CutSceneCamera.transform.position = newCameraPosition;
             yield return null;
         }
    }

    /// <summary>
    /// Each frame slerps from the current rotation by deltaTime*rotationDamping, an easing that
    /// slows near the target; at 60 fps with damping 0.5, 90 frames over 1.5 seconds cover about
    /// 53% of the angle.
    /// </summary>
    IEnumerator RotateHead() {

        float timer = HeadRotateTime;
        while (timer > 0.0f) {
            timer -= Time.deltaTime;
            JohnGoreHead.rotation = Quaternion.Slerp(JohnGoreHead.rotation, targetHeadRotation, Time.deltaTime * rotationDamping);
            yield return null;
        }
    }

}
