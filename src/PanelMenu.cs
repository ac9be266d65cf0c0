/*
 * Runs the main menu. Enable(true) shows the options, store and offer buttons, enables
 * colliderGame and pulses the label. Enable(false) hides those buttons, disables the collider and
 * clears the label. The Press and Release handlers darken and restore button visuals, and
 * OnButton_Start asks GameManager to reset into PREGAME.
 */
using UnityEngine;

public class PanelMenu : MonoBehaviour {
	public UILabel label;
	public UISprite spriteOptions;
	public UISprite spriteStore;
	public UISprite spriteStoreIcon;
	public Collider colliderGame;
	public GameObject objOffer;

	public void Enable(bool showText){
		gameObject.SetActive(true);

		if(showText){
			label.alpha = 1f;
			// The label fades from 1 to 0 over 1.5 s, and PingPong keeps it fading back and forth.
			TweenAlpha t = TweenAlpha.Begin(label.gameObject, 1.5f, 0f);
			t.style = UITweener.Style.PingPong;

			spriteOptions.cachedTransform.parent.gameObject.SetActive(true);
			spriteStore.cachedTransform.parent.gameObject.SetActive(true);
			objOffer.transform.parent.gameObject.SetActive(true);

			colliderGame.enabled = true;
		}else{
			label.alpha = 0f;
			TweenAlpha.Begin(label.gameObject, 0f, 0f);	// stops a pulse left by Enable(true)

			spriteOptions.cachedTransform.parent.gameObject.SetActive(false);
			spriteStore.cachedTransform.parent.gameObject.SetActive(false);
			objOffer.transform.parent.gameObject.SetActive(false);

			colliderGame.enabled = false;
		}
	}
	public void Disable(){
		gameObject.SetActive(false);
	}

	public void OnButton_Start(){
		GameManager.Instance.AttemptGameReset(GameManager.GameState.PREGAME);
	}

	public void OnButton_Options_Press()	{ spriteOptions.color = Color.black; }
	public void OnButton_Options_Release()	{ spriteOptions.color = Color.white; }

	public void OnButton_Store_Press()		{ spriteStore.color = Color.black; spriteStoreIcon.color = Color.black; }
	public void OnButton_Store_Release()	{ spriteStore.color = Color.white; spriteStoreIcon.color = Color.white; }

	/// <summary>
	/// The offer object is hidden while the button is held and shown again on release.
	/// </summary>
	public void OnButton_Offer_Press()		{ objOffer.SetActive(false); }
	public void OnButton_Offer_Release()	{ objOffer.SetActive(true); }
	public void OnButton_Offer_Click()		{ AdManager.ShowAd_AdColonyVideoOffer(true, true); }
}
