// Stand-in for the A* Pathfinding Project's Seeker and AstarPath (not its code): a path is computed at once and handed back on a later frame.
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	Path mPending;
	OnPathDelegate mCallback;
	int mFrame;

	/// <summary>
	/// Computes p now and calls back from a later frame's Update. A newer
	/// request replaces one not yet delivered.
	/// </summary>
	public Path StartPath(Path p, OnPathDelegate callback, int graphMask = -1)
	{
		p.Compute();
		mPending = p;
		mCallback = callback;
		mFrame = Time.frameCount;
		return p;
	}

	void Update()
	{
		if (mPending == null || Time.frameCount <= mFrame)
		{
			return;
		}
		Path p = mPending;
		OnPathDelegate callback = mCallback;
		mPending = null;
		mCallback = null;
		if (callback != null)
		{
			callback(p);
		}
	}
}

/// <summary>Named by src's delegates only.</summary>
public class AstarPath : MonoBehaviour
{
}
