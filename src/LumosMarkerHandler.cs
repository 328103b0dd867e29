/*
 * Measures frame rate while a marker is visible: OnMarkerFound and OnMarkerLost toggle the flag
 * that Update checks. Each half-second interval yields an fps value, min and max, and a running
 * mean across intervals.
 */
using UnityEngine;

public class LumosMarkerHandler : MonoBehaviour {
	
	private bool found;
	private float marker_time;
	private float start_time;
	
	private int marker_num;
	public string eventName = "MarkerName";

	private int fps_counter;	
	private float updateInterval = 0.5f;
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	private float fps = 9999f;
	private float fps_min = 9999f;
	private float fps_max = -9999f;
	private float fps_old = 9999f;
	private float fps_ave = 9999f;


	void Start() {
		timeleft = updateInterval;  
	}
	
	void Update() {
		if (found) {
			timeleft -= Time.deltaTime;
		    // Adds instantaneous fps scaled by timeScale, e.g. deltaTime 0.02 at scale 1 adds 50.
		    accum += Time.timeScale/Time.deltaTime;
		    frames++;
			
			// Interval ended - start new interval
			if( timeleft <= 0.0 ) {
		        // round to two fractional digits
				fps = Mathf.Round((accum/frames) * 100f)/100f;
				
				if (fps < fps_min) { fps_min = fps; }
				if (fps > fps_max) { fps_max = fps; }
				
				if (fps_counter > 0) {
					// fps_old holds the sum of earlier interval values, e.g. counter 2, old 110,
					// fps 60 gives 170/3 = 56.67.
					fps_ave = Mathf.Round(((fps + fps_old)/(fps_counter+1)) * 100f)/100f;
					fps_old = fps + fps_old;
				} else {
					fps_ave = fps;
					fps_old = fps;
				}
				fps_counter++;
				
		        timeleft = updateInterval;
		        accum = 0.0f;
		        frames = 0;
		    }
		}
	}
	
	public void OnMarkerFound() {
		
		found = true;
		// Counts marker appearances; start_time marks when this one began.
		marker_num++;
		start_time = Time.time;
	}
	
	public void OnMarkerLost() {
		found = false;
	}
	
	private void OnApplicationPause(bool pauseStatus) {
		// Reset on both pause and resume.
		marker_num = 0;
		if (pauseStatus) {
			OnMarkerLost();
		}
	}
	
	private void OnApplicationQuit() {
		OnMarkerLost();
		marker_num = 0;
	}
	
	private void SendNumber() {
	}
	
	private void SendTime() {
		
	}
	
	private void SendFrames() {
		
	}
}
