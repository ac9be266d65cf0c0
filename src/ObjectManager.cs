/*
 * Owns the pooled gameplay objects: 60 pellets, 4 regular enemies, one chaser, one power pellet
 * and one bonus, plus the enemy spawner animation. On INTRO, SetupObjects instantiates the pools
 * and loads the four rooms additively over many frames, counting progress for LoadProgress. After
 * that, message handlers drive everything. Room changes reconfigure the enemies and the respawn
 * timing, game state changes pause or disable the pools, and swarm state changes freeze or resume
 * them. Collection messages keep the pellet and enemy counters, while enemies arrive through a
 * RespawnEnemy coroutine that restarts itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Welderix.Util;

public class ObjectManager : MonoBehaviour
{
    #region Constants

    // Animations
    const string ANIM_SPAWNER_ENTRY = "Open";
    /// <summary>
    /// The chaser variants are played whenever the spawn in progress is the chaser.
    /// </summary>
    const string ANIM_SPAWNER_ENTRY_CHASER = "Open_EnemyChaser";
    const string ANIM_SPAWNER_IDLE = "Open_Idle";
    const string ANIM_SPAWNER_EXIT = "Close";
    const string ANIM_SPAWNER_EXIT_CHASER = "Close_EnemyChaser";
    const string ANIM_SPAWNER_ACTIVE = "Activating";
    const string ANIM_SPAWNER_ACTIVE_CHASER = "Activating_EnemyChaser";
    const string ANIM_SPAWNER_RESET = "Reset";

    // Coroutines
    const string COROUTINE_ENEMY_RESPAWN = "RespawnEnemy";
    /// <summary>
    /// Both coroutines are started by string name; Unity's StopCoroutine(string) only stops
    /// coroutines that were started that way.
    /// </summary>
    const string COROUTINE_ENEMY_DEATH = "EnemyKilled";

    // Maximums
    const int ENEMY_MAX = 5;
    /// <summary>
    /// One of the ENEMY_MAX slots is the chaser, which leaves 4 pooled regular enemies.
    /// </summary>
    const int ENEMY_CHASERS = 1;
    const int PELLET_MAX = 60;

    // Timers
    const float TIME_ENEMY_RESPAWN = 7;
    const float TIME_ENEMY_RESPAWN_FAST = 3;
    const float TIME_SPAWN_DELAY = 1;
    /// <summary>
    /// SpawnDelay falls by this many seconds per speed point, starting from TIME_SPAWN_DELAY.
    /// </summary>
    const float TIME_SPAWN_DELAY_THRESHOLD = 0.02f;
    /// <summary>
    /// Used both to lower the respawn time per multiplier point and as the slow-motion length in
    /// EnemyKilled.
    /// </summary>
    const float TIME_ENEMY_RESPAWN_DECREMENT = 0.1f;
    const float TIME_ENEMY_RESPAWN_MIN = 3;
    const float TIME_SPAWN_CHASER = 10;

    // Heights
    public const float HEIGHT_PATHS = 0.15f;
    public const float HEIGHT_SPAWNERS = 0.2f;
    public const float HEIGHT_TRAILS = 0.3f;
    public const float HEIGHT_PELLET = 0.4f;
    public const float HEIGHT_ENEMY = 0.5f;
    public const float HEIGHT_CHASER = 0.55f;
    /// <summary>
    /// The largest of the heights, so the swarm sits above enemies, pellets, trails, spawners and
    /// paths.
    /// </summary>
    public const float HEIGHT_SWARM = 0.6f;

    // Distances
    public const float DIST_CLOSE = 0.4f;

    // Layer
    public const int LAYER_SWARM = 9;
    public const int LAYER_SWARMAREA = 10;
    public const int LAYER_ENEMY = 11;
    public const int LAYER_PELLET = 12;

    /// <summary>
    /// NONE is -1, so the four real directions take the values 0 to 3.
    /// </summary>
    public enum Direction
    {
        NONE = -1,
        UP, LEFT,
        DOWN, RIGHT
    }
    #endregion

    #region Messages
    public class PelletCollectedMessage : Message
    {
        public Vector3 PelletPos;
        public PelletCollectedMessage(Vector3 pos)
        {
            PelletPos = pos;
        }
    }
    public class EnemyCollectedMessage : Message
    {
        public Vector3 EnemyPos;
        public bool Chaser;
        public bool Death;
        public EnemyCollectedMessage(Vector3 pos, bool death, bool chaser = false)
        {
            EnemyPos = pos;
            Chaser = chaser;
            Death = death;
        }
    }
    public class PowerPelletCollectedMessage : Message
    {
        public Vector3 PelletPos;
        public PowerPelletCollectedMessage(Vector3 pos)
        {
            PelletPos = pos;
        }
    }
    public class PatternCompleteMessage : Message
    {
        public PatternCompleteMessage()
        {
        }
    }
    #endregion

    #region Variables
    public GameObject PelletObj;
    public GameObject EnemyObj;
    public GameObject EnemyChaserObj;
    public GameObject PowerPelletObj;
    public GameObject BonusObj;

    public Vector3 PlayerStartPos;

    float loadProgress;
    /// <summary>
    /// LoadProgress divides the raw counter by this. The counter rises by one per enemy, pellet and
    /// room, reaching 4 + 60 + 4 = 68, and is set to 71 when setup ends.
    /// </summary>
    float loadMax = 71;
    /// <summary>
    /// How many enemies, regular plus chaser, may be out at once in the current room; set in
    /// OnMessage_RoomChange.
    /// </summary>
    int _roomMaxEnemies;
    float _roomEnemyTime;
    /// <summary>
    /// Extra time added to the respawn timer when the next spawn is the chaser.
    /// </summary>
    float _roomChaserTime;

    #region Private Variables
    int _numPellets;
    /// <summary>
    /// Pellets announced by StartPelletSpawn but not yet spawned; a pattern only completes once
    /// this and the live count both reach zero.
    /// </summary>
    int _numPelletsToSpawn;
    int _numEnemies;
    int _numChasers;
    bool isPaused;
    /// <summary>
    /// The multiplier capped at 50; it is passed to every spawn and feeds SpawnDelay.
    /// </summary>
    int _currentSpeed;

    /// <summary>
    /// X position of the current room; static so that RoomOffset can be read without the instance.
    /// </summary>
    static float _roomOffset;

    SmoothMoves.BoneAnimation _enemySpawner;

    #region Cache
    PowerPellet _cachedPowerPellet;
    EnemyChaser _cachedEnemyChaser;
    Bonus _cachedBonus;
    Pellet[] _cachedPellets;
    Enemy[] _cachedEnemies;
    #endregion
    #endregion

    #region Room
    Room _currentRoom;
    #endregion

    #region Timers
    float _enemyRespawn;
    float _enemyRespawnFast;
    #endregion

    #endregion

    #region Getters
    public float LoadProgress { get { return loadProgress / loadMax; } }
    public static float RoomOffset { get { return _roomOffset; } }
    /// <summary>
    /// Example: speed 10 gives 1 - 0.02 * 10 = 0.8 s, and the cap of 50 keeps the result at 0 or
    /// above. It reads _instance, so Awake must have run first.
    /// </summary>
    public static float SpawnDelay { get { return TIME_SPAWN_DELAY - (TIME_SPAWN_DELAY_THRESHOLD * _instance._currentSpeed); } }

    private static ObjectManager _instance;
    public static ObjectManager Instance { get { return _instance; } }

    /// <summary>
    /// Pool slots not counted as live: 60 minus the live pellet count.
    /// </summary>
    public int PelletsLeft { get { return PELLET_MAX - _numPellets; } }
    #endregion

    #region Unity Methods

    private MessageRouter.Handler _messageHandler;
    #region Unity Methods
    /// <summary>
    /// The instance is set right away here, while the message handlers are registered later in
    /// DelayedStart.
    /// </summary>
    void Awake()
    {
        _instance = this;

        _numPellets = 0;
        _numEnemies = 0;
        _numChasers = 0;
    }

    void Start()
    {
        StartCoroutine("DelayedStart");
    }

    IEnumerator DelayedStart()
    {
        // Polls one frame at a time until GameManager exists, and only then registers the
        // handlers.
        while (!GameManager.Instance)
        {
            yield return 0;
        }

        _messageHandler = new MessageRouter.Handler();
        _messageHandler.AddHandler<PelletCollectedMessage>(OnMessage_PelletCollected);
        _messageHandler.AddHandler<EnemyCollectedMessage>(OnMessage_EnemyCollected);
        _messageHandler.AddHandler<SwarmManager.SwarmStateChangeMessage>(OnMessage_SwarmStateChange);
        _messageHandler.AddHandler<GameManager.GameStateChangeMessage>(OnMessage_GameStateChange);
        _messageHandler.AddHandler<RoomManager.RoomChangeMessage>(OnMessage_RoomChange);
        _messageHandler.AddHandler<ScoreManager.MultiplierIncreaseMessage>(OnMessage_MultiplierIncrease);

    }
    #endregion
    #endregion

    #region Setup & Intro
    /// <summary>
    /// Runs as a coroutine so that instantiation and room loading spread over frames while
    /// LoadProgress climbs. The spawner, pools and rooms it creates are used by every pause,
    /// disable, spawn and message handler below.
    /// </summary>
    IEnumerator SetupObjects()
    {
        // Powerup
        _cachedPowerPellet = (Instantiate(PowerPelletObj, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<PowerPellet>();
        _cachedPowerPellet.Initialize();

        // Bonus
        _cachedBonus = (Instantiate(BonusObj, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<Bonus>();
        _cachedBonus.Initialize();

        // Evil
        _cachedEnemyChaser = (Instantiate(EnemyChaserObj, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<EnemyChaser>();
        _cachedEnemyChaser.Initialize();

        // Timers
        _enemyRespawn = TIME_ENEMY_RESPAWN;
        _enemyRespawnFast = TIME_ENEMY_RESPAWN_FAST;

        // Setup objects
        int a, buffer;
        GameObject go = null;

        // Pellets
        _cachedPellets = new Pellet[PELLET_MAX];
        // 4 slots, because the chaser is kept apart in _cachedEnemyChaser.
        _cachedEnemies = new Enemy[ENEMY_MAX - ENEMY_CHASERS];

        yield return 0;

        for (a = 0; a < _cachedEnemies.Length; a++)
        {
            go = Instantiate(EnemyObj, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = transform;
            go.name = "Enemy_" + a;
            Enemy enemy = go.GetComponent<Enemy>();
            enemy.Initialize(a);
            _cachedEnemies[a] = enemy;

            loadProgress++;
            
            yield return 0;
        }

        // PauseObjects, DisableObjects and the respawn routine all play or toggle this spawner, so
        // they need setup to have passed this point.
        _enemySpawner = RoomManager.Instance.enemySpawner;

        yield return 0;

        buffer = 0;

        for (a = 0; a < _cachedPellets.Length; a++)
        {
            go = Instantiate(PelletObj, Vector3.zero, Quaternion.identity) as GameObject;
            go.transform.parent = transform;
            go.name = "Pellet_" + a;
            Pellet pellet = go.GetComponent<Pellet>();
            pellet.Initialize();
            _cachedPellets[a] = pellet;
            
            buffer++;

            loadProgress++;

            // Yields after every sixth pellet, so the 60 pellets take 10 frames.
            if (buffer > 5)
            {
                buffer = 0;
                yield return 0;
            }
        }

        // Create rooms
        int roomMax = 4;
        Room[] rooms = new Room[roomMax];

        for (int i = 1; i < roomMax + 1; ++i)
        {
            // Waits until Room_0i has finished loading additively, then finds the room by that
            // name.
            yield return Application.LoadLevelAdditiveAsync("Room_0" + i);

            Room r = GameObject.Find("Room_0" + (i)).GetComponent<Room>();
            rooms[i - 1] = r;

            loadProgress++;

            // Only Room_01 stays active; the other rooms are deactivated right after they load.
            if (i != 1)
            {
                r.gameObject.SetActive(false);
            }

            yield return 0;
        }

        // RoomManager receives the rooms in order, Room_01 to Room_04.
        RoomManager.Instance.Initialize(rooms);

        yield return 0;

        SwarmManager.Instance.Initialize();

        yield return 0;
        yield return 0;

        // Sets the raw counter to loadMax, so LoadProgress reaches 1 at the end.
        loadProgress = loadMax;
    }
    #endregion

    #region Game State
    /// <summary>
    /// Pauses or resumes every pooled object and the spawner animation. isPaused also halts the
    /// countdown in RespawnEnemy.
    /// </summary>
    void PauseObjects(bool pause)
    {
        isPaused = pause;
        _cachedEnemyChaser.Pause(pause);

        int a;

        for (a = 0; a < _cachedEnemies.Length; a++)
        {
            _cachedEnemies[a].Pause(pause);
        }
        for (a = 0; a < _cachedPellets.Length; a++)
        {
            _cachedPellets[a].Pause(pause);
        }
        _cachedPowerPellet.Pause(pause);
        _cachedBonus.Pause(pause);

        _enemySpawner.animation.enabled = pause ? false : true;

    }
    /// <summary>
    /// Resets the counters and stops the respawn cycle before deactivating the pools, so a new
    /// round starts from zero.
    /// </summary>
    void DisableObjects()
    {
        _numEnemies = 0;
        _numPellets = 0;
        _numChasers = 0;
        StopEnemySpawningRoutines();
        for (int a = 0; a < _cachedEnemies.Length; a++)
        {
            _cachedEnemies[a].ChangeState(Enemy.States.Inactive);
        }
        for (int a = 0; a < _cachedPellets.Length; a++)
        {
            // Pellets are also taken out of idle, which is the freeze set on swarm death.
            _cachedPellets[a].Idle(false);
            _cachedPellets[a].ChangeState(Pellet.States.Inactive);
        }
        _cachedPowerPellet.ChangeState(PowerPellet.States.Inactive);
        _cachedEnemyChaser.ChangeState(EnemyChaser.States.Inactive);
        _cachedBonus.ChangeState(Bonus.States.Inactive);
    }
    #endregion

    #region Spawning
    public void SpawnPowerPellet()
    {
        _cachedPowerPellet.Spawn();
        AudioManager.Instance.PlayPowerupSpawnAudio();
    }
    public void SpawnMultiplier(Vector3 pos)
    {
        _cachedBonus.Spawn(pos, Bonus.BonusType.MULTIPLIER);
        AudioManager.Instance.PlayMultiplierSpawnAudio();
    }
    public void SpawnRetry(Vector3 pos)
    {
        _cachedBonus.Spawn(pos, Bonus.BonusType.RETRY);
        AudioManager.Instance.PlayRetrySpawnAudio();
    }
    public void StartPelletSpawn(int total)
    {
        _numPelletsToSpawn = total;
    }
    /// <summary>
    /// Uses the first pool slot that is not alive. If all 60 are alive, the sound still plays but
    /// nothing spawns and the counters stay as they are.
    /// </summary>
    public void SpawnPellet(Vector3 pos, Vector3 target)
    {
        AudioManager.Instance.PlayPelletSpawnAudio();
        
        for (int a = 0; a < _cachedPellets.Length; a++)
        {
            if (!_cachedPellets[a].Alive)
            {
                _cachedPellets[a].Spawn(pos, target, _currentSpeed);
                _numPellets++;
                _numPelletsToSpawn--;
                return;
            }
        }
    }

    /// <summary>
    /// The chaser always uses its single cached object. Regular enemies take the first free slot of
    /// the 4; if all are alive, nothing spawns and _numEnemies is unchanged.
    /// </summary>
    public void SpawnEnemy(Vector3 pos, bool chaser = false)
    {
        
        if (chaser)
        {
            _cachedEnemyChaser.Spawn(pos, _currentSpeed);
            _numEnemies++;
            _numChasers++;
            AudioManager.Instance.PlayEvilSpawnAudio();
        }
        else
        {
            for (int a = 0; a < _cachedEnemies.Length; a++)
            {
                if (!_cachedEnemies[a].Alive)
                {
                    _cachedEnemies[a].Spawn(pos, _currentSpeed);
                    _numEnemies++;
                    AudioManager.Instance.PlayEnemySpawnAudio();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Resets the spawner animation and ends any pending RespawnEnemy; enemies already out are left
    /// alone.
    /// </summary>
    public void StopEnemySpawningRoutines()
    {
        _enemySpawner.Play(ANIM_SPAWNER_RESET);

        StopCoroutine(COROUTINE_ENEMY_RESPAWN);
    }

    /// <summary>
    /// Slow motion after an enemy death: time runs at 0.2 for 0.1 s of scaled time, because
    /// WaitForSeconds is scaled. That is about 0.5 real seconds.
    /// </summary>
    IEnumerator EnemyKilled()
    {
        Time.timeScale = 0.2f;

        yield return new WaitForSeconds(TIME_ENEMY_RESPAWN_DECREMENT);

        Time.timeScale = 1f;
    }

    /// <summary>
    /// One spawn cycle. It picks a regular enemy or the chaser, counts down while unpaused, and
    /// gives a warning near the end. It then spawns at the room's x offset, waits 1.5 s and may
    /// start the next cycle itself. fast picks the shorter 3 s timer.
    /// </summary>
    IEnumerator RespawnEnemy(bool fast)
    {
        bool chaserRoom = _currentRoom.roomType == Room.RoomType.CHASER;

        // The chaser comes only if none is out, and either the room is a chaser room or this spawn
        // fills the last slot. Example: with a maximum of 5 and 4 enemies out, the next spawn is
        // the chaser.
        bool chaser = (chaserRoom || (_numEnemies == (_roomMaxEnemies - 1))) && _numChasers == 0;

        // The chaser timer is the normal respawn plus the room's chaser time; in a default room at
        // multiplier 0 that is 7 + 10 = 17 s.
        float timer = chaser ? _enemyRespawn + _roomChaserTime : fast ? _enemyRespawnFast : _enemyRespawn;
        bool spawnCue = false;

        while (timer > 0)
        {
            if (!isPaused)
            {
                timer -= Time.deltaTime;

                // Outside chaser rooms, if every enemy is gone before the chaser appears, the
                // cycle falls back to a regular spawn and its timer restarts from full.
                if (!chaserRoom && chaser && _numEnemies == 0)
                {
                    chaser = false;
                    timer = chaser ? _enemyRespawn + _roomChaserTime : fast ? _enemyRespawnFast : _enemyRespawn;
                }

                // Fires once, as soon as 1.5 s or less remain.
                if (timer <= 1.5f && !spawnCue)
                {
                    _enemySpawner.Play(chaser ? ANIM_SPAWNER_ACTIVE_CHASER : ANIM_SPAWNER_ACTIVE);
                    spawnCue = true;

                    if (chaser)
                    {
                        AudioManager.Instance.PlayEvilSpawnWarningAudio();
                    }
                    else
                    {
                        AudioManager.Instance.PlayEnemySpawnWarningAudio();
                    }
                }
            }
            yield return 0;
        }

        _enemySpawner.Play(chaser ? ANIM_SPAWNER_ENTRY_CHASER : ANIM_SPAWNER_ENTRY);

        SpawnEnemy(new Vector3(_roomOffset, HEIGHT_ENEMY, 0), chaser);

        yield return new WaitForSeconds(1.5f);

        _enemySpawner.Play(chaser ? ANIM_SPAWNER_EXIT_CHASER : ANIM_SPAWNER_EXIT);

        // With nobody out, the next cycle is fast; below the room maximum, it runs at normal pace;
        // at the maximum, no new cycle starts here.
        if (_numEnemies < 1)
        {
            StartCoroutine(COROUTINE_ENEMY_RESPAWN, true);
        }
        // Start another spawn
        else if (_numEnemies < _roomMaxEnemies)
        {
            StartCoroutine(COROUTINE_ENEMY_RESPAWN, false);
        }
    }
    #endregion

    #region Messages & Events
    void OnMessage_PelletCollected(PelletCollectedMessage msg)
    {
        // Decremented for each collected pellet; the pattern completes only when nothing is live
        // and nothing is still due to spawn.
        _numPellets--;

        if (_numPellets <= 0 && _numPelletsToSpawn <= 0)
        {
            MessageRouter.Instance.SendMessage(new PatternCompleteMessage());
            AudioManager.Instance.StopPelletAudio();
        }
    }

    void OnMessage_EnemyCollected(EnemyCollectedMessage msg)
    {
        _numEnemies--;

        if (msg.Chaser)
        {
            _numChasers--;
        }

        // A death replaces any pending cycle with a fast one and triggers the slow motion.
        if (msg.Death)
        {
            StopCoroutine(COROUTINE_ENEMY_RESPAWN);
            StartCoroutine(COROUTINE_ENEMY_RESPAWN, true);

            StartCoroutine(COROUTINE_ENEMY_DEATH);

            if (msg.Chaser)
            {
                AudioManager.Instance.PlayEvilEatenAudio();
            }
            else
            {
                AudioManager.Instance.PlayEnemyEatenAudio();
            }
        }
        else if (_numEnemies <= 0)
        {
            // Other removals close the spawner only once the last enemy is gone.
            _enemySpawner.Play(ANIM_SPAWNER_EXIT);
        }
        
    }

    void OnMessage_RoomChange(RoomManager.RoomChangeMessage msg)
    {
        int a;

        // Randomize pattern orders
        int[] patterns = new int[_cachedEnemies.Length];
        // Fisher–Yates shuffle: each of the 4 enemies gets a different index into the room's enemy
        // zones, so the zone list needs at least 4 entries.
        for (int i = 0; i < patterns.Length; ++i)
        {
            patterns[i] = i;
        }

        for (int i = 0; i < patterns.Length; ++i)
        {
            int temp = patterns[i];
            int randIndex = UnityEngine.Random.Range(i, patterns.Length);
            patterns[i] = patterns[randIndex];
            patterns[randIndex] = temp;
        }

        AudioManager.Instance.StopEvilAudio();
        AudioManager.Instance.StopEnemyAudio();
        AudioManager.Instance.StopPelletAudio();

        _currentRoom = msg.NewRoom;
        // Enemies spawn at this x, on the room's origin.
        _roomOffset = _currentRoom.transform.position.x;
        _roomMaxEnemies = ENEMY_MAX;
        _roomChaserTime = TIME_SPAWN_CHASER;

        int roomTypeIndex = 0;
        float speedScale = 1;

        switch (_currentRoom.roomType)
        {
            case Room.RoomType.FAST:
                {
                    roomTypeIndex = 2;
                    speedScale = 1.35f;
                    // Fast rooms allow 2 plus the room count, capped at 4; for example, RoomCount
                    // 1 gives 3.
                    _roomMaxEnemies = Mathf.Min(2 + 1 * _currentRoom.RoomCount, _cachedEnemies.Length);
                    // The respawn time falls by 0.01 s per multiplier point, with a floor of 3 s;
                    // multiplier 100 gives 7 - 1 = 6 s.
                    _enemyRespawn = Mathf.Max(TIME_ENEMY_RESPAWN_MIN, TIME_ENEMY_RESPAWN - TIME_ENEMY_RESPAWN_DECREMENT * ScoreManager.Multiplier * TIME_ENEMY_RESPAWN_DECREMENT);
                    // With 3 allowed at multiplier 0, this gives 10 + (5 - 3 - 1) * 7 = 17 s.
                    _roomChaserTime += ((ENEMY_MAX - _roomMaxEnemies) - 1) * _enemyRespawn;
                    break;
                }
            case Room.RoomType.CHASER:
                {
                    roomTypeIndex = 3;
                    speedScale = 0.75f;
                    // Chaser rooms allow 1 plus the room count, capped at 4, and a chaser time of
                    // only 1 s.
                    _roomMaxEnemies = Mathf.Min(1 + 1 * _currentRoom.RoomCount, _cachedEnemies.Length);
                    // The respawn time falls by 0.0125 s per multiplier point, with a floor of 3
                    // s, the same as in the default case.
                    _enemyRespawn = Mathf.Max(TIME_ENEMY_RESPAWN_MIN, TIME_ENEMY_RESPAWN - TIME_ENEMY_RESPAWN_DECREMENT * ScoreManager.Multiplier * 0.125f);
                    _roomChaserTime = 1f;
                    break;
                }
            case Room.RoomType.ALL:
                {
                    roomTypeIndex = 1;
                    speedScale = 0.85f;
                    // A fixed 2 s respawn regardless of the multiplier; the maximum stays at 5.
                    _enemyRespawn = 2;
                    break;
                }
            default:
                {
                    _enemyRespawn = Mathf.Max(TIME_ENEMY_RESPAWN_MIN, TIME_ENEMY_RESPAWN - TIME_ENEMY_RESPAWN_DECREMENT * ScoreManager.Multiplier * 0.125f);
                    break;
                }
        }

        _cachedPowerPellet.UpdateRoom(_currentRoom.patternManager.powerPelletPoints);

        List<EnemyZone> zones = _currentRoom.patternManager.enemyZones;
        for (a = 0; a < _cachedEnemies.Length; a++)
        {
            _cachedEnemies[a].UpdateRoom(roomTypeIndex, speedScale, zones[patterns[a]]);
        }
        _cachedEnemyChaser.UpdateRoom();

        // The counters are reset before the room's first cycle starts in fast mode.
        _numEnemies = 0;
        _numChasers = 0;

        StopEnemySpawningRoutines();
        StartCoroutine(COROUTINE_ENEMY_RESPAWN, true);

        AudioManager.Instance.PlayRoomChangeAudio();
    }

    void OnMessage_GameStateChange(GameManager.GameStateChangeMessage msg)
    {
        // Resuming happens before the new state is handled, so moving between two pausing states
        // leaves the objects paused.
        switch (msg.PrevState)
        {
            case GameManager.GameState.MENU_OPTIONS:
            case GameManager.GameState.STORE:
            case GameManager.GameState.PAUSED:
                {
                    PauseObjects(false);
                    break;
                }
        }

        switch (msg.NewState)
        {
            case GameManager.GameState.MENU:
            case GameManager.GameState.PREGAME:
                {
                    DisableObjects();
                    break;
                }
            case GameManager.GameState.INTRO:
                {
                    // INTRO starts the pool and room setup.
                    StartCoroutine("SetupObjects");
                    break;
                }
            case GameManager.GameState.MENU_OPTIONS:
            case GameManager.GameState.STORE:
            case GameManager.GameState.PAUSED:
                {
                    PauseObjects(true);
                    break;
                }
        }
    }

    void OnMessage_SwarmStateChange(SwarmManager.SwarmStateChangeMessage msg)
    {
        int a;
        switch (msg.NewState)
        {
            // On swarm death, the power pellet idles, the spawner opens and holds, enemies return,
            // pellets freeze and no more enemies spawn.
            case SwarmManager.SwarmState.DEATH:
                {
                    _cachedPowerPellet.ChangeState(PowerPellet.States.Idle);
                    _enemySpawner.Play(ANIM_SPAWNER_ENTRY);
                    _enemySpawner.PlayQueued(ANIM_SPAWNER_IDLE);
                    _cachedEnemyChaser.ChangeState(EnemyChaser.States.Return);

                    for (a = 0; a < _cachedEnemies.Length; a++)
                    {
                        _cachedEnemies[a].Return();
                    }
                    for (a = 0; a < _cachedPellets.Length; a++)
                    {
                        _cachedPellets[a].Idle(true);
                    }

                    StopCoroutine(COROUTINE_ENEMY_RESPAWN);

                    AudioManager.Instance.PlayGlobberFreezeAudio();

                    break;
                }
            // Respawn and revive resume the pellets and power pellet and restart the enemy cycles
            // at normal pace.
            case SwarmManager.SwarmState.RESPAWN:
            case SwarmManager.SwarmState.REVIVE:
                {
                    _cachedPowerPellet.ChangeState(PowerPellet.States.Move);
                    for (a = 0; a < _cachedPellets.Length; a++)
                    {
                        _cachedPellets[a].Idle(false);
                    }

                    StartCoroutine(COROUTINE_ENEMY_RESPAWN, false);
                    break;
                }
            // Every other swarm state is forwarded to the chaser and each regular enemy.
            default:
                {
                    _cachedEnemyChaser.UpdateSwarmState(msg.NewState);

                    for (a = 0; a < _cachedEnemies.Length; a++)
                    {
                        _cachedEnemies[a].UpdateSwarmState(msg.NewState);
                    }
                    break;
                }
        }
    }

    void OnMessage_MultiplierIncrease(ScoreManager.MultiplierIncreaseMessage msg)
    {
        // Capped at 50, which keeps SpawnDelay at 0 or more; the chaser gets this speed only when
        // it next spawns.
        _currentSpeed = Mathf.Min(msg.Multiplier, 50);

        for (int a = 0; a < _cachedEnemies.Length; a++)
        {
            _cachedEnemies[a].UpdateSpeed(_currentSpeed);
        }

        _cachedBonus.UpdateSpeed(_currentSpeed);
    }
    #endregion

    #region Destroyed
    /// <summary>
    /// Removes every handler registered in DelayedStart; the null check covers an object destroyed
    /// before registration.
    /// </summary>
    void OnDestroy()
    {
        if (_messageHandler != null)
        {
            _messageHandler.RemoveAll();
        }
    }
    #endregion
}
