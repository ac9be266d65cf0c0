// Stand-in for the Flurry analytics plugin (not its code): logs each session start, event with its parameters, and timed-event end.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool enableLogging, bool enableTestAds)
	{
		Debug.Log("[Flurry] onStartSession " + apiKey);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Debug.Log("[Flurry] logEvent " + eventName + (isTimed ? " (timed)" : ""));
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		StringBuilder sb = new StringBuilder();
		if (parameters != null)
		{
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				if (sb.Length > 0)
				{
					sb.Append(", ");
				}
				sb.Append(pair.Key).Append('=').Append(pair.Value);
			}
		}
		Debug.Log("[Flurry] logEvent " + eventName + (isTimed ? " (timed)" : "") + " {" + sb + "}");
	}

	public static void endTimedEvent(string eventName)
	{
		Debug.Log("[Flurry] endTimedEvent " + eventName);
	}
}
