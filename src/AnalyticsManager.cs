/*
 * Starts a Flurry analytics session, forwards plain and timed events to it, and turns raw run
 * statistics into coarse range labels for event parameters. Each Get...Threshold method tests its
 * upper bounds in ascending order. So a bucket holds its lower bound but not its upper one, and
 * values below the first bound, negatives included, land in the first bucket.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsManager : MonoBehaviour 
{
	/// <summary>
	/// For example 10000 fails score &lt; 10000 and passes score &lt; 50000, giving "10,000 -
	/// 50,000"; a value equal to an endpoint shared by two labels belongs to the higher range.
	/// </summary>
	public static string GetScoreThreshold(int score)
	{
		if(score < 5000)
		{
			return "0 - 5,000";
		}
		else
		if(score < 10000)
		{
			return "5,000 - 10,000";
		}
		else
		if(score < 50000)
		{
			return "10,000 - 50,000";
		}
		else
		if(score < 100000)
		{
			return "50,000 - 100,000";
		}
		else
		if(score < 200000)
		{
			return "100,000 - 200,000";
		}
		else
		if(score < 500000)
		{
			return "200,000 - 500,000";
		}
		else
		if(score < 1000000)
		{
			return "500,000 - 1,000,000";
		}
		else
		if(score < 2000000)
		{
			return "1,000,000 - 2,000,000";
		}
		else
		if(score < 5000000)
		{
			return "2,000,000 - 5,000,000";
		}
		else
		if(score < 10000000)
		{
			return "5,000,000 - 10,000,000";
		}
		else
		{
			return "10,000,000+";
		}
	}
	
	public static string GetMultiplierThreshold(int multiplier)
	{
		if(multiplier < 5)
		{
			return "0 - 5";
		}
		else
		if(multiplier < 10)
		{
			return "5 - 10";
		}
		else
		if(multiplier < 15)
		{
			return "10 - 15";
		}
		else
		if(multiplier < 25)
		{
			return "15 - 25";
		}
		else
		if(multiplier < 50)
		{
			return "25 - 50";
		}
		else
		if(multiplier < 75)
		{
			return "50 - 75";
		}
		else
		if(multiplier < 100)
		{
			return "75 - 100";
		}
		else
		{
			return "100+";
		}
	}
	
	public static string GetPelletThreshold(int pellets)
	{
		if(pellets < 50)
		{
			return "0 - 50";
		}
		else
		if(pellets < 100)
		{
			return "50 - 100";
		}
		else
		if(pellets < 200)
		{
			return "100 - 200";
		}
		else
		if(pellets < 350)
		{
			return "200 - 350";
		}
		else
		if(pellets < 500)
		{
			return "350 - 500";
		}
		else
		if(pellets < 750)
		{
			return "500 - 750";
		}
		else
		if(pellets < 1000)
		{
			return "750 - 1000";
		}
		else
		{
			return "1000+";
		}
	}
	
	public static string GetEnemyThreshold(int enemies)
	{
		// Zero and negative counts get their own "0" bucket, so the next label "1 - 5" covers 1 to
		// 4.
		if(enemies < 1)
		{
			return "0";
		}
		else
		if(enemies < 5)
		{
			return "1 - 5";
		}
		else
		if(enemies < 10)
		{
			return "5 - 10";
		}
		else
		if(enemies < 15)
		{
			return "10 - 15";
		}
		else
		if(enemies < 20)
		{
			return "15 - 20";
		}
		else
		if(enemies < 30)
		{
			return "20 - 30";
		}
		else
		if(enemies < 50)
		{
			return "30 - 50";
		}
		else
		{
			return "50+";
		}
	}
	
	/// <summary>
	/// Takes seconds as a float: 89.9 gives "60 - 90 Seconds" and 90.0 gives "90 - 120 Seconds".
	/// </summary>
	public static string GetTimeThreshold(float time)
	{
		if(time < 15.0f)
		{
			return "0 - 15 Seconds";
		}
		else
		if(time < 30.0f)
		{
			return "15 - 30 Seconds";
		}
		else
		if(time < 60.0f)
		{
			return "30 - 60 Seconds";
		}
		else
		if(time < 90.0f)
		{
			return "60 - 90 Seconds";
		}
		else
		if(time < 120.0f)
		{
			return "90 - 120 Seconds";
		}
		else
		if(time < 180.0f)
		{
			return "120 - 180 Seconds";
		}
		else
		if(time < 240.0f)
		{
			return "180 - 240 Seconds";
		}
		else
		if(time < 300.0f)
		{
			return "240 - 300 Seconds";
		}
		else
		if(time < 360.0f)
		{
			return "300 - 360 Seconds";
		}
		else
		if(time < 420.0f)
		{
			return "360 - 420 Seconds";
		}
		else
		if(time < 480.0f)
		{
			return "420 - 480 Seconds";
		}
		else
		{
			return "480+ Seconds";
		}
	}

	public void Initialize()
	{
        // Opens the Flurry session that the static Log and End methods report into.
        FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false);
	}

	/// <summary>
	/// Builds one "PARAM: key, VALUE: value" line per pair in the dictionary's enumeration order;
	/// an empty dictionary gives string.Empty.
	/// </summary>
	public static string PrintOutDictionary(Dictionary<string, string> dict)
	{
		string result = string.Empty;
		
		foreach(KeyValuePair<string, string>pair in dict)
		{
			result += ("PARAM: " + pair.Key + ", VALUE: " + pair.Value + "\n");
		}
		
		return result;
	}
	
	public static void LogEvent(string eventName)
	{
        FlurryAndroid.logEvent(eventName, false);
	}
	
	public static void LogEventParameters(string eventName, Dictionary<string, string> parameters)
	{
        FlurryAndroid.logEvent(eventName, parameters, false);
	}
	
	public static void LogTimedEvent(string eventName)
	{
        // Same call as LogEvent but with the timed flag set, so the event stays open until
        // EndTimedEvent is called with the same name.
        FlurryAndroid.logEvent(eventName, true);
	}
	
	public static void LogTimedEventParameters(string eventName, Dictionary<string, string> parameters)
	{
        FlurryAndroid.logEvent(eventName, parameters, true);
	}
	
	public static void EndTimedEvent(string eventName)
	{
        FlurryAndroid.endTimedEvent(eventName);
	}
	public static void EndTimedEventParameters(string eventName, Dictionary<string, string> parameters)
	{
        FlurryAndroid.endTimedEvent(eventName);
	}
}
