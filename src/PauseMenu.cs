/*
 * Pauses by saving the current time scale and setting it to zero, and restores the saved scale on
 * resume.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour{
	
	bool paused;
	float oldTime;
	
	void Start(){
		oldTime = 1f;
	}
	
	
	public void TogglePause(){
		paused = !paused;
		if(paused) Pause();
		else Resume();
	}
	
	public void Pause(){
		oldTime = Time.timeScale;
		Time.timeScale = 0f;
	}
	
	public void Resume(){
		Time.timeScale = oldTime;
	}
		
}
