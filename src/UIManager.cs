/*
 * Singleton that drives every UI panel and the monitor animation from game-state messages, the
 * device back key and button callbacks. Awake subscribes to purchase events. DelayedStart waits
 * until GameManager and its save data exist, sizes both cameras by screen aspect and ad state,
 * then registers message handlers and caches _uiAnim; monitor handlers and AdjustUIHeight need
 * that to have run. Each state change restarts the DelayedUI coroutine, whose _transition flag
 * makes Update ignore the back key until the panel choreography ends. OnDestroy removes the
 * subscriptions.
 */
using UnityEngine;
using System.Collections;
using Welderix.Util;

public class UIManager : MonoBehaviour 
{
	// CONST
	public const float INPUT_DELAY = 1.0f;

	// PUBLIC VARS
	public PanelConnect _pnlConnect;	// Connecting
	public PanelStore _pnlStore;		// Store
	public PanelStats _pnlStats;		// Stats
	public PanelScore _pnlScore;		// Score
	public PanelGame _pnlGame;			// In Game
	public PanelPause _pnlPause;		// Paused
	public PanelMenu _pnlMenu;			// Main Menu
	public PanelLoad _pnlLoad;			// Loading
	public PanelEndgame _pnlEndgame;	// Endgame
	public PanelDeath _pnlDeath;		// Death
	public PanelInfo _pnlInfo;			// Info
	public PanelPopup _pnlPopup;		// Popup
	public PanelTutorial _pnlTutorial;	// Tutorial
	public PanelOptions _pnlOptions;	// Options
	public PanelResults _pnlResults;	// Results

	/// <summary>
	/// Static and set in Awake. OnMessage_ScoreIncrease uses it to turn viewport coordinates into
	/// UI-space positions for score popups.
	/// </summary>
	public static Camera UICamera;				// UI Camera

	// PRIVATE VARS
	private MessageRouter.Handler _messageHandler;
	/// <summary>
	/// Set in Awake and null before then; if more than one UIManager wakes, the last one is kept.
	/// </summary>
	private static UIManager _instance;		// Static instance
	private bool _popupActive;				// Popup active
	/// <summary>
	/// True while DelayedUI runs; Update returns early so the back key cannot start a new state
	/// change mid-transition.
	/// </summary>
	private bool _transition;				// Transitioning
	private SmoothMoves.BoneAnimation _uiAnim;	// UI Monitor animations
	/// <summary>
	/// Static defaults match the layout used when ads are shown. DelayedStart and OnAdsDisabled
	/// overwrite both values.
	/// </summary>
	private static float _cameraOffset = 10.0f;		// z position offset
	private static float _cameraSize = 64.0f;			// Main Camera size
	/// <summary>
	/// Starting at -1 means Time.time - _inputLast is at least 1.0 from the first frame, so nothing
	/// is blocked before any input is recorded.
	/// </summary>
	private float _inputLast = -1.0f;	// Last user input
	/// <summary>
	/// Set when the back key opens the quit popup in MENU. While it is true, a second back press
	/// quits the application; HidePopup clears it.
	/// </summary>
	private bool _popupQuit;			// Popup asks if user wants to quit

	// ACCESSORS
	public bool PopupActive { get { return _popupActive; } }
	public SmoothMoves.BoneAnimation UIAnim { get { return _uiAnim; } }
	public static float CameraOffset { get { return _cameraOffset; } }
	public static float CameraSize { get { return _cameraSize; } }
	public static UIManager Instance {
		get { return _instance; }
	}

