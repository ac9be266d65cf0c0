/*
 * Steps through tutorial pages, one for each entry in spriteCircles, showing the page sprite and
 * highlighting the matching circle. Enable resets to the first page, records the mode flags,
 * starts a timed analytics event and tweens the panel in. Next and Previous wrap around the pages,
 * except in intro mode: there Previous stops at the first page, and going past the last page saves
 * the "Tutorial" preference and switches to the menu. Disable tweens out and deactivates through
 * the tween callback, which also ends the analytics event.
 */
using UnityEngine;

public class PanelTutorial : MonoBehaviour
{
	// =============================================
	// Public Variables
	// =============================================
	#region Public Variables
	public UITweener tween;
	public UISprite spriteTutorial;
	public UISprite[] spriteCircles;
	public Color circleColor;
	#endregion
	
	// =============================================
	// Private Variables
	// =============================================
	#region Private Variables
	int tutIndex;
	bool panelActive = false;

	bool bOptions = false;
	bool bIntro = false;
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
	public void Enable(bool options, bool intro)
	{
		// Show
		gameObject.SetActive(true);
		
		// Reset circles
		foreach (UISprite sprite in spriteCircles)
		{
			// All circles are cleared here because DisplayTutorial clears only the circle of the
			// page shown before.
			sprite.color = Color.white;
		}
		
		tutIndex = 0;
		DisplayTutorial(tutIndex);

		// The same flag picks the event name in OnTween_Disable and OnDestroy, so the event that
		// ends matches the one logged here.
		bOptions = options;
		bIntro = intro;
		AnalyticsManager.LogTimedEvent(bOptions ? "Tutorial Options" : "Tutorial Pause");

		tween.callWhenFinished = string.Empty;
		tween.Play(true);
	}
	
	public bool Toggle(bool options)
	{
		if (panelActive)
		{
			Disable();
		}
		else
		{
			Enable(options, false);
		}


		panelActive = !panelActive;
		return panelActive;
	}
	
	public void OnButton_Next()
	{
		AudioManager.Instance.PlayUISelectAudio();

		int newIndex = tutIndex + 1;

		// With four circles, Next on page 3 gives 4, which finishes the intro or wraps to page 0.
		if (newIndex >= spriteCircles.Length)
		{
			if (bIntro)
			{
				PlayerPrefs.SetInt("Tutorial", 1);
				PlayerPrefs.Save();
				// Called directly, not through Toggle, so panelActive keeps its value.
				Disable();
				GameManager.Instance.AttemptChangeState(GameManager.GameState.MENU);
				return;
			}
			else
			{
				newIndex = 0;
			}
		}

		DisplayTutorial(newIndex);
	}
	
	public void OnButton_Previous()
	{
		AudioManager.Instance.PlayUISelectAudio();

		int newIndex = tutIndex - 1;

		if (newIndex < 0)
		{
			// With four circles, Previous on page 0 goes to page 3 outside intro mode and stays on
			// page 0 in intro mode.
			newIndex = bIntro ? 0 : spriteCircles.Length - 1;
		}
		
		DisplayTutorial(newIndex);
	}

	public void DisplayTutorial(int index)
	{
		// Update UIs
		spriteCircles[tutIndex].color = Color.white;
		// Set after the reset above, so showing the same index again leaves it highlighted.
		spriteCircles[index].color = circleColor;
		// Page numbers are one-based, e.g. index 0 shows "Tutorial_01".
		spriteTutorial.spriteName = "Tutorial_0" + (index+1).ToString();
		tutIndex = index;
	}
	
	public void Disable()
	{
		// Start tween animation
		tween.Play(false);
		tween.callWhenFinished = "OnTween_Disable";
	}
	
	void OnTween_Disable()
	{
		gameObject.SetActive(false);
		AnalyticsManager.EndTimedEvent(bOptions ? "Tutorial Options" : "Tutorial Pause");
	}
	#endregion

	void OnDestroy()
	{
		// Clean up analytics
		if (gameObject.activeSelf)
		{
			AnalyticsManager.EndTimedEvent(bOptions ? "Tutorial Options" : "Tutorial Pause");
		}
	}
}
