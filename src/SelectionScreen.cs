/*
 * Runs the level and character selection menu with IMGUI. Start waits for level setup and the
 * translator, builds the character and level lists from tagged dictionaries, restores the last
 * chosen level and shows the saved character on a turntable. OnGUI draws a stack of cross-fading
 * backgrounds, the start and menu buttons, the level list outside challenge mode, the character
 * buttons and a coming-soon label. Hovering a level blends to its background and clicking an
 * available one selects it. Clicking a character fades out the turntable and rebuilds it.
 */
using UnityEngine;
using System.Collections;

public class SelectionScreen : MonoBehaviour{
	/// <summary>
	/// One background layer in the blend stack, with its current opacity.
	/// </summary>
	internal class TextureFade{
		public Texture2D img;
		public float alpha;
		public TextureFade(Texture2D i, float a){
			img = i; alpha = a;
		}
	}
	
	string level;
	PlayerSelect[] players;
	LevelInfo[] levels;
	
	public Texture2D barTexture;
	public Texture2D selector;
	public Texture2D highlight;
	public Texture2D backdrop;
	Translator translator;
	
	float comingSoonAlpha;
	bool showGUI;
	/// <summary>
	/// Set while the turntable is being replaced, so character clicks are ignored until the swap
	/// finishes.
	/// </summary>
	bool switching;
	
	System.Collections.Generic.LinkedList<TextureFade> textureStack = new System.Collections.Generic.LinkedList<TextureFade>();
	
	public GameObject centerTurntablePrefab;
	
	public LevelLoading levelLoading;
	
	Turntable turnTable;

	LevelInfo currentSelection;
	LevelInfo currentMouseOver;
	PlayerSelect currentPlayer;
	/// <summary>
	/// Once start or menu is pressed, further presses of either are ignored.
	/// </summary>
	bool navigating;
	
	public float scaleFactor = 0.95f;
	public float imageBlendTime = 0.5f;
	
	
	IEnumerator Start(){
		// Clears the score total and CharacterStats.startStats before the menu is used.
		Scoring.total = 0;
		CharacterStats.startStats = null;
		enabled = false;
		yield return LevelInitialization.WaitUntilReady();
		enabled = true;
		GetPlayerPrefabs();
		GetLevelInfo();
		Time.timeScale = 1;
		translator = Languages.GetTranslator("localization");
		currentSelection = levels[0];
		
		yield return Languages.WaitForTranslator();
		level = currentSelection.scene;
		string lastLevel = PlayerCharSettings.lastLevelID;
		// There is no break, so if several levels share the saved scene, the last one wins.
		// Without a match the first level stays selected.
		for(int i = 0; i < levels.Length; i++){
			LevelInfo inf = levels[i];
			if(inf.scene == lastLevel){
				level = inf.scene;
				currentSelection = inf;
			}
		}
		// Seeds the stack with a fully opaque layer so the first blend has something beneath it.
		textureStack.AddLast(new TextureFade(currentSelection.background, 1f));
		showGUI = true;
		CreateSingleTurntable();
	}
	
	void GetPlayerPrefabs(){
	
		GameObject prefabDict = GameObject.FindWithTag("CharPrefabDict");
		CharPrefabDict cpd = prefabDict.GetComponent<CharPrefabDict>();
		System.Collections.Generic.List<GameObject> pfs = cpd.characterPrefabs;
		players = new PlayerSelect[pfs.Count];
		for(int i = 0; i < pfs.Count; i++){
			GameObject go = pfs[i];
			PlayerSelect pi = new PlayerSelect();
			pi.prefab = go;
			players[i] = pi;
		}
	}
	
	void GetLevelInfo(){
		GameObject levelInfo = GameObject.FindWithTag("LevelInfoDict");
		LevelInfoDict lid = levelInfo.GetComponent<LevelInfoDict>();
		int count = lid.playableLevels.Count;
		levels = new LevelInfo[count];
		for(int i = 0; i < count; i++){
			levels[i] = lid.GetLevel(i);
		}
	}
	
