/*
 * Drives the in-game HUD: health and rage bars, score digits, the low-health blood overlay and
 * heartbeat, wave popups, notifications, achievement banners, and the switch to an end scene on
 * death or quit. Start hides most icons and keeps the component disabled until level setup and the
 * translator are ready. It then finds the player, text generator and wave manager and subscribes
 * to them. Update reads the player's stats each frame. Timed effects run as coroutines started by
 * name, so they can be stopped or restarted.
 */
using UnityEngine;
using System.Collections;

public class HUD : MonoBehaviour{
	public HUDIcon portrait;
	public HUDIcon nameTag;
	public HUDIcon healthBar;
	public HUDIcon rageBar;
	public HUDIcon rageHighlightBar;
	public HUDIcon bloodOverlay;
	public HUDIcon scoreText;
	
	public float wavePopupDuration = 3f;
	public float preWavePopupDuration = 1f;
	
	public HUDIcon waveBG;
	public HUDIcon waveText;
	public HUDIcon readyText;
	public HUDIcon notify;
	public HUDIcon flames;
	public float flameRate = 0.1f;
	
	public string heartBeatSound = "heartbeat";
	public string waveStartSound = "popupgeneric";
	
	public HUDIcon achievementBG;
	public HUDIcon achievementIcon;
	public HUDIcon achievementTitle;
	public HUDIcon achievementName;
	
	public HUDIcon[] scoreDigits;
	
	CharacterStats playerStats;
	GameObject player;
	CharacterInformation playerInfo;
	WaveManager waves;
	Translator translator;
	TextGenerator textGenerator;
	ManagedClip heartClip;
	AudioSource beat;
	float lastRage;
	HelpScreen helpScreen;
	/// <summary>
	/// Achievements wait here and are shown one at a time by AchieveImpl.
	/// </summary>
	private System.Collections.Generic.Queue<Achievement> achievements = new System.Collections.Generic.Queue<Achievement>();
	
	public float dangerThreshold = 0.2f;
		
	/// <summary>
	/// Bundles text and duration into one value, because a coroutine started by name takes a single
	/// argument.
	/// </summary>
	struct Notification{
		public Notification(Texture2D t, float d){
			text = t;
			duration = d;
		}
		
		public Texture2D text;
		public float duration;
	};

	IEnumerator Start(){
		Languages.GetTranslator("localization");
		// Update reads playerStats and textGenerator, which are only assigned further down, so the
		// component stays disabled until then.
		enabled = false;
		
		portrait.alpha = 0f;
		nameTag.alpha = 0f;
		rageBar.alpha = 0f;
		bloodOverlay.alpha = 0f;
		
		waveBG.alpha = 0f;
		waveText.alpha = 0f;
		
		achievementBG.alpha = 0f;
		achievementIcon.alpha = 0f;
		achievementTitle.alpha = 0f;
		achievementName.alpha = 0f;
		
		heartClip = ManagedAudio.GetClip(heartBeatSound);
				
		yield return LevelInitialization.WaitUntilReady();
		
		portrait.alpha = 1f;
		nameTag.alpha = 1f;
		rageBar.alpha = 1f;
		
		player = GameObject.FindWithTag("Player");
		playerInfo = player.GetComponent<CharacterInformation>();
		playerStats = player.GetComponent<CharacterStats>();
		playerStats.SubscribeToDeathMessages(gameObject);
		
		portrait.texture = playerInfo.portrait;
		
		translator = Languages.GetTranslator("localization");
		yield return Languages.WaitForTranslator();
		
		enabled = true;
		textGenerator = GameObject.FindWithTag("TextGenerator").GetComponent<TextGenerator>();
		textGenerator.SetFont(translator.font);
		scoreText.texture = textGenerator.GetText(translator.Translate("score"));
		nameTag.texture = playerInfo.nameTag;		
		waves = GameObject.FindWithTag("WaveManager").GetComponent<WaveManager>();
		waves.SubscribeToWaveUpdates(gameObject);
		StartCoroutine("AchieveImpl");
	}
	
	/// <summary>
	/// Builds the translated wave label from the wave number and total, then shows it through
	/// FadeWave.
	/// </summary>
	void OnWaveStarted(WaveManager.WaveInformation wave){
		string text =  translator.TranslateReplace("wave", new string[]{ wave.number.ToString(), wave.total.ToString() });
		waveText.texture = textGenerator.GetText(text, 75,
			new Vector2(4,-5), new Vector2(0,-5), new Vector2(4,0)
		);
		StartCoroutine("FadeWave");
	}
	
