// Stand-in for NGUI's helpers NGUITools, Localization and RealTime (not NGUI's code).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	/// <summary>The first T on go or one of its parents, or null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}
}

/// <summary>
/// Reads the TextAsset "Localization" from Resources once: lines "Key = Value" (a "\n" in a value is
/// a newline). A missing key localizes to itself.
/// </summary>
public static class Localization
{
	static Dictionary<string, string> mTable;

	public static string Localize(string key)
	{
		if (mTable == null)
		{
			Load();
		}
		string value;
		if (mTable.TryGetValue(key, out value))
		{
			return value;
		}
		return key;
	}

	static void Load()
	{
		TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		Dictionary<string, string> table = new Dictionary<string, string>();
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			int eq = line.IndexOf('=');
			if (eq <= 0)
			{
				continue;
			}
			string k = line.Substring(0, eq).Trim();
			string v = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			table[k] = v;
		}
		mTable = table;
	}
}

/// <summary>Unscaled time, unaffected by Time.timeScale.</summary>
public static class RealTime
{
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
