/*
 * Keeps the static state of the current player session: the signed-in user, the server id of the
 * last saved game, the active challenge and whether it was completed. LoadUser and LogOff fetch or
 * clear the user through request objects. Save runs SaveGame as a coroutine that posts the score
 * and the chosen fighter's stats, then reports completion when a challenge is active. Reset clears
 * the game and challenge state but keeps the user.
 */
using System.Collections;
using UnityEngine;

public static class GameSession
{
	private static int _gameId = -1;
	private static Person _user;
	private static Challenge _activeChallenge;
	private static bool _challengeComplete;

	/// <summary>
	/// This is a count rather than a flag, so overlapping loads and saves keep busy true until the
	/// last one finishes. A SaveGame that returns early never changes it.
	/// </summary>
	private static int _busy;
	
	
	public static Person user { get { return _user; } }
	
	public static int gameId { get { return _gameId; } set { _gameId = value; } }
	
	public static Challenge activeChallenge
	{
		get
		{
			return _activeChallenge;
		}
		set
		{
			_activeChallenge = value;
		}
	}
	
	public static bool saved { get { return _gameId != -1; } }
	
	public static bool challengeComplete { get { return _challengeComplete; } }
	public static bool loggedIn { get { return _user != null; } }
	
	public static bool busy { get { return _busy > 0; } }
	

	public static IEnumerator LoadUser()
	{
		_busy++;
		
		UserRequest ur = new UserRequest();
		yield return ur.Start();
		
		_user = ur.result;
		if(_user != null)
			_user.LoadPicture();
		
		_busy--;
	}
	
	public static IEnumerator LogOff()
	{
		if(!loggedIn)
		{
			Debug.LogWarning("[WARNING] - GameSession.LogOff called when not logged in.");
			yield break;
		}

		LogoutRequest req = new LogoutRequest();
		yield return req.Start();
		
		if (req.result)
		{
			_user = null;
			
			if (Application.loadedLevelName != "_Menu_Main")
				SceneLoader.FadeAndLoadScene("_Menu_Main");
		}
		else
			Debug.LogWarning("[WARNING] - Logout failed.");
	}

	public static void Reset()
	{
		_gameId = -1;
		_challengeComplete = false;
		_activeChallenge = null;
	}

	public static Coroutine Save()
	{
		return Coroutines.Run(SaveGame());
	}
	
	
	private static IEnumerator SaveGame()
	{
		string fbParameter = Support.GetParameter("facebook");
		// Saving is skipped in the editor, or when the facebook parameter reads "0" or "false" in
		// any letter case. In those cases gameId and challengeComplete keep their current values.
		if(fbParameter == "0" || fbParameter.ToLower() == "false" || Application.isEditor)
			yield break;
		
		_busy++;

		CharacterInformation charInfo = LevelLoading.playerPrefab.GetComponent<CharacterInformation>();
		string facebookId = loggedIn ? user.id : string.Empty;

		SaveRequest sr = new SaveRequest(Scoring.total, charInfo.id, charInfo.speed, charInfo.attack, charInfo.defence, LevelLoading.levelInfo.id, facebookId);
		yield return sr.Start();
		_gameId = sr.result;
		
		if (activeChallenge != null)
		{	
			CompleteRequest cr = new CompleteRequest(activeChallenge.hash, Scoring.total, charInfo.id, charInfo.speed, charInfo.attack, charInfo.defence,Support.GetParameter("language"));
			yield return cr.Start();
			_challengeComplete = cr.result;
		}
		
		_busy--;
	}
	
}