	void Awake()
	{
		// Set up references
		_instance = this;

		// Requires a child transform named UICamera that carries a Camera component.
		UICamera = transform.FindChild("UICamera").GetComponent<Camera>();
		// Both subscriptions are removed in OnDestroy.
		IAP.InitializeIAP += InitializeIAP;
		PlayerSaveData.OnAdsDisabled += OnAdsDisabled;
		
		// Disable screen fading
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Start()
	{
		// Started by name so the wait can span frames until GameManager is ready.
		StartCoroutine("DelayedStart");
	}

	IEnumerator DelayedStart()
	{
		// Wait till game manager status
		while (GameManager.Instance == null || GameManager.Instance.SaveData == null)
			yield return 0;

		// Adjust that for iPhone5
		if (Camera.main.aspect < 0.66f)
		{
			// Tall screens get one layout whether or not ads are disabled.
			var root = GetComponent<UIRoot>();
			root.manualHeight = 1290;

			Camera.mainCamera.orthographicSize = _cameraSize = 69.0f;
			_cameraOffset = 7.0f;
			Camera.mainCamera.transform.localPosition = new Vector3(0.0f, 50f, _cameraOffset);
			UICamera.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
		else
		{
			var root = GetComponent<UIRoot>();
			// These values match OnAdsDisabled, so a purchase made later in the session gives the
			// same framing as a restart would.
			if (GameManager.Instance.SaveData.DisableAds)		// Already Purchased
			{
				_cameraOffset = 7.0f;
				root.manualHeight = 1055;
				
				Camera.mainCamera.orthographicSize = _cameraSize = 57.0f;
				Camera.mainCamera.transform.localPosition = new Vector3(0.0f, 50f, _cameraOffset);
				UICamera.transform.localPosition = new Vector3(0.0f, -2.5f, 0.0f);
			}
			else
			{
				_cameraOffset = 10.0f;
				root.manualHeight = 1195;
				
				Camera.mainCamera.orthographicSize = _cameraSize = 64.0f;
				Camera.mainCamera.transform.localPosition = new Vector3(0.0f, 50f, _cameraOffset);
				UICamera.transform.localPosition = new Vector3(0.0f, 20f, 0.0f);
			}
		}
		
		// Setup message handlers
		_messageHandler = new MessageRouter.Handler();
		_messageHandler.AddHandler<GameManager.GameStateChangeMessage>(OnMessage_GameStateChange);
		_messageHandler.AddHandler<ScoreManager.ScoreIncreaseMessage>(OnMessage_ScoreIncrease);
		_messageHandler.AddHandler<ScoreManager.RetryIncreaseMessage>(OnMessage_RetryIncrease);
		_messageHandler.AddHandler<ScoreManager.MultiplierIncreaseMessage>(OnMessage_MultiplierIncrease);

		// _uiAnim stays null until this line, and every monitor button, AdjustUIHeight and message
		// handler that plays a clip depends on it.
		_uiAnim = RoomManager.Instance.uiAnim;
		_pnlStats.Initialize();
	}

	void Update()
	{
		if (_transition) return;

		// Handle Device Input - Back should go to previous state
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// An open popup takes priority over state handling; the back key closes it or, for the
			// quit popup, exits the application.
			if (_popupActive)
			{
				if (_popupQuit) Application.Quit();
				else HidePopup();
			}
			else
			{
				// States not listed here ignore the back key.
				switch(GameManager.State)
				{
				case GameManager.GameState.MENU_OPTIONS:	OnButton_Menu(); break;
				case GameManager.GameState.PAUSED:			OnButton_Resume(); break;
				case GameManager.GameState.STORE:			OnButton_Menu(); break;
				case GameManager.GameState.GAME:			OnButton_Pause(); break;
				case GameManager.GameState.MENU:
					_popupQuit = true;
					ShowPopup("PopupQuit");
					break;
				}
			}
		}
	}

	void ReloadUI()
	{	
	}

	IEnumerator LoadGameUI()
	{
		yield return 0;		// Wait till after the current load frame
	}
	
	public void PrizeCollected()
	{
		_pnlEndgame.Enable();
	}

	public void UpdateRetries()
	{
		_pnlStore.UpdateRetries();
		// Reads the retry count from save data, not from a message.
		_pnlScore.SetRetries(GameManager.Instance.SaveData.Retries);
	}

	public void ShowTutorialInfo(PanelInfo.InfoType t)
	{ 
		_pnlInfo.Enable(t, PanelEndgame.PrizeType.BUST);
	}

	public void ShowMinigameInfo(PanelEndgame.PrizeType prize)
	{
		_pnlInfo.Enable(PanelInfo.InfoType.MinigameEnter, prize);
	}

    private void ShowPause(bool p)
	{
        // Shows or hides the room's pause splash renderer.
        RoomManager.Instance.pauseSplash.enabled = p;
    }

	/// <summary>
	/// Moves only the world Y of the monitor animation root, to 1.1 when up and 0.025 when down; X
	/// and Z are kept.
	/// </summary>
	private void AdjustUIHeight(bool up)
	{
		var tmp_pos = _uiAnim.transform.position;
		if (up) tmp_pos.y = 1.1f;
		else tmp_pos.y = 0.025f;
		_uiAnim.transform.position = tmp_pos; 
	}

	public void ShowConnecting(bool show, string text = "")
	{
		if (show) _pnlConnect.Enable(text);
		else _pnlConnect.Disable();
	}

	/// <summary>
	/// Marks the popup active so the back key goes to the popup until HidePopup runs.
	/// </summary>
	public void ShowPopup(string info, PanelPopup.PopupCallback callback = null)
	{
		_popupActive = true;
		_pnlPopup.Enable(info, callback);
	}

	public void HidePopup()
	{
		if (_popupQuit) _popupQuit = false;
		_popupActive = false;
		_pnlPopup.Disable();
	}

	#region UI Button Triggers

	/// <summary>
	/// Each monitor plays its Off clip while pressed and its On clip on release, giving a pressed
	/// look.
	/// </summary>
	public void OnButton_Monitor0_Press()	{	_uiAnim.Play("Paused_Monitor0_Off"); }
	public void OnButton_Monitor0_Release()	{	_uiAnim.Play("Paused_Monitor0_On"); }
	
	public void OnButton_Monitor1_Press()	{	_uiAnim.Play("Paused_Monitor1_Off"); }
	public void OnButton_Monitor1_Release()	{	_uiAnim.Play("Paused_Monitor1_On"); }
	
	public void OnButton_Monitor2_Press()	{	_uiAnim.Play("Paused_Monitor2_Off"); }
	public void OnButton_Monitor2_Release()	{	_uiAnim.Play("Paused_Monitor2_On"); }
	
	public void OnButton_Monitor3_Press()	{	_uiAnim.Play("Paused_Monitor3_Off"); }
	/// <summary>
	/// On release the music monitor shows Off while music is muted, so it shows the current mute
	/// state rather than the press.
	/// </summary>
	public void OnButton_Monitor3_Release()	{	_uiAnim.Play("Paused_Monitor3_" + (AudioManager.Instance.MuteMusic ? "Off" : "On"), PlayMode.StopSameLayer); }
	
	public void OnButton_Monitor4_Press()	{	_uiAnim.Play("Paused_Monitor4_Off"); }
	/// <summary>
	/// Same as the music monitor, but it follows the SFX mute flag.
	/// </summary>
	public void OnButton_Monitor4_Release()	{	_uiAnim.Play("Paused_Monitor4_" + (AudioManager.Instance.MuteSFX ? "Off" : "On"), PlayMode.StopSameLayer); }
	
	public void OnButton_Monitor5_Press()	{	_uiAnim.Play("Paused_Monitor5_Off"); }
	public void OnButton_Monitor5_Release()	{	_uiAnim.Play("Paused_Monitor5_On"); }
	
	public void OnButton_Monitor6_Press()	{	_uiAnim.Play("Paused_Monitor6_Off"); }
	public void OnButton_Monitor6_Release()	{	_uiAnim.Play("Paused_Monitor6_On"); }

	public void OnButton_Monitor7_Press()	{	_uiAnim.Play("Paused_Monitor05_Off"); }
	public void OnButton_Monitor7_Release()	{	_uiAnim.Play("Paused_Monitor05_On"); }

	/// <summary>
	/// Records the time that OnButton_Restart and OnButton_Reset compare against INPUT_DELAY.
	/// </summary>
	public void OnButton_Input() { _inputLast = Time.time; }
	public void OnButton_Pause()
	{
		// Ignored outside GAME, so neither the back key nor the button can pause from another
		// state.
		if (GameManager.State != GameManager.GameState.GAME)
			return;

		// Go to Pause Menu
		GameManager.Instance.AttemptChangeState(GameManager.GameState.PAUSED);
		AudioManager.Instance.PlayUIPauseAudio();
	}
	public void OnButton_Options() 
	{	
		GameManager.Instance.AttemptChangeState(GameManager.GameState.MENU_OPTIONS);
		AudioManager.Instance.PlayUISelectAudio();
	}
	public void OnButton_Stats() 
	{	
		// Toggle returns true when the panel turns on. Stats and tutorial do not stay open
		// together: if the tutorial was open it is toggled off, otherwise the info panel is
		// hidden.
		if (_pnlStats.Toggle()) // Turned On
		{
			// Disable other panels
			if (_pnlTutorial.PanelActive)
				_pnlTutorial.Toggle(GameManager.State == GameManager.GameState.MENU_OPTIONS);
			else
			{
				_pnlInfo.Disable();
				AudioManager.Instance.PlayUISelectAudio();
			}
		}
		else	// Turned Off
		{
			// Closing the panel brings back the idle menu info.
			ShowTutorialInfo(PanelInfo.InfoType.MenuIdle);
			AudioManager.Instance.PlayUIBackAudio();
		}
	}
	public void OnButton_MoreGames()
	{
		AudioManager.Instance.PlayUISelectAudio();
		Application.OpenURL("http://www.google.com");
	}
	public void OnButton_Tutorial() 
	{	
		// The Toggle argument is true only while in MENU_OPTIONS. Turning the tutorial on closes
		// an open stats panel.
		if (_pnlTutorial.Toggle(GameManager.State == GameManager.GameState.MENU_OPTIONS))	// Turned On
		{
			if (_pnlStats.PanelActive)
				_pnlStats.Toggle();
			else
			{
				_pnlInfo.Disable();
				AudioManager.Instance.PlayUISelectAudio();
			}
		}
		else	// Turned Off
		{
			ShowTutorialInfo(PanelInfo.InfoType.MenuIdle);
			AudioManager.Instance.PlayUIBackAudio();
		}
	}
	public void OnButton_Tutorial_Pause() 
	{	
		// Unlike the menu version, this leaves an open stats panel alone and returns to the pause
		// idle info when closed.
		if (_pnlTutorial.Toggle(GameManager.State == GameManager.GameState.MENU_OPTIONS))	// Turned On
		{
			if (!_pnlStats.PanelActive)
			{
				_pnlInfo.Disable();
				AudioManager.Instance.PlayUISelectAudio();
			}
		}
		else	// Turned Off
		{
			ShowTutorialInfo(PanelInfo.InfoType.PauseIdle);
			AudioManager.Instance.PlayUIBackAudio();
		}
	}
	public void OnButton_Tutorial_Arrow() 
	{	
		AudioManager.Instance.PlayUISelectAudio();
	}
	public void OnButton_Restart() 
	{	
		if (Time.time - _inputLast < INPUT_DELAY)
			return;

		// Clears stats with (true, false), unlike the (false, false) used when leaving the pause
		// screen for the menu.
		ScoreManager.Instance.RestartStats(true, false);
		AudioManager.Instance.PlayUIMiniGameWinAudio();
		OnButton_Reset();
	}
	public void OnButton_Reset() 
	{	
		// Blocks a reset within INPUT_DELAY seconds of the last OnButton_Input call; OnButton_Restart
		// checks the same first, so it clears no stats for a blocked reset.
		if (Time.time - _inputLast < INPUT_DELAY)
			return;

		// Ads are attempted only while they have not been disabled by purchase.
		if (!GameManager.Instance.SaveData.DisableAds)
			AdManager.AttemptShowAd(CBLocation.Reset, false);

		// Only requests the state change; the panel changes happen in DelayedUI when the state
		// message arrives.
		GameManager.Instance.AttemptGameReset(GameManager.GameState.PREGAME);
		AudioManager.Instance.PlayUIMiniGameWinAudio();
	}
	public void OnButton_End() 
	{
		GameManager.Instance.AttemptChangeState(GameManager.GameState.RESULTS);
		AudioManager.Instance.PlayUISelectAudio();
	}
	public void OnButton_Retry() 
	{
		// Resets into RESPAWN instead of PREGAME, which DelayedUI tears down by previous state.
		GameManager.Instance.AttemptGameReset(GameManager.GameState.RESPAWN);
		AudioManager.Instance.PlayUIMiniGameWinAudio();
	}
	public void OnButton_Resume()
	{
		GameManager.Instance.AttemptChangeState(GameManager.GameState.GAME);
		AudioManager.Instance.PlayUISelectAudio();
	}

	public void OnButton_Store()
	{
		AudioManager.Instance.PlayUISelectAudio();

		// If IAP is unavailable, this re-initializes it instead of opening the store, so the
		// player has to press again.
		if (IAP.IAPAvailable)
			GameManager.Instance.AttemptChangeState(GameManager.GameState.STORE);
		else
			IAP.ReinitIAP();
	}
	public void OnButton_Menu_Pause()
	{
		// Remove any unused stats
		ScoreManager.Instance.RestartStats(false, false);
		OnButton_Menu();
	}
	public void OnButton_Menu() 
	{
		// Plays the back sound when leaving options, store or pause, and the select sound
		// otherwise.
		if (GameManager.State == GameManager.GameState.MENU_OPTIONS || GameManager.State == GameManager.GameState.STORE)
			AudioManager.Instance.PlayUIBackAudio();	// Coming from options menu
		else if (GameManager.State == GameManager.GameState.PAUSED)
			AudioManager.Instance.PlayUIBackAudio();	// Coming from pause menu
		else AudioManager.Instance.PlayUISelectAudio();

		// Store not bought, return to death
		if (GameManager.State == GameManager.GameState.DEATH_STORE)
		{
			GameManager.Instance.AttemptChangeState(GameManager.GameState.DEATH);
			return;
		}

		// Force show banner
		if (!GameManager.Instance.SaveData.DisableAds)
		{
			bool show = false;
			bool force = false;
			bool chartboost = false;
			// Returning from PAUSED or RESULTS counts toward a forced ad. The fifth such return
			// resets AdCount to 0 and forces the ad. Other states show one on a 1-in-3 roll,
			// because Random.Range with ints returns 0, 1 or 2 and only 0 shows.
			switch(GameManager.State) 
			{ 
			case GameManager.GameState.PAUSED:
			case GameManager.GameState.RESULTS:
				show = true;
				AdManager.AdCount++;
				Debug.Log("AdCount == " + AdManager.AdCount);
				if (AdManager.AdCount >= 5)
				{
					AdManager.AdCount = 0;
					force = true;
				}
				break;
			default:
				int show_chance = Random.Range(0, 3);
				show = (show_chance == 0);
				chartboost = (show_chance == 1);
				break;
			}

			if (show) AdManager.AttemptShowAd(CBLocation.LevelComplete, force);
		}

		// Requested after the ad attempt; the menu panel appears later through DelayedUI.
		GameManager.Instance.AttemptChangeState(GameManager.GameState.MENU);

		// Stops looping gameplay sounds that would otherwise keep playing in the menu.
		AudioManager.Instance.StopScoreSoundAudio();
		AudioManager.Instance.StopEvilAudio();
		AudioManager.Instance.StopEnemyAudio();
		AudioManager.Instance.StopPelletAudio();
	}
	#endregion
	
	#region Game Events
	void OnMessage_GameStateChange(GameManager.GameStateChangeMessage msg)
	{
		// A new state change stops a DelayedUI still waiting, so only the latest state's
		// choreography runs. Stopping by name works only because it is started by name.
		StopCoroutine("DelayedUI");
		StartCoroutine("DelayedUI", msg);
	}
	
	/// <summary>
	/// Runs the panel and animation steps for msg.NewState, often chosen by msg.PrevState, with
	/// waits between them. States with no case only set and clear _transition.
	/// </summary>
	IEnumerator DelayedUI(GameManager.GameStateChangeMessage msg)
	{	
		_transition = true;
		
		switch (msg.NewState)
		{
		case GameManager.GameState.INTRO: 
			_pnlLoad.Enable();
			break;
		case GameManager.GameState.MENU_INITIAL:
			// Cleanup and login run only on the first arrival after INTRO.
			if (msg.PrevState == GameManager.GameState.INTRO)
			{
				_pnlLoad.Disable();

				// Waits for the frame to end after hiding the loading panel, then unloads unused
				// assets and forces a collection before continuing.
				yield return new WaitForEndOfFrame();
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
				yield return 0;

				// Refresh banner if previously active
				if (!GameManager.Instance.SaveData.DisableAds)
					AdManager.AttemptShowBanner();

				AchievementManager.Instance.AuthenticateUser();
			}
			break;
		case GameManager.GameState.MENU_TUTORIAL:
			_pnlMenu.Enable(false);
			// Lets one frame pass between enabling the menu and opening the tutorial.
			yield return 0;
			_pnlTutorial.Enable(false, true);
			break;
		case GameManager.GameState.MENU:
			// Main Menu
			switch(msg.PrevState)
			{ 
			case GameManager.GameState.MENU_INITIAL:
			case GameManager.GameState.MENU_TUTORIAL:
				_uiAnim.Play("Turn_On", PlayMode.StopAll);
				yield return new WaitForSeconds(0.5f);
				ShowTutorialInfo(PanelInfo.InfoType.MenuEnter);
				AdManager.AttemptShowRateUs();
				break;
			case GameManager.GameState.MENU_OPTIONS:
				_pnlOptions.Disable();
				// Closing options also closes an open stats or tutorial panel and restores the
				// idle info.
				if (_pnlStats.PanelActive)
				{
					_pnlStats.Toggle();
					ShowTutorialInfo(PanelInfo.InfoType.MenuIdle);
				}
				else if (_pnlTutorial.PanelActive)
				{
					_pnlTutorial.Toggle(true);
					ShowTutorialInfo(PanelInfo.InfoType.MenuIdle);
				}
				_uiAnim.Play("Paused_Monitor1_Exit", PlayMode.StopAll);
				yield return new WaitForSeconds(0.5f);
				AdjustUIHeight(false);
				break;
			case GameManager.GameState.STORE:
				ShowTutorialInfo(PanelInfo.InfoType.MenuIdle);
				_pnlStore.Disable();
				_uiAnim.Play("Turn_Off");
				yield return new WaitForSeconds(0.5f);
				AdjustUIHeight(false);
				_uiAnim.Play("Turn_On");
				break;
			case GameManager.GameState.ENDGAME:
				ShowPause(false);
				AdjustUIHeight(false);
				_pnlEndgame.Disable(false);
				// Started as its own coroutine, so it keeps running after this one ends, and
				// StopCoroutine("DelayedUI") does not stop it.
				StartCoroutine(_pnlEndgame.DisableAnim());
				_pnlScore.Disable();
				ShowTutorialInfo(PanelInfo.InfoType.MenuIdle);
				break;
			case GameManager.GameState.PAUSED:
				if (_pnlTutorial.PanelActive)
					_pnlTutorial.Toggle(false);
				_pnlScore.Disable();
				_pnlPause.Disable();
				_uiAnim.Play("Paused_Monitor6_Exit", PlayMode.StopAll);
				yield return new WaitForSeconds(0.5f);
				AdjustUIHeight(false);
				ShowTutorialInfo(PanelInfo.InfoType.MenuEnter);
				break;
			case GameManager.GameState.RESULTS:
				ShowPause(false);
				AdjustUIHeight(false);
				_pnlScore.Disable();
				_pnlResults.Disable(false);
				StartCoroutine(_pnlResults.DisableAnim());
				ShowTutorialInfo(PanelInfo.InfoType.MenuIdle);
				break;
			}
			_pnlMenu.Enable(true);
			AudioManager.Instance.PlayRoomAmbientAudio();
			break;
		case GameManager.GameState.MENU_OPTIONS:	
			// Waits one frame before hiding the menu and playing the entry clip.
			yield return 0;
			_pnlMenu.Disable();
			_uiAnim.Play("Paused_Entry");
			AdjustUIHeight(true);
			yield return new WaitForSeconds(0.5f);
			_pnlOptions.Enable();
			break;
		case GameManager.GameState.STORE:			
			_pnlMenu.Disable();
			ShowTutorialInfo(PanelInfo.InfoType.StoreEnter);
			_uiAnim.Play("Turn_Off");
			_pnlStore.Enable(false);
			AdjustUIHeight(true);
			yield return new WaitForSeconds(0.3f);
			_uiAnim.Play("Turn_On");
			break;
		case GameManager.GameState.PREGAME:		
			switch (msg.PrevState)
			{
			case GameManager.GameState.MENU:
				_pnlMenu.Disable();
				_pnlInfo.Disable();
				_uiAnim.Play("Turn_On");
				AudioManager.Instance.PlayUIMiniGameWinAudio();
				yield return new WaitForSeconds(0.5f);
				_pnlGame.Enable();
				_pnlScore.Enable(true);
				break;
			case GameManager.GameState.PAUSED:
				if (_pnlTutorial.PanelActive)
					_pnlTutorial.Toggle(false);
				_pnlPause.Disable();
				_pnlInfo.Disable();
				_uiAnim.Play("Paused_Monitor5_Exit", PlayMode.StopAll);
				AdjustUIHeight(false);
				break;
			case GameManager.GameState.ENDGAME:
				ShowPause(false);
				AdjustUIHeight(false);
				_pnlEndgame.Disable(false);
				StartCoroutine(_pnlEndgame.DisableAnim());
				break;
			case GameManager.GameState.RESULTS:
				ShowPause(false);
				AdjustUIHeight(false);
				_pnlResults.Disable(true);
				StartCoroutine(_pnlResults.DisableAnim());
				_pnlInfo.Disable();
				break;
			}
			// On old devices with ads enabled, the banner is hidden when play is about to start.
			if (!GameManager.Instance.SaveData.DisableAds
				&& AdManager.OldDevice)
			{
				AdManager.AttemptHideBanner();
			}
			break;
		case GameManager.GameState.GAME:			
			switch (msg.PrevState)
			{
			case GameManager.GameState.PAUSED:
				_pnlPause.Disable();				// Paused screen in place
				_pnlScore.Disable();				// Stats up
				if (!GameManager.Instance.SaveData.DisableAds
					&& AdManager.OldDevice)
				{
					AdManager.AttemptHideBanner();
				}
				if (_pnlTutorial.PanelActive)
					_pnlTutorial.Toggle(false);
				_pnlInfo.Disable();

				_uiAnim.Play("Paused_Monitor1_Exit", PlayMode.StopAll);
				yield return new WaitForSeconds(0.5f);
				AdjustUIHeight(false);
				_pnlScore.Enable(true);
				break;
			case GameManager.GameState.RESPAWN:
			// After RESPAWN or REVIVE the score panel returns after 0.5 seconds. For other
			// previous states only the game panel is enabled.
			case GameManager.GameState.REVIVE:
				yield return new WaitForSeconds(0.5f);
				_pnlScore.Enable(true);
				break;
			}
			_pnlGame.Enable();
			break;
		case GameManager.GameState.PAUSED:			
			_pnlGame.Disable();
			_pnlScore.Disable();
			_uiAnim.Play("Paused_Entry");
			AdjustUIHeight(true);
			yield return new WaitForSeconds(0.5f);
			// Score is shown with false here, while gameplay states pass true.
			_pnlScore.Enable(false);
			_pnlPause.Enable();
			ShowTutorialInfo(PanelInfo.InfoType.PauseEnter);
			if (!GameManager.Instance.SaveData.DisableAds
				&& AdManager.OldDevice)
			{
				AdManager.AttemptShowBanner();
			}
			break;
		case GameManager.GameState.DEATH:
			yield return 0;
			// Coming back from the death store undoes the store layout. Otherwise the game panel
			// makes way for the score panel.
			if (msg.PrevState == GameManager.GameState.DEATH_STORE)
			{
				_pnlStore.Disable();
				_uiAnim.Play("Turn_Off");
				yield return new WaitForSeconds(0.5f);
				AdjustUIHeight(false);
				_uiAnim.Play("Turn_On");
				ShowPause(false);
			}
			else
			{
				_pnlGame.Disable();
				_pnlScore.Enable(true);
				_uiAnim.Play("Paused_Monitor1_On", PlayMode.StopSameLayer);
			}
			// Both paths end with the death panel, which is passed 3.0.
			_pnlDeath.Enable(3.0f);
			break;
		case GameManager.GameState.DEATH_STORE:
			_pnlDeath.Disable(false);
			StartCoroutine(_pnlDeath.DisableAnim());
			_uiAnim.Play("Turn_Off");
			_pnlStore.Enable(true);
			AdjustUIHeight(true);
			yield return new WaitForSeconds(0.3f);
			_uiAnim.Play("Turn_On");
			ShowPause(true);
			break;
		case GameManager.GameState.ENDGAME:			
			ShowPause(true);
			AdjustUIHeight(true);
			_pnlDeath.Disable(false);
			StartCoroutine(_pnlDeath.DisableAnim());
			_pnlGame.Disable();
			_pnlEndgame.Enable();
			ShowTutorialInfo(PanelInfo.InfoType.EndgameEnter);
			break;
		case GameManager.GameState.RESPAWN:			// Reset current game state - show cover
			switch(msg.PrevState)
			{ 
			case GameManager.GameState.DEATH:
				_pnlDeath.Disable(true);
				StartCoroutine(_pnlDeath.DisableAnim());
				_pnlScore.Disable();
				break;
			case GameManager.GameState.GAME:
				// Leaving live play waits 0.25 seconds before hiding the game and score panels.
				yield return new WaitForSeconds(0.25f);
				_pnlGame.Disable();
				_pnlScore.Disable();
				break;
			case GameManager.GameState.ENDGAME:
				ShowPause(false);
				AdjustUIHeight(false);
				_pnlScore.Disable();
				_pnlEndgame.Disable(true);
				StartCoroutine(_pnlEndgame.DisableAnim());
				break;
			}
			break;
		case GameManager.GameState.REVIVE:
			// The back key stays blocked for these 3 seconds because _transition is still true.
			yield return new WaitForSeconds(3.0f);
			ShowPause(false);
			AdjustUIHeight(false);
			_pnlScore.Disable();
			_pnlEndgame.Disable(true);
			StartCoroutine(_pnlEndgame.DisableAnim());
			_pnlInfo.Disable();
			break;
		case GameManager.GameState.RESULTS:					// Show Results
			_pnlEndgame.Disable(false);
			StartCoroutine(_pnlEndgame.DisableAnim());
			yield return new WaitForSeconds(0.5f);
			_pnlResults.Enable();
			ShowTutorialInfo(PanelInfo.InfoType.ResultsEnter);
			if (!GameManager.Instance.SaveData.DisableAds
				&& AdManager.OldDevice)
			{
				AdManager.AttemptShowBanner();
			}
			break;
		}

		// Reached only if no newer state change stopped this run; the newer run then clears the
		// flag itself.
		_transition = false;
	}

	void OnMessage_ScoreIncrease(ScoreManager.ScoreIncreaseMessage msg)
	{	
		// A zero position means there is no world location to show, so only the total is updated.
		// A score at the exact world origin also takes this path.
		if (msg.Position != Vector3.zero)
		{
			// Maps the world point to viewport space with the main camera, then into UI world
			// space with UICamera; z is zeroed to sit on the UI plane.
			Vector3 pos = UICamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(msg.Position));
			pos.z = 0.0f;
			_pnlScore.SetScore(msg.ScoreTotal, msg.ScoreAdd, pos);
		}
		else _pnlScore.SetScore(msg.ScoreTotal);
	}
	
