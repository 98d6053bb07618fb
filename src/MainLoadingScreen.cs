/*
 * Entry loading screen. Start loads settings, optionally loads the user session and picks the next
 * scene from Support parameters. It then waits for the translator and level initialization before
 * showing the bar. Progress averages initialization with streaming of the next scene, and a load
 * quicker than minLoadingTime is padded with a timed fill. Once loadingFinished is set, OnGUI
 * starts the fade and scene load once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MainLoadingScreen : MonoBehaviour {
	public Texture2D barFG;
	public Texture2D logoFallback;
	
	
	public GUIStyle loadingTextStyle;
	
	private bool loadingFinished;
	
	private Translator	translator;
	
	private float		progress;
	private bool		completed;
	
	private float		minLoadingTime	= 1.0f;
	private string		nextScene		= "_Menu_Main";
	 

	IEnumerator Start() {
		// Disabled so that OnGUI, which needs the translator, draws nothing until it is ready.
		enabled = false;
		// The saved settings (audio mode) are read once, when the page loads the game.
		GameSettings.Load();

		FaderOnGUI.Maxxed();

		string fbParameter = Support.GetParameter("facebook");
		// Any value other than "0" or "false" (in any case), an empty one included, enables the
		// session path.
		if (fbParameter != "0" && fbParameter.ToLower() != "false") {
			yield return StartCoroutine(GameSession.LoadUser());
			
			switch (Support.GetParameter("mode")) {
				case "redirect":
					InitChallenge();
					break;
				case "duel":
					InitDuel();
					break;
			}
		}
		
		translator = Languages.GetTranslator("localization");
	
		yield return Languages.WaitForTranslator();
		
		SceneLoader.loadingBarBackground = (Texture2D)Master2D.Content("LOADINGBAR").image;
		SceneLoader.loadingBarForeground = barFG;
		yield return LevelInitialization.WaitUntilReady();

		enabled = true;
		
		yield return FaderOnGUI.FadeIn(0.5f);

		float time = Time.time;
		while (!Application.CanStreamedLevelBeLoaded(nextScene)) {			
			// Initialization at 0.5 and streaming at 0.9 show 0.7.
			progress = (LevelInitialization.progress + Application.GetStreamProgressForLevel(nextScene)) / 2.0f;

			yield return null;
		}
		
		if ((Time.time - time) < minLoadingTime) {
			// The padding fill runs the bar from 0 to 1 over the whole minLoadingTime.
			yield return StartCoroutine("FakeProgress");
		}

		progress = 1.0f;
		loadingFinished = true;
	}
	
	IEnumerator FakeProgress() {
		Timer timer = new Timer(minLoadingTime);
		while (timer) {			
			progress = timer.progress;

			yield return null;
		}
	}
	
	IEnumerator FadeOutAndLoad() {
		float fadeTime = 0.5f;
		 
		Fader.Clear();
		yield return Fader.FadeOut(fadeTime);
		yield return null;
		
		Application.LoadLevel(nextScene);
	}
	
	void OnGUI() {
		Master2D.Image("BACKGROUND");
		
		Texture2D logo = ExternalImages.GetImage("logo_main");
		
		if (logo != null) {			
			GUI.DrawTexture(Master2D.Rectangle("LOGO"), logo);
		} 			
		
		if (loadingFinished) {
			// OnGUI runs several times per frame, so completed stops repeated load requests.
			if (!completed) {
				SceneLoader.FadeAndLoadScene(nextScene, 0.5f, 0.5f);
				completed = true;
			}
		} else {
			GUI.Label(Master2D.Rectangle("LOADINGTEXT"), new GUIContent(translator.Translate("loading")), GUIStyles.GetStyle("loadingscreen", translator.font));

			Master2D.Image("LOADINGBAR");
			
			Utils.SimpleStatBar(Master2D.Rectangle("LOADINGBAR"),
								barFG, progress, Utils.DrainDirection.left);
		}
	}
	
	
	
	protected void InitChallenge() {
		try {
			int gameId = int.Parse(Support.GetParameter("game"));
			int score  = int.Parse(Support.GetParameter("score"));
			string ach = Support.GetParameter("ach");
			
			// The signature must equal the hash of the game id, score and achievement string
			// joined together; a mismatch or an unparsable number lands in the catch and leaves
			// nextScene at the main menu.
			string hash = Support.GetHash(gameId.ToString() + score.ToString() + ach);
			
			if (Support.GetParameter("signature") != hash) {
				throw new System.Exception("Invalid Parameter Signature");
			}
			
			string[] achievementsList = ach.Split(',');
			
			EndMatch.initializationSet = new EndMatch.InitializationSet(score, achievementsList);
			
			GameSession.gameId = gameId;


			if (GameSession.loggedIn)
				nextScene = "_Menu_Challenge";
			else
				nextScene = "_Menu_EndMatch";
		
		} catch (System.Exception e) {
			Debug.LogError("[ERROR] - Initialization of EndMatch failed (" + e.Message + ").");
		}
	}
	
	protected void InitDuel() {
		// The duel menu is chosen only for a non-empty hash while logged in; otherwise the default
		// scene stays.
		if (Support.GetParameter("hash") != string.Empty && GameSession.loggedIn) {
			nextScene = "_Menu_ViewChallenges";
		}
	}
}
