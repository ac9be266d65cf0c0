/*
 * Runs the pause, options, store and death-store screens through button presses, and checks the
 * logged ad, analytics and audio calls, paid purchases, and mute settings that persist across
 * sessions. Popup returns the popup text only while the popup is shown, so null means none is up.
 * Pellets scores by sending pellet messages directly, without walking the globber. PauseToMenu
 * starts a game and leaves it through the pause menu, a round trip that several tests repeat and
 * log.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = GameManager.GameState;

/// <summary>Pause, options, store, and the ad, analytics and audio services.</summary>
public class ScreensTests
{
	static UIManager UI { get { return UIManager.Instance; } }

	static string Popup()
	{
		return UI._pnlPopup.gameObject.activeSelf ? UI._pnlPopup.labelInfo.text : null;
	}

	static void Pellets(int count)
	{
		// Sent through the MessageRouter as ObjectManager sends it, so the score and the
		// ten-pellet bonus count rise without any play.
		for (int i = 0; i < count; i++)
			Welderix.Util.MessageRouter.Instance.SendMessage(new ObjectManager.PelletCollectedMessage(Vector3.zero));
	}

	static void PauseToMenu(GameSession s)
	{
		s.Run("wait 1", "press PanelMenu.OnButton_Start");
		s.WaitFor(State.GAME);
		s.Run("press UIManager.OnButton_Pause", "wait 1", "press UIManager.OnButton_Menu_Pause");
		s.WaitFor(State.MENU);
	}

	[Fact]
	public void PauseButtons()
	{
		GameSession s = new GameSession();
		s.ToGame();
		// A button that is not on screen is refused, and the game stays in GAME.
		Assert.Contains("refused: button UIManager.OnButton_Menu is not shown", s.Run("press UIManager.OnButton_Menu", "wait 1"));
		Assert.Equal(State.GAME, GameManager.State);
		s.Run("press UIManager.OnButton_Pause", "wait 1");
		Assert.Equal(State.PAUSED, GameManager.State);

		// Both toggles mute; pressing SFX again unmutes it and restores its icon.
		s.Run("press PanelPause.OnButton_ToggleSFX", "press PanelPause.OnButton_ToggleMusic");
		Assert.True(AudioManager.Instance.MuteSFX && AudioManager.Instance.MuteMusic);
		Assert.Equal("SoundIcon_Off", UI._pnlPause.spriteSFX.spriteName);
		Assert.Equal("MusicIcon_Off", UI._pnlPause.spriteMusic.spriteName);
		s.Run("press PanelPause.OnButton_ToggleSFX");
		Assert.False(AudioManager.Instance.MuteSFX);
		Assert.Equal("SoundIcon", UI._pnlPause.spriteSFX.spriteName);

		s.Run("press UIManager.OnButton_Tutorial_Pause", "wait 1");
		Assert.True(UI._pnlTutorial.PanelActive);
		s.Run("press UIManager.OnButton_Resume");
		s.WaitFor(State.GAME);
		Pellets(5);
		// Five pellets are counted before the escape key pauses the game, so the restart below
		// must reset that count.
		s.Run("wait 1", "key escape", "wait 1");
		Assert.Equal(State.PAUSED, GameManager.State);

		s.Run("press UIManager.OnButton_Restart");
		Assert.Equal(State.PREGAME, GameManager.State);
		s.WaitFor(State.GAME);
		// The monitor raised for the pause comes back down for play.
		Assert.Equal(0.025f, UI.UIAnim.transform.position.y, 3);
		// The new game counts its own ten pellets to the multiplier bonus.
		Pellets(9);
		// Had the count carried over, 5 + 9 pellets would pass ten and a bonus would be alive.
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Bonus>(), b => b.Alive);
		s.Run("wait 1", "press UIManager.OnButton_Pause", "wait 1", "press UIManager.OnButton_Menu_Pause");
		s.WaitFor(State.MENU);
	}

	[Fact]
	public void Options()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		s.Run("press UIManager.OnButton_Options", "wait 1");
		Assert.Equal(State.MENU_OPTIONS, GameManager.State);
		Assert.Contains("LabelTutorial: Tutorial", s.Look());

		s.Run("press PanelOptions.OnButton_ToggleMusic");
		Assert.True(AudioManager.Instance.MuteMusic);
		// Muting music also writes volumeMusic as 0 to PlayerPrefs.
		Assert.Equal(0, PlayerPrefs.GetInt("volumeMusic"));
		Assert.Equal("MusicIcon_Off", UI._pnlOptions.spriteMusic.spriteName);

		s.Run("press UIManager.OnButton_Tutorial", "wait 1");
		Assert.True(UI._pnlTutorial.PanelActive);
		// Achievements first log an authenticate attempt, which ends in the error popup.
		string log = GameSession.Log(() => s.Run("press PanelOptions.OnButton_Achievements", "wait 1"));
		Assert.Contains("[PlayGameServices] authenticate", log);
		Assert.Equal(Localization.Localize("PopupErrorGooglePlay"), Popup());
		// Escape from options returns to MENU.
		s.Run("press PanelPopup.OnButton_Close", "key escape");
		s.WaitFor(State.MENU);
	}

	[Fact]
	public void StoreRefusesAndReturns()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		s.Run("press UIManager.OnButton_Store", "wait 1");
		string look = s.Look();
		Assert.Equal(State.STORE, GameManager.State);
		foreach (string shown in new[] { "Level 1", "x 3", "StoreItemHammer1/LabelTitle: 5 Hammers" })
			Assert.Contains(shown, look);

		// Without a paid answer the purchase fails with a popup, and hammers stay at 3.
		s.Run("press StoreItemHammer1.OnButton_Purchase", "wait 0.5");
		Assert.Equal(Localization.Localize("PopupStoreFailure"), Popup());
		Assert.Contains("hammers 3", s.Look());
		s.Run("press PanelPopup.OnButton_Close", "press StoreItemVideo.OnButton_Purchase", "wait 0.5");
		Assert.Equal(Localization.Localize("PopupVideoFailure"), Popup());
		s.Run("press PanelPopup.OnButton_Close", "press UIManager.OnButton_Menu");
		s.WaitFor(State.MENU);

		// A death with too few hammers: the retry offers the store, whose Back returns to the death.
		GameManager.Instance.SaveData.Retries = 0;
		s.Run("wait 1", "press PanelMenu.OnButton_Start");
		s.WaitFor(State.GAME);
		// Taps the first living enemy every 0.5 s for up to 30 s so the globber walks into it and
		// dies, tapping (0, 0) if no enemy is alive.
		for (int i = 0; i < 60 && GameManager.State == State.GAME; i++)
		{
			Enemy enemy = UnityEngine.Object.FindObjectsOfType<Enemy>().FirstOrDefault(e => e.Alive);
			Vector3 at = enemy != null ? enemy.transform.position : new Vector3(0, 0, 0);
			s.Run("tap " + at.x + " " + at.z, "wait 0.5");
		}
		s.WaitFor(State.DEATH);
		// With 0 hammers the retry opens the popup, and closing it leads to DEATH_STORE.
		s.Run("wait 1", "press UIManager.OnButton_Retry", "press PanelPopup.OnButton_Close");
		s.WaitFor(State.DEATH_STORE);
		s.Run("wait 1", "press StoreItemHammer2.OnButton_Purchase", "wait 0.5", "press PanelPopup.OnButton_Close");
		// The failed purchase leaves 0 hammers, and Menu from the death store goes back to DEATH.
		Assert.Equal(0, GameManager.Instance.SaveData.Retries);
		s.Run("press UIManager.OnButton_Menu");
		s.WaitFor(State.DEATH);
	}

	[Fact]
	public void ServicesAndAudio()
	{
		GameSession s = null;
		// The session is built inside the capture so that start-up log lines count too.
		string log = GameSession.Log(() =>
		{
			s = new GameSession();
			s.ToMenu();
			s.Run("press UIManager.OnButton_Store", "wait 1", "press UIManager.OnButton_Menu", "wait 1");
			PauseToMenu(s);
		});
		foreach (string line in new[] { "[AdMob] createBanner", "AdMob Did NOT Receive Ad", "Showing Ad - Chartboost: Default",
			"hasCachedInterstitial Default: false", "[Flurry] logEvent Store Viewed", "[Flurry] logEvent Game Session",
			"[Flurry] logEvent Game Quit", "[Audio] UIActionsSource plays uiPauseSFX", "[Audio] MusicSource plays roomAmbientSFX" })
			Assert.Contains(line, log);
		// After the round trip no ad is active, time runs at normal speed, and the last UI sound
		// played was the back sound.
		Assert.False(AdManager.AdActive);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("uiBackSFX", AudioManager.Instance.UIActionsSource.audioSource.clip.name);
	}

	[Fact]
	public void Purchase_PaidAddsHammersAndDisablesAds()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		s.Run("press UIManager.OnButton_Store", "wait 1");
		PlayerSaveData save = GameManager.Instance.SaveData;
		Assert.True(UI._pnlStore.adObjects.activeSelf);
		// AnswerPaid is reset in finally so a failing press cannot leave it set; tests run one at
		// a time, so every test shares this static flag.
		Billing.AnswerPaid = true;
		try
		{
			s.Run("press StoreItemHammer2.OnButton_Purchase", "wait 0.5");
		}
		finally
		{
			Billing.AnswerPaid = false;
		}
		Assert.Null(Popup());
		// Starting from 3, this pack brings the total to 18 hammers and turns ads off, which hides
		// the store's ad objects.
		Assert.Equal(18, save.Retries);
		Assert.True(save.DisableAds);
		Assert.False(UI._pnlStore.adObjects.activeSelf);
		Assert.Equal("x18", UI._pnlStore.labelRetries.text);
	}

	[Fact]
	public void Mute_KeptAcrossRuns()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		s.Run("press UIManager.OnButton_Options", "wait 1", "press PanelOptions.OnButton_ToggleSFX", "press PanelOptions.OnButton_ToggleMusic");

		// A new session on the same folder must reload both mutes.
		s = new GameSession(s.DataDir);
		s.WaitFor(State.MENU);
		Assert.True(AudioManager.Instance.MuteSFX && AudioManager.Instance.MuteMusic);
		s.Run("wait 1", "press UIManager.OnButton_Options", "wait 1");
		// Muted music plays at volume 0.
		Assert.Equal(0f, AudioManager.Instance.MusicSource.audioSource.volume);
		Assert.Equal("SoundIcon_Off", UI._pnlOptions.spriteSFX.spriteName);
		// Only music is unmuted here, so the third session must still have SFX muted.
		s.Run("press PanelOptions.OnButton_ToggleMusic");

		s = new GameSession(s.DataDir);
		s.WaitFor(State.MENU);
		Assert.True(AudioManager.Instance.MuteSFX);
		Assert.False(AudioManager.Instance.MuteMusic);
	}

	[Fact]
	public void Pause_FreezesPlay()
	{
		GameSession s = new GameSession();
		s.ToGame();
		s.Run("tap 10 0", "wait 3", "press UIManager.OnButton_Pause", "wait 1");
		float time = ScoreManager.Instance.GameTime;
		// Positions of pellets, enemies and the globber, and look's counts (state to enemies).
		Func<string> where = () => string.Join(";", UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
			.Where(b => b is Pellet || b is Enemy || b is EnemyChaser || b is SwarmBase).Select(b => b.transform.position.ToString()))
			+ string.Join(";", s.Look().Split('\n').Take(8));
		// Joins the positions of pellets, enemies, chasers and the body with the first eight
		// `look` lines, so any change during the pause breaks the equality.
		string before = where();
		// After 8 s paused, both the game time and that snapshot must be unchanged.
		s.Run("wait 8");
		Assert.Equal(time, ScoreManager.Instance.GameTime);
		Assert.Equal(before, where());

		s.Run("press UIManager.OnButton_Resume", "wait 2");
		// After resuming, a 2 s wait must add more than 1 s of game time.
		Assert.True(ScoreManager.Instance.GameTime > time + 1f);
	}

	[Fact]
	public void AdCount_ForcesEveryFifthReturn()
	{
		GameSession s = new GameSession();
		s.ToMenu();
		// Each of five menu returns logs the running count, only the fifth logs the
		// video-not-available line, and the count is 0 afterward.
		for (int i = 1; i <= 5; i++)
		{
			string log = GameSession.Log(() => PauseToMenu(s));
			Assert.Contains("AdCount == " + i, log);
			Assert.Equal(i == 5, log.Contains("Ad Colony Video Not Available"));
		}
		Assert.Equal(0, AdManager.AdCount);
	}
}
