using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengeFriend : MonoBehaviour {
	#region variables
	#region control-fields
	/// <summary>A counter that indicates if the screen is busy executing a search.</summary>
	protected int _busy = 0;
	public bool busy { get { return _busy > 0; } }
	/// <summary>A flag that indicates that enter has been pressed for filtering</summary>
	protected bool enterPressed;
	#endregion
	#region assigned
	#region object-references
	/// <summary>The translator for the multilingual text.</summary>
	protected Translator translator;
	#endregion
	#region data
	/// <summary>The list of friends on this screen.</summary>
	protected List<Person> friends;
	/// <summary>The place where we filter the search</summary>
	protected string currentFilter = string.Empty;
	/// <summary>The last value of the filter</summary>
	protected string lastFilter;
	/// <summary>The currently selected friend.</summary>
	protected Person selectedFriend;
	/// <summary>Indicates that the popup should be displayed</summary>
	public bool showPopup;
	/// <summary>The message on the popup.</summary>
	protected string popupMessage;
	/// <summary>The number of tiles per page.</summary>
	protected int tilesPerPage = 15;
	#endregion
	#region appearance
	/// <summary>The original horizontal size of the friend tiles, in pixels.</summary>
	protected float tileWidth;
	/// <summary>The original vertical size of the friend tiles, in pixels.</summary>
	protected float tileHeight;
	/// <summary>The original horizontal size of the friend pics, in pixels.</summary>
	protected float pictureWidth;
	/// <summary>The original vertical size of the friend pics, in pixels.</summary>
	protected float pictureHeight;
	/// <summary>The value list area</summary>
	protected Rect listArea;
	/// <summary>The black background for the popup window.</summary>
	public Texture2D blackBG;
	/// <summary>The left page button in the normal state.</summary>
	public Texture2D leftArrowNormal;
	/// <summary>The right page button in the normal state.</summary>
	public Texture2D rightArrowNormal;
	/// <summary>The left page button in the hover state.</summary>
	public Texture2D leftArrowHover;
	/// <summary>The right page button in the hover state.</summary>
	public Texture2D rightArrowHover;
	/// <summary>The left page button in the disabled state.</summary>
	public Texture2D leftArrowDisabled;
	/// <summary>The right page button in the disabled state.</summary>
	public Texture2D rightArrowDisabled;
	/// <summary>The thumb border in the unselected state.</summary>
	public Texture2D thumbBorderNormal;
	/// <summary>The thumb border in the selected state.</summary>
	public Texture2D thumbBorderSelected;
	/// <summary>The thickness of the thumb border, in pixels.</summary>
	public float borderThickness;
	/// <summary>The index of the first friend on the current page.</summary>
	protected int firstOnPage;
	/// <summary>Indicate if there is another page after the current one.</summary>
	protected bool hasNextPage;
	/// <summary>Indicate if the current page is not the first.</summary>
	protected bool hasPrevPage;
	/// <summary>The style for the title label.</summary>
	public GUIStyle styleTitle;
	/// <summary>The style for the "search" label.</summary>
	public GUIStyle styleSearchLabel;
	/// <summary>The style for the filter field.</summary>
	public GUIStyle styleSearchField;
	/// <summary>The style for the search button.</summary>
	public GUIStyle styleSearchButton;
	/// <summary>The style for the "loading friends" and "no friends" messages.</summary>
	public GUIStyle styleFeedback;
	/// <summary>The style for the friends' names</summary>
	public GUIStyle styleUsernames;
	/// <summary>The style for the pagination buttons.</summary>
	public GUIStyle stylePageButtons;
	#endregion
	#endregion
	#endregion
	/// <summary>
	/// Waits for resources to be loaded, finishes the initialization, sets timers.
	/// </summary>
	private IEnumerator Start () {
		enabled = false;
		firstOnPage = 0;
		StartCoroutine(Refresh());
		translator = Languages.GetTranslator("localization");
		yield return Languages.WaitForTranslator();
		
		if (Support.GetParameter("mode") == "redirect") {
			yield return LevelInitialization.WaitUntilReady();
			GameObject levelGO = GameObject.FindGameObjectWithTag("LevelInfoDict");
			LevelInfoDict levelDict = levelGO.GetComponent<LevelInfoDict>();
			LevelLoading.levelInfo = levelDict.GetLevel(PlayerCharSettings.lastLevelID);
			GameObject charGO = GameObject.FindGameObjectWithTag("CharPrefabDict");
			CharPrefabDict charDict = charGO.GetComponent<CharPrefabDict>();
			LevelLoading.playerPrefab = charDict.GetPrefab(PlayerCharSettings.characterName);
		}
		enabled = true;
		yield break;
	}
	
	#region gui and navigation
	/// <summary>
	/// Allows the player to select a friend or search for one.
	/// </summary>
	void OnGUI () {
		GUI.enabled = !working;

		GUI.DrawTexture(Master2D.Rectangle("Challenge_Backdrop"), LevelLoading.levelInfo.background, ScaleMode.ScaleAndCrop);
			
		GUI.Label(Master2D.Rectangle("Challenge_Title"), translator.Translate("title"), styleTitle);

		Master2D.Image("FriendSelector_ListArea");
		Master2D.Image("FriendSelector_FilterArea");
		
		GUI.Label(Master2D.Rectangle("FriendSelector_FilterLabel"), translator.Translate("filter"), styleSearchLabel);
		GUI.SetNextControlName("filter");
		currentFilter = GUI.TextField(Master2D.Rectangle("FriendSelector_FilterField"), currentFilter, styleSearchField);
		enterPressed = Event.current.isKey && ((Event.current.keyCode == KeyCode.Return) || (Event.current.keyCode == KeyCode.KeypadEnter)) && GUI.GetNameOfFocusedControl() == "filter";		
		bool buttonPressed = ButtonManager.Button ("FriendSelector_FilterButton", GUIContent.none, false, ButtonType.regular, GUIStyles.GetStyle("button_blank", translator.font));
		Texture2D filterArrow = Master2D.Rectangle("FriendSelector_FilterButton").Contains(Event.current.mousePosition) ? rightArrowHover : rightArrowNormal;
		GUI.DrawTexture(Master2D.Rectangle("FriendSelector_FilterButton"), filterArrow);
		
		if (buttonPressed || enterPressed) {
			Filter();
		}
		
		if (busy) {
			GUI.Label(Master2D.Rectangle("FriendSelector_Grid"), translator.Translate("collecting"), styleFeedback);
		} else if (friends == null || friends.Count == 0) {
			GUI.Label(Master2D.Rectangle("FriendSelector_Grid"), translator.Translate("no_friends"), styleFeedback);
		} else {
			Rect tileRect = Master2D.Rectangle("FriendSelector_Tile");
			Rect pictureRect = Master2D.Rectangle("FriendSelector_Thumb");
			Rect nameRect = Master2D.Rectangle("FriendSelector_Name");
			Vector2 picOffset = new Vector2(pictureRect.x - tileRect.x, pictureRect.y - tileRect.y);
			Vector2 nameOffset = new Vector2(nameRect.x - tileRect.x, nameRect.y - tileRect.y);
			
			foreach (Person friend in friends) {
				if(ButtonManager.ChallengeFriendButton (friend.id, tileRect, pictureRect, nameRect, selectedFriend == friend, 
						friend.name, styleUsernames, friend.picture, thumbBorderSelected, thumbBorderNormal, borderThickness, picOffset, nameOffset)) {
					selectedFriend = selectedFriend == friend ? null : friend;
				}
				
				tileRect.x += tileRect.width;
				float endOfRowX = Master2D.Rectangle("FriendSelector_Grid").x + Master2D.Rectangle("FriendSelector_Grid").width;
				float maxLandingX = endOfRowX - tileRect.width;
			    if (tileRect.x > maxLandingX + 1) {
					tileRect.x = Master2D.Rectangle("FriendSelector_Grid").x;
					tileRect.y += tileRect.height;
				}
			}
		
		}
		
		if (hasPrevPage) {
			if (ButtonManager.Button("FriendSelector_Prev", GUIContent.none) && !busy) {
				LoadPrevPage();
			}
			Texture2D arrow = Master2D.Rectangle("FriendSelector_Prev").Contains(Event.current.mousePosition) ? leftArrowHover : leftArrowNormal;
			GUI.DrawTexture(Master2D.Rectangle("FriendSelector_PrevIcon"), arrow);
		} 
		
		if (hasNextPage) {
			if (ButtonManager.Button("FriendSelector_Next", GUIContent.none) && !busy) {
				LoadNextPage();
			}
			Texture2D arrow = Master2D.Rectangle("FriendSelector_Next").Contains(Event.current.mousePosition) ? rightArrowHover : rightArrowNormal;
			GUI.DrawTexture(Master2D.Rectangle("FriendSelector_NextIcon"), arrow);
		}
		
		// button for "back"
		if(ButtonManager.Button ("Challenge_Cancel", new GUIContent(translator.Translate("back")))) {
			working = true;
			SceneLoader.FadeAndLoadScene("_Menu_EndMatch");
		}

		GUI.enabled = selectedFriend != null;
		// button to send the challenge
		if(ButtonManager.Button ("Challenge_Challenge", new GUIContent(translator.Translate("challenge")))) {
			if (challenging) {
				return;
			}
			
			challenging = true;
			working = true;
			StartCoroutine(DoChallenge(selectedFriend.id));
		}
	}
	
	
	protected IEnumerator DoChallenge (string friendId) {
		SetChallengeRequest req = new SetChallengeRequest(GameSession.gameId, friendId, Support.GetParameter("language"));
		yield return req.Start();
		string feedback = req.result ? "popup_success" : "popup_failed";
		popupMessage = translator.Translate(feedback);
		
		GameObject msggo = GameObject.FindWithTag("Message");
		Message msg = msggo.GetComponent<Message>();
		yield return msg.SetMessage(feedback);

		working = false;
		challenging = req.result;
		if (req.result) {
			SceneLoader.FadeAndLoadScene("_Menu_Main");
		}
	}
	
	private bool working;
	private bool challenging;
	#endregion

	#region searching and pagination
	/// <summary>
	/// Refreshes the list if the filter has changed.
	/// </summary>
	protected void Filter () {
		if (currentFilter != lastFilter) {
			firstOnPage = 0;
			StartCoroutine(Refresh());
		}
	}
	
	/// <summary>
	/// Sets the current page to the page after the current one and refreshes the list, if a next page is available.
	/// </summary>
	protected void LoadNextPage () {
		if (hasNextPage) {
			firstOnPage += tilesPerPage;
			StartCoroutine(Refresh());
		}
	}
	
	/// <summary>
	/// Sets the current page to the page before the current one and refreshes the list, if a previous page is
	/// available.
	/// </summary>
	protected void LoadPrevPage () {
		if (hasPrevPage) {
			firstOnPage -= tilesPerPage;
			StartCoroutine(Refresh());
		}
	}
	
	/// <summary>
	/// Loads one more element than the current page size to check for next pages.
	/// </summary>
	protected IEnumerator Refresh () {
		_busy++;
		lastFilter = currentFilter;
		FriendsRequest fr = new FriendsRequest();
		fr.SetFilter(currentFilter);
		fr.SetLimit(tilesPerPage + 1, firstOnPage);
		yield return fr.Start();
		if (fr.result == null) {
			_busy--;
			yield break;
		}
		friends = fr.result;
		hasPrevPage = firstOnPage > 0 ? true : false;
		hasNextPage = false;
		// if there are more entries than tiles per page, then there is another page. In either case do not show the
		// one-extra we loaded to check. These weird checks and re-checks are so we don't have to load the entire
		// friends list (could be 5k+) just to see if there are for example 47 or 51 friends on the current search.
		while (friends.Count > tilesPerPage) {
			friends.RemoveAt(friends.Count - 1);
			hasNextPage = true;
		}
		
		StartCoroutine(DownloadPictures());
		_busy--;
	}
	
	/// <summary>
	/// Waits for all thumbnails in the selector list to download.
	/// </summary>
	protected IEnumerator DownloadPictures () {
		foreach (Person friend in friends) {
			yield return friend.LoadPicture();
		}
	}
	#endregion
}
