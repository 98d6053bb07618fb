/*
 * Plays one looping menu track through a single instance, and later copies destroy themselves in
 * Awake. The track is looked up one frame after start, and FadeOut fades it to silence and then
 * destroys the player.
 */
using UnityEngine;
using System.Collections;

public class MenuMusic : MonoBehaviour {
	
	public string menuMusicID = "music_mainmenu";
	
	private ManagedClip menuMusic;
	private AudioSource menuMusicSource;
	
	public static MenuMusic instance;
	
	void Awake(){
		if(!instance){
			Init();
		}else{
			Destroy(gameObject);
		}
	}
	
	void Init(){
		instance = this;
		
		StartCoroutine("WaitAndPlay");
	}
	
	IEnumerator WaitAndPlay(){
		yield return null;
		
		menuMusic = ManagedAudio.GetClip(menuMusicID);
		menuMusicSource = menuMusic.PlayLooping(gameObject, true);
		
		Play();
	}
	
	void Play(){
		if(menuMusic == null){
			menuMusic = ManagedAudio.GetClip(menuMusicID);
		}
	}
	
	public static Coroutine FadeOut(float fadeTime){
		if(!instance){
			return null;   
		}
		return instance.StartCoroutine("FadeOutImpl", fadeTime);
	}
	
	IEnumerator FadeOutImpl(float fadeTime){
		yield return menuMusic.channel.FadeSingleSource(menuMusic, menuMusicSource, 0, fadeTime);
		// Once the object is destroyed, instance tests false, so a new MenuMusic can take over.
		Destroy(gameObject);
	}
}
