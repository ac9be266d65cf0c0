using UnityEngine;

public class PanelOptions : MonoBehaviour {
	public UILabel labelStats, labelTutorial;
	public UISprite spriteBack;
	public UISprite spriteSFX, spriteMusic;
	public UISprite spriteLeaderboard, spriteAchievements;

	void Awake(){
		// Sprite names are set in code so both buttons use these icons.
		spriteLeaderboard.spriteName = "GooglePlay_02";
		spriteAchievements.spriteName = "GooglePlay_03";
	}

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
	}
	public void Disable(){
		gameObject.SetActive(false);
	}

	public void OnButton_Back_Press()		{	spriteBack.color = Color.black;	}
	public void OnButton_Back_Release()		{	spriteBack.color = Color.white;	}

	public void OnButton_Tutorial_Press()	{	labelTutorial.color = Color.black;	}
	public void OnButton_Tutorial_Release()	{	labelTutorial.color = Color.white;	}

	public void OnButton_Stats_Press()		{	labelStats.color = Color.black;	}
	public void OnButton_Stats_Release()	{	labelStats.color = Color.white;	}

	public void OnButton_Rank_Press()		{	spriteLeaderboard.color = Color.black;	}
	public void OnButton_Rank_Release()		{	spriteLeaderboard.color = Color.white;	}
	//if after attempting to login we do not get authenticated then try the user to log in
	public void OnButton_Rank(){
		AudioManager.Instance.PlayUISelectAudio();
		if(!AchievementManager.ShowLeaderboardUI()){
			AchievementManager.Instance.AuthenticateUser();
		}
	}

	public void OnButton_Achievements_Press()		{	spriteAchievements.color = Color.black;	}
	public void OnButton_Achievements_Release()		{	spriteAchievements.color = Color.white;	}
	public void OnButton_Achievements(){
		AudioManager.Instance.PlayUISelectAudio();
		if(!AchievementManager.ShowAchievementUI()){
			AchievementManager.Instance.AuthenticateUser();
		}
	}

	public void OnButton_ToggleSFX_Press()		{	spriteSFX.color = (AudioManager.Instance.MuteSFX)? Color.white:Color.black;	}
	public void OnButton_ToggleSFX_Release()	{	spriteSFX.color = Color.white;	}
	public void OnButton_ToggleSFX(){
		// Mute toggles the setting and, given true, saves it; its result is the new muted state, so
		// volume is true when sound is now on.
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
		// Same toggle as SFX, for music.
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
