/*
 * Keeps the player's score, multiplier, retry cost and per-run statistics by reacting to routed
 * messages from the object, room and game managers, and broadcasts score, multiplier and retry
 * changes so listeners can follow them. Awake stores the singleton and zeroes the state; Start
 * then waits until GameManager.Instance exists before registering handlers, so messages sent
 * before that are not seen. Entering PREGAME resets the run and rebroadcasts its values, RESPAWN
 * doubles the retry cost, and SaveStats or RestartStats close the timed analytics session. Score,
 * multiplier and retry cost are static, so the static getters read values even without a live
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Welderix.Util;

public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// Base points for pellets, enemies, chasers and patterns; each is multiplied by the current
    /// multiplier at award time, so a pellet at multiplier 3 gives 75.
    /// </summary>
    public const int SCORE_PELLET = 25;
    public const int SCORE_ENEMY = 1000;
    public const int SCORE_EVIL = 2500;
    private const int SCORE_PATTERN = 750;

    private const float SPEED_REDUCTION_PENALTY = 0.8f;
    /// <summary>
    /// Every 10th pellet spawns a multiplier pickup at that pellet's position, then the count
    /// starts over.
    /// </summary>
    private const int SCORE_MULTIPLIER_THRESHOLD = 10;
    private const int SCORE_MULTIPLIER_MAX = 20;

    // Stats
    private int totalPelletScore;
    /// <summary>
    /// Running point totals per source, read by GetScoreStats; the matching counts live in the
    /// _stat fields.
    /// </summary>
    private int totalEnemyScore;
    private int totalPatternScore;
    private int totalChaserScore;

    // Score
    private static int _retryCost;         // Cost of the next retry
	/// <summary>
	/// Starts at 1 each run and changes only through AddMultiplier; retry cost, declared just
	/// above, starts at 1 and doubles on each RESPAWN.
	/// </summary>
	private static int _multiplier;
    private int _multiplierCount;
    private int _retryCount;
    /// <summary>
    /// Non-chaser kills in the current room; on room change it feeds the per-room maximum and goes
    /// back to 0.
    /// </summary>
    private int _enemyRoomCount;
    /// <summary>
    /// Set from outside through ChaserDeath and reported as the cause of death in analytics.
    /// </summary>
    private bool _enemyChaserDeath;

    // Score
    private static int _score;

    // Pellets
    private int multiplierCount;

    // Stats
    private bool _gameStarted;
    /// <summary>
    /// Per-run counts, zeroed on PREGAME and written to save data by SaveStats.
    /// </summary>
    private int _statPellets;
    private int _statEnemies;
    private int _statChasers;
    private int _statRoom;
    private int _statPowerups;
    private int _statMaxEnemies;
    /// <summary>
    /// Room time restarts on each room change; both timers advance only in the GAME state.
    /// </summary>
    private float _statRoomTime;
    private float _statTime;

    // Singleton
    private static ScoreManager _instance;
    public static ScoreManager Instance
    {
        // Set in Awake, so it is null before then and a newer instance replaces it.
        get { return _instance; }
    }

    // Messages
    private Welderix.Util.MessageRouter.Handler _messageHandler;

    public class MultiplierIncreaseMessage : Welderix.Util.Message
    {
        public int Multiplier;
        public bool Reset;

        public MultiplierIncreaseMessage(int amt, bool reset = false)
        {
            Multiplier = amt;
            Reset = reset;
        }
    }

    public class ScoreIncreaseMessage : Welderix.Util.Message
    {
        /// <summary>
        /// ScoreTotal is the running total after ScoreAdd is applied; Position is Vector3.zero when
        /// the award has no world position.
        /// </summary>
        public int ScoreTotal;
        public int ScoreAdd;
        public Vector3 Position;

        public ScoreIncreaseMessage(int total, int amt, Vector3 pos)
        {
            ScoreTotal = total;
            ScoreAdd = amt;
            Position = pos;
        }
    }

    public class RetryIncreaseMessage : Welderix.Util.Message
    {
        /// <summary>
        /// Retries holds the saved retry count after the change, not the amount added or spent.
        /// </summary>
        public int Retries;
        public bool Reset;

        public RetryIncreaseMessage(int amt, bool reset = false)
        {
            Retries = amt;
            Reset = reset;
        }
    }

	// Use this for initialization
	void Awake ()
    {
        _instance = this;
		ResetVariables (true);
	}

    void Start()
    {
        StartCoroutine("DelayedStart");
    }

    IEnumerator DelayedStart()
    {
        // Yields one frame at a time until GameManager exists, because the handlers include
        // GameManager's state-change message.
        while (!GameManager.Instance)
        {
            yield return 0;
        }

        // Register messages
        _messageHandler = new MessageRouter.Handler();
        _messageHandler.AddHandler<ObjectManager.PelletCollectedMessage>(OnMessage_PelletCollected);
        _messageHandler.AddHandler<ObjectManager.EnemyCollectedMessage>(OnMessage_EnemyCollected);
        _messageHandler.AddHandler<ObjectManager.PowerPelletCollectedMessage>(OnMessage_PowerPelletCollected);
        _messageHandler.AddHandler<RoomManager.RoomChangeMessage>(OnMessage_RoomChange);
        _messageHandler.AddHandler<ObjectManager.PatternCompleteMessage>(OnMessage_PatternComplete);
        _messageHandler.AddHandler<GameManager.GameStateChangeMessage>(OnMessage_GameStateChange);
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Time spent in death, store or pregame states is not counted.
        if (GameManager.State == GameManager.GameState.GAME)
        {
            _statRoomTime += Time.deltaTime;
            _statTime += Time.deltaTime;
        }
	}

    /// <summary>
    /// Save-data retries, _gameStarted and _enemyChaserDeath are left as they are.
    /// </summary>
    private void ResetVariables(bool bFirstReset = false)
    {   
        _score = 0;
        _multiplier = 1;
        _multiplierCount = 0;
        _retryCost = 1;
        _retryCount = 0;

        _statPellets = 0;
        _statEnemies = 0;
        _statChasers = 0;
        _statRoom = 0;
        _statPowerups = 0;
        _statMaxEnemies = 0;
        _statRoomTime = 0.0f;
        _statTime = 0.0f;

        _enemyRoomCount = 0;
        totalEnemyScore = 0;
        totalChaserScore = 0;
        totalPatternScore = 0;
        totalPelletScore = 0;
    }

    /// <summary>
    /// Adds the raw amount with no multiplier and records it in none of the per-source totals.
    /// </summary>
    public void AddScore(int amt)
    {
        _score += amt;
        MessageRouter.Instance.SendMessage(new ScoreIncreaseMessage(_score, amt, Vector3.zero));
    }

    /// <summary>
    /// The message carries the new total with Reset false, so listeners treat it as earned.
    /// </summary>
    public void AddMultiplier(int amt)
    {
        _multiplier += amt;
        MessageRouter.Instance.SendMessage(new MultiplierIncreaseMessage(_multiplier));
    }

    /// <summary>
    /// Retries live in save data and persist across runs; nothing is written to file here.
    /// </summary>
    public void AddRetry(int amt)
    {
        GameManager.Instance.SaveData.Retries += amt;
        MessageRouter.Instance.SendMessage(new RetryIncreaseMessage(GameManager.Instance.SaveData.Retries));
    }

    public bool ActivateRetries()
    {
        // Spends the current cost only if enough retries are saved: with 3 saved and cost 2, 1
        // remains and it returns true; with cost 4 it returns false and nothing changes.
        if (GameManager.Instance.SaveData.Retries >= _retryCost)
        {
            GameManager.Instance.SaveData.Retries -= _retryCost;
            MessageRouter.Instance.SendMessage(new RetryIncreaseMessage(GameManager.Instance.SaveData.Retries, true));
            return true;
        }

        return false;
    }

    public float GameTime
    {
        get { return _statTime; }
    }

    public int RoomCount
    {
        get { return _statRoom; }
    }

    public bool ChaserDeath
    {
        get { return _enemyChaserDeath; }
        set { _enemyChaserDeath = value; }
    }

    /// <summary>
    /// Point totals as floats; r carries the pattern total.
    /// </summary>
    public void GetScoreStats(out float p, out float e, out float c, out float r)
    {
        p = totalPelletScore;
        e = totalEnemyScore;
        c = totalChaserScore;
        r = totalPatternScore;
    }

    /// <summary>
    /// Returns counts, not points; r is the number of rooms entered.
    /// </summary>
    public void GetStats(out int p, out int e, out int c, out int r)
    {
        p = _statPellets;
        e = _statEnemies;
        c = _statChasers;
        r = _statRoom;
    }

    /// <summary>
    /// Restarts the game stats for the game session.
    /// </summary>
    /// <param name="retry">True, if game is being restart because the player clicked restart.</param>
    /// <param name="forceQuit">True, if the game is being restarted because the player left before sending the game over event.</param>
    public void RestartStats(bool retry, bool forceQuit)
    {
        // Clearing the flag keeps OnDestroy from closing the session a second time.
        _gameStarted = false;

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("Score", AnalyticsManager.GetScoreThreshold(_score));
        data.Add("Multiplier", AnalyticsManager.GetMultiplierThreshold(_multiplier));
        data.Add("Pellets", AnalyticsManager.GetPelletThreshold(_statPellets));
        data.Add("Enemies", AnalyticsManager.GetEnemyThreshold(_statEnemies));
        data.Add("Chasers", _statChasers.ToString());
        data.Add("Rooms", _statRoom.ToString());

        // A restart logs "Game Restart", a normal quit logs "Game Quit", and a force quit logs
        // neither; every path then ends the timed session.
        if (retry)
        {
            AnalyticsManager.LogEventParameters("Game Restart", data);
        }
        else if (!forceQuit)
        {
            AnalyticsManager.LogEventParameters("Game Quit", data);
        }

        data.Add("Death", "Force Quit");
        AnalyticsManager.EndTimedEventParameters("Game Session", data);
    }

    public void SaveStats()
    {
        _gameStarted = false;

        // Run stats are added and saved to file before achievements are checked against them.
        GameManager.Instance.SaveData.AddStats(_score, _statPellets, _statEnemies, _statChasers, _statRoom, _statPowerups, _statMaxEnemies, _multiplier, _statTime);
        GameManager.Instance.SaveData.SaveToFile();

        // Check if the user unlocked a new achievement
        GameManager.Instance.SaveData.UpdateAllAchievements();

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("Score", AnalyticsManager.GetScoreThreshold(_score));
        data.Add("Multiplier", AnalyticsManager.GetMultiplierThreshold(_multiplier));
        data.Add("Pellets", AnalyticsManager.GetPelletThreshold(_statPellets));
        data.Add("Enemies", AnalyticsManager.GetEnemyThreshold(_statEnemies));
        data.Add("Chasers", _statChasers.ToString());
        data.Add("Rooms", _statRoom.ToString());
        data.Add("Death", _enemyChaserDeath ? "Chaser" : "Enemy");
        AnalyticsManager.EndTimedEventParameters("Game Session", data);
    }

    void OnMessage_GameStateChange(GameManager.GameStateChangeMessage msg)
    {
        switch (msg.NewState)
        {

            // Pre-Game
            case GameManager.GameState.PREGAME:
                // Opens the timed session that SaveStats or RestartStats later ends.
                AnalyticsManager.LogTimedEvent("Game Session");
                _gameStarted = true;
                ResetVariables();
                // The UI gets the reset values through messages; Reset on the multiplier and retry
                // messages keeps the UI's Multiplier and Retry animations from playing.
                MessageRouter.Instance.SendMessage(new ScoreIncreaseMessage(_score, 0, Vector3.zero));
                MessageRouter.Instance.SendMessage(new MultiplierIncreaseMessage(_multiplier, true));
                MessageRouter.Instance.SendMessage(new RetryIncreaseMessage(GameManager.Instance.SaveData.Retries, true));
                break;

            // In-Game : Death
            case GameManager.GameState.DEATH:
                // Returning to DEATH from DEATH_STORE belongs to a death already logged, so no
                // second event is sent.
                if (msg.PrevState != GameManager.GameState.DEATH_STORE)
                {
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("Score", AnalyticsManager.GetScoreThreshold(_score));
                    data.Add("Multiplier", AnalyticsManager.GetMultiplierThreshold(_multiplier));
                    data.Add("Pellets", AnalyticsManager.GetPelletThreshold(_statPellets));
                    data.Add("Enemies", AnalyticsManager.GetEnemyThreshold(_statEnemies));
                    data.Add("Chasers", _statChasers.ToString());
                    data.Add("Rooms", _statRoom.ToString());
                    data.Add("Death", _enemyChaserDeath ? "Chaser" : "Enemy");
                    AnalyticsManager.LogEventParameters("Death", data);
                }
                break;

            // In-Game : Respawn
            case GameManager.GameState.RESPAWN:
                // Cost grows 1, 2, 4, 8 over successive revives in one run and resets to 1 on
                // PREGAME.
                _retryCost *= 2;
                _retryCount++;
                
                Dictionary<string, string> data2 = new Dictionary<string, string>();
                data2.Add("Score", AnalyticsManager.GetScoreThreshold(_score));
                data2.Add("Multiplier", AnalyticsManager.GetMultiplierThreshold(_multiplier));
                data2.Add("Pellets", AnalyticsManager.GetPelletThreshold(_statPellets));
                data2.Add("Enemies", AnalyticsManager.GetEnemyThreshold(_statEnemies));
                data2.Add("Chasers", _statChasers.ToString());
                data2.Add("Rooms", _statRoom.ToString());
                data2.Add("Revive Amount", _retryCount.ToString());
                data2.Add("Death", _enemyChaserDeath ? "Chaser" : "Enemy");
                AnalyticsManager.LogEventParameters("Revive", data2);
                break;
        }

    }

    void OnMessage_PelletCollected(ObjectManager.PelletCollectedMessage msg)
    {
        // Counts pellets since the last multiplier spawn.
        _multiplierCount++;
        if (_multiplierCount >= SCORE_MULTIPLIER_THRESHOLD)
        {
            _multiplierCount = 0;
            ObjectManager.Instance.SpawnMultiplier(msg.PelletPos);
        }

        // At multiplier 4 a pellet adds 25 × 4 = 100.
        int amt = SCORE_PELLET * _multiplier;
        _score += amt;
        MessageRouter.Instance.SendMessage(new ScoreIncreaseMessage(_score, amt, msg.PelletPos));

        totalPelletScore += amt;
        _statPellets++;
    }

    void OnMessage_EnemyCollected(ObjectManager.EnemyCollectedMessage msg)
    {
        // Only kills score; other enemy collisions are ignored.
        if (!msg.Death)
        {
            return;
        }

        int amt = 0;
        if (msg.Chaser)
        {
            // A chaser gives 2500 × multiplier and drops a retry pickup; chasers are not counted
            // toward the per-room enemy maximum.
            amt += SCORE_EVIL * _multiplier;
            ObjectManager.Instance.SpawnRetry(msg.EnemyPos);
        }
        else
        {
            amt = SCORE_ENEMY * _multiplier;
        }

        _score += amt;
        MessageRouter.Instance.SendMessage(new ScoreIncreaseMessage(_score, amt, msg.EnemyPos));

        if (msg.Chaser)
        {
            totalChaserScore += amt;
            _statChasers++;
        }
        else
        {
            totalEnemyScore += amt;
            _statEnemies++;
            _enemyRoomCount++;
        }
    }

    void OnMessage_PowerPelletCollected(ObjectManager.PowerPelletCollectedMessage msg)
    {
        _statPowerups++;
    }

    void OnMessage_RoomChange(RoomManager.RoomChangeMessage msg)
    {
        // Keeps the largest per-room kill count: 3 kills with a maximum of 5 leaves 5, while 7
        // raises it to 7.
        if (_enemyRoomCount > _statMaxEnemies)
        {
            _statMaxEnemies = _enemyRoomCount;
        }

        _enemyRoomCount = 0;
        _statRoomTime = 0.0f;
        _statRoom++;
    }

    void OnMessage_PatternComplete(ObjectManager.PatternCompleteMessage msg)
    {
        // Pattern awards have no position, so the message uses Vector3.zero.
        int amt = SCORE_PATTERN * _multiplier;
        _score += amt;
        MessageRouter.Instance.SendMessage(new ScoreIncreaseMessage(_score, amt, Vector3.zero));
        totalPatternScore += amt;
    }

    void OnDestroy()
    {
        // The handler is null if the object is destroyed before DelayedStart registered it.
        if (_messageHandler != null)
        {
            _messageHandler.RemoveAll();
        }

        // A session begun at PREGAME but never closed by SaveStats or RestartStats is ended here
        // as a force quit.
        if (_gameStarted)
        {
            RestartStats(false, true);
        }
    }

    /// <summary>
    /// Static, so it returns the last value set even after the instance is gone.
    /// </summary>
    public static int Score
    {
        get { return _score; }
    }

    public static int Multiplier
    {
        get { return _multiplier; }
    }

    public static int RetryCost
    {
        get { return _retryCost; }
    }
}