	void OnWaveCompleted(WaveManager.WaveInformation wave){
		
	}
	
	public void QuitGame(){
		// showingEndGame stops a second scene load when death and quit both happen.
		if(showingEndGame) return;
		QuitGameImpl();
	}
	
	void QuitGameImpl(){
		// Quitting freezes time. Death instead slows time to 0.18, so the end plays out in slow
		// motion during the 3.5-second fade.
		Time.timeScale = 0f;
		LoseGameAndGo(false);
	}
	
	void OnCharacterDied(CharacterStats stats){
		ShowDeath();
	}
	
	void ShowDeath(){
		if(showingEndGame) return;
		Time.timeScale = 0.18f;
		LoseGameAndGo(true);
	}
	
	bool showingEndGame;

	void LoseGameAndGo(bool slow){
		showingEndGame = true;
		GameSession.Save();
		// Achievement progress is reset only outside challenge mode.
		if(GameSession.activeChallenge == null){
			Achievements ach = GameObject.FindWithTag("Achievements").GetComponent<Achievements>();
			ach.Reset();
		}
		Fader.color = new Color(0,0,0,0);
		Music.Destroy();
		
		if(slow){
			if(GameSession.activeChallenge != null){
				SceneLoader.FadeAndLoadSceneNoGUI("_Menu_EndChallenge", 3.5f);
			}
			else{
				SceneLoader.FadeAndLoadSceneNoGUI("_Menu_EndMatch", 3.5f);
			}
		}
		else {
			if(GameSession.activeChallenge != null){
				SceneLoader.FadeAndLoadSceneNoGUI("_Menu_EndChallenge");
			}
			else{
				SceneLoader.FadeAndLoadSceneNoGUI("_Menu_EndMatch");
			}
		}
	}
	
	IEnumerator FadeWave() {
		// The wave manager stays suspended for the whole popup: preWavePopupDuration + 0.2 +
		// wavePopupDuration + 0.2 seconds, which is 4.4 with the defaults.
		waves.suspend = true;
		yield return new WaitForSeconds(preWavePopupDuration);
		waveBG.FadeAlphaTo(0.8f, 0.3f);
		yield return new WaitForSeconds(0.2f);
		ManagedAudio.GetClip(waveStartSound).PlayOnce();
		waveText.FadeAlphaTo(1, 0.3f);
		yield return new WaitForSeconds(wavePopupDuration);
		waveText.FadeAlphaTo(0, 0.3f);
		yield return new WaitForSeconds(0.2f);
		waveBG.FadeAlphaTo(0, 0.3f);
		waves.suspend = false;
	}
	
	
	public void Notify(string id){
		Notify(id, 3f);
	}
	
	public void Notify(string id, float duration){
		Texture2D text = textGenerator.GetText(translator.Translate(id), 20,
			new Vector2(2,-2), new Vector2(0,-2), new Vector2(-2,-2),
			new Vector2(2,0), new Vector2(-2,0),
			new Vector2(2,2), new Vector2(0,2), new Vector2(-2,2)
		);
		// Stopping first means a new notification replaces the one on screen instead of fading
		// alongside it.
		StopCoroutine("NotifyImpl");
		StartCoroutine("NotifyImpl", new Notification(text, duration));
	}
	
	IEnumerator NotifyImpl(Notification notification){
		notify.texture = notification.text;
		Timer timer = new Timer(0.3f);
		while(timer){
			notify.alpha = Mathf.Lerp(0f, 1f, timer.progress);
			yield return null;
		}
		yield return new WaitForSeconds(notification.duration);
		timer = new Timer(0.3f);
		while(timer){
			notify.alpha = Mathf.Lerp(1f, 0f, timer.progress);
			yield return null;
		}
		notify.alpha = 0f;
	}
	
	IEnumerator HandleBurning(){
		while(true){
			Rect r = Master2D.Rectangle("FLAMES");
			// The flames rectangle scales with rage, and its top moves down so it grows from the
			// bottom edge. At rage 0.5, a rect 100 high becomes 50 high and shifts down by 50.
			r.width = r.width * playerStats.ragePercentage;
			r.y = r.y + (1 - playerStats.ragePercentage)*r.height;
			r.height = r.height * playerStats.ragePercentage;
			// Alpha starts at -0.1, so the flames stay invisible until rage passes about 0.09. At
			// rage 0.5 alpha is 0.45.
			flames.alpha = Mathf.Lerp(-0.1f, 1f, playerStats.ragePercentage);
			flames.rect = r;
			yield return null;
		}
	}
	IEnumerator HandleFlameFrames(){
		while(true){
			flames.NextFrame();
			yield return new WaitForSeconds(flameRate);
		}
	}
	
