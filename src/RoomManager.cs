/*
 * Controls the room sequence through the static Instance. Once GameManager exists it subscribes to
 * game-state, pattern-complete, swarm, multiplier and exit-attempt messages, and those handlers
 * drive everything else. ChangeRoom advances through the rooms array and broadcasts a
 * RoomChangeMessage, and CompleteRoom opens the doors and loops the exit arrows. A swarm message
 * runs a timed power-up that toggles wall, door and floor visuals through PowerSwap. These paths
 * share _roomIndex, _roomPower, _complete and _roomPaused, and Initialize must supply the rooms
 * before any room change.
 */
using UnityEngine;
using System.Collections;
using Welderix.Util;

public class RoomManager : MonoBehaviour
{
    public class RoomChangeMessage : Message
    {
        public Room NewRoom;

        public RoomChangeMessage(Room room)
        {
            NewRoom = room;
        }
    }

    private Room[] rooms;
    public Door[] doors;
    public Renderer pauseSplash;

    public Renderer wallDark;
    public Renderer wallLight;
    public Renderer wallPower;
    public Material arrowMaterial;
    public Renderer[] arrowObjects;
    public ParticleSystem entryVFX;
    public SmoothMoves.BoneAnimation uiAnim;
    public SmoothMoves.BoneAnimation enemySpawner;
    
    /// <summary>
    /// These are offsets from a room's centre to each exit, indexed by the Direction value as the
    /// labels mark.
    /// </summary>
    private Vector3[] roomExits = { new Vector3(0, 0, 50),  //UP
                                    new Vector3(-40, 0, 0), //LEFT
                                    new Vector3(0, 0, -50), //DOWN
                                    new Vector3(40, 0, 0)}; //RIGHT
    
    /// <summary>
    /// Entry points sit 10 units inside the side opposite each exit and slightly above the floor:
    /// leaving UP enters at (0, 0.05, −40).
    /// </summary>
    private Vector3[] roomEnter = { new Vector3(0, 0.05f, -40),  //UP
                                    new Vector3(30, 0.05f, 0), //LEFT
                                    new Vector3(0, 0.05f, 40), //DOWN
                                    new Vector3(-30, 0.05f, 0)}; //RIGHT

    /// <summary>
    /// This is the multiplier step for pulse speed: a multiplier of 10 gives 1 + 10 × 0.1 = 2.0.
    /// </summary>
    private float roomSpeedIncrement = 0.1f;
    
    /// <summary>
    /// ResetRoom sets this to −1 so the next ChangeRoom lands on index 0.
    /// </summary>
    public int _roomIndex;

    private bool _roomPaused;
    private bool _roomPower;

    private static RoomManager _instance;
    public  static RoomManager Instance
    {
        get { return _instance; }
    }

    private ObjectManager.Direction exitDirection;
    public  ObjectManager.Direction ExitDirection
    {
        get { return exitDirection; }
    }

    public  Vector3 ExitTarget
    {
        get { return roomExits[(int)exitDirection] + rooms[_roomIndex].transform.position; }
    }

    public  int ClampedExit
    {
        // Keeps the cast direction within the four table entries.
        get { return Mathf.Clamp((int)exitDirection, 0, roomExits.Length - 1); }
    }

    public Vector3 TransitionTarget
    {
        // The exit offset is flipped to the opposite side: an UP exit at (0, 0, 50) gives (0, 0,
        // −50) from the room's centre.
        get { return (roomExits[ClampedExit] * -1) + rooms[_roomIndex].transform.position; }
    }

    public Vector3 EnterTarget
    {
        get { return roomEnter[ClampedExit] + rooms[_roomIndex].transform.position; }
    }

    private Room _currentRoom;
    public Room CurrentRoom
    {
        get { return _currentRoom; }
    }

    /// <summary>
    /// Static, so other code can read whether the current room is cleared; it is reset on every
    /// room change and reset.
    /// </summary>
    private static bool _complete = false;
    public static bool Complete
    {
        get { return _complete; }
    }

