/*
 * Shows a modal message. Enable localizes the text, freezes time and shows YES with a decline
 * button when a callback is given, or a lone OK when none is. Either button reports true or false
 * to the callback once, then asks UIManager to hide the popup. Disable restores the time scale.
 */
using UnityEngine;

public class PanelPopup : MonoBehaviour {
	public UILabel labelInfo;
	public UILabel labelButton;
	public GameObject buttonDecline;

	public delegate void PopupCallback(bool accept);
	PopupCallback _callback = null;

	public void Enable(string info, PopupCallback callback = null){
		labelInfo.text = Localization.Localize(info);

		Time.timeScale = 0f;
		// Going by PanelOptions, Mute toggles a channel and passing false skips saving, so only
		// audible channels are silenced here.
		if(!AudioManager.Instance.MuteMusic){ AudioManager.Instance.Mute(AudioManager.VolumeType.MUSIC, false); }
		if(!AudioManager.Instance.MuteSFX){ AudioManager.Instance.Mute(AudioManager.VolumeType.SFX, false); }

		labelButton.text = ((callback != null)? "YES" : "OK");

		gameObject.SetActive(true);
		buttonDecline.SetActive(!(callback == null));

		_callback = callback;
	}
	public void Disable(){
		Time.timeScale = 1f;
		// Channels whose saved volume is above zero are toggled back on, again without saving.
		if(PlayerPrefs.GetInt("volumeMusic") > 0){ AudioManager.Instance.Mute(AudioManager.VolumeType.MUSIC, false); }
		if(PlayerPrefs.GetInt("volumeSFX") > 0){ AudioManager.Instance.Mute(AudioManager.VolumeType.SFX, false); }

		gameObject.SetActive(false);
	}

	public void OnButton_Close(){
		if(_callback != null){
			_callback(true);
			// Clearing the callback stops a second click from calling it again.
			_callback = null;
		}
		UIManager.Instance.HidePopup();
	}
	public void OnButton_Decline(){
		if(_callback != null){
			_callback(false);
			_callback = null;
		}
		UIManager.Instance.HidePopup();
	}
}
