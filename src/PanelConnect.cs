using UnityEngine;

/// <summary>
/// The "connecting" notice shown while a service is asked for something (sign-in, video).
/// </summary>
public class PanelConnect : MonoBehaviour
{
	// =============================================
	// Public Variables
	// =============================================
	#region Public Variables
	public UILabel label;
	#endregion

	// =============================================
	// Public Functions
	// =============================================
	#region Public Functions
	public void Enable(string textKey)
	{
		// An empty key localizes to itself: the panel shows without text.
		label.text = Localization.Localize(textKey);
		gameObject.SetActive(true);
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}
	#endregion
}
