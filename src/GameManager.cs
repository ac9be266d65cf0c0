/*
 * Holds the game-wide state machine and the player's save data. Awake claims the singleton.
 * DelayedStart then loads the save and initializes the store, ads, achievements, analytics and the
 * info panel over several frames before entering INTRO. Every switch goes through ChangeState,
 * which broadcasts a GameStateChangeMessage with the new and previous state so other managers can
 * react. AttemptGameReset schedules follow-up switches through DelayedStateChange, and nextState
 * records the pending target so a repeated request is ignored while it waits.
 */
using UnityEngine;
using System.Collections;
using Welderix.Util;

public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        NULL,
        INTRO,
        MENU_INITIAL,
        MENU_TUTORIAL,
        MENU,
        MENU_OPTIONS,
        STORE,
        PREGAME,
        GAME,
        PAUSED,
        ENDGAME,
        DEATH,
        RESPAWN,
        REVIVE,
        RESULTS,
        TUTORIAL,
        DEATH_STORE,
        STATS
    }

    /// <summary>
    /// Target of a pending delayed change, or NULL when none is pending; AttemptChangeState clears
    /// it on every real switch.
    /// </summary>
    private GameState nextState;
    private static GameState _state;

    private static string _version = "1.01";

    private static GameManager _instance;

    #region Save Data
    private PlayerSaveData _playerSaveData;
    #endregion

    #region Getters
    public static string Version { get { return _version; } }
    public static GameState State { get { return _state; } }
    public static GameManager Instance { get { return _instance; } }
    public PlayerSaveData SaveData { get { return _playerSaveData; } }
    #endregion

    #region Messages
    public class GameStateChangeMessage : Welderix.Util.Message
    {
        public GameState NewState;
        public GameState PrevState;
        public GameStateChangeMessage(GameManager sender, GameState newState, GameState prevState)
            : base(new Welderix.Util.Message.Header(sender))
        {
            NewState = newState;
            PrevState = prevState;
        }
    }
    #endregion

    #region Unity Stuff

    /// <summary>
    /// First instance becomes the singleton; any later copy destroys itself at once and leaves the
    /// state alone.
    /// </summary>
    void Awake()
    {
        if (!Instance)
        {
            _instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
            return;
        }

        _state = GameState.NULL;
        nextState = GameState.NULL;

        Application.targetFrameRate = 30;
    }
    void Start()
    {
        StartCoroutine("DelayedStart");
    }

    IEnumerator DelayedStart()
    {
        _playerSaveData = new PlayerSaveData();
        _playerSaveData.LoadFromFile();

        // Each yield return 0 waits one frame, so the initialization calls are spread over
        // separate frames.
        yield return 0;
        IAP.InitIAP();

        yield return 0;
        // AdManager, AchievementManager and AnalyticsManager are fetched with GetComponent, so
        // they must sit on this same GameObject.
        GetComponent<AdManager>().Initialize();

        GetComponent<AchievementManager>().Initialize();
        GetComponent<AnalyticsManager>().Initialize();

        yield return 0;
        UIManager.Instance._pnlInfo.InitializeInfo();
        // Entering INTRO is what makes ObjectManager start building its pools and loading the
        // rooms.
        ChangeState(GameState.INTRO);

    }

    void OnDestroy()
    {
        // The check keeps a destroyed duplicate from shutting down the store that the live
        // instance still uses.
        if (_instance == this)
        {
            IAP.ShutdownIAP();
        }
    }
    #endregion

    #region GameState
    /// <summary>
    /// A request for the current state does nothing; otherwise any pending delayed target is
    /// dropped before switching.
    /// </summary>
    public void AttemptChangeState(GameState s)
    {
        if (s != _state)
        {
            nextState = GameState.NULL;
            // A death cancels a pending delayed change, such as the return to GAME after a respawn.
            if (s == GameState.DEATH)
                StopAllCoroutines();
            ChangeState(s);
        }
    }

    public void AttemptGameReset(GameState s)
    {
        // While a delayed change to s is waiting, nextState equals s and the repeated request is
        // ignored.
        if (nextState != s)
        {
            if (s == GameState.PREGAME)
            {
                // PREGAME makes ObjectManager disable its pools. StopAllCoroutines runs after the
                // switch, so the only coroutine left is the new delayed GAME change 0.75 s later.
                AttemptChangeState(GameState.PREGAME);
                this.StopAllCoroutines();
                StartCoroutine(DelayedStateChange(GameState.GAME, 0.75f));
            }
            else if (s == GameState.RESPAWN)
            {
                // ActivateRetries decides whether a respawn is allowed. If it refuses, the popup
                // offers the store, and OnPopup_Store then picks DEATH_STORE or ENDGAME.
                if (ScoreManager.Instance.ActivateRetries())
                {
                    AttemptChangeState(GameState.RESPAWN);
                }
                else
                {
                    UIManager.Instance.ShowPopup("PopupErrorRevive", OnPopup_Store);
                }
            }
            else if (s == GameState.REVIVE)
            {
                AttemptChangeState(GameState.REVIVE);
                // REVIVE lasts 6 seconds before the automatic return to GAME.
                StartCoroutine(DelayedStateChange(GameState.GAME, 6f));
            }
            else if (s == GameState.GAME)
            {
                // Unlike the other cases, GAME makes no immediate switch, only a delayed one 1 s
                // later.
                this.StopAllCoroutines();
                StartCoroutine(DelayedStateChange(GameState.GAME, 1f));
            }
        }
    }

    void OnPopup_Store(bool accept)
    {
        if (accept)
        {
            AttemptChangeState(GameState.DEATH_STORE);
        }
        else
        {
            AttemptChangeState(GameState.ENDGAME);
        }
    }

    IEnumerator DelayedStateChange(GameState s, float delay)
    {
        // Set before waiting so that AttemptGameReset can see the pending target during the delay.
        nextState = s;
        yield return new WaitForSeconds(delay);
        AttemptChangeState(s);

    }

    void ChangeState(GameState s)
    {
        // The message takes the old _state before it is overwritten, which is where PrevState gets
        // its value.
        MessageRouter.Instance.SendMessage(new GameStateChangeMessage(this, s, _state));

        _state = s;
    }

    #endregion

    #region Save & Load

    /// <summary>
    /// Adds one level and the given retries to the save data, then recolors the swarm with the new
    /// level's color.
    /// </summary>
    public void PlayerLevelUp(int retries)
    {
        _playerSaveData.Level++;
        _playerSaveData.Retries += retries;
        SwarmManager.Instance.ColorBase = _playerSaveData.LevelColor;
    }

    #endregion
}
