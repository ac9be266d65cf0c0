// Stand-in for the Play Game Services plugin (not its code): never signed in; authentication fails on a later frame; the rest only logs.
using System;
using UnityEngine;

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;

	internal static void RaiseAuthenticationFailed(string reason)
	{
		if (authenticationFailedEvent != null)
		{
			authenticationFailedEvent(reason);
		}
	}
}

public static class PlayGameServices
{
	/// <summary>Answers GPGManager.authenticationFailedEvent on a later frame.</summary>
	public static void authenticate()
	{
		Debug.Log("[PlayGameServices] authenticate");
		PluginDispatcher.Later(() => GPGManager.RaiseAuthenticationFailed("Sign-in is not available"));
	}

	public static bool isSignedIn()
	{
		return false;
	}

	public static void reloadAchievementAndLeaderboardData()
	{
		Debug.Log("[PlayGameServices] reloadAchievementAndLeaderboardData");
	}

	public static void showAchievements()
	{
		Debug.Log("[PlayGameServices] showAchievements");
	}

	public static void showLeaderboards()
	{
		Debug.Log("[PlayGameServices] showLeaderboards");
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		Debug.Log("[PlayGameServices] unlockAchievement " + achievementId);
	}

	public static void submitScore(string leaderboardId, long score)
	{
		Debug.Log("[PlayGameServices] submitScore " + leaderboardId + " " + score);
	}
}
