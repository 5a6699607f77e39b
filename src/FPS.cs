using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class FPS : MonoBehaviour
{
	public float updateInterval = 0.5f;
 
	private float accum   = 0; // FPS accumulated over the interval
	private int   frames  = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
 
	void Start()
	{
	    if( !guiText )
	    {
	        print ("FramesPerSecond needs a GUIText component!");
	        enabled = false;
	        return;
	    }
	
	    timeleft = updateInterval; 
	}
 
	void Update()
	{
	    timeleft -= Time.deltaTime;
	    // This frame's rate scaled by timeScale. At 0.02 s per frame and timeScale 1, this adds
	    // 50.
	    accum += Time.timeScale/Time.deltaTime;
	    ++frames;
	
	    // Interval ended - update GUI text and start new interval
	    if( timeleft <= 0.0 )
	    {
	        // Mean of the per-frame rates over the interval, shown with at least two digits, so
	        // 7.4 shows as 07.
	        guiText.text = ""+ (accum/frames).ToString("00");
	        timeleft = updateInterval;
	        accum = 0.0f;
	        frames = 0;
	    }
	}
}
