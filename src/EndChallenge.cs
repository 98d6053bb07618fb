/*
 * Shows the result screen after a challenge match: the challenger on the left panel and the local
 * player on the right, each with portrait, name, picture and score, plus the upload status and a
 * button back to the end-of-match menu. Start keeps the component disabled, so OnGUI does not run,
 * until the translator and level data are ready and the backdrop is chosen. OnGUI then reads
 * GameSession and Scoring every frame, so the status text follows GameSession.busy and
 * GameSession.challengeComplete as they change.
 */
using UnityEngine;
using System.Collections;

public class EndChallenge : MonoBehaviour {

	protected bool uploadingSuccess;
	protected bool uploading;
	
	protected Translator screenTranslator;
	
	protected bool isWinner;							//isWinner = player won challenge
	
	protected LevelInfoDict levelDict;
	protected CharPrefabDict charDict;
	protected Texture2D backdrop;
	
	public Texture2D nameBackground;
	
	//------------------------------------------------------------
	
	private IEnumerator Start () {	//Setups variables
		enabled = false;
		
		if (GameSession.activeChallenge != null) {			//Check to see if player won the challenge
			// The test is strictly greater, so a tie with the challenger's score counts as a loss,
			// as does having no active challenge.
			isWinner = Scoring.total > GameSession.activeChallenge.score;
		} else {
			isWinner = false;
		}
		
	//Language setup
		screenTranslator = Languages.GetTranslator("localization");
		yield return Languages.WaitForTranslator();
		yield return LevelInitialization.WaitUntilReady();
		GameObject charGO = GameObject.FindGameObjectWithTag("CharPrefabDict");		//Finds location for getting prefab / image of player character  (already in game now, changed from loading level)
		charDict = charGO.GetComponent<CharPrefabDict>();
		
		GameObject levelGO = GameObject.FindGameObjectWithTag("LevelInfoDict");		//Finds the dict for backgrounds
		levelDict = levelGO.GetComponent<LevelInfoDict>();
		
	//Setup background
		if (GameSession.activeChallenge != null) {										//If there is a challenge, use its level
			// The backdrop falls through three sources: the challenged level, then the level last
			// played, then level 0.
			backdrop = levelDict.GetLevel(GameSession.activeChallenge.levelId).background;
			
		} else if (LevelLoading.levelInfo != null) {		//play from where they started
			backdrop = LevelLoading.levelInfo.background;
			
		} else {
			backdrop = levelDict.GetLevel(0).background;	//Level zero
		}
		
		enabled = true;
		yield break;
	}
	
	//------------------------------------------------------------
	
