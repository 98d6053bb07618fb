/*
 * Runs the end-of-match screen: the final score, a panel for spending level points on three
 * character stats, the match's achievements, and buttons to challenge a friend, log in, or return
 * to the main menu. Start loads the achievement list, additively loading a scene if needed, and
 * applies any pending static InitializationSet. It then waits for level data and translations,
 * builds styles and stats, and sets showGUI so OnGUI begins drawing. Each stat change is saved at
 * once through PlayerCharSettings, which also holds the pool of points the stats draw from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class EndMatch : MonoBehaviour {

	/// <summary>
	/// One editable stat row. startValue is the saved value when the screen opened and acts as the
	/// floor, so points spent before this screen cannot be refunded here.
	/// </summary>
	[System.Serializable]
	private class Stat {
		public string id;
		public string name;
		public string description;
		public int startValue;
		public int currValue;
		public bool canDecrease { get { return currValue > startValue; } }
		public bool canIncrease {
			get { return currValue < PlayerCharSettings.maxValue && PlayerCharSettings.GetLevelPoints() > 0; }
		}

		/// <summary>
		/// Decrease refunds one level point and Increase spends one. Both persist the new value
		/// immediately, and each does nothing at its limit.
		/// </summary>
		public void Decrease () {
			if (currValue > startValue) {
				currValue--;
				Save();
				PlayerCharSettings.AddLevelPoints(1);
			}
		}
		public void Increase () {
			// The pool is checked first, so this method never spends a point that is not there.
			if (PlayerCharSettings.GetLevelPoints() == 0) {
				return;
			}

			if (currValue < PlayerCharSettings.maxValue) {
				currValue++;
				Save();
				PlayerCharSettings.AddLevelPoints(-1);
			}
		}
		
		private void Save () {
			PlayerCharSettings.SetStatFor(id, PlayerCharSettings.characterName, currValue);
		}
	}
	
	public class InitializationSet {
		public int score;
		public string[] achievementIDs;
		public InitializationSet(int sc, params string[] achiIDs) {
			score = sc;
			achievementIDs = achiIDs;
		}
	}
	
	public static InitializationSet initializationSet = null;


	// initialized in Start
	protected int startLevelPoints;
	/// <summary>
	/// The pool is read live, so it reflects every Increase and Decrease at once.
	/// </summary>
	protected int pointsRemaining { get { return PlayerCharSettings.GetLevelPoints(); } }

	private Translator translator;
	
	private bool showGUI;	// skip these for load times
	
	
	public Texture2D statBoxOverlay;		// 440x51				Data entry box for input
	public Texture2D dividingLine;			// 298x1				The little line under player portrait
	public Texture2D plainWhite;			// 1x1					Empty achievement box image
	
	private List<Stat> stats;

	private Texture2D characterPortrait;

	private string activeCharacterID;

	private string oldDescription;
	private string newDescription;
	private string curDescription;
	
	private string fbParameter;

	//----

	private GUIStyle statNameStyle;			//Styling for the data entry boxed
	private GUIStyle statNameOverStyle;
	private GUIStyle statChangedStyle;
	private GUIStyle achiTitleStyle;
	private GUIStyle achiDescriptionStyle;
	public GUIStyle achiIconStyle;
	private float tAlpha = 1f;
	private float dAlpha;
	
	// achievements
	private List<Achievement> achievements;
	private int achievementsComplete;
	

	private int score { get { return Scoring.total; } set { Scoring.total = value; } }

	private CharPrefabDict charDict;
	private LevelInfoDict levelDict;
	

	/// <summary>
	/// Builds the attack, defence and speed rows. Each row uses its id as the translation key for
	/// its name, and the id plus expl (for example speedexpl) for its description. Each row starts
	/// from the value saved for the active character.
	/// </summary>
	private void BuildStats () {
		stats = new List<Stat>();

		foreach (string name in new string[] { "attack", "defence", "speed" }) {
			Stat s = new Stat();
			s.id = name;
			s.name = translator.Translate(name);
			s.description = translator.Translate(name + "expl");
			s.startValue = PlayerCharSettings.GetStatFor(name, activeCharacterID);
			s.currValue = s.startValue;
			stats.Add(s);
		}
	}

	private IEnumerator Start () {
		Time.timeScale = 1;
		
		FaderOnGUI.Maxxed();

		fbParameter = Support.GetParameter("facebook");
		
		GameObject achieGo = GameObject.FindWithTag("Achievements");
		// With no Achievements object present, Start waits until the _Achievements scene can be
		// loaded, loads it additively, and polls each frame until its tagged object appears,
		// because an additive load does not finish within the calling frame.
		if (!achieGo) {
			while (!Application.CanStreamedLevelBeLoaded("_Achievements")) {
				yield return null;
			}
			
			Application.LoadLevelAdditive("_Achievements");

			while (achieGo == null) {
				yield return null;
				achieGo = GameObject.FindWithTag("Achievements");
			}
		}
		Achievements achies = achieGo.GetComponent<Achievements>();
		achievements = achies.achievements;
		
		// we destroy it to save memory. It's read-only and we can load it again in a pinch.
		Object.Destroy(achieGo);
		
	// wait for level to finish loading
		yield return LevelInitialization.WaitUntilReady();
		charDict = GameObject.FindGameObjectWithTag("CharPrefabDict").GetComponent<CharPrefabDict>();
		levelDict = GameObject.FindGameObjectWithTag("LevelInfoDict").GetComponent<LevelInfoDict>();

		// A pending set overrides the score and restores the level and character from saved
		// settings. It marks each achievement whose _nameID is in its list as completed. It is
		// then cleared, so it applies only once.
		if (initializationSet != null) {
			score = initializationSet.score;
			LevelLoading.levelInfo = levelDict.GetLevel(PlayerCharSettings.lastLevelID);
			LevelLoading.playerPrefab = charDict.GetPrefab(PlayerCharSettings.characterName);
			
			foreach (Achievement achi in achievements) {
				foreach (string achievementId in initializationSet.achievementIDs) {
					if (achi._nameID == achievementId) {
						achi.completed = true;
					}
				}
			}
			
			initializationSet = null;
		}
		if (Application.isEditor) {
			LevelLoading.levelInfo = levelDict.GetLevel(PlayerCharSettings.lastLevelID);
			LevelLoading.playerPrefab = charDict.GetPrefab(PlayerCharSettings.characterName);
		}

		// Completed achievements are counted after the set is applied, so the ones it marked are
		// included.
		foreach (Achievement achi in achievements) {
			if (achi.completed) {
				achievementsComplete++;
			}
		}
		
	// wait for the translations to be loaded
		translator = Languages.GetTranslator("localization");
		yield return Languages.WaitForTranslator();
		
		statNameStyle = GUIStyles.GetStyle("left_drab_22", translator.font);
		statNameOverStyle = new GUIStyle(statNameStyle);
		statNameOverStyle.normal.textColor = Color.white;
		statChangedStyle = new GUIStyle(GUIStyles.GetStyle("cent_white_22", translator.font));
		statChangedStyle.normal.textColor = new Color(255, 204, 0, 255);
		achiDescriptionStyle = new GUIStyle(GUIStyles.GetStyle("cent_white_11", translator.font));
		achiDescriptionStyle.alignment = TextAnchor.UpperLeft;
		achiDescriptionStyle.wordWrap = true;
		
		activeCharacterID = PlayerCharSettings.characterName;
		
		BuildStats();

		characterPortrait = LevelLoading.playerPrefab.GetComponent<CharacterInformation>().portrait;
		startLevelPoints = pointsRemaining;
		showGUI = true;
		yield return FaderOnGUI.FadeIn(0.5f);
	}


	private void OnGUI () {
		if (!showGUI) {
			return;
		}

		GUI.DrawTexture(Master2D.Rectangle("BACKGROUND"), LevelLoading.levelInfo.background);
		Master2D.TextWithOutline(Master2D.Rectangle("TITLE"), translator.Translate("endofmatch"), GUIStyles.GetStyle("screen_title", translator.font));

		Master2D.TextWithOutline(Master2D.Rectangle("SCORE"), translator.Translate("score") + ": " + score, GUIStyles.GetStyle("score_title", translator.font));

		DrawUpgrades();
		DrawAchievements();
		
		// display the challenge button
		if (fbParameter != "0" && fbParameter.ToLower() != "false") {
			// The challenge button is hidden when the facebook parameter is 0 or false, in any
			// letter case. Logged-in players go to the challenge scene; everyone else is sent to
			// log in with their results.
			if (GameSession.loggedIn) {
				if(ButtonManager.Button("CHALLENGE_BUTTON", new GUIContent(translator.Translate("challengefriend")), ButtonManager.instance.longButtonStyle)) {
					SceneLoader.FadeAndLoadScene("_Menu_Challenge");
				}
			}
			else {
				if(ButtonManager.Button("CHALLENGE_BUTTON", new GUIContent(translator.Translate("loginandchallenge")), ButtonManager.instance.longButtonStyle)) {
					Login(); 
				}
			}
		
			Master2D.Image ("LOGO_FB");
		}
		
		if(ButtonManager.Button ("MENU_BUTTON", new GUIContent(translator.Translate("_Menu_Main")))) {
			SceneLoader.FadeAndLoadScene("_Menu_Main");
		}
	}

	private void DrawUpgrades () {
		Master2D.Image("PANEL_UPGRADE");

		// The heading reads levelup when at least one achievement was completed, otherwise
		// gameover.
		string levelUpOrGameOver = achievementsComplete > 0 ? translator.Translate("levelup") : translator.Translate("gameover");
		Master2D.TextWithOutline(Master2D.Rectangle("LEVELUP"), levelUpOrGameOver, GUIStyles.GetStyle("screen_title", translator.font));
		
		Master2D.TextWithOutline(Master2D.Rectangle("POINTSTOSPEND"), translator.Translate("pointstospend") + ":", GUIStyles.GetStyle("right_drab_22", translator.font));

		Master2D.TextWithOutline(Master2D.Rectangle("POINTSVAL"), pointsRemaining.ToString(), GUIStyles.GetStyle("screen_title", translator.font));
		Master2D.TextWithOutline(Master2D.Rectangle("CHARNAME"), translator.Translate(activeCharacterID), GUIStyles.GetStyle("screen_title", translator.font));

		newDescription = string.Empty;
		for(int i = 0; i < stats.Count; i ++) {
			Stat s = stats[i];
			// A row counts as hovered when the mouse is over its box or over an enabled minus or
			// plus button. The last hovered row supplies newDescription.
			bool hover = false;
			
			if(Master2D.Rectangle("MAIN_" + s.id).Contains(Event.current.mousePosition)) {
				hover = true;
			}
			
			GUI.DrawTexture(Master2D.Rectangle("MAIN_" + s.id), statBoxOverlay);
			
			GUIStyle style = hover ? statNameOverStyle : statNameStyle;
			Master2D.TextWithOutline (Master2D.Rectangle(s.id + "_NAME"), s.name, style);
			Master2D.TextWithOutline (Master2D.Rectangle(s.id + "_VAL"), s.currValue.ToString(), GUIStyles.GetStyle("cent_white_22", translator.font));
			
			string decButton = s.id + "_MIN";
			// When a change is not allowed, GUI.enabled is turned off so the arrow is drawn but
			// inactive. It is turned back on right after, so later controls are unaffected.
			if (s.canDecrease) {
				if (ButtonManager.ButtonOver(decButton)) {
					hover = true;
				}
			}else {
				GUI.enabled = false;
			}

			if (ButtonManager.ArrowButton(decButton)) {
				s.Decrease();
			}

			GUI.enabled = true;

			string incButton = s.id + "_PLUS";
			if (s.canIncrease) {
				if (ButtonManager.ButtonOver(incButton)) {
					hover = true;
				}
			}else {
				GUI.enabled = false;
			}

			if (ButtonManager.ArrowButton(incButton)) {
				s.Increase();
			}

			GUI.enabled = true;

			if (hover) {
				newDescription = s.description;
			}
		}
		
		// When the hovered description changes to a new text, that text fades in from 0 to 1. When
		// it changes to empty, the previous text stays and fades out to 0.
		if (newDescription != oldDescription) {
			if (newDescription != string.Empty) {
				curDescription = newDescription;
				dAlpha = 0;
				tAlpha = 1;
			}else {
				curDescription = oldDescription;
				tAlpha = 0;
			}
			FadeAlpha();
		}
		oldDescription = newDescription;
		
		// description message
		Color old = GUI.color;
		// Multiplying white by dAlpha scales alpha as well as colour, so 0 hides the text and 1
		// shows it fully.
		GUI.color = Color.white * dAlpha;
		Master2D.TextWithOutline(Master2D.Rectangle("DESCRIPTION"), curDescription, GUIStyles.GetStyle("cent_drab_14", translator.font));
		GUI.color = old;
		
		GUI.DrawTexture(Master2D.Rectangle("PORTRAIT"), characterPortrait);
		
		Rect l = Master2D.Rectangle("LINE");
		l.height = 1;
		GUI.DrawTexture(l, dividingLine);
	}

	private void DrawAchievements () {
		Master2D.Image("PANEL_ACHIEVEMENTS");
		
		Master2D.TextWithOutline(
			Master2D.Rectangle("ACHI_TITLE"),
			translator.Translate("matchachievements") + " " + achievementsComplete + "/" + achievements.Count,
			GUIStyles.GetStyle("cent_white_16", translator.font)
		);

		for (int i = 0; i < achievements.Count; i++) {
			Achievement achievement = achievements[i];
			float alpha = achievement.completed ? 1 : 0.6f;
		
			Rect achiboxRect = Master2D.Rectangle("ACHIEVEMENT");
			// Rows stack 3 pixels apart: with a 50-pixel box, row 2 is moved down 2 × 53 = 106.
			float yOffset = i * (achiboxRect.height + 3);
			achiboxRect.y += yOffset;
			Color oldColor = GUI.color;
			// The box uses half of alpha: 0.5 for a completed achievement and 0.3 otherwise. The
			// icon and texts then use the full alpha, so incomplete achievements appear dimmed to
			// 0.6.
			GUI.color = alpha * Color.white * 0.5f;
			GUI.DrawTexture(achiboxRect, plainWhite);
			GUI.color = oldColor * alpha;
			
			Rect achiIconRect = Master2D.Rectangle("ACHI_ICON");
			achiIconRect.y += yOffset;
			GUI.Label(achiIconRect, achievement.icon, achiIconStyle);
			
			Rect achiNameRect = Master2D.Rectangle("ACHI_NAME");
			achiNameRect.y += yOffset;
			Master2D.TextWithOutline(achiNameRect, achievement.screenName, GUIStyles.GetStyle("achievement_title", translator.font));
			
			Rect achiDescRect = Master2D.Rectangle("ACHI_DESC");
			achiDescRect.y += yOffset;
			Master2D.TextWithOutline(achiDescRect, achievement.description, achiDescriptionStyle);
			
			GUI.color = oldColor;
		}
	}

	
	private void FadeAlpha () {
		// The coroutine is started by name, so StopCoroutine by name can cancel a fade that is
		// still running before the new one starts.
		StopCoroutine("FadeDescriptionAlpha");
		StartCoroutine("FadeDescriptionAlpha");
	}
	
	private IEnumerator FadeDescriptionAlpha () {
		// The fade starts from the current dAlpha, so an interrupted fade continues from where it
		// stopped. It moves toward tAlpha over 0.2 seconds by timer.progress.
		float source = dAlpha;
		float dest = tAlpha;
		Timer timer = new Timer(0.2f);
		while (timer) {
			dAlpha = Mathf.Lerp(source, dest, timer.progress);
			yield return null;
		}
	}
	
	
	private bool requestsLocked;
	
	public void Login () {
		// This method sets requestsLocked and never clears it, so only the first call builds and
		// sends the redirect.
		if (requestsLocked) {
			return;
		}
		requestsLocked = true;
		
		StringBuilder url = new StringBuilder();
		StringBuilder signature = new StringBuilder();

		StringBuilder achis = new StringBuilder();
		
		foreach (Achievement achi in achievements) {
			if (achi.completed) {
				achis.Append(",").Append(achi._nameID);
			}
		}
		// Each completed ID was added with a leading comma, so removing the first character turns
		// ,a,b into a,b. With no completed achievements the list is none.
		if (achis.Length > 0) {
			achis.Remove(0, 1);
		} else {
			achis.Append("none");
		}
		
		// The signature input is the game id, score and achievement list joined without
		// separators, then hashed with Support.GetHash. The same three values are sent in the
		// query.
		signature = signature.Append(GameSession.gameId.ToString()).Append(Scoring.total.ToString()).Append(achis.ToString());
		url.Append("?mode=redirect");
		url.Append("&language=").Append(System.Uri.EscapeDataString(Support.GetParameter("language") ?? string.Empty));
		url.Append("&game=").Append(GameSession.gameId);
		url.Append("&score=").Append(Scoring.total.ToString());
		url.Append("&ach=").Append(achis.ToString());
		url.Append("&signature=").Append(Support.GetHash(signature.ToString()));

		string redirectString = "window.location='" + Support.absoluteAddress + "scripts/login.php" + url.ToString() + "';";
		if (Screen.fullScreen) {
			GameSettings.ToggleFullScreen();
		}
		// ExternalEval runs the built JavaScript in the hosting web page, setting window.location
		// to the login script with the query above.
		Application.ExternalEval("" + redirectString + "");
	}
}
