/*
 * Shows the in-game score, multiplier and retries, along with a floating world-space label that
 * adds up points earned close together. Each SetScore call with an added amount grows scoreAdd,
 * moves the label to the given position and restarts DisplayScoreWorld. That coroutine plays a
 * sound whose pitch rises, drifts the label upward for one second, then hides it and resets the
 * running total and pitch. Disable does the same reset at once.
 */
using UnityEngine;
using System.Collections;

public class PanelScore : MonoBehaviour
{
	// =============================================
	// Public Variables
	// =============================================
	#region Public Variables
	public UILabel labelScore;
	public UILabel labelMultiplier;
	public UILabel labelRetries;
	public UILabel labelScoreWorld;
	public UILabel labelMultiplierWorld;
	#endregion
	
	// =============================================
	// Private Variables
	// =============================================
	#region Private Variables
	private int scoreAdd;
	// Score feed variables
	private float scorePitch = 1;
	private float scorePitchIncrease = 0.04f;
	#endregion
	
	// =============================================
	// Public Functions
	// =============================================
	#region Public Functions
	public void Enable(bool showAddScore = true)
	{
		gameObject.SetActive(true);
	}
	
	public void Disable()
	{
		StopAllCoroutines();
		labelScoreWorld.alpha = 0;
		scoreAdd = 0;
		scorePitch = 1;
		gameObject.SetActive(false);
	}
	
	public void SetScore(int amt)
	{
		labelScore.text = string.Format("{0:n0}", amt);
	}
	
	public void SetScore(int amt, int amtAdd, Vector3 pos)
	{
		labelScore.text = string.Format("{0:n0}", amt);
		
		scoreAdd += amtAdd;
		labelScoreWorld.text = string.Format("{0:n0}", scoreAdd);
		labelScoreWorld.cachedTransform.position = pos;
		labelScoreWorld.alpha = 1;
		// Restarting the coroutine restarts the one-second timer, so hits less than a second apart
		// keep adding up, e.g. 50 and then 30 show 80.
		StopAllCoroutines();
		
		// Only start coroutine if active
		if (gameObject.activeSelf)
			StartCoroutine("DisplayScoreWorld");
	}
	
	IEnumerator DisplayScoreWorld()
	{
		float timer = 1;
		// Dividing by the one-second timer leaves 0.002 units per second, applied to the label's
		// local position each frame.
		Vector3 moveRate = new Vector3(0, 0.002f, 0) / timer;
		
		AudioManager.Instance.PlayScoreSoundAudio(scorePitch);
		// Each score within the same display raises the pitch by 0.04, so the third one in a row
		// plays at 1.08.
		scorePitch += scorePitchIncrease;
		
		while (timer > 0)
		{
			
			float dt = Time.deltaTime;
			labelScoreWorld.cachedTransform.localPosition += moveRate * dt;
			timer -= dt;
			yield return 0;
		}
		
		labelScoreWorld.alpha = 0;
		scoreAdd = 0;
		scorePitch = 1;
	}
	
	public void SetMultiplier(int amt)
	{
		labelMultiplier.text = "x " + amt.ToString();
	}
	
	public void SetRetries(int amt)
	{
		labelRetries.text = "x " + amt.ToString();
	}	
	#endregion
}