	void OnGUI () {
	
	//Static Background and title
		GUI.DrawTexture(Master2D.Rectangle("EndChallenge_Backdrop"), backdrop);
		string title = isWinner ? screenTranslator.Translate("title_won") : screenTranslator.Translate("title_lost");  //2 Separate msgs
		GUI.Label(Master2D.Rectangle("EndChallenge_Title"), title, GUIStyles.GetStyle("screen_title", screenTranslator.font));
		
		Master2D.Image("EndChallenge_LPanel");		//Show the character panels
		Master2D.Image("EndChallenge_RPanel");

		GUIStyle labelStyleText = GUIStyles.GetStyle("cent_white_22", screenTranslator.font);		//Style for winner/loser
		// This repeats the isWinner test every frame. When the player wins, the challenger on the
		// left is labelled loser; otherwise the left panel is labelled winner, including when
		// there is no challenge.
		if (GameSession.activeChallenge != null && Scoring.total > GameSession.activeChallenge.score) {		//Depending on who won/lost, give texts
			GUI.Label(Master2D.Rectangle("EndChallenge_LPanelTitle"), screenTranslator.Translate("loser"), labelStyleText);
			GUI.Label(Master2D.Rectangle("EndChallenge_RPanelTitle"), screenTranslator.Translate("winner"), labelStyleText);
		
		} else {
			GUI.Label(Master2D.Rectangle("EndChallenge_LPanelTitle"), screenTranslator.Translate("winner"), labelStyleText);
			GUI.Label(Master2D.Rectangle("EndChallenge_RPanelTitle"), screenTranslator.Translate("loser"), labelStyleText);
		}
		
		// The charDict check skips the portrait while the Unity object is missing. The portrait
		// comes from the prefab of the character the challenger used.
		if (GameSession.activeChallenge != null && charDict) {		//Left panel (they are being challenged)
			Texture2D portrait = charDict.GetPrefab(GameSession.activeChallenge.character.id)
				.GetComponent<CharacterInformation>().portrait;
			GUI.DrawTexture(Master2D.Rectangle("EndChallenge_LPanelPortrait"), portrait, ScaleMode.ScaleToFit);
		}
		
		// With no player prefab the image stays null and the right panel shows no portrait.
		Texture2D image = LevelLoading.playerPrefab ?
				LevelLoading.playerPrefab.GetComponent<CharacterInformation>().portrait : null;
		if (image) {
			GUI.DrawTexture(Master2D.Rectangle("EndChallenge_RPanelPortrait"), image, ScaleMode.ScaleToFit);
		}
		
		GUIStyle labelNameText = GUIStyles.GetStyle("cent_white_16", screenTranslator.font);		//Style setup for name
		if (GameSession.activeChallenge != null) {
			GUI.Label(Master2D.Rectangle("EndChallenge_LPanelName"), GameSession.activeChallenge.challenger.name, labelNameText);
		}
		
		if (GameSession.user != null) {
			GUI.Label(Master2D.Rectangle("EndChallenge_RPanelName"), GameSession.user.name, labelNameText);
		}
		
		//Fade out name background
		GUI.color = new Color(1, 1, 1, 0.2f);			//Semi-transparent name background
		// GUI.color tints every following draw, so both name strips are drawn at 20% alpha. The
		// colour is reset to white before the pictures so they are drawn fully opaque.
		Rect lname = Master2D.Rectangle("EndChallenge_LPanelUser");
		Rect rname = Master2D.Rectangle("EndChallenge_RPanelUser");
		GUI.DrawTexture (lname, nameBackground);
		GUI.DrawTexture (rname, nameBackground);
		
		GUI.color = Color.white;
		
		if (GameSession.activeChallenge != null) {
			// The picture is a square as tall as the name strip, placed at its left edge: a 200x40
			// strip gets a 40x40 picture at its origin.
			GUI.DrawTexture(new Rect(lname.x, lname.y, lname.height, lname.height), GameSession.activeChallenge.challenger.picture);	
		}
		
		if (GameSession.user != null) {
			GUI.DrawTexture(new Rect(rname.x, rname.y, rname.height, rname.height), GameSession.user.picture);
		}
		
//Shows the score for both players
		string scrText = screenTranslator.Translate("score");
		GUIStyle scrStyle = GUIStyles.GetStyle("left_white_16", screenTranslator.font);
		Master2D.TextWithOutline(Master2D.Rectangle("EndChallenge_LPanelScoreLabel"), scrText, scrStyle);
		Master2D.TextWithOutline(Master2D.Rectangle("EndChallenge_RPanelScoreLabel"), scrText, scrStyle);

		GUIStyle scrValStyle = GUIStyles.GetStyle("left_yellow_22", screenTranslator.font);
		if (GameSession.activeChallenge != null) {
			Master2D.TextWithOutline(Master2D.Rectangle("EndChallenge_LPanelScoreValue"), GameSession.activeChallenge.score.ToString(), scrValStyle);
		}
		Master2D.TextWithOutline(Master2D.Rectangle("EndChallenge_RPanelScoreValue"), Scoring.total.ToString(), scrValStyle);

	//Bottom panel
		Master2D.Image("EndChallenge_MessagePanel");

		GUIStyle messageStyle = GUIStyles.GetStyle("cent_white_12", screenTranslator.font);
		Master2D.TextWithOutline(Master2D.Rectangle("EndChallenge_MessageLabel"), screenTranslator.Translate("message"), messageStyle);

		// While an upload is in progress the message reads uploading; afterwards challengeComplete
		// picks success or failed.
		string messageKey = GameSession.busy ? "uploading" : (GameSession.challengeComplete ? "success" : "failed");
		Master2D.TextWithOutline(Master2D.Rectangle("EndChallenge_MessageValue"), screenTranslator.Translate(messageKey), messageStyle);

		// the next button
		if (!GameSession.busy &&
				ButtonManager.Button("EndChallenge_MessageButton", new GUIContent(screenTranslator.Translate("next")))) {
			// Because !GameSession.busy is checked first, Button is not called during an upload,
			// so the next button is neither drawn nor clickable until the upload ends.
			SceneLoader.FadeAndLoadScene("_Menu_EndMatch");
		}
		
	}

}
