/*
 * Collects in one component the AudioFile and AudioGroup fields that AudioManager reads, grouped
 * by what makes each sound. The fields have no logic of their own; their values come from the
 * Inspector. The one call is Start passing the component to AudioManager.Instance.SetGameAudio, so
 * AudioManager reaches every sound through this reference rather than through a field of its own.
 * AudioManager.Instance must therefore already exist when this component starts.
 */
using UnityEngine;

/// <summary>
/// The game's sound set, filled in the Inspector: one AudioFile per sound AudioManager plays, and
/// the two info characters' voice groups. It hands itself to AudioManager when it starts.
/// </summary>
public class GameAudio : MonoBehaviour
{
	#region Globber
	/// <summary>
	/// Each field starts as a new AudioFile, so none is null even if the component is created in
	/// code or a field is never assigned.
	/// </summary>
	public AudioFile globberMoveSFX = new AudioFile();
	public AudioFile globberSuperMoveSFX = new AudioFile();
	public AudioFile globberSuperAmbientSFX = new AudioFile();
	public AudioFile globberFreezeSFX = new AudioFile();
	public AudioFile globberTargetPlacedSFX = new AudioFile();
	public AudioFile globberIceTapSFX = new AudioFile();
	public AudioFile globberIceBreakSFX = new AudioFile();
	#endregion

	#region Pellet
	public AudioFile pelletWalkSFX = new AudioFile();
	public AudioFile pelletRunSFX = new AudioFile();
	public AudioFile pelletSpawnSFX = new AudioFile();
	public AudioFile pelletEatenSFX = new AudioFile();
	#endregion

	#region Enemy
	public AudioFile enemyWalkSFX = new AudioFile();
	public AudioFile enemyChaseSFX = new AudioFile();
	public AudioFile enemyScaredSFX = new AudioFile();
	public AudioFile enemySpotGlobberSFX = new AudioFile();
	public AudioFile enemyLoseGlobberSFX = new AudioFile();
	public AudioFile enemyEatenSFX = new AudioFile();
	#endregion

	#region Evil
	public AudioFile evilWalkSFX = new AudioFile();
	public AudioFile evilChaseSFX = new AudioFile();
	public AudioFile evilScaredSFX = new AudioFile();
	public AudioFile evilSpotGlobberSFX = new AudioFile();
	public AudioFile evilEatenSFX = new AudioFile();
	#endregion

	#region Environment
	public AudioFile doorsOpenSFX = new AudioFile();
	public AudioFile roomChangeSFX = new AudioFile();
	public AudioFile globberSuperWarningEndSFX = new AudioFile();
	public AudioFile globberSuperEndSFX = new AudioFile();
	public AudioFile roomAmbientSFX = new AudioFile();
	public AudioFile enemySpawnWarningSFX = new AudioFile();
	public AudioFile enemySpawnSFX = new AudioFile();
	public AudioFile evilSpawnWarningSFX = new AudioFile();
	public AudioFile evilSpawnSFX = new AudioFile();
	#endregion

	#region Collectibles
	public AudioFile scoreSoundSFX = new AudioFile();
	public AudioFile multiplierSpawnSFX = new AudioFile();
	public AudioFile multiplierEatenSFX = new AudioFile();
	public AudioFile powerupSpawnSFX = new AudioFile();
	public AudioFile powerupEatenSFX = new AudioFile();
	public AudioFile retrySpawnSFX = new AudioFile();
	public AudioFile retryEatenSFX = new AudioFile();
	#endregion

	#region UI
	public AudioFile uiLevelUpSFX = new AudioFile();
	public AudioFile uiSelectSFX = new AudioFile();
	public AudioFile uiBackSFX = new AudioFile();
	public AudioFile uiPauseSFX = new AudioFile();
	public AudioFile uiBuySFX = new AudioFile();
	public AudioFile uiMiniGameRollSFX = new AudioFile();
	public AudioFile uiMiniGameStopSFX = new AudioFile();
	public AudioFile uiMiniGameWinSFX = new AudioFile();
	public AudioFile uiMiniGameLoseSFX = new AudioFile();
	/// <summary>
	/// Unlike the single sounds above, each of these two is an AudioGroup and holds one character's
	/// set of voice clips.
	/// </summary>
	public AudioGroup uiGuy1SFX = new AudioGroup();
	public AudioGroup uiGuy2SFX = new AudioGroup();
	#endregion

	#region Unity Messages
	void Start()
	{
		// Runs in Start rather than Awake, so objects loaded with the scene have had their Awake
		// first; if AudioManager.Instance is still null here, this line throws and nothing is
		// registered.
		AudioManager.Instance.SetGameAudio(this);
	}
	#endregion
}