	void CreateSingleTurntable() {
		// A saved name that matches no prefab (a removed character) falls back to the first one.
		if (System.Array.Find(players, p => p.info.nameKey == PlayerCharSettings.characterName) == null)
			PlayerCharSettings.characterName = players[0].info.nameKey;
		foreach (PlayerSelect ps in players)
		{
			// Every prefab whose nameKey matches gets its own turntable.
			if (PlayerCharSettings.characterName == ps.info.nameKey)
			{
				// The chosen prefab is handed to LevelLoading through a static field.
				LevelLoading.playerPrefab = ps.prefab;
				currentPlayer = ps;
				turnTable = Turntable.CreateTurntable(centerTurntablePrefab, ps.prefab);
			}
		}
	}
	
	IEnumerator SwitchModel(){
		switching = true;
		// The old model fades out before it is destroyed, and one frame passes before the new
		// turntable is built.
		yield return turnTable.FadeTo(0, 0.3f);
		Utils.SafeDestroy(turnTable.gameObject);
		turnTable = null;
		
		yield return null;
		CreateSingleTurntable();
		switching = false;
	}
	
	IEnumerator FadeOutGotoLoading(){
		// In challenge mode the turntable is faded and destroyed before loading; otherwise only
		// one frame passes and it stays.
		if(GameSession.activeChallenge != null){
			yield return turnTable.FadeTo(0, 0.3f);
			Utils.SafeDestroy(turnTable.gameObject);
		}
		else {
			yield return null;
		}
		
		levelLoading.StartLoading(currentSelection, players);
	}
	
	void DrawTextBar(string id, string textId, Translator t, string style){
		Master2D.TextWithOutline(Master2D.Rectangle(id, 0, 0), t.Translate(textId)
			, GUIStyles.GetStyle(style, t.font));
		Rect r = Master2D.Rectangle(id, 0, 1);
		// The underline is drawn one pixel high.
		r.height = 1;
		GUI.DrawTexture(r, barTexture);
	}
	
	void OnOver(LevelInfo info){
		// OnGUI calls this for every event, so only a change of hovered level starts a new blend.
		if(info != currentMouseOver){
			Select(info);
		}
	}
	
	void Select(LevelInfo a){
		currentMouseOver = a;
		// Blends are not cancelled. Each one adds its own layer, and later layers cover earlier
		// ones.
		StartCoroutine("BlendTo", a.background);
		ShowComingSoon(!a.available);
	}
	
	void ShowComingSoon(bool to){
		// Restarting from the current alpha lets a reversed fade continue smoothly instead of
		// jumping.
		StopCoroutine("ComingSoonImpl");
		StartCoroutine("ComingSoonImpl", to);
	}
	
	IEnumerator ComingSoonImpl(bool visible){
		float from = comingSoonAlpha;
		float to = visible ? 1f : 0f;
		Timer t = new Timer(0.3f);
		while(t){
			comingSoonAlpha =  Mathf.Lerp(from, to, t.progress);
			yield return null;
		}
		comingSoonAlpha = to;
	}

	void ShowCharacterSelection()
	{

		GUI.color = new Color(1, 1, 1, 0.7f);
		GUI.color = Color.white;
		DrawTextBar("CHARACTER_SELECTION_TITLE", "charSelectTitle", translator, "menu_entry");
		foreach (PlayerSelect l in players)
		{
			bool wasEnabled = GUI.enabled;
			// The current character's button is drawn disabled so it can't be picked again.
			if (currentPlayer.info.nameKey == l.info.nameKey)
			{
				GUI.enabled = false;
			}
			// The selected character gets the highlight backdrop and full tint; the others are
			// dimmed to 0.7 and 0.9.
			if (ButtonManager.DrawDoubleImageButton(l.info.selectionMenuElement2D, 
				l.info.selectionMenuPortrait, currentPlayer == l ? highlight : backdrop,
				scaleFactor,
				Color.white * (currentPlayer == l ? 1.0f : 0.7f),
				Color.yellow * (currentPlayer == l ? 1.0f : 0.9f)) && !switching)
			{
				currentPlayer = l;
			    PlayerCharSettings.characterName = l.info.nameKey;
				StartCoroutine("SwitchModel");
			}
			GUI.enabled = wasEnabled;
		}
	}

	void SelectLevel(LevelInfo i){
		currentSelection = i;
		LevelLoading.levelInfo = i;
		level = currentSelection.scene;
		PlayerCharSettings.lastLevelID = level;
	}
	
