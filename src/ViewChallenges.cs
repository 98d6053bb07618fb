/*
 * Shows a menu screen that lists open challenges fetched from the server, lets the player pick
 * one, shows its level, score and character stats, and on accept hands the chosen challenge to the
 * next scene. Start turns the component off so OnGUI does not draw while the translator, level
 * initialization and the two tagged dictionaries are not ready. LoadChallenges runs alongside
 * those waits: it fills openChallenges, selects the first entry, starts DownloadPictures and sets
 * challengesLoaded, which OnGUI reads to choose between the loading text, the empty text and the
 * list. A navigating flag stops a second scene load once either button has been pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ViewChallenges : MonoBehaviour {

	protected Translator translator;
	protected List<Challenge> openChallenges;
	protected Challenge selectedChallenge;
	protected CharPrefabDict characterDict;
	protected LevelInfoDict levelDict;	
	protected bool challengesLoaded = false;
	private bool navigating = false;
	
	public int numChallenges = 5;
	
	public Texture2D backdrop;
	public Texture2D plainWhite;
	public Texture2D statBarFG;
	public Texture2D statBarBG;					
	
	public GUIStyle styleBorderYellow;
	public GUIStyle styleChallengesTitle;
	public GUIStyle styleOpenChallengeDetails;
	public GUIStyle styleSelectedChallengeDetailsRight;
	public GUIStyle styleSelectedChallengeDetailsLeft;
	public GUIStyle styleSelectedChallengeDetailsScore;
	public GUIStyle styleSelectedCharacter;
	public GUIStyle styleSelectedTitle;
	public GUIStyle styleFeedback;
		
	IEnumerator Start()
	{	
		// OnGUI calls translator without a null check, so drawing must wait until the translator
		// is set further down.
		enabled = false;
		
			// Started before the waits so the server request overlaps them; it can finish before
			// or after the component is enabled.
			StartCoroutine( LoadChallenges() );			
			translator = Languages.GetTranslator( "localization" );
			yield return Languages.WaitForTranslator();						
			yield return LevelInitialization.WaitUntilReady();
			
			// Looked up only after LevelInitialization reports ready; until these are assigned,
			// OnGUI falls back to empty strings and the plain backdrop wherever it checks them.
			characterDict = GameObject.FindGameObjectWithTag( "CharPrefabDict" ).GetComponent<CharPrefabDict>();
			levelDict = GameObject.FindGameObjectWithTag( "LevelInfoDict" ).GetComponent<LevelInfoDict>(); 
			
		enabled = true;
	}
	
	void OnGUI()
	{
		//---------------------- backgroundImage ----------------------//
		// the background applies to the selected challenge, and if no challenge is selected it's the main background.
		Texture2D bg = ( selectedChallenge == null || levelDict == null ) ? backdrop : levelDict.GetLevel( selectedChallenge.levelId ).background;
		// The selected level's background is used only once levelDict exists, because
		// LoadChallenges can pick a challenge before Start has found the dictionary.
		GUI.DrawTexture( Master2D.Rectangle( "BACKGROUND" ), bg, ScaleMode.ScaleAndCrop );
		
		//---------------------- Title ---------------------------------------//
		GUI.Label( Master2D.Rectangle( "Challenges_Title" ), translator.Translate( "pickchallenge" ), GUIStyles.GetStyle( "screen_title", translator.font ) );
		
		//---------------------- List of Open Challenges ----------------------//
		Master2D.Image( "Challenges_OpenPanel" );
		GUI.Label( Master2D.Rectangle( "Challenges_OpenTitle" ), translator.Translate( "open_title" ), styleChallengesTitle );
		
		// challengesLoaded is set even when the request returns null, so a failed or empty result
		// shows the "no_open" text instead of the loading text.
		if( challengesLoaded )
		{
			if( openChallenges == null || openChallenges.Count == 0 )
			{
				GUI.Label( Master2D.Rectangle( "Challenges_OpenFeedback" ), translator.Translate( "no_open" ), styleFeedback );
			}
			else
			{
				// The first row's rectangle acts as a template; the picture and detail offsets are
				// measured against it once, then reapplied to every row after it moves down. If
				// the picture's x is 110 and the row's x is 100, the picture sits 10 pixels right
				// of each row.
				Rect rOpenChallenge = Master2D.Rectangle( "Challenges_OpenChallenge" );
				float offsetXPicture = Master2D.Rectangle( "Challenges_OpenPicture" ).x - rOpenChallenge.x;
				float offsetYPicture = Master2D.Rectangle( "Challenges_OpenPicture" ).y - rOpenChallenge.y;
				float offsetXDetails = Master2D.Rectangle( "Challenges_OpenDetails", 0, 0 ).x - rOpenChallenge.x;
				float offsetYDetails = Master2D.Rectangle( "Challenges_OpenDetails", 0, 0 ).y - rOpenChallenge.y;
				
				// Each pass moves rOpenChallenge down by its height plus 3, so rows 60 high start
				// at y, y+63, y+126.
				foreach( Challenge currChallenge in openChallenges )
				{
					// highlighting border effect on hover
					bool contains = rOpenChallenge.Contains( Event.current.mousePosition );				
					
					// picture of the challenger
					Rect rPicture = new Rect( rOpenChallenge.x + offsetXPicture, rOpenChallenge.y + offsetYPicture,
												Master2D.Rectangle( "Challenges_OpenPicture" ).width, Master2D.Rectangle( "Challenges_OpenPicture" ).height );
					
					// border around all of the details
					int borderWidth = 1;
					// One pixel larger on every side: a row at x 100 and 200 wide gets a border at
					// x 99 and 202 wide.
					Rect rBorder = new Rect( rOpenChallenge.x - borderWidth, rOpenChallenge.y - borderWidth,
												rOpenChallenge.width + 2 * borderWidth, rOpenChallenge.height + 2 * borderWidth );
					
					// details about the challenge
					Rect rOpenDetails = new Rect( rOpenChallenge.x + offsetXDetails, rOpenChallenge.y + offsetYDetails,
													Master2D.Rectangle( "Challenges_OpenDetails", 0, 0 ).width, Master2D.Rectangle( "Challenges_OpenDetails", 0, 0 ).height );
					
					// button
					if( GUI.Button( rOpenChallenge, string.Empty, GUIStyles.GetStyle( "button_blank", translator.font ) ) )
						selectedChallenge = currChallenge;
					
					// Hovered rows get a brighter white tint; GUI.color is reset at once so later
					// draws in this row are not tinted.
					GUI.color = contains ? new Color( 1f, 1f, 1f, .2f ) : new Color( 1f, 1f, 1f, .1f );
					GUI.DrawTexture( rOpenChallenge, plainWhite );
					GUI.color = Color.white;
					
					// border around the whole challenge if it's selected
					if( selectedChallenge == currChallenge )
					{
						// The selected row matches through Challenge's ==, which compares id and
						// hash.
						GUI.color = new Color( 1f, 0.796875f, 0, 1 );
						GUI.Label( rBorder, string.Empty, GUIStyles.GetStyle( "border_1px", translator.font ) );
						GUI.color = Color.white;
					}
					
					// picture
					GUI.DrawTexture( rPicture, currChallenge.challenger.picture, ScaleMode.ScaleAndCrop );				
					
					// details
					GUI.contentColor = new Color( 1f, 0.796875f, 0, 1 );	// yellow
					
					// Each detail line moves rOpenDetails down by its own height, stacking name,
					// date, level and character.
					Master2D.TextWithOutline( rOpenDetails, currChallenge.challenger.firstName, styleOpenChallengeDetails );	rOpenDetails.y += rOpenDetails.height;
					
					// localized date
					string[] dates = currChallenge.date.Split( new char[]{'-'} );
					// The date is split on '-' and needs at least three parts; parts 1 and 2
					// become the keys "m"+part and "d"+part for the "date" template, so a value
					// A-B-C gives "mB" and "dC". Fewer parts give an empty line.
					string date = dates.Length < 3 ? string.Empty : translator.MultiTranslateReplace( "date", new string[]{"m" + dates[1], "d" + dates[2]} );
					Master2D.TextWithOutline( rOpenDetails, date, styleOpenChallengeDetails );	rOpenDetails.y += rOpenDetails.height;
					
					GUI.contentColor = Color.white;
					
					// localized level name
					string sceneName = levelDict ? levelDict.GetLevel( currChallenge.levelId ).scene : string.Empty;
					// With no levelDict the scene name is empty and that empty key is what gets
					// translated.
					Master2D.TextWithOutline( rOpenDetails, translator.Translate( sceneName ), styleOpenChallengeDetails );	rOpenDetails.y += rOpenDetails.height;
					
					// character name
					if( characterDict )
					{
						// The challenge's character id selects the local prefab that supplies the
						// displayed name.
						CharacterInformation charInfo = characterDict.GetPrefab( currChallenge.character.id ).GetComponent<CharacterInformation>();
						Master2D.TextWithOutline( rOpenDetails, charInfo.name, styleOpenChallengeDetails );								
					}
					
					// move the next element down based on this one's height
					rOpenChallenge.y += rOpenChallenge.height + 3;
				}
			}
		}
		else
		{
			GUI.Label( Master2D.Rectangle( "Challenges_OpenFeedback" ), translator.Translate( "loading_open" ), styleFeedback );
		}
		
		//---------------------- SELECTED CHALLENGE ---------------------//
		Master2D.Image( "Challenges_SelectedPanel" );
		
		// The detail branch uses characterDict and levelDict without checks, relying on Start
		// having set them before enabling OnGUI.
		if( selectedChallenge == null )
		{
			// text instructing the user to select a challenge
			GUI.Label( Master2D.Rectangle( "Challenges_SelectedPanel" ), translator.Translate( "no_selection" ), styleFeedback );
		}
		else
		{
			// get character info
			CharacterInformation charInfo = characterDict.GetPrefab( selectedChallenge.character.id ).GetComponent<CharacterInformation>();
			
			// title
			string title = translator.TranslateReplace( "selected_title", new string[]{ selectedChallenge.challenger.firstName } );
			
			// localized level name
			string levelName = levelDict ? translator.Translate( levelDict.GetLevel( selectedChallenge.levelId ).scene ) : string.Empty;
			
			// detail	
			GUI.Label( Master2D.Rectangle( "Challenges_SelectedTitle" ), title, styleSelectedTitle );
			// Grid cells are (column, row): column 0 holds labels and column 1 their values, with
			// row 0 the level and row 1 the score.
			GUI.Label( Master2D.Rectangle( "Challenges_SelectedDetails", 0, 0 ), translator.Translate( "level" ), styleSelectedChallengeDetailsLeft );	
			GUI.Label( Master2D.Rectangle( "Challenges_SelectedDetails", 1, 0 ), levelName, styleSelectedChallengeDetailsRight );
			GUI.Label( Master2D.Rectangle( "Challenges_SelectedDetails", 0, 1 ), translator.Translate( "score" ), styleSelectedChallengeDetailsLeft );	
			GUI.Label( Master2D.Rectangle( "Challenges_SelectedDetails", 1, 1 ), selectedChallenge.score.ToString(), styleSelectedChallengeDetailsScore );	
			
			// character name
			Master2D.Image( "Challenges_SelectedStats" );
			// Name and portrait come from the local prefab, while the stat bars below show the
			// blueprint's own stats from the challenge.
			GUI.Label( Master2D.Rectangle( "Challenges_SelectedCharacter" ), charInfo.name, styleSelectedCharacter );
			
			// draw stat bars
			Turntable.DrawStatBar( "attack", "Challenges_SelectedBars", statBarBG, statBarFG, 0, selectedChallenge.character.attack, PlayerCharSettings.maxValue, translator );
			// Bars are scaled against PlayerCharSettings.maxValue, one per row from 0 to 2, drawn
			// by Turntable's shared stat bar routine.
			Turntable.DrawStatBar( "defence", "Challenges_SelectedBars", statBarBG, statBarFG, 1, selectedChallenge.character.defence, PlayerCharSettings.maxValue, translator );
			Turntable.DrawStatBar( "speed", "Challenges_SelectedBars", statBarBG, statBarFG, 2, selectedChallenge.character.speed, PlayerCharSettings.maxValue, translator );			
			
			// character image
			GUI.DrawTexture( Master2D.Rectangle( "Challenges_SelectedPortrait" ), charInfo.portrait );
            
			// accept button
			if( ButtonManager.Button("Challenges_Accept", new GUIContent( translator.Translate( "acceptchallenge" ) ) ) )
			{
				// The flag is set on every press, so clicks during the fade, on either button,
				// start no second load.
				if( !navigating )
				{
					// store info
					PlayerCharSettings.lastLevelID = levelDict.GetLevel( selectedChallenge.levelId ).scene;
					// These statics carry the chosen level and challenge into the level selection
					// scene.
					LevelLoading.levelInfo = levelDict.GetLevel( selectedChallenge.levelId );
					GameSession.activeChallenge = selectedChallenge;
					
					// go to level selection					
					SceneLoader.FadeAndLoadScene( "_Menu_LevelSelection" );
				}
								
				// Set outside the check so it stays true after the first press.
				navigating = true;
			}
		}
		
		// back button
		if( ButtonManager.Button("Challenges_Back", new GUIContent( translator.Translate( "_Menu_Main" ) ) ) )
		{
			// Shares the navigating flag with the accept button, so only the first button pressed
			// leads anywhere.
			if( !navigating )
			{
				// go back to main menu
				SceneLoader.FadeAndLoadScene( "_Menu_Main" );
			}
							
			navigating = true;
		}				
	}
	
	// loads all open challenges
	protected IEnumerator LoadChallenges()
	{		
		// Asks for up to numChallenges challenges, passing the "hash" parameter from Support, or
		// an empty string if it has none.
		GetChallengeRequest req = new GetChallengeRequest( numChallenges, Support.GetParameter("hash", string.Empty) );		
		yield return req.Start();
		
		// The result may be null or empty; OnGUI handles both as no open challenges.
		openChallenges = req.result;
		
		// automatically select the first challenge
		if( openChallenges != null && openChallenges.Count > 0 )
		{
			// The first challenge is selected automatically, and pictures are fetched only when
			// there is at least one challenge.
			selectedChallenge = openChallenges[0];
			StartCoroutine( DownloadPictures() );
		}
		
		challengesLoaded = true;
	}
	
	// downloads pictures of open challenges
	protected IEnumerator DownloadPictures()
	{
		// Pictures load one after another; rows keep drawing each challenger's current picture
		// while loading runs.
		foreach( Challenge challenge in openChallenges )
			yield return challenge.challenger.LoadPicture();
	}
	
}