	public void Achieve(Achievement a){
		achievements.Enqueue(a);
	}
	
	IEnumerator AchieveImpl(){
		while(true){
			if(achievements.Count > 0){
				Achievement a = achievements.Dequeue();
				// Waiting on the nested coroutine keeps achievement banners from overlapping.
				yield return StartCoroutine("ShowAchievement", a);
			}
			yield return null;
		}
	}
	
	IEnumerator ShowAchievement(Achievement a){
		achievementTitle.texture = textGenerator.GetText(translator.Translate("achieveTitle"), 35,
			new Vector2(2,-2), new Vector2(0,-2), new Vector2(2,0)
		);
		
		achievementName.texture = textGenerator.GetText(a.screenName, 35, Color.yellow,
			new Vector2(2,-2), new Vector2(0,-2), new Vector2(2,0)
		);
		
		achievementBG.FadeAlphaTo(1, 0.4f);
		achievementIcon.FadeAlphaTo(1, 0.4f);
		achievementTitle.FadeAlphaTo(1, 0.4f);
		// Only the name's fade is waited on; the other three fade over the same 0.4 seconds.
		yield return achievementName.FadeAlphaTo(1, 0.4f);
		yield return new WaitForSeconds(2f);
		achievementBG.FadeAlphaTo(0, 0.4f);
		achievementIcon.FadeAlphaTo(0, 0.4f);
		achievementTitle.FadeAlphaTo(0, 0.4f);
		yield return achievementName.FadeAlphaTo(0, 0.4f);
	}
	
	void HandleRageBar(){
		// This triggers on the crossing of 0.5 by comparing with last frame's rage, so the notice
		// and coroutines start once per crossing and not every frame.
		if(playerStats.ragePercentage >= 0.5f && lastRage < 0.5f){
			Notify("specialReady");
			StartCoroutine("HandleBurning");
			StartCoroutine("HandleFlameFrames");
		}
		else if(playerStats.ragePercentage < 0.5f && lastRage >= 0.5f){
			flames.alpha = 0f;
			StopCoroutine("HandleBurning");
			StopCoroutine("HandleFlameFrames");
		}
		
		// Full rage starts the highlight blink. Blinkify ends by itself once rage falls below 1.
		if(playerStats.ragePercentage >= 1f && lastRage < 1f){
			Notify("special2Ready");
			StartCoroutine("Blinkify");
		}
		
		lastRage = playerStats.ragePercentage;
	}
	
	IEnumerator Blinkify(){
		while(playerStats.ragePercentage >= 1f){
			// Each half of the blink lasts 0.26664 seconds, so one blink takes about 0.53 seconds.
			Timer t = new Timer(0.26664f);
			while(t){
				rageHighlightBar.alpha = t.progress;
				yield return null;
			}
			t = new Timer(0.26664f);
			while(t){
				rageHighlightBar.alpha = 1 - t.progress;
				yield return null;
			}
		}
		rageHighlightBar.alpha = 0f;
	}
	
	void Update(){
		int score = Scoring.total;
		HUDIcon.WriteDigits(scoreDigits, score);
		healthBar.cutoffSettings.right = playerStats.healthPercentage;

		rageBar.cutoffSettings.right = playerStats.ragePercentage;
		
		// The overlay appears below dangerThreshold. With a threshold of 0.2 and health 0.1, alpha
		// is (0.2 - 0.1) * 2 = 0.2.
		bloodOverlay.alpha = Mathf.Clamp01(dangerThreshold - playerStats.healthPercentage) * 2f;
		
		if(playerStats.healthPercentage < dangerThreshold){
			// The looping source is created once when danger begins and is cleaned up when health
			// recovers.
			if(beat == null){
				beat = heartClip.PlayLooping();
			}
			// Health 0.1 gives 1 - (0.1 - 0.3) * 2 = 1.4, which is clamped to 1. With the default
			// threshold of 0.2, the volume factor is always 1.
			beat.volume = Channels.VolumeForClip(heartClip, Mathf.Clamp01(1 - (playerStats.healthPercentage - 0.3f) * 2f));
		}
		else if(beat != null){
			heartClip.CleanUp(beat);
			beat = null;
		}
		HandleRageBar();
	}

}
