/*
 * Shows the end-of-run results panel. Enable hides the reward, caches ads and starts
 * DisplayExperience, which fades the panel in, turns the score into experience, fills the
 * experience bar and levels the player up each time the bar fills, then saves and reveals the run
 * statistics. While the bar fills, FeedGlobber loops a score sound whose pitch rises every 0.1 s,
 * until DisplayExperience stops it and resets expPitch. Disable stops every coroutine before it
 * plays an exit animation and hides the object. Awake tints the body and shadow bones with the
 * saved level colour.
 */
using UnityEngine;
using SmoothMoves;
using Helpers;
using System.Collections;

public class PanelResults : MonoBehaviour
{
	// =============================================
	// Public Variables
	// =============================================
	#region Public Variables
	public BoneAnimation animBase;
	public ParticleSystem minionVFX;

	public UISlider sliderExperience;
	public UILabel labelLevel;
	public UILabel labelReward;
	public UISprite spriteRanks;
	public UISprite spriteReward;
	public UILabel labelPellets;
	public UILabel labelEnemies;
	public UILabel labelChasers;
	public UILabel labelRooms;

	public ParticleSystem colorVFX;
	public ParticleSystem levelVFX;

	public GameObject experienceObjects;
	public GameObject endgameObjects;
	#endregion
	
	// =============================================
	// Private Variables
	// =============================================
	#region Private Variables

	// Globber feed pitch variables
	private float expPitch = 1;
	/// <summary>
	/// Added to expPitch on each 0.1 s tick of FeedGlobber, so after two seconds of feeding the
	/// pitch has gone from 1 to 1.2.
	/// </summary>
	private float expPitchIncrease = 0.01f;

	#endregion
	
	// =============================================
	// Unity Messages
	// =============================================
	#region Unity Messages
	void Awake()
	{
		Color levelColor = GameManager.Instance.SaveData.LevelColor;
		animBase.SetBoneColor("Body", levelColor, 1);
		animBase.SetBoneColor("Shadow", levelColor, 1);
		spriteRanks.spriteName = "GooglePlay";
	}
	#endregion
	
	// =============================================
	// Public Functions
	// =============================================
	#region Public Functions
	public void Enable()
	{		
		animBase.enabled = true;
		animBase.mRenderer.enabled = true;
		
		endgameObjects.SetActive(false);
		
		// The panel starts fully transparent and DisplayExperience raises it to 1 only after its
		// half-second entry wait.
		GetComponent<UIPanel>().alpha = 0f;
		gameObject.SetActive(true);
		spriteReward.alpha = 0f;

		// Stays empty until the first level-up writes the retries gained during this run.
		labelReward.text = string.Empty;

		// Cache ads
		AdManager.CacheAd_ChartboostAd(CBLocation.OnMenuResults);
		AdManager.CacheAd_ChartboostAd(CBLocation.Default);

		StartCoroutine("DisplayExperience");
	}
	