	void ShowLevelSelection(){
		GUI.color = new Color(1, 1, 1, 0.7f);
		Master2D.Image("LEVEL_SELECTION_STAIN");
		GUI.color = Color.white;
		DrawTextBar("LEVEL_SELECTION_TITLE", "levelSelectTitle", translator, "menu_entry");
		foreach(LevelInfo i in levels){
			if(currentSelection == i){
				// The selector rectangle's name is the entry's element name with SELECTION
				// replaced by SELECTOR.
				Rect r = Master2D.Rectangle(i.element2D.Replace("SELECTION", "SELECTOR"), 0, 0);
				GUI.DrawTexture(r, selector);
			}
			if(ButtonManager.DrawTextBarButton(i.element2D, "menu_entry", translator.Translate(i.scene), barTexture,
					new Color(0.6f, 0.6f, 0.6f, 1),
					Color.white)){
				// An unavailable level can still be hovered, which shows the coming-soon label,
				// but it can't be selected.
				if(i.available) SelectLevel(i);
			}
			if(Master2D.Rectangle(i.element2D).Contains(Event.current.mousePosition)){
				OnOver(i);
			}		
		}
		// With the mouse outside the menu, hover falls back to the selected level, blending its
		// background back in.
		if(!Master2D.Rectangle("LEVEL_SELECTION_MENU").Contains(Event.current.mousePosition)){
			OnOver(currentSelection);
		}
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// Scratch list for BlendTo. Nodes are collected during the walk and removed afterwards,
	/// because removing a LinkedList node clears its Next link.
	/// </summary>
	static System.Collections.Generic.List<System.Collections.Generic.LinkedListNode<TextureFade> > del = new System.Collections.Generic.List<System.Collections.Generic.LinkedListNode<TextureFade> >();
	
	IEnumerator BlendTo(Texture2D tex){
		TextureFade myFade = new TextureFade(tex, 0f);
		var lln = textureStack.AddLast(myFade);
		Timer timer = new Timer(imageBlendTime);
		while(timer){
			myFade.alpha = Mathf.Lerp(0f, 1f, timer.progress);
			yield return null;
		}
		myFade.alpha = 1f;
		del.Clear();
		var n = textureStack.First;
		// Once the new layer is fully opaque, every layer before it is dropped; layers added after
		// it stay.
		while(n != lln){
			del.Add(n);
			n = n.Next;
		}
		foreach(var x in del){
			textureStack.Remove(x);
		}
	}
	
	void OnGUI(){
		// Lower GUI.depth values draw on top, so depth 10 keeps this menu behind GUI drawn with
		// smaller depths.
		GUI.depth = 10;
		if (showGUI)
		{
			
			// Layers are drawn in list order, so newer blends are painted over older ones.
			foreach(TextureFade f in textureStack){
				GUI.color = new Color(1,1,1,f.alpha);
				GUI.DrawTexture(Master2D.Rectangle("BACKGROUND"), f.img, ScaleMode.ScaleAndCrop);
			}
			GUI.color = Color.white;
			
			if(ButtonManager.Button("START_BUTTON", new GUIContent(translator.Translate("Start")), translator.font) && !navigating){
				navigating = true;
				StartCoroutine("FadeOutGotoLoading");
			}
			if(ButtonManager.Button("MENU_BUTTON", new GUIContent(translator.Translate("Menu")), translator.font) && !navigating){
				navigating = true;
				SceneLoader.FadeAndLoadScene("_Menu_Main");
			}
		
			//Challenge Mode
			if(GameSession.activeChallenge == null){
				ShowLevelSelection();		
			}
			
			ShowCharacterSelection();
					// comingSoonAlpha is animated by ComingSoonImpl.
					GUI.color = new Color(1, 1, 1, comingSoonAlpha);
					Master2D.TextWithOutline(Master2D.Rectangle("COMING_SOON"), translator.Translate("comingsoon")
													,GUIStyles.GetStyle("screen_title", translator.font));

					GUI.color = Color.white;
			
			
			Texture2D logo = ExternalImages.GetImage("logo_main");
			if(logo){
				GUI.DrawTexture(Master2D.Rectangle("LOGO"), logo);
			}
		}
	}
	
	/// <summary>
	/// Hides the whole menu GUI; only Start sets showGUI back to true.
	/// </summary>
	public void SwitchOff(){
		showGUI = false;
	}
}