	void OnMessage_MultiplierIncrease(ScoreManager.MultiplierIncreaseMessage msg)
	{	
		_pnlScore.SetMultiplier (msg.Multiplier);
		// Reset updates skip the highlight animation.
		if (!msg.Reset) _uiAnim.Play("Multiplier");
	}
	
	void OnMessage_RetryIncrease(ScoreManager.RetryIncreaseMessage msg)
	{	
		_pnlScore.SetRetries(msg.Retries);
		// As with the multiplier, the Retry clip plays only for real increases, not resets.
		if (!msg.Reset) _uiAnim.Play("Retry");
	}
	#endregion

	#region Purchase Events

	void OnAdsDisabled()
	{
		// Tall screens keep their layout. Other screens switch to the same values DelayedStart
		// uses when ads are already disabled.
		if (Camera.main.aspect >= 0.66f)
		{
			GetComponent<UIRoot>().manualHeight = 1055;
			_cameraOffset = 7.0f;
			Camera.mainCamera.orthographicSize = _cameraSize = 57.0f;
			Camera.mainCamera.transform.localPosition = new Vector3(0.0f, 50f, _cameraOffset);
			UICamera.transform.localPosition = new Vector3(0.0f, -2.5f, 0.0f);
		}

		// Already Purchased
		_pnlStore.adObjects.SetActive(false);
		// Hides the ad objects in the store and the banner as soon as the purchase lands.
		AdManager.AttemptHideBanner();
	}

	void InitializeIAP()
	{
		_pnlStore.InitializeIAP();
	}

	#endregion

	#region Cleanup
	
	void OnDestroy()
	{
		// The handler is null if the object is destroyed before DelayedStart finishes.
		if (_messageHandler != null) _messageHandler.RemoveAll();

		IAP.InitializeIAP -= InitializeIAP;
		PlayerSaveData.OnAdsDisabled -= OnAdsDisabled;
	}
	
	#endregion
}