    private MessageRouter.Handler _messageHandler;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        StartCoroutine("DelayedStart");
    }

    /// <summary>
    /// Waits a frame at a time until GameManager.Instance is set, and only then registers the
    /// handlers.
    /// </summary>
    private IEnumerator DelayedStart()
    {
        while (!GameManager.Instance)
        {
            yield return 0;
        }

        _messageHandler = new MessageRouter.Handler();
        _messageHandler.AddHandler<GameManager.GameStateChangeMessage>(OnMessage_GameStateChange);
        _messageHandler.AddHandler<ObjectManager.PatternCompleteMessage>(OnMessage_PatternComplete);
        _messageHandler.AddHandler<SwarmManager.SwarmStateChangeMessage>(OnMessage_SwarmStateChange);
        _messageHandler.AddHandler<ScoreManager.MultiplierIncreaseMessage>(OnMessage_MultiplierIncrease);
        _messageHandler.AddHandler<InputManager.RoomExitAttemptMessage>(OnMessage_RoomExitAttempt);
    }

    public void Initialize(Room[] r)
    {
        rooms = r;

        _currentRoom = rooms[0];
    }

    public void AttemptChangeRoom()
    {
        if (GameManager.State == GameManager.GameState.GAME)
        {
            ChangeRoom();
        }
    }

    public void EndRoom()
    {
        _currentRoom.patternManager.StopPatterns();
    }

    /// <summary>
    /// Stopping the arrow loop first keeps it from running on into the new room.
    /// </summary>
    private void ChangeRoom()
    {
        StopCoroutine("ExitSequence");

        if (_currentRoom != null)
        {
            _currentRoom.ExitRoom();
        }
        // Wraps to 0 after the last room; from −1 it also moves to 0.
        if (_roomIndex < rooms.Length - 1)
        {
            _roomIndex++;
        }
        else
        {
            _roomIndex = 0;
        }

        // This matches what PowerSwap would show with _complete false, which is set just below.
        wallLight.enabled = !_roomPower;
        wallDark.enabled = false;

        _currentRoom.gameObject.SetActive(false);
        _currentRoom = rooms[_roomIndex];
        _currentRoom.gameObject.SetActive(true);

        // Cleared before entering, so the new room starts as not complete.
        _complete = false;
        _currentRoom.EnterRoom(_roomPower);

        // Doors stay disabled until the room is cleared.
        for (int i = 0; i < doors.Length; i++)
        {
            doors[i].Enable(false, _roomPower);
        }

        for (int i = 0; i < arrowObjects.Length; i++)
        {
            arrowObjects[i].enabled = false;
        }
        arrowMaterial.mainTextureOffset = Vector2.zero;

        transform.position = _currentRoom.transform.position;

        MessageRouter.Instance.SendMessage(new RoomChangeMessage(_currentRoom));
    }
	
	/// <summary>
	/// Opens every door, sets the completion flag read by later PowerSwap calls and restarts the
	/// looping exit arrow sequence.
	/// </summary>
	private void CompleteRoom()
	{
        for (int i = 0; i < doors.Length; i++)
        {
            doors[i].Enable(true, _roomPower);
        }

        _complete = true;
        _currentRoom.CompleteRoom(_roomPower);

        if (!_roomPower)
        {
            wallDark.enabled = true;
            wallLight.enabled = false;
        }

        AudioManager.Instance.PlayDoorsOpenAudio();

        StopCoroutine("ExitSequence");
        StartCoroutine("ExitSequence");
	}

    /// <summary>
    /// Runs until stopped. Count cycles 0 to 4, sliding the arrow texture by 0.25 a step, and the
    /// doors flash on at 4 and off at 0. One cycle lasts 4 × 0.175 + 0.5 = 1.2 s.
    /// </summary>
    private IEnumerator ExitSequence()
    {
        int count = 0;
        int i = 0;
        Vector2 offset = Vector2.zero;

        for (i = 0; i < arrowObjects.Length; i++)
        {
            arrowObjects[i].enabled = true;
        }

        while (true)
        {
            offset.x = 0.25f * count;
            arrowMaterial.mainTextureOffset = offset;

            if (count == 4)
            {
                for (i = 0; i < doors.Length; i++)
                {
                    doors[i].Flash(true);
                }
            }
            else if (count == 0)
            {
                for (i = 0; i < doors.Length; i++)
                {
                    doors[i].Flash(false);
                }
            }

            yield return new WaitForSeconds(count == 4 ? 0.5f : 0.175f);
            
            count++;
            if (count > 4)
            {
                count = 0;
            }
        }
    }

    /// <summary>
    /// _roomPaused also freezes the countdowns in PowerupReset.
    /// </summary>
    private void PauseRoom(bool pause)
    {
        _roomPaused = pause;
        // The shown room, which stays current while the index is -1 after a reset.
        _currentRoom.PauseRoom(pause);

		for (int i = 0; i < doors.Length; i++)
		{
			doors[i].Pause(pause);
		}

        pauseSplash.enabled = pause;
    }

    /// <summary>
    /// Stops every coroutine, including the exit arrows and any power-up run, and returns to
    /// unpowered, uncleared visuals. A full reset also resets the doors.
    /// </summary>
    private void ResetRoom(bool full)
    {
        StopAllCoroutines();

        _complete = false;

        // _complete is already false here, so PowerSwap shows the light wall.
        PowerSwap(false);

        if (_currentRoom != null)
        {
            _currentRoom.ResetRoom(1);
        }

        wallDark.enabled = false;
        wallLight.enabled = true;

        wallPower.enabled = false;
        

        if (full)
        {
            for (int i = 0; i < doors.Length; i++)
            {
                doors[i].Reset();
            }
        }

        // −1 makes the next ChangeRoom enter rooms[0].
        _roomIndex = -1;
    }

    /// <summary>
    /// Keeps power on for duration − 3 s, then blinks three times with 0.2 s off and 0.8 s on
    /// before turning off. With 10 s this gives 7 s steady and then 3 s of blinking. Every
    /// countdown runs only while the room is not paused.
    /// </summary>
    private IEnumerator PowerupReset(float duration)
    {
        //Turn Power On
        PowerSwap(true);

        //Wait for a bit
        float timer = duration - 3.0f;

        // With a duration of 3 s or less the steady phase is skipped and the blinking starts at
        // once.
        if (timer > 0.0f)
        {
            while (timer > 0.0f)
            {
                if (!_roomPaused)
                {
                    timer -= Time.deltaTime;
                }

                yield return 0;
            }
        }

        PowerSwap(false);

        //Play power end
        AudioManager.Instance.PlayGlobberSuperWarningEndAudio();

        //Start blinking
        timer = 0.2f;

        while (timer > 0.0f)
        {
            if (!_roomPaused)
            {
                timer -= Time.deltaTime;
            }

            yield return 0;
        }

        PowerSwap(true);

        timer = 0.8f;

        while (timer > 0.0f)
        {
            if (!_roomPaused)
            {
                timer -= Time.deltaTime;
            }

            yield return 0;
        }

        PowerSwap(false);

        AudioManager.Instance.PlayGlobberSuperWarningEndAudio();

        timer = 0.2f;

        while (timer > 0.0f)
        {
            if (!_roomPaused)
            {
                timer -= Time.deltaTime;
            }

            yield return 0;
        }

        PowerSwap(true);

        timer = 0.8f;

        while (timer > 0.0f)
        {
            if (!_roomPaused)
            {
                timer -= Time.deltaTime;
            }

            yield return 0;
        }

        PowerSwap(false);

        AudioManager.Instance.PlayGlobberSuperWarningEndAudio();

        timer = 0.2f;

        while (timer > 0.0f)
        {
            if (!_roomPaused)
            {
                timer -= Time.deltaTime;
            }

            yield return 0;
        }

        PowerSwap(true);

        timer = 0.8f;

        while (timer > 0.0f)
        {
            if (!_roomPaused)
            {
                timer -= Time.deltaTime;
            }

            yield return 0;
        }

        PowerSwap(false);

        AudioManager.Instance.PlayGlobberSuperEndAudio();
    }
	
	/// <summary>
	/// Exactly one wall shows: the power wall when powered, the dark wall when unpowered and
	/// cleared, and the light wall otherwise. The doors and the room's floor follow the same power
	/// and completion state.
	/// </summary>
	private void PowerSwap(bool power)
	{
		_roomPower = power;
        wallPower.enabled = power;
        wallDark.enabled = !power && _complete;
        wallLight.enabled = !power && !_complete;

		for (int i = 0; i < doors.Length; i++)
		{
            doors[i].PowerUp(power, _complete);
		}

        _currentRoom.enviroManager.RoomPower(power, _complete);
	}
	
	private void OnMessage_PatternComplete(ObjectManager.PatternCompleteMessage msg)
	{
        // A true result means every pattern has started, so the room is cleared.
        if (rooms[_roomIndex].patternManager.CompletePattern())
        {
            CompleteRoom();
        }
	}

    /// <summary>
    /// Above 50 nothing changes, so the pulse stays at the last speed set, at most 1 + 50 × 0.1 =
    /// 6.0.
    /// </summary>
    private void OnMessage_MultiplierIncrease(ScoreManager.MultiplierIncreaseMessage msg)
    {
        //Speed up animation for the current room
        if (msg.Multiplier <= 50)
        {
            _currentRoom.enviroManager.RoomSpeed(1.0f + (msg.Multiplier * roomSpeedIncrement));
        }
    }

    private void OnMessage_RoomExitAttempt(InputManager.RoomExitAttemptMessage msg)
    {
        // A failed attempt clears the exit direction only while the swarm is not in a transition,
        // so a transition under way keeps its direction.
        if (msg.Exit)
        {
            exitDirection = msg.ExitDoor.Direction;
        }
        else if (!SwarmManager.Instance.Transition)
        {
            exitDirection = ObjectManager.Direction.NONE;
        }
    }

    private void OnMessage_SwarmStateChange(SwarmManager.SwarmStateChangeMessage msg)
    {
        SwarmManager.SwarmState newState = msg.NewState;

        switch (newState)
        {
            //Activate Power
            case SwarmManager.SwarmState.SWARM:
                StopCoroutine("PowerupReset");
                // Restarting cancels any running power-up, so a new swarm gets the full duration
                // from its message.
                StartCoroutine("PowerupReset", msg.Duration);
                break;

            case SwarmManager.SwarmState.GAME:
                break;

            case SwarmManager.SwarmState.TRANSITION:
                break;
        }
    }

    private void OnMessage_GameStateChange(GameManager.GameStateChangeMessage msg)
	{
        // The previous state is handled first. Leaving a menu, the store or pause unpauses the
        // room, and leaving the intro enters the first room unpowered without starting its
        // patterns.
        switch (msg.PrevState)
        {
            case GameManager.GameState.MENU_OPTIONS:
            case GameManager.GameState.STORE:
            case GameManager.GameState.PAUSED:
                PauseRoom(false);
                break;

            case GameManager.GameState.INTRO:
                rooms[0].EnterRoom(false, false);
                break;
        }

		switch (msg.NewState)
		{
			case GameManager.GameState.PREGAME:
                entryVFX.Play();
				// A partial reset keeps the doors' state, and every room's entry count goes back
				// to zero.
				ResetRoom(false);

				for (int i = 0; i < rooms.Length; i++)
				{
					rooms[i].RoomCount = 0;
				}

				break;

			case GameManager.GameState.MENU:
                // Coming back from options or the store leaves the room as it is; any other way
                // into the menu does a full reset.
                switch (msg.PrevState)
                {
                    case GameManager.GameState.MENU_OPTIONS:
                    case GameManager.GameState.STORE:
                        break;

                    default:
                        ResetRoom(true);
                        break;
                }
				break;
				
			case GameManager.GameState.GAME:
                if (msg.PrevState == GameManager.GameState.PREGAME)
                {
                    // Only a start from PREGAME changes room, and since the reset left the index
                    // at −1 this enters rooms[0].
                    ChangeRoom();
                }
				break;
				
			case GameManager.GameState.STATS:
				break;
				
			case GameManager.GameState.MENU_OPTIONS:
            case GameManager.GameState.STORE:
            case GameManager.GameState.PAUSED:
                PauseRoom(true);
				break;
		}
	}

    private void OnDestroy()
    {
        if (_messageHandler != null)
        {
            // Unregisters every handler and returns the arrow material's texture offset to zero.
            _messageHandler.RemoveAll();
        }

        if (arrowMaterial != null)
        {
            arrowMaterial.mainTextureOffset = Vector2.zero;
        }
    }
}
