/*
 * Manages a stats panel with one row for each PlayerSaveData.StatType value. Initialize has to run
 * first: it clones the grid's first child row until there is a row for every stat type, then lays
 * out the grid. Enable fills the rows from save data and tweens the panel in. Disable tweens it
 * out and, through the tween's finished callback, deactivates the object. A timed analytics event
 * covers each viewing, and Toggle keeps panelActive in step with these calls.
 */
using UnityEngine;

public class PanelStats : MonoBehaviour
{
	// =============================================
	// Public Variables
	// =============================================
	#region Public Variables
	public UITweener tween;
	public Transform statGrid;
	#endregion
	
	// =============================================
	// Private Variables
	// =============================================
	#region Private Variables
	ItemStat[] statItems;
	bool panelActive = false;
	#endregion
	
	// =============================================
	// Properties
	// =============================================
	#region Properties
	public bool PanelActive { get { return panelActive; } }
	#endregion
	
	// =============================================
	// Public Functions
	// =============================================
	#region Public Functions
	public void Initialize()
	{
		// DisplayStats casts each index back to StatType, so row i shows the stat whose enum value
		// is i.
		statItems = new ItemStat[System.Enum.GetValues(typeof(PlayerSaveData.StatType)).Length];
		
		// Grab first stat item
		statItems[0] = statGrid.GetChild(0).GetComponent<ItemStat>();
		
		// Instantiate additional items
		for (int i = 1; i < statItems.Length; ++i)
		{
			GameObject item = (GameObject)Instantiate(statItems[0].gameObject, statItems[0].transform.position, statItems[0].transform.localRotation);
			
			// Set name
			item.name = (i < 10 ? "0" + i.ToString() : i.ToString()) + "_Stat";
			
			// Set parent and scale
			item.transform.parent = statGrid;
			// Reparenting through transform.parent keeps world scale, so local scale is set back
			// to one afterwards.
			item.transform.localScale = Vector3.one;
			
			// Assign component
			statItems[i] = item.GetComponent<ItemStat>();
		}
		
		statGrid.GetComponent<UIGrid>().Reposition();
	}
	
	public void Enable()
	{
		gameObject.SetActive(true);
		DisplayStats();
		AnalyticsManager.LogTimedEvent("Stats Viewed");
		
		// Clears the callback that Disable set, so that finishing the entry tween does not call
		// OnTween_Disable and hide the panel again.
		tween.callWhenFinished = string.Empty;
		tween.Play(true);
	}
	
	public bool Toggle()
	{
		if (panelActive)
		{
			Disable();
		}
		else
		{
			Enable();
		}
		
		// Only Toggle updates panelActive; calling Enable or Disable directly leaves the flag as
		// it was.
		panelActive = !panelActive;
		return panelActive;
	}
	
	void DisplayStats()
	{
		string statName, statValue;
		PlayerSaveData data = GameManager.Instance.SaveData;
		
		for (int i = 0; i < statItems.Length; ++i)
		{
			data.GetStat((PlayerSaveData.StatType)i, out statName, out statValue);
			// The last argument is true for rows 0, 2, 4 and so on, which alternates the rows.
			statItems[i].SetStat(statName, statValue, (i % 2 == 0));
		}
	}
	
	public void Disable()
	{
		// Start tween animation
		tween.Play(false);
		tween.callWhenFinished = "OnTween_Disable";
		AnalyticsManager.EndTimedEvent("Stats Viewed");
	}
	
	void OnTween_Disable()
	{
		gameObject.SetActive(false);
	}
	#endregion
	
	void OnDestroy()
	{
		// Clean up analytics
		if (gameObject.activeSelf)
		{
			AnalyticsManager.EndTimedEvent("Stats Viewed");
		}
	}
}
