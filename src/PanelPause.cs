using UnityEngine;

public class PanelPause : MonoBehaviour {
	public UILabel labelTutorial;
	public UILabel labelMenu;
	public UILabel labelRetry;
	public UISprite spriteResume;
	public UISprite spriteSFX, spriteMusic;

	public void Enable(){
		gameObject.SetActive(true);

		bool music = !AudioManager.Instance.MuteMusic;
		bool sfx = !AudioManager.Instance.MuteSFX;

		spriteMusic.spriteName = (music)? "MusicIcon" : "MusicIcon_Off";
		UIManager.Instance.UIAnim.Play("Paused_Monitor3_"+((music)?"On":"Off"));
		spriteMusic.MakePixelPerfect();
		spriteSFX.spriteName = (sfx)? "SoundIcon" : "SoundIcon_Off";
		UIManager.Instance.UIAnim.Play("Paused_Monitor4_"+((sfx)?"On":"Off"));
		spriteSFX.MakePixelPerfect();

		// Preloads the pause and retry ads so they are ready if shown from this panel.
		AdManager.CacheAd_ChartboostAd(CBLocation.Pause);
		AdManager.CacheAd_ChartboostAd(CBLocation.Retry);
	}
	public void Disable(){
		gameObject.SetActive(false);
	}

	public void OnButton_Tutorial_Press()	{	labelTutorial.color = Color.black;	}
	public void OnButton_Tutorial_Release()	{	labelTutorial.color = Color.white;	}

	public void OnButton_Menu_Press()		{	labelMenu.color = Color.black;	}
	public void OnButton_Menu_Release()		{	labelMenu.color = Color.white;	}

	public void OnButton_Retry_Press()		{	labelRetry.color = Color.black;	}
	public void OnButton_Retry_Release()	{	labelRetry.color = Color.white;	}

	public void OnButton_Resume_Press()		{	spriteResume.color = Color.black;	}
	public void OnButton_Resume_Release()	{	spriteResume.color = Color.white;	}

	public void OnButton_ToggleSFX_Press()		{	spriteSFX.color = (AudioManager.Instance.MuteSFX)? Color.white:Color.black;	}
	public void OnButton_ToggleSFX_Release()	{	spriteSFX.color = Color.white;	}
	public void OnButton_ToggleSFX(){
		// Mute toggles and, given true, saves; volume is true when SFX is now audible.
		bool volume = !AudioManager.Instance.Mute(AudioManager.VolumeType.SFX, true);

		//really the audio should be able to play at zero volume and still play that fucking animation, omg
		//this is some complicated and fucked up logic
		if(volume){ AudioManager.Instance.PlayUISelectAudio(); }
		else{ AudioManager.Instance.PlayUIMiniGameStopAudio(); }

		UIManager.Instance.UIAnim.Play("Paused_Monitor4_"+((volume)?"On":"Off"));

		spriteSFX.spriteName = (volume)? "SoundIcon" : "SoundIcon_Off";
		spriteSFX.MakePixelPerfect();
	}

	public void OnButton_ToggleMusic_Press()	{	spriteMusic.color = (AudioManager.Instance.MuteMusic)? Color.white:Color.black;	}
	public void OnButton_ToggleMusic_Release()	{	spriteMusic.color = Color.white;	}
	public void OnButton_ToggleMusic(){
		// Same toggle pattern for music.
		bool volume = !AudioManager.Instance.Mute(AudioManager.VolumeType.MUSIC, true);

		//really the audio should be able to play at zero volume and still play that fucking animation, omg
		//this is some complicated and fucked up logic
		if(volume){ AudioManager.Instance.PlayUISelectAudio(); }
		else{ AudioManager.Instance.PlayUIMiniGameStopAudio(); }

		UIManager.Instance.UIAnim.Play("Paused_Monitor3_"+((volume)?"On":"Off"));
		spriteMusic.spriteName = (volume)? "MusicIcon" : "MusicIcon_Off";
		spriteMusic.MakePixelPerfect();
	}

}
