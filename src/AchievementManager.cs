/*
 * Signs the player in through PlayGameServices, reports achievement unlocks and leaderboard
 * scores, and opens the achievement and leaderboard screens. Initialize must run first: it sets
 * the singleton and subscribes to GPGManager's auth events. Those events and AuthenticateUser's
 * direct paths all end in ProcessAuthentication, which hides the connecting overlay and refreshes
 * achievement data on success. On the first result after Initialize it also moves the game to the
 * menu or tutorial state. Static report methods translate game-side keys through the two lookup
 * tables and send nothing unless an instance exists and the player is signed in, while a separate
 * IAchievement cache loaded through Social.LoadAchievements backs the completion and lookup
 * helpers.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;

public class AchievementManager : MonoBehaviour 
{
	#region VARIABLES / ATTRIBUTES
	/// <summary>
	/// Cache of the platform's achievement list, set by ProcessLoadedAchievements and left null
	/// when nothing has loaded or a load returned no entries.
	/// </summary>
	private IAchievement[] _achievements;
	#endregion /////////////////////////
	
	#region VARIABLES / ATTRIBUTES - Static
	/// <summary>
	/// Becomes true after the first authentication result following Initialize; until then
	/// ProcessAuthentication treats a result as the startup one that picks the first menu state.
	/// </summary>
	private static bool _initialAuthenticate = false;
	/// <summary>
	/// True only while a sign-in started by AuthenticateUser is pending, so the failure popup
	/// appears for that sign-in and not for other failures.
	/// </summary>
	private static bool _inputAuthenticate   = false;

	private static bool  _connecting = false;
	/// <summary>
	/// Time.time when an achievement or leaderboard screen was last opened; both Show methods
	/// ignore calls within 2 seconds of it. Because it starts at 0, calls in the first 2 seconds of
	/// play are ignored too.
	/// </summary>
	private static float _timeConnect = 0.0f;
	#endregion /////////////////////////
	
	#region VARIABLES / ATTRIBUTES - Singleton
	private static AchievementManager _instance;
	public  static AchievementManager Instance{get{return _instance;}}
	#endregion /////////////////////////
	
	#region IMPLEMENTATION - Internal
	/// <summary>
	/// Must run before any other member is used, since it sets the singleton and hooks the events
	/// that drive ProcessAuthentication. Resetting _initialAuthenticate makes the next result act
	/// as the startup one again.
	/// </summary>
	public void Initialize()
	{
		_instance = this;
		
		_initialAuthenticate = false;
		
		GPGManager.authenticationSucceededEvent += OnAchievementLoginSuccess;
        GPGManager.authenticationFailedEvent    += OnAchievementLoginFailure;
	}
		
	void OnDestroy()
	{
		// Unhooks the static events so they stop calling into a destroyed component.
		GPGManager.authenticationSucceededEvent -= OnAchievementLoginSuccess;
        GPGManager.authenticationFailedEvent    -= OnAchievementLoginFailure;
	}
	
	public void AuthenticateUser()
	{
		// Old devices skip sign-in entirely; the failure path still runs so the startup state
		// change happens.
		if(AdManager.OldDevice)
		{
			ProcessAuthentication(false);
			return;
		}
		
		// When not signed in, the result arrives later through the GPGManager events, and
		// ProcessAuthentication hides the overlay shown here.
		if(!IsUserAuthenticated("Authentication"))
		{
			_inputAuthenticate = true;
			UIManager.Instance.ShowConnecting(true, "ConnectGooglePlay");
			PlayGameServices.authenticate();
		}
		else
		{
			// Already signed in: the success path runs at once, with no overlay.
			ProcessAuthentication(true);
		}
	}
	
	private void ProcessAuthentication(bool success)
	{
		if(success)
		{
			Debug.Log("User Authenticated Successfully, checking achievements");
			PlayGameServices.reloadAchievementAndLeaderboardData();
			GameManager.Instance.SaveData.UpdateAllAchievements();
			UIManager.Instance.ShowConnecting(false, string.Empty);
		}
		else
		{
			Debug.Log("Failed to authenticate");
			UIManager.Instance.ShowConnecting(false, string.Empty);
			// The popup needs both flags. Because _initialAuthenticate is only set further below,
			// a failure of the startup attempt never shows it, and afterwards only user-started
			// sign-ins do.
			if(_initialAuthenticate && _inputAuthenticate)
			{
				UIManager.Instance.ShowPopup("PopupErrorGooglePlay");
			}
		}
		
		// Cleared on every result so a later failure that AuthenticateUser did not start is not
		// treated as user-started.
		_inputAuthenticate = false;
		
		if(!_initialAuthenticate)
		{
			_initialAuthenticate = true;
			
			// Runs once per Initialize, on success or failure: players with a saved Tutorial key
			// go to MENU, others to MENU_TUTORIAL.
			GameManager.Instance.AttemptChangeState(PlayerPrefs.HasKey("Tutorial") ? GameManager.GameState.MENU : GameManager.GameState.MENU_TUTORIAL);
		}
	}
	
	private void OnAchievementLoginSuccess(string str)
	{
		ProcessAuthentication(true);
	}
	
	private void OnAchievementLoginFailure(string str)
	{
		ProcessAuthentication(false);
	}
	
	/// <summary>
	/// Any exception from isSignedIn counts as not signed in; reason only labels the log line.
	/// </summary>
	public static bool IsUserAuthenticated(string reason)
	{
		bool authenticated = false;
		
		try
		{
			authenticated = PlayGameServices.isSignedIn();
		}
		catch(Exception)
		{
			authenticated = false;
		}
		
		if(authenticated)
		{
			Debug.Log("User IS Authenticated for: " + reason);
		}
		else
		{
			Debug.Log("User NOT Authenticated for: " + reason);
		}
	
		return authenticated;
	}
	
	public static bool ShowAchievementUI()
	{
		// Returns true while throttled, so callers see no sign-in failure. With _timeConnect at
		// 10.0 and Time.time at 11.5 the gap is 1.5, under 2, so the screen is not opened. False
		// means the player is not signed in.
		if(Time.time - _timeConnect < 2.0f || _connecting)
		{
			return true;
		}
		
		if(IsUserAuthenticated("ShowAchievementUI"))
		{
			PlayGameServices.showAchievements();
			_timeConnect = Time.time;
			return true;
		}
		
		return false;
	}
	
	public static bool ShowLeaderboardUI()
	{
		// Same throttle and return rule as ShowAchievementUI, sharing _timeConnect, so opening
		// either screen blocks both for 2 seconds.
		if(Time.time - _timeConnect < 2.0f || _connecting)
		{
			return true;
		}
		
		if(IsUserAuthenticated("ShowLeaderboardUI"))
		{
			PlayGameServices.showLeaderboards();
			_timeConnect = Time.time;
			return true;
		}
		return false;
	}
	#endregion /////////////////////////
	
    #region IMPLEMENTATION - Static
	/// <summary>
	/// Maps game-side leaderboard keys to platform IDs; ReportLeaderboardScore only submits keys
	/// found here.
	/// </summary>
	public static Dictionary<string, string> leaderboardLookup = new Dictionary<string, string >() {
																{"singleScore", 	"LEADERBOARD_ID_singleScore"},
																{"singlePellet", 	"LEADERBOARD_ID_singlePellet"},
																{"singleEnemy", 	"LEADERBOARD_ID_singleEnemy"},
																{"singleChaser", 	"LEADERBOARD_ID_singleChaser"},
																{"singleRooms", 	"LEADERBOARD_ID_singleRooms"}};
	
	/// <summary>
	/// Maps game-side achievement keys to platform IDs for UpdateAchievementProgress; keys missing
	/// here are logged and dropped.
	/// </summary>
	public static Dictionary<string, string> achievementLookup = new Dictionary<string, string >() {
																{"singleScore1", 	"ACHIEVEMENT_ID_singleScore1"},
																{"singleScore2", 	"ACHIEVEMENT_ID_singleScore2"},
																{"singleScore3", 	"ACHIEVEMENT_ID_singleScore3"},
																{"singlePellet1", 	"ACHIEVEMENT_ID_singlePellet1"},
																{"singlePellet2", 	"ACHIEVEMENT_ID_singlePellet2"},
																{"singlePellet3", 	"ACHIEVEMENT_ID_singlePellet3"},
																{"singleEnemy1", 	"ACHIEVEMENT_ID_singleEnemy1"},
																{"singleEnemy2", 	"ACHIEVEMENT_ID_singleEnemy2"},
																{"singleEnemy3", 	"ACHIEVEMENT_ID_singleEnemy3"},
																{"singleRooms1", 	"ACHIEVEMENT_ID_singleRooms1"},
																{"singleRooms2", 	"ACHIEVEMENT_ID_singleRooms2"},
																{"singleRooms3", 	"ACHIEVEMENT_ID_singleRooms3"},
																{"singleChaser1", 	"ACHIEVEMENT_ID_singleChaser1"},
																{"singleRoomEnemy1","ACHIEVEMENT_ID_singleRoomEnemy1"},
																{"totalChaser1", 	"ACHIEVEMENT_ID_totalChaser1"},
																{"totalScore1", 	"ACHIEVEMENT_ID_totalScore1"},
																{"totalScore2", 	"ACHIEVEMENT_ID_totalScore2"},
																{"totalScore3", 	"ACHIEVEMENT_ID_totalScore3"},
																{"totalPellet1", 	"ACHIEVEMENT_ID_totalPellet1"},
																{"totalPellet2", 	"ACHIEVEMENT_ID_totalPellet2"},
																{"totalPellet3", 	"ACHIEVEMENT_ID_totalPellet3"},
																{"totalEnemy1", 	"ACHIEVEMENT_ID_totalEnemy1"},
																{"totalEnemy2", 	"ACHIEVEMENT_ID_totalEnemy2"},
																{"totalEnemy3", 	"ACHIEVEMENT_ID_totalEnemy3"},
																{"totalRooms1", 	"ACHIEVEMENT_ID_totalRooms1"},
																{"totalRooms2", 	"ACHIEVEMENT_ID_totalRooms2"},
																{"totalRooms3", 	"ACHIEVEMENT_ID_totalRooms3"},
																{"totalSwarm1", 	"ACHIEVEMENT_ID_totalSwarm1"},
																{"totalSwarm2", 	"ACHIEVEMENT_ID_totalSwarm2"},
																{"totalSwarm3", 	"ACHIEVEMENT_ID_totalSwarm3"},
																{"totalLevel1", 	"ACHIEVEMENT_ID_totalLevel1"},
																{"totalLevel2", 	"ACHIEVEMENT_ID_totalLevel2"},
																{"totalLevel3", 	"ACHIEVEMENT_ID_totalLevel3"},
																{"totalLevel4", 	"ACHIEVEMENT_ID_totalLevel4"},
																{"totalLevel5", 	"ACHIEVEMENT_ID_totalLevel5"}
																};

	#endregion /////////////////////////
	#region IMPLEMENTATION - Singleton
	/// <summary>
	/// Only values of 100 or more are sent, as an unlock; lower values return false without any
	/// call. For example ("singleScore1", 100, false) unlocks the mapped ID if signed in, while 60
	/// does nothing. Also returns false with no instance or an unknown key.
	/// </summary>
	public static bool UpdateAchievementProgress(string achievementID, float percentageToAdd, bool setPercentage)
	{
		if(_instance == null) return false;
		
		if(achievementLookup.ContainsKey(achievementID))
		{
			if(percentageToAdd >= 100.0f)
			{
				return _instance.ReportAchievementProgress(achievementLookup[achievementID], percentageToAdd);
			}
		}
		else
		{
			Debug.Log("Achievement Key not Found: " + achievementID);
		}
		return false;
	}
	
	/// <summary>
	/// Returns true whenever the player is signed in, even when progress below 100 sends nothing.
	/// </summary>
	private bool ReportAchievementProgress(string achievementID, float progressCompleted)
	{
		if(IsUserAuthenticated("Report Achievement: " + achievementID))
		{
			if (progressCompleted >= 100.0f) 
			{
				PlayGameServices.unlockAchievement(achievementID, true);
			}
			return true;
		}
		else
		{
			Debug.Log("ERROR: GameCenter user not authenticated");
		}
		
		return false;
	}
	
	public static void ReportLeaderboardScore(string leaderboard, int score)
	{
		// Does nothing with no instance or when not signed in; unknown keys are only logged.
		if(_instance == null) return;
		
		if(IsUserAuthenticated("Report Leaderboard: " + leaderboard))
		{
			if(leaderboardLookup.ContainsKey(leaderboard))
			{
				PlayGameServices.submitScore(leaderboardLookup[leaderboard], score);
			}
			else
			{
				Debug.Log("No Leaderboard with id: " + leaderboard);
			}
		}
	}
	
	private void ProcessLeaderboardReport(bool success)
	{
		if(success)
		{
			Debug.Log("Leaderboard Report Success!");
		}
		else
		{
			Debug.Log("Leaderboard Report Failure!");
		}
	}
	
	public bool ResetAchievements()
	{
		if(IsUserAuthenticated("ResetAchievements"))
		{
			return true;
		}
		
		return false;
	}
	
	private void LoadAchievements()
	{
		// Asynchronous: the loaded list arrives in ProcessLoadedAchievements.
		Social.LoadAchievements(ProcessLoadedAchievements);
	}
	
	public static Action<bool> OnGameCenterLogin;
	
	private void ProcessLoadedAchievements(IAchievement[] achievements)
	{
		// The old cache is dropped first, so a failed or empty load leaves it null rather than
		// stale.
		if(_achievements != null)
		{
			_achievements = null;
		}
		
		if(achievements == null || achievements.Length == 0)
		{
			Debug.Log("Error: no achievements found");
		}
		else
		{
			Debug.Log("Got " + achievements.Length + " achievements");
			_achievements = achievements;
		}
	}
 
	/// -- CALLBACKS -- 
	private void ProcessResetAchievements(bool status)
	{
		if(status)
		{
			if(_achievements != null)
			{
				_achievements = null;
			}
	  	    // Reloads the cache so completion checks see the reset state.
	  	    LoadAchievements();
			Debug.Log("Achievements successfully resetted!");
		}
		else
		{
			Debug.Log("Achievements reset failure!");
		}
	}
 
	/// <summary>
	/// Linear search of the cache; false when it is not loaded, the ID is absent, or the entry is
	/// not completed.
	/// </summary>
	private bool IsAchievementComplete(string achievementID)
	{
		if(_achievements != null)
		{
			foreach(IAchievement achieve in _achievements)
			{
				if(achieve.id == achievementID && achieve.completed)
				{
 					return true;
				}
			}
		}
		return false;
	}
 
	private void ProcessAchievementProgress(bool success)
	{
		if(success)
		{
			Debug.Log("UPDATED ACHIEVEMENT!");
		}
		else
		{
			Debug.Log("FAILED TO UPDATE ACHIEVEMENT");
		}
	}
	
	/// <summary>
	/// Returns the first cached entry with this ID, or null when the cache is not loaded or the ID
	/// is absent.
	/// </summary>
	private IAchievement GetAchievement(string achievementID)
	{
		if(_achievements != null)
		{
			foreach(IAchievement achieve in _achievements)
			{
				if(achieve.id == achievementID)
				{
					return achieve;
				}
			}
		}
	
		return null;
	}
    #endregion /////////////////////////
	
	
	#region IMPLEMENTATION - Update Methods
	private void OnApplicationPause(bool pause)
	{
	}
	#endregion /////////////////////////
}
