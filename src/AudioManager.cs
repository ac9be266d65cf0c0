/*
 * Routes gameplay and UI sound requests to fifteen AudioManagerSource channels: a main and an alt
 * channel for each category, plus one music channel. It also owns the persistent music and SFX
 * mute state. Each Play method reads a clip and volume from the GameAudio asset passed to
 * SetGameAudio, and returns early until that asset is set. Channel choice and IsPlaying checks
 * decide whether a sound replaces, queues behind or yields to what is already playing. Counters
 * and flags arbitrate the pellet walk/run and enemy walk/chase loops. Mute preferences are loaded
 * from PlayerPrefs in Awake and saved on each Mute toggle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Welderix.Util;

public class AudioManager : MonoBehaviour {

	//Sources

	//globber sources
	public AudioManagerSource GlobberActionsSource;
	public AudioManagerSource GlobberActionsAltSource;

	//pellet sources
	public AudioManagerSource PelletActionsSource;
	public AudioManagerSource PelletActionsAltSource;

	//enemy sources
	public AudioManagerSource EnemyActionsSource;
	public AudioManagerSource EnemyActionsAltSource;
	
	//evil sources
	public AudioManagerSource EvilActionsSource;
	public AudioManagerSource EvilActionsAltSource;
	
	//environment sources
	public AudioManagerSource EnvironmentSource;
	public AudioManagerSource EnvironmentAltSource;
	
	//collectible sources
	public AudioManagerSource CollectibleSource;
	public AudioManagerSource CollectibleAltSource;
	
	//UI sources
	public AudioManagerSource UIActionsSource;
	public AudioManagerSource UIActionsAltSource;
	
	//music sources
	public AudioManagerSource MusicSource;
	
	/// <summary>
	/// Set by the first instance to finish Awake; any later instance destroys its own GameObject
	/// first, so all callers share one manager.
	/// </summary>
	private static AudioManager _instance;
	public static AudioManager Instance {
		get {return _instance;}
	}
	
	public enum AudioType {
		GLOBBER_ACTIONS,
		GLOBBER_ACTIONS_ALT,
		PELLET_ACTIONS,
		PELLET_ACTIONS_ALT,
		ENEMY_ACTIONS,
		ENEMY_ACTIONS_ALT,
		EVIL_ACTIONS,
		EVIL_ACTIONS_ALT,
		ENVIRONMENT,
		ENVIRONMENT_ALT,
		COLLECTIBLE,
		COLLECTIBLE_ALT,
		UI_ACTIONS
	}

	public enum VolumeType{
		SFX,
		MUSIC
	}
	
	private GameAudio _gameAudio;
	
	/// <summary>
	/// Cap on pellet loop requests accepted while the pellet source is busy; with 1, an extra walk
	/// or run request is dropped unless run must replace walk.
	/// </summary>
	private int numPelletSoundsMax = 1;
	/// <summary>
	/// Counts pellet loop requests taken since a fresh loop started on an idle source, where it is
	/// reset to 1.
	/// </summary>
	private int numPelletSoundsTracker;
	
	/// <summary>
	/// True after the chase loop was last started and false after walk; PlayEnemyChaseAudio reads
	/// it so a running chase loop is not restarted.
	/// </summary>
	private bool enemyChase;
	/// <summary>
	/// True when the pellet source was last given the run loop; lets run replace walk while walk
	/// cannot replace run.
	/// </summary>
	private bool pelletRun;
	/// <summary>
	/// Chase requests not yet matched by EnemyStopChase; while above zero, a busy enemy channel
	/// keeps its sound instead of switching to walk.
	/// </summary>
	private int numEnemyRun;

	/// <summary>
	/// Mirror the stored preferences, where 0 means muted and 1 unmuted.
	/// </summary>
	private bool bMuteMusic = false;
	private bool bMuteSFX = false;
	

	private MessageRouter.Handler _messageHandler;

	void Awake() {
		if (_instance) {
			Destroy(gameObject);
			return;
		}

		// A stored value of 0 or less starts muted: Mute toggles the default false to true and
		// silences MusicSource, with save false so the stored value is not rewritten. Any positive
		// or missing value is normalised to 1.
		if (PlayerPrefs.HasKey("volumeMusic")){
			if (PlayerPrefs.GetInt("volumeMusic") <= 0){
				Mute(VolumeType.MUSIC, false);
			} else {
				bMuteMusic = false;
				PlayerPrefs.SetInt("volumeMusic", 1);
			}
		} else {
			bMuteMusic = false;
			PlayerPrefs.SetInt("volumeMusic", 1);
		}

		// Same rule for effects: a stored 0 or less mutes all fourteen SFX channels, and anything
		// else is stored as 1.
		if (PlayerPrefs.HasKey("volumeSFX")){
			if (PlayerPrefs.GetInt("volumeSFX") <= 0){
				Mute(VolumeType.SFX, false);
			} else {
				bMuteSFX = false;
				PlayerPrefs.SetInt("volumeSFX", 1);
			}
		} else {
			bMuteSFX = false;
			PlayerPrefs.SetInt("volumeSFX", 1);
		}

		// Assigned only after the mute state has been applied to the channels.
		_instance = this;
	}

	public bool MuteMusic{
		get{ return bMuteMusic; }
	}

	public bool MuteSFX{
		get{ return bMuteSFX; }
	}

	void Start() {
		StartCoroutine("DelayedStart"); // we need to delay start, to make sure references are set on awake.
	}

	IEnumerator DelayedStart() {
		while (!GameManager.Instance) {
			yield return 0;
		}
	}
	
	/// <summary>
	/// Covers music too, and each StopAudio also cancels queued or fading plays held in that
	/// source's coroutines.
	/// </summary>
	public void StopAllAudio(){
		GlobberActionsSource.StopAudio();
		GlobberActionsAltSource.StopAudio();
		PelletActionsSource.StopAudio();
		PelletActionsAltSource.StopAudio();
		EnemyActionsSource.StopAudio();
		EnemyActionsAltSource.StopAudio();
		EvilActionsSource.StopAudio();
		EvilActionsAltSource.StopAudio();
		EnvironmentSource.StopAudio();
		EnvironmentAltSource.StopAudio();
		CollectibleSource.StopAudio();
		CollectibleAltSource.StopAudio();
		UIActionsSource.StopAudio();
		UIActionsAltSource.StopAudio();
		MusicSource.StopAudio();
	}
	
	/// <summary>
	/// Until this is called with a live GameAudio, every Play method returns without sound.
	/// </summary>
	public void SetGameAudio(GameAudio gameAudio){
		_gameAudio = gameAudio;
	}
	
	/// <summary>
	/// Picks one clip uniformly; the int overload of Random.Range excludes its upper bound, so 3
	/// clips give index 0, 1 or 2. An empty array yields null.
	/// </summary>
	AudioClip GetClip(AudioClip[] clips){
		if (clips.Length > 0) {
			return clips[Random.Range(0, clips.Length)];
		} else {
			return null;
		}
	}
	
	#region globber
	/// <summary>
	/// PlayImmediateAudio restarts this loop from the beginning on every call.
	/// </summary>
	public void PlayGlobberMoveAudio(){
		if (!_gameAudio) {
			return;
		}
		GlobberActionsSource.PlayImmediateAudio(_gameAudio.globberMoveSFX.clip, _gameAudio.globberMoveSFX.volume, true, 1); 
	}
	
	/// <summary>
	/// Shares the main globber channel with the normal move loop, so each replaces the other.
	/// </summary>
	public void PlayGlobberSuperMoveAudio(){
		if (!_gameAudio) {
			return;
		}
		GlobberActionsSource.PlayImmediateAudio(_gameAudio.globberSuperMoveSFX.clip, _gameAudio.globberSuperMoveSFX.volume, true, 1);
	}
	
	public void StopGlobberMoveAudio(){
		GlobberActionsSource.StopAudio();
	}
	
	/// <summary>
	/// Loops on the alt channel so it coexists with the move loops; freeze replaces it, and
	/// target-placed stays silent while it runs.
	/// </summary>
	public void PlayGlobberSuperAmbientAudio(){
		if (!_gameAudio) {
			return;
		}
		GlobberActionsAltSource.PlayImmediateAudio(_gameAudio.globberSuperAmbientSFX.clip, _gameAudio.globberSuperAmbientSFX.volume, true, 1);
	}
	
	public void StopGlobberSuperAmbientAudio(){
		if (!_gameAudio) {
			return;
		}
		GlobberActionsAltSource.StopAudio();
	}
	
	/// <summary>
	/// Plays unconditionally on the alt channel, cutting off the super ambience or a target sound.
	/// </summary>
	public void PlayGlobberFreezeAudio(){
		if (!_gameAudio) {
			return;
		}
		GlobberActionsAltSource.PlayImmediateAudio(_gameAudio.globberFreezeSFX.clip, _gameAudio.globberFreezeSFX.volume, false, 1);
	}

	/// <summary>
	/// Skipped while the alt channel is busy, so it never interrupts freeze or the looping
	/// ambience.
	/// </summary>
	public void PlayGlobberTargetPlacedAudio(){
		if (!_gameAudio) {
			return;
		}
		if (GlobberActionsAltSource.IsPlaying == false) {	
			GlobberActionsAltSource.PlayImmediateAudio(_gameAudio.globberTargetPlacedSFX.clip, _gameAudio.globberTargetPlacedSFX.volume, false, 1);
		}
	}

	/// <summary>
	/// Plays only while the alt channel is idle; the clip goes to the main channel, where
	/// PlayImmediateAudio replaces any running move loop.
	/// </summary>
	public void PlayGlobberIceTapAudio(){
		if (!_gameAudio) {
			return;
		}
		if (GlobberActionsAltSource.IsPlaying == false) {	
			GlobberActionsSource.PlayImmediateAudio(_gameAudio.globberIceTapSFX.clip, _gameAudio.globberIceTapSFX.volume, false, 1);
		}
	}

	public void PlayGlobberIceBreakAudio(){
		if (!_gameAudio) {
			return;
		}
		if (GlobberActionsAltSource.IsPlaying == false) {	
			GlobberActionsSource.PlayImmediateAudio(_gameAudio.globberIceBreakSFX.clip, _gameAudio.globberIceBreakSFX.volume, false, 1);
		}
	}
	#endregion
	
	#region pellet
	public void StopPelletAudio(){
		PelletActionsSource.StopAudio();
	}
	
	/// <summary>
	/// Starts the walk loop on an idle source. On a busy source it is accepted only while fewer
	/// than numPelletSoundsMax requests were taken, and PlayAudio then chains it by 0.03 s. With
	/// the cap at 1, walk during a running walk or run is ignored.
	/// </summary>
	public void PlayPelletWalkAudio(){
		if (!_gameAudio) {
			return;
		}
		if (PelletActionsSource.IsPlaying) {
			if (numPelletSoundsTracker < numPelletSoundsMax) {
				PelletActionsSource.PlayAudio(_gameAudio.pelletWalkSFX.clip, _gameAudio.pelletWalkSFX.volume, true, 1, 0, 0, 0); 
				numPelletSoundsTracker++;
				pelletRun = false;
			}
		} else {
			PelletActionsSource.PlayAudio(_gameAudio.pelletWalkSFX.clip, _gameAudio.pelletWalkSFX.volume, true, 1, 0, 0, 0); 
			numPelletSoundsTracker = 1;
			pelletRun = false;
		}
	}
	
	/// <summary>
	/// Run takes priority over walk. Trace: walk playing with count 1, then a run call finds 1 &lt;
	/// 1 false and pelletRun false, so it replaces walk and resets the count to 1. A later walk
	/// call does nothing, and a repeated run call is ignored because pelletRun is now true.
	/// </summary>
	public void PlayPelletRunAudio(){
		if (!_gameAudio) {
			return;
		}
		if (PelletActionsSource.IsPlaying) {
			if (numPelletSoundsTracker < numPelletSoundsMax) {
				PelletActionsSource.PlayAudio(_gameAudio.pelletRunSFX.clip, _gameAudio.pelletRunSFX.volume, true, 1, 0, 0, 0);
				numPelletSoundsTracker++;
				pelletRun = true;
			} else {
				if (!pelletRun) {
					PelletActionsSource.PlayAudio(_gameAudio.pelletRunSFX.clip, _gameAudio.pelletRunSFX.volume, true, 1, 0, 0, 0);
					numPelletSoundsTracker = 1;
					pelletRun = true;
				}
			}
		} else {
			PelletActionsSource.PlayAudio(_gameAudio.pelletRunSFX.clip, _gameAudio.pelletRunSFX.volume, true, 1, 0, 0, 0);
			numPelletSoundsTracker = 1;
			pelletRun = true;
		}
	}
	
	/// <summary>
	/// Spawn and eaten share the alt pellet channel; spawn waits for it to be idle, while eaten
	/// always queues.
	/// </summary>
	public void PlayPelletSpawnAudio(){
		if (!_gameAudio) {
			return;
		}
		if (PelletActionsAltSource.IsPlaying == false) {	
			PelletActionsAltSource.PlayImmediateAudio(_gameAudio.pelletSpawnSFX.clip, _gameAudio.pelletSpawnSFX.volume, false, 1);
		}
	}
	
	/// <summary>
	/// PlayAudio chains onto a playing sound with 0.03 s steps before stopping it, so rapid eats
	/// start staggered instead of all in one frame.
	/// </summary>
	public void PlayPelletEatenAudio(){
		if (!_gameAudio) {
			return;
		}
		PelletActionsAltSource.PlayAudio(_gameAudio.pelletEatenSFX.clip, _gameAudio.pelletEatenSFX.volume, false, 1, 0, 0, 0); 
	}
	#endregion

	#region enemy
	/// <summary>
	/// Clearing the chase count lets the next walk request take the channel at once.
	/// </summary>
	public void StopEnemyAudio(){
		EnemyActionsSource.StopAudio();
		numEnemyRun = 0;
	}

	/// <summary>
	/// Meant to pair with each PlayEnemyChaseAudio call; a count below zero is treated by walk the
	/// same as zero.
	/// </summary>
	public void EnemyStopChase(){
		numEnemyRun--;
	}
	
	/// <summary>
	/// Takes the channel only when it is idle or no chase is counted; when it passes, it replays
	/// walk from the start and clears enemyChase.
	/// </summary>
	public void PlayEnemyWalkAudio(){
		if (!_gameAudio) {
			return;
		}
		if ((EnemyActionsSource.IsPlaying == false || numEnemyRun <= 0)) {
			EnemyActionsSource.PlayImmediateAudio(_gameAudio.enemyWalkSFX.clip, _gameAudio.enemyWalkSFX.volume, true, 1); 
			enemyChase = false;
		}
	}

	
	/// <summary>
	/// Counts every request, even while the chase loop already runs, but only starts the loop on an
	/// idle channel or over a non-chase sound. Example: two chasers give count 2; after one
	/// EnemyStopChase the count is 1, and walk calls are still ignored while the channel plays.
	/// </summary>
	public void PlayEnemyChaseAudio(){
		if (!_gameAudio) {
			return;
		}
		numEnemyRun++;
		if (!EnemyActionsSource.IsPlaying || (EnemyActionsSource.IsPlaying && !enemyChase)) {
			EnemyActionsSource.PlayImmediateAudio(_gameAudio.enemyChaseSFX.clip, _gameAudio.enemyChaseSFX.volume, true, 1); 
			enemyChase = true;
		}
	}

	/// <summary>
	/// One-shot that replaces walk or chase; once it ends, the idle channel lets walk start again.
	/// </summary>
	public void PlayEnemyScaredAudio(){
		if (!_gameAudio) {
			return;
		}
		EnemyActionsSource.PlayImmediateAudio(_gameAudio.enemyScaredSFX.clip, _gameAudio.enemyScaredSFX.volume, false, 1);
	}
	
	public void PlayEnemySpotGlobberAudio(){
		if (!_gameAudio) {
			return;
		}
		EnemyActionsAltSource.PlayImmediateAudio(_gameAudio.enemySpotGlobberSFX.clip, _gameAudio.enemySpotGlobberSFX.volume, false, 1);
	}
	
	public void PlayEnemyLoseGlobberAudio(){
		if (!_gameAudio) {
			return;
		}
		if (EnemyActionsAltSource.IsPlaying == false) {	
			EnemyActionsAltSource.PlayImmediateAudio(_gameAudio.enemyLoseGlobberSFX.clip, _gameAudio.enemyLoseGlobberSFX.volume, false, 1);
		}
	}
	
	public void PlayEnemyEatenAudio(){
		if (!_gameAudio) {
			return;
		}
		EnemyActionsAltSource.PlayAudio(_gameAudio.enemyEatenSFX.clip, _gameAudio.enemyEatenSFX.volume, false, 1, 0, 0, 0);
	}

	#endregion

	#region evil
	public void StopEvilAudio(){
		EvilActionsSource.StopAudio();
	}
	
	/// <summary>
	/// Starts only on an idle channel, so it never cuts off chase, scared or spot sounds.
	/// </summary>
	public void PlayEvilWalkAudio(){
		if (!_gameAudio) {
			return;
		}
		if (EvilActionsSource.IsPlaying == false) {
			EvilActionsSource.PlayImmediateAudio(_gameAudio.evilWalkSFX.clip, _gameAudio.evilWalkSFX.volume, true, 1); 
		}
	}
	
	/// <summary>
	/// Goes through PlayAudio: on a busy channel it waits the chained delay, then stops the current
	/// sound and starts the chase loop.
	/// </summary>
	public void PlayEvilChaseAudio(){
		if (!_gameAudio) {
			return;
		}
		EvilActionsSource.PlayAudio(_gameAudio.evilChaseSFX.clip, _gameAudio.evilChaseSFX.volume, true, 1, 0, 0, 0); 
	}
	
	public void PlayEvilScaredAudio(){
		if (!_gameAudio) {
			return;
		}
		EvilActionsSource.PlayImmediateAudio(_gameAudio.evilScaredSFX.clip, _gameAudio.evilScaredSFX.volume, false, 1);
	}
	
	public void PlayEvilSpotGlobberAudio(){
		if (!_gameAudio) {
			return;
		}
		EvilActionsSource.PlayImmediateAudio(_gameAudio.evilSpotGlobberSFX.clip, _gameAudio.evilSpotGlobberSFX.volume, false, 1);
	}
	
	public void PlayEvilEatenAudio(){
		if (!_gameAudio) {
			return;
		}
		EvilActionsAltSource.PlayAudio(_gameAudio.evilEatenSFX.clip, _gameAudio.evilEatenSFX.volume, false, 1, 0, 0, 0);
	}
	
	#endregion
	
	#region environment
	public void PlayDoorsOpenAudio(){
		if (!_gameAudio) {
			return;
		}
		EnvironmentSource.PlayImmediateAudio(_gameAudio.doorsOpenSFX.clip, _gameAudio.doorsOpenSFX.volume, false, 1);
	}

	public void PlayRoomChangeAudio(){
		if (!_gameAudio) {
			return;
		}
		EnvironmentSource.PlayImmediateAudio(_gameAudio.roomChangeSFX.clip, _gameAudio.roomChangeSFX.volume, false, 1);
	}
	
	public void PlayGlobberSuperWarningEndAudio(){
		if (!_gameAudio) {
			return;
		}
		EnvironmentSource.PlayImmediateAudio(_gameAudio.globberSuperWarningEndSFX.clip, _gameAudio.globberSuperWarningEndSFX.volume, false, 1);
	}
	
	public void PlayGlobberSuperEndAudio(){
		if (!_gameAudio) {
			return;
		}
		EnvironmentSource.PlayImmediateAudio(_gameAudio.globberSuperEndSFX.clip, _gameAudio.globberSuperEndSFX.volume, false, 1);
	}
	
	/// <summary>
	/// Loops on MusicSource, so it follows the music mute, and starts only when nothing plays
	/// there.
	/// </summary>
	public void PlayRoomAmbientAudio(){
		if (!_gameAudio) {
			return;
		}
		if (MusicSource.IsPlaying == false) {	
			MusicSource.PlayImmediateAudio(_gameAudio.roomAmbientSFX.clip, _gameAudio.roomAmbientSFX.volume, true, 1);
		}
	}
	
	/// <summary>
	/// Spawn and warning sounds share EnvironmentSource and each waits for idle, so a spawn
	/// arriving during its warning is dropped; doors, room change and super-end sounds always
	/// interrupt.
	/// </summary>
	public void PlayEnemySpawnWarningAudio(){
		if (!_gameAudio) {
			return;
		}
		if (EnvironmentSource.IsPlaying == false) {	
			EnvironmentSource.PlayImmediateAudio(_gameAudio.enemySpawnWarningSFX.clip, _gameAudio.enemySpawnWarningSFX.volume, false, 1);
		}
	}
	
	public void PlayEnemySpawnAudio(){
		if (!_gameAudio) {
			return;
		}
		if (EnvironmentSource.IsPlaying == false) {	
			EnvironmentSource.PlayImmediateAudio(_gameAudio.enemySpawnSFX.clip, _gameAudio.enemySpawnSFX.volume, false, 1);
		}
	}
	
	public void PlayEvilSpawnWarningAudio(){
		if (!_gameAudio) {
			return;
		}
		if (EnvironmentSource.IsPlaying == false) {	
			EnvironmentSource.PlayImmediateAudio(_gameAudio.evilSpawnWarningSFX.clip, _gameAudio.evilSpawnWarningSFX.volume, false, 1);
		}
	}
	
	public void PlayEvilSpawnAudio(){
		if (!_gameAudio) {
			return;
		}
		if (EnvironmentSource.IsPlaying == false) {	
			EnvironmentSource.PlayImmediateAudio(_gameAudio.evilSpawnSFX.clip, _gameAudio.evilSpawnSFX.volume, false, 1);
		}
	}

	#endregion
	
	#region collectible
	/// <summary>
	/// Pitch is passed through to the source; repeated score sounds chain in 0.03 s steps via
	/// PlayAudio.
	/// </summary>
	public void PlayScoreSoundAudio(float pitch = 1){
		if (!_gameAudio) {
			return;
		}
		CollectibleSource.PlayAudio(_gameAudio.scoreSoundSFX.clip, _gameAudio.scoreSoundSFX.volume, false, pitch, 0, 0, 0);
	}
	
	public void StopScoreSoundAudio(){
		if (!_gameAudio) {
			return;
		}
		CollectibleSource.StopAudio();
	}
	
	/// <summary>
	/// Multiplier and retry sounds share CollectibleSource with the score sound and wait for it to
	/// be idle; powerups use the alt channel and are not blocked by scoring.
	/// </summary>
	public void PlayMultiplierSpawnAudio(){
		if (!_gameAudio) {
			return;
		}
		if (CollectibleSource.IsPlaying == false) {	
			CollectibleSource.PlayImmediateAudio(_gameAudio.multiplierSpawnSFX.clip, _gameAudio.multiplierSpawnSFX.volume, false, 1);
		}
	}
	
	public void PlayMultiplierEatenAudio(){
		if (!_gameAudio) {
			return;
		}
		if (CollectibleSource.IsPlaying == false) {	
			CollectibleSource.PlayImmediateAudio(_gameAudio.multiplierEatenSFX.clip, _gameAudio.multiplierEatenSFX.volume, false, 1);
		}
	}
	
	public void PlayPowerupSpawnAudio(){
		if (!_gameAudio) {
			return;
		}
		if (CollectibleAltSource.IsPlaying == false) {	
			CollectibleAltSource.PlayImmediateAudio(_gameAudio.powerupSpawnSFX.clip, _gameAudio.powerupSpawnSFX.volume, false, 1);
		}
	}
	
	public void PlayPowerupEatenAudio(){
		if (!_gameAudio) {
			return;
		}
		if (CollectibleAltSource.IsPlaying == false) {	
			CollectibleAltSource.PlayImmediateAudio(_gameAudio.powerupEatenSFX.clip, _gameAudio.powerupEatenSFX.volume, false, 1);
		}
	}
	
	public void PlayRetrySpawnAudio(){
		if (!_gameAudio) {
			return;
		}
		if (CollectibleSource.IsPlaying == false) {	
			CollectibleSource.PlayImmediateAudio(_gameAudio.retrySpawnSFX.clip, _gameAudio.retrySpawnSFX.volume, false, 1);
		}
	}
	
	public void PlayRetryEatenAudio(){
		if (!_gameAudio) {
			return;
		}
		if (CollectibleSource.IsPlaying == false) {	
			CollectibleSource.PlayImmediateAudio(_gameAudio.retryEatenSFX.clip, _gameAudio.retryEatenSFX.volume, false, 1);
		}
	}
	#endregion
	
	#region ui
	/// <summary>
	/// Plays a random entry of the clipsAG set at volumeAG on the alt UI channel, replacing any
	/// clip already there.
	/// </summary>
	public void PlayUIGuy1Audio(){
		if (!_gameAudio) {
			return;
		}
		UIActionsAltSource.PlayImmediateAudio(GetClip(_gameAudio.uiGuy1SFX.clipsAG), _gameAudio.uiGuy1SFX.volumeAG, false, 1);
	}
	
	public void PlayUIGuy2Audio(){
		if (!_gameAudio) {
			return;
		}
		UIActionsAltSource.PlayImmediateAudio(GetClip(_gameAudio.uiGuy2SFX.clipsAG), _gameAudio.uiGuy2SFX.volumeAG, false, 1);
	}

	/// <summary>
	/// Waits for an idle UI channel; the other UI sounds below always replace whatever plays there,
	/// including the looping minigame roll.
	/// </summary>
	public void PlayUILevelUpAudio(){
		if (!_gameAudio) {
			return;
		}
		if (UIActionsSource.IsPlaying == false) {
			UIActionsSource.PlayImmediateAudio(_gameAudio.uiLevelUpSFX.clip, _gameAudio.uiLevelUpSFX.volume, false, 1);
		}
	}
	
	public void PlayUISelectAudio(){
		if (!_gameAudio) {
			return;
		}
		UIActionsSource.PlayImmediateAudio(_gameAudio.uiSelectSFX.clip, _gameAudio.uiSelectSFX.volume, false, 1);
	}
	
	public void PlayUIBackAudio(){
		if (!_gameAudio) {
			return;
		}
		UIActionsSource.PlayImmediateAudio(_gameAudio.uiBackSFX.clip, _gameAudio.uiBackSFX.volume, false, 1);
	}
	
	public void PlayUIPauseAudio(){
		if (!_gameAudio) {
			return;
		}
		UIActionsSource.PlayImmediateAudio(_gameAudio.uiPauseSFX.clip, _gameAudio.uiPauseSFX.volume, false, 1);
	}
	
	public void PlayUIBuyAudio(){
		if (!_gameAudio) {
			return;
		}
		UIActionsSource.PlayImmediateAudio(_gameAudio.uiBuySFX.clip, _gameAudio.uiBuySFX.volume, false, 1);
	}
	
	public void PlayUIMiniGameRollAudio(){
		if (!_gameAudio) {
			return;
		}
		// Loops until a later UI sound replaces it or the channel is stopped.
		UIActionsSource.PlayImmediateAudio(_gameAudio.uiMiniGameRollSFX.clip, _gameAudio.uiMiniGameRollSFX.volume, true, 1);
	}
	
	public void PlayUIMiniGameStopAudio(){
		if (!_gameAudio) {
			return;
		}
		UIActionsSource.PlayImmediateAudio(_gameAudio.uiMiniGameStopSFX.clip, _gameAudio.uiMiniGameStopSFX.volume, false, 1);
	}
	
	public void PlayUIMiniGameWinAudio(){
		if (!_gameAudio) {
			return;
		}
		UIActionsSource.PlayImmediateAudio(_gameAudio.uiMiniGameWinSFX.clip, _gameAudio.uiMiniGameWinSFX.volume, false, 1);
	}
	
	public void PlayUIMiniGameLoseAudio(){
		if (!_gameAudio) {
			return;
		}
		UIActionsSource.PlayImmediateAudio(_gameAudio.uiMiniGameLoseSFX.clip, _gameAudio.uiMiniGameLoseSFX.volume, false, 1);
	}
	#endregion

	/// <summary>
	/// Silences or restores all SFX channels without touching bMuteSFX or PlayerPrefs. It is
	/// skipped while the user has SFX muted, so a restore cannot unmute them. Music is left as is.
	/// </summary>
	public void MuteAd(bool mute){
		if (!bMuteSFX){
			GlobberActionsSource.Mute = mute;
			GlobberActionsAltSource.Mute = mute;
			PelletActionsSource.Mute = mute;
			PelletActionsAltSource.Mute = mute;
			EnemyActionsSource.Mute = mute;
			EnemyActionsAltSource.Mute = mute;
			EvilActionsSource.Mute = mute;
			EvilActionsAltSource.Mute = mute;
			EnvironmentSource.Mute = mute;
			EnvironmentAltSource.Mute = mute;
			CollectibleSource.Mute = mute;
			CollectibleAltSource.Mute = mute;
			UIActionsSource.Mute = mute;
			UIActionsAltSource.Mute = mute;
		}
	}

	/// <summary>
	/// Toggles rather than sets the chosen flag and returns the new state; SFX applies it to all
	/// fourteen effect channels. Pass save as false to change only the live state, as Awake does.
	/// An unlisted VolumeType returns false.
	/// </summary>
	public bool Mute(VolumeType t, bool save = true){
		switch (t){
			case VolumeType.MUSIC:
			{
				bMuteMusic = !bMuteMusic;
				MusicSource.Mute = bMuteMusic;
				if (save){
					PlayerPrefs.SetInt("volumeMusic", bMuteMusic ? 0 : 1);
					PlayerPrefs.Save();
				}
				return bMuteMusic;
			}
			case VolumeType.SFX:
			{
				bMuteSFX = !bMuteSFX;
				GlobberActionsSource.Mute = bMuteSFX;
				GlobberActionsAltSource.Mute = bMuteSFX;
				PelletActionsSource.Mute = bMuteSFX;
				PelletActionsAltSource.Mute = bMuteSFX;
				EnemyActionsSource.Mute = bMuteSFX;
				EnemyActionsAltSource.Mute = bMuteSFX;
				EvilActionsSource.Mute = bMuteSFX;
				EvilActionsAltSource.Mute = bMuteSFX;
				EnvironmentSource.Mute = bMuteSFX;
				EnvironmentAltSource.Mute = bMuteSFX;
				CollectibleSource.Mute = bMuteSFX;
				CollectibleAltSource.Mute = bMuteSFX;
				UIActionsSource.Mute = bMuteSFX;
				UIActionsAltSource.Mute = bMuteSFX;
				if (save){
					PlayerPrefs.SetInt("volumeSFX", bMuteSFX ? 0 : 1);
					PlayerPrefs.Save();
				}
				return bMuteSFX;
			}
		}
		return false;
	}
}
