// Stand-in helper for the service plugins (not any library's code): runs their answers on a later frame, as the real plugins answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A hidden scene object, made on demand, whose Update runs the actions queued on earlier frames.</summary>
internal class PluginDispatcher : MonoBehaviour
{
	static PluginDispatcher sInstance;

	readonly List<KeyValuePair<int, Action>> mQueue = new List<KeyValuePair<int, Action>>();

	/// <summary>Runs a on a later frame (never inside this call).</summary>
	internal static void Later(Action a)
	{
		if (sInstance == null)
		{
			GameObject go = new GameObject("PluginDispatcher");
			sInstance = go.AddComponent<PluginDispatcher>();
		}
		sInstance.mQueue.Add(new KeyValuePair<int, Action>(Time.frameCount, a));
	}

	void Update()
	{
		int frame = Time.frameCount;
		List<Action> due = new List<Action>();
		for (int i = 0; i < mQueue.Count; i++)
		{
			if (mQueue[i].Key < frame)
			{
				due.Add(mQueue[i].Value);
				mQueue.RemoveAt(i);
				i--;
			}
		}
		foreach (Action a in due)
		{
			a();
		}
	}
}