	public void Disable(bool reset)
	{
		// This also halts FeedGlobber, whose loop has no exit of its own.
		StopAllCoroutines();
		
		animBase.Play(reset ? "Monitor_06_Exit" : "Monitor_05_Exit");
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Must be started with StartCoroutine; it waits half a second for an exit animation before it
	/// turns the animation and its renderer off.
	/// </summary>
	public IEnumerator DisableAnim()
	{		
		yield return new WaitForSeconds(0.5f);
		
		animBase.enabled = false;
		animBase.mRenderer.enabled = false;
	}
	#endregion
	
	// =============================================
	// Events
	// =============================================
	#region Events
	public void OnButton_Reset_Press()
	{
		AudioManager.Instance.PlayUIMiniGameWinAudio();
		animBase.Play("Monitor_06_Static");
	}
	
	public void OnButton_Reset_Release()
	{
		animBase.Play("Monitor_06_On");
	}
	
	public void OnButton_Menu_Press()
	{
		AudioManager.Instance.PlayUIBackAudio();
		animBase.Play("Monitor_05_Static");
	}
	
	public void OnButton_Menu_Release()
	{
		animBase.Play("Monitor_05_On");
	}
	#endregion
	
	// =============================================
	// Private Functions
	// =============================================
	#region Private Functions
	
	IEnumerator DisplayExperience()
	{
		PlayerSaveData saveData = GameManager.Instance.SaveData;
		int retriesGained = 0;
		// Every 1000 points give one unit of experience, e.g. a score of 2500 gives 2.5.
		float expGained = (float)ScoreManager.Score / 1000;
		float expAdd = 0;
		float expCurrent = saveData.Experience;
		float expThreshold = saveData.ExperienceThreshold;
		
		animBase.Play("Experience_Entry", PlayMode.StopAll);
		
		yield return new WaitForSeconds(0.5f);
		
		GetComponent<UIPanel>().alpha = 1;
		
		animBase.Play("Calculating_Score_Idle");
		experienceObjects.SetActive(true);
		// The slider takes a fraction, e.g. 30 of a 120 threshold shows a quarter-filled bar.
		sliderExperience.value = expCurrent / expThreshold;
		labelLevel.text = "Level " + saveData.Level;

		// Begin feeding process
		StartCoroutine("FeedGlobber");
		while (expAdd < expGained)
		{
			// Adds half of the remaining gain per second, so each segment of the bar takes at most
			// about two seconds whatever the score.
			expAdd += expGained * Time.deltaTime * 0.5f; // x2 For feeding time
			sliderExperience.value = (expCurrent + expAdd) / expThreshold;
			
			if (expCurrent + expAdd >= expThreshold)
			{
				// Integer division sets the reward: levels 0 to 3 give 1 retry, 4 to 8 give 2, and
				// 9 to 13 give 3.
				int retriesAmt = ((saveData.Level + 1) / 5) + 1;
				GameManager.Instance.PlayerLevelUp(retriesAmt);
				
				/// Change color when necessary
				if (saveData.NewColor)
				{
					Color newColor = saveData.LevelColor;
					colorVFX.startColor = newColor;
					colorVFX.transform.GetChild(0).particleSystem.startColor = newColor;
					colorVFX.Play();
					animBase.SetBoneColor("Body", newColor, 1);
					animBase.SetBoneColor("Shadow", newColor, 1);
				}
				else
				{
					levelVFX.Play();
				}
				
				retriesGained += retriesAmt;
				expCurrent = 0;
				// Only the part not yet added carries over: with 8 of 10 experience and 5 gained,
				// the bar fills at an expAdd of 2, and the next level then receives the remaining
				// 3 from zero.
				expGained -= expAdd;
				expAdd = 0;
				// Read again after PlayerLevelUp so the next bar segment uses whatever threshold
				// the save data now reports.
				expThreshold = saveData.ExperienceThreshold;
				
				spriteReward.alpha = 1f;
				labelLevel.text = "Level " + saveData.Level;
				labelReward.text = "+ " + retriesGained;
				
				AudioManager.Instance.PlayUILevelUpAudio();
				animBase.Play("Level_Up");
			}
			// Yielding 0 resumes on the next frame, so the bar advances once per frame by that
			// frame's deltaTime.
			yield return 0;
		}
		
		// The fractional part is dropped when saving, e.g. 2.7 remaining experience is stored as
		// 2.
		GameManager.Instance.SaveData.Experience = (int)(expGained + expCurrent);
		GameManager.Instance.SaveData.SaveToFile();
		
		minionVFX.Stop();
		// Stopping by string name works only because FeedGlobber was started by name.
		StopCoroutine("FeedGlobber");
		AudioManager.Instance.StopScoreSoundAudio();
		
		// Reset so that the sound loop of the next run starts again at normal pitch.
		expPitch = 1;
		animBase.Play("Calculating_Score_Exit");
		animBase.PlayQueued("Globber_Idle");
		animBase.Play("Lower_Monitors_Entry");
		
		yield return new WaitForSeconds(0.5f);
		
		endgameObjects.SetActive(true);
		
		int pellets, enemies, chasers, rooms;
		ScoreManager.Instance.GetStats(out pellets, out enemies, out chasers, out rooms);
		// The n0 format adds group separators for the current culture and no decimals, e.g. 12345
		// becomes "12,345" in English.
		labelPellets.text = string.Format("{0:n0}", pellets);
		labelEnemies.text = string.Format("{0:n0}", enemies);
		labelChasers.text = string.Format("{0:n0}", chasers);
		labelRooms.text = string.Format("{0:n0}", rooms);
	}
	
	IEnumerator FeedGlobber()
	{
		minionVFX.Play();
		
		// Never ends by itself; DisplayExperience or Disable has to stop it.
		while (true)
		{
			AudioManager.Instance.PlayScoreSoundAudio(expPitch);
			expPitch += expPitchIncrease;
			yield return new WaitForSeconds(0.1f);
		}
	}
	#endregion
}
