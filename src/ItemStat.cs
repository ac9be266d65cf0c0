using UnityEngine;

/// <summary>
/// One row of the stats panel: a stat's name and value, on a background that alternates by row.
/// </summary>
public class ItemStat : MonoBehaviour
{
	// =============================================
	// Public Variables
	// =============================================
	#region Public Variables
	public UILabel labelName;
	public UILabel labelValue;
	/// <summary>
	/// Row background, shown only on alternate rows.
	/// </summary>
	public UISprite spriteBackground;
	#endregion

	// =============================================
	// Public Functions
	// =============================================
	#region Public Functions
	public void SetStat(string statName, string statValue, bool alternateRow)
	{
		labelName.text = statName;
		labelValue.text = statValue;

		spriteBackground.alpha = alternateRow ? 1f : 0f;
	}
	#endregion
}
