using UnityEngine;
using Rcon;

public class Timer : MonoBehaviour
{
	private float		startTime;
	private float		FadeStartTime;
	private float		FadeTime;
	private float		playTime;

	public	float		FadeSpeed;
	public	Color		TimerColor = new Color (1, 1, 1, 0);

	private bool		go;
	private bool		fadeIn;
	private bool		fadeOut;

    void Awake()
    {
        Debug.Log("This timer never sleeps");
    }
	// Use this for initialization - EXC BOSS
	void Start () {
		if( !guiText ) {
			Debug.Log  ("This timer requires a GUIText component");
			enabled = false;
			return;		
		}

		// Adds a saved time offset so the clock continues from earlier play instead of restarting
		// at zero.
		startTime = EPP.GetFloat("PP_TimeLevel", 0f);

		if (FadeSpeed == 0) {
			FadeSpeed = 1;
		}
		
		this.guiText.material.color = TimerColor;
		if (!go) StartTimer();

	} // Start()
	
	// Update is called once per frame
	void Update () {

		// playTime is in seconds, displayed as minutes:seconds
		if (go) 
		{
			// The time played in the level plus the saved time. 125 seconds shows as 02:05.
			playTime = Time.timeSinceLevelLoad + startTime;
			this.guiText.text = string.Format( "{0:00}:{1:00}", (int)playTime / 60, (int)playTime % 60 );
		}
		
		if (fadeIn) {
			FadeIn ();
		} // if fade in
		
		if (fadeOut) {
			FadeOut();
		} // if fade opposite way
	} // Update()
	
	public void StartTimer() {
		go = true;
		FadeStartTime = Time.time;
		fadeIn = true;
	} // StartTimer()

	public void StopTimer() { 
		go = false;
		fadeOut = true;
		// CRYSTAL:
		CrystalUnityBasic.singleton.PostChallengeResultForLastChallenge( playTime );
	} // StopTimer()
	
	public void Fade() {
		// determine the time we start fading at if not already fading
		if (!fadeIn && !fadeOut) {
			FadeStartTime = Time.time;
			if (TimerColor.a == 1.0f) { // fully visible
				Debug.Log(TimerColor.a);
				fadeOut = true;
			} // if fade out
			else {
			this.guiText.enabled = true;
			fadeIn = true;
			} // else fade in
		} // if fading is not happening
		// handle if we catch the fade in in the middle
		else {
			// pretend we started fade in a time where the transparency matches
			FadeStartTime = (Time.time - (1 - FadeTime) / FadeSpeed);
			// reverse the direction of the fade
			fadeIn = !fadeIn;
			fadeOut = !fadeOut;
		} // switch direction mid fade
	} // Fade()
	
	
	private void FadeIn(){
		// set the fade time
		FadeTime = (Time.time - FadeStartTime) * FadeSpeed;
		// set the transparency of the material color
		TimerColor.a = Mathf.SmoothStep(0, 1, FadeTime);
		this.guiText.material.color = TimerColor;
		// if fully opaque, stop fading
		if (TimerColor.a == 1.0f) {
			fadeIn = false;
		} // if completely opaque
	} // FadeIn()
	
	
	private void FadeOut(){ 
		// set the fade time
		FadeTime = (Time.time - FadeStartTime) * FadeSpeed;
		// set the transparency of the material color
		TimerColor.a = Mathf.SmoothStep(1, 0, FadeTime);
		this.guiText.material.color = TimerColor;
		// if fully transparent, stop fading
		if (TimerColor.a == 0) {
			fadeOut = false;
		} // if completely transparent
	} // FadeOut()
} // class
