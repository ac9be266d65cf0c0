/*
 * Coordinates one swarm base and a fixed set of swarmlings, moving them through swarm states in
 * response to messages routed from the input, room, game and score managers. Initialize spawns the
 * base and the swarmlings as children of this object, and it must run before any handler or
 * ChangeState uses them. ChangeState is the only place after Awake that sets the current state. It
 * schedules timed follow-up states with a pausable coroutine, broadcasts the change, and forwards
 * the new and previous states to the base and each swarmling. The waypoint marker and the path and
 * trail materials carry the shared colour and pause state.
 */
using UnityEngine;
using System.Collections;

using SmoothMoves;
using Vectrosity;
using Pathfinding;
using Welderix.Util;

public class SwarmManager : MonoBehaviour
{
	/// <summary>
	/// Broadcast on every ChangeState call; Duration holds the swarm timer length for SWARM and -1
	/// for every other state.
	/// </summary>
	public class SwarmStateChangeMessage : Welderix.Util.Message
	{
		public SwarmState NewState;
		public SwarmState PrevState;

		public Vector3 SwarmPos;
		public Vector3 SwarmTarget;
		public float Duration;

		public SwarmStateChangeMessage(SwarmManager sender, SwarmState newState, SwarmState prevState,
		                               Vector3 pos, Vector3 target, float duration) :
			base(new Welderix.Util.Message.Header(sender))
		{
			NewState = newState;
			PrevState = prevState;
			SwarmPos = pos;
			SwarmTarget = target;
			Duration = duration;
		}
	}

	public enum SwarmState
	{
		NULL,
		DEATH,
		RESPAWN,
		THAW,
		REVIVE,
		SINGLE,
		SWARM,
		SPEED,
		MAGNET,
		FREEZE,
		GAME,
		TRANSITION
	}

	public enum WaypointState
	{
		ACTIVE,
		INACTIVE,
		EXIT
	}

	private const string ANIM_WAYPOINT_IDLE = "Pulse";
	private const string ANIM_WAYPOINT_DOOR = "Doors_Open";
	private const string ANIM_WAYPOINT_EXIT = "Arrived";
	
	private const string VFX_HELP = "Help";
	private const string VFX_RESPAWN = "Respawn";
	private const string VFX_REVIVE = "Revive";
	
	private const string VALUE_COLOR = "_TintColor";

	/// <summary>
	/// Size of the array built in Initialize; every loop over _swarmlings relies on that array
	/// existing.
	/// </summary>
	private const int SWARM_MAX = 7;
	/// <summary>
	/// AttemptRespawn switches to RESPAWN on the tap that makes respawnCount equal this value.
	/// </summary>
	private const int RESPAWN_TAP_COUNT = 3;

	private const float SWARM_DURATION_MIN = 4f;
	private const float SWARM_DURATION_MAX = 10f;
	/// <summary>
	/// Added on each multiplier increase. Starting from 10, seventy increases give 4.05, and the
	/// seventy-first gives 3.965, which is clamped to the 4 second floor.
	/// </summary>
	private const float SWARM_DURATION_INCREMENT = -0.085f;

	public GameObject SwarmBaseObj;
	public GameObject SwarmlingObj;
	public BoneAnimation SwarmlingWaypoint;
	public Material pathMaterial;
	public Material trailMaterial;
	public bool isExiting = false;
	private bool isTransition = false;
	private bool isPaused = false;

	public Color _colorBase;
	public Color _colorSwarm = new Color(1.0f, 0.75f, 0, 1.0f);
	private SwarmBase _swarmBase;
	private Swarmling[] _swarmlings;
	/// <summary>
	/// Counts taps only while in DEATH; entering RESPAWN resets it to zero.
	/// </summary>
	private int respawnCount = 0;
	private Vector3 _swarmTarget;
	private int _respawnCount;

	/// <summary>
	/// Seconds that SWARM lasts before the delayed return to SINGLE; Initialize and the PREGAME to
	/// GAME transition reset it to the maximum.
	/// </summary>
	public float _durationSwarm;
	public SwarmState _state;
	private static SwarmManager _instance;
	private Welderix.Util.MessageRouter.Handler _messageHandler;


	public bool Transition
	{
		get { return isTransition; }
	}
	
	public bool Exiting
	{
		get { return isExiting; }
	}

	/// <summary>
	/// The setter also moves the waypoint marker. ActivateTransition writes the field directly, so
	/// the marker stays where it is in that case.
	/// </summary>
	public Vector3 SwarmTarget
	{
		get { return _swarmTarget; }
		set
		{
			_swarmTarget = value;
			SwarmlingWaypoint.transform.position = value;
		}
	}

	/// <summary>
	/// True plays the door animation when exiting, turned toward the room's exit direction, and the
	/// idle pulse otherwise; false plays the exit animation.
	/// </summary>
	public bool Waypoint
	{
		set
		{
			if(value)
			{
				if(isExiting)
				{
					// Any direction not listed here keeps the marker's previous rotation.
					switch(RoomManager.Instance.ExitDirection)
					{
					case ObjectManager.Direction.LEFT:
						SwarmlingWaypoint.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
					 	break;	
					
					case ObjectManager.Direction.DOWN:
						SwarmlingWaypoint.transform.rotation = Quaternion.Euler(new Vector3(90, 270, 0));
					 	break;
					
					case ObjectManager.Direction.RIGHT:
						SwarmlingWaypoint.transform.rotation = Quaternion.Euler(new Vector3(90, 180, 0));
					 	break;
					
					case ObjectManager.Direction.UP:
						SwarmlingWaypoint.transform.rotation = Quaternion.Euler(new Vector3(90, 90, 0));
					 	break;
					}
					
					SwarmlingWaypoint.Play(ANIM_WAYPOINT_DOOR);
				}
				else
				{
					SwarmlingWaypoint.Play(ANIM_WAYPOINT_IDLE);
				}
			}
			else
			{
				SwarmlingWaypoint.Play(ANIM_WAYPOINT_EXIT);
			}
		}
	}

	/// <summary>
	/// The setter writes through _swarmBase, so it can only be used after Initialize.
	/// </summary>
	public Color ColorBase
	{
		set
		{
			_colorBase = value;
			_swarmBase.SwarmColor = _colorBase;
			SwarmColor = _colorBase;
		}
	}

	/// <summary>
	/// Tints the waypoint mesh and the _TintColor of both materials; the path material is the same
	/// object handed to the swarm base in Initialize.
	/// </summary>
	public Color SwarmColor
	{
		set
		{
			SwarmlingWaypoint.SetMeshColor(value);
			
			pathMaterial.SetColor(VALUE_COLOR, value);
			trailMaterial.SetColor(VALUE_COLOR, value);
		}
	}

	public float Speed
	{
		get { return _swarmBase.Speed; }
	}

	public Vector3 SwarmCenter
	{
		get { return _swarmBase.Position; }
	}

	public SwarmState State
	{
		get { return _state; }
	}

	public static SwarmManager Instance
	{
		get { return _instance; }
	}
	
	/// <summary>
	/// Stores the static instance, and the most recent Awake wins.
	/// </summary>
	void Awake()
	{
		_instance = this;
		_state = SwarmState.NULL;
		isExiting = false;
		isTransition = false;
	}
	
	void Start()
	{
		StartCoroutine("DelayedStart");
	}
	
	/// <summary>
	/// Waits one frame at a time until GameManager exists, then registers handlers. Messages sent
	/// before registration are not received here.
	/// </summary>
	IEnumerator DelayedStart()
	{
		while (!GameManager.Instance )
		{
			yield return 0;
		}
		
		//init the message handler.  This will receive the broadcasts sent by the message router
		_messageHandler = new Welderix.Util.MessageRouter.Handler();
		
		//message handler types to listen for
		_messageHandler.AddHandler<InputManager.TargetChangeMessage>(OnMessage_TargetChange);
		_messageHandler.AddHandler<RoomManager.RoomChangeMessage>(OnMessage_RoomChange);
		_messageHandler.AddHandler<InputManager.RoomExitAttemptMessage>(OnMessage_RoomExitAttempt);
		_messageHandler.AddHandler<GameManager.GameStateChangeMessage>(OnMessage_GameStateChange);
		_messageHandler.AddHandler<ScoreManager.MultiplierIncreaseMessage>(OnMessage_MultiplierIncrease);
	}

	/// <summary>
	/// Spawns the base and each swarmling at the player start, handing each swarmling its index,
	/// then applies the saved level colour and asks for the initial menu state.
	/// </summary>
	public void Initialize()
	{
		GameObject obj = null;
		Swarmling s = null;
		Vector3 pos = ObjectManager.Instance.PlayerStartPos;

		// The target sits 0.1 below the start position.
		SwarmTarget = pos + new Vector3(0, -0.1f, 0);
		Waypoint = false;

		_durationSwarm = SWARM_DURATION_MAX;

		obj = Instantiate(SwarmBaseObj, pos, Quaternion.identity) as GameObject;
		obj.transform.parent = transform;
		obj.name = "SwarmBase";
		_swarmBase = obj.GetComponent<SwarmBase>();
		_swarmBase.Initialize(pos, _colorSwarm, pathMaterial);

		_swarmlings = new Swarmling[SWARM_MAX];
		for(int i = 0; i < SWARM_MAX; i++)
		{
			obj = Instantiate(SwarmlingObj, pos, Quaternion.identity) as GameObject;
			obj.transform.parent = transform;
			obj.name = "Swarmling_" + i;
			s = obj.GetComponent<Swarmling>();
			s.Initialize(i, pos, _colorSwarm);
			_swarmlings[i] = s;
		}

		// Applied after creation because the ColorBase setter writes to _swarmBase.
		ColorBase = GameManager.Instance.SaveData.LevelColor;
		GameManager.Instance.AttemptChangeState(GameManager.GameState.MENU_INITIAL);
	}

	/// <summary>
	/// Ending a transition clears the exit flag, snaps the target to the current centre, and moves
	/// each swarmling there. Starting one plays the waypoint's exit animation.
	/// </summary>
	public void ActivateTransition(bool active)
	{
		isTransition = active;
		if(!active)
		{
			isExiting = false;
			_swarmTarget = SwarmCenter;
			for(int i = 0; i < _swarmlings.Length; i++)
				_swarmlings[i].ChangeRoom(SwarmCenter);
		}
		else
			Waypoint = false;
	}

	/// <summary>
	/// Taps count only in DEATH. The third tap starts RESPAWN and resets the game, and once the
	/// state leaves DEATH further taps are ignored.
	/// </summary>
	public void AttemptRespawn()
	{
		if(_state == SwarmState.DEATH)
		{
			respawnCount++;
			AudioManager.Instance.PlayGlobberIceTapAudio();
			_swarmBase.UpdateRespawn(respawnCount);
			if(respawnCount == RESPAWN_TAP_COUNT)
			{
				ChangeState(SwarmState.RESPAWN);
				GameManager.Instance.AttemptGameReset(GameManager.GameState.GAME);
			}
		}
	}

	public void ChangeState(SwarmState s)
	{
		float duration = -1;
		
		// Repeating the current state does nothing, except for SWARM, which stops the pending
		// return and restarts a full _durationSwarm timer.
		if(_state == s && s != SwarmState.SWARM)
			return;

		switch(s)
		{
		case SwarmState.DEATH:
			
			// StopAllCoroutines cancels every coroutine on this component, including any pending
			// delayed state change.
			StopAllCoroutines();
			GameManager.Instance.AttemptChangeState(GameManager.GameState.DEATH);
			
			break;
			
		case SwarmState.SINGLE:
			
			
			
			break;
			
		case SwarmState.RESPAWN:
			
			respawnCount = 0;
			EffectsManager.Instance.PlayEffect(VFX_RESPAWN, SwarmCenter, Vector3.one);
			
			StopAllCoroutines();
			// This starts a chain of timed steps: RESPAWN goes to SINGLE after 1s; THAW goes to
			// REVIVE after 4s and then to SINGLE after 2s more; SWARM goes to SINGLE after
			// _durationSwarm.
			StartCoroutine(DelayedStateChange(1, SwarmState.SINGLE));
			
			break;
			
		case SwarmState.THAW:
			
			EffectsManager.Instance.StopEffect(VFX_HELP);

			StopAllCoroutines();
			StartCoroutine(DelayedStateChange(4, SwarmState.REVIVE));
			
			break;
			
		case SwarmState.REVIVE:

			EffectsManager.Instance.PlayEffect(VFX_REVIVE, SwarmCenter, Vector3.one);

			StopAllCoroutines();
			StartCoroutine(DelayedStateChange(2, SwarmState.SINGLE));
			
			break;
			
		case SwarmState.SWARM:

			StopAllCoroutines();
			StartCoroutine(DelayedStateChange(_durationSwarm, SwarmState.SINGLE));
			duration = _durationSwarm;
			
			break;
		}
		
		// The message and the forwarding below pass the old _state as the previous state, so
		// _state must be assigned last. Swarmlings use a previous state of SWARM to decide to
		// return.
		Welderix.Util.MessageRouter.Instance.SendMessage(new SwarmStateChangeMessage(this, s, _state, SwarmCenter, SwarmTarget, duration));
		
		_swarmBase.UpdateSwarmState(s, _state);
		
		for(int i = 0; i < _swarmlings.Length; i++)
			_swarmlings[i].UpdateSwarmState(s, _state);
		
		_state = s;
	}

	/// <summary>
	/// Counts down only on frames that are not paused. For example, a 4 second delay with 1 second
	/// spent paused finishes after about 5 seconds, then calls ChangeState, which may start the
	/// next delay.
	/// </summary>
	IEnumerator DelayedStateChange(float delay, SwarmState state)
	{
		float timer = delay;
		while(timer > 0)
		{
			if(!isPaused)
				timer -= Time.deltaTime;
			yield return 0;
		}
		
		ChangeState(state);
	}
	
	/// <summary>
	/// Freezes the delay timers, the waypoint animation, the base and every swarmling together.
	/// </summary>
	private void PauseSwarm(bool pause)
	{
		isPaused = pause;
		SwarmlingWaypoint.animation.enabled = !pause;
		_swarmBase.Pause(pause);
		
		for(int i = 0; i < _swarmlings.Length; i++)
			_swarmlings[i].Pause(pause);
	}
	
	private void OnMessage_RoomChange(RoomManager.RoomChangeMessage msg)
	{
		// Only a swarm in progress is affected: its swarmlings stop and go Idle.
		if(_state == SwarmState.SWARM)
		{
			for(int i = 0; i < _swarmlings.Length; i++)
			{
				_swarmlings[i].ChangeState(Swarmling.States.Idle);
			}
		}
	}
	
	private void OnMessage_RoomExitAttempt(InputManager.RoomExitAttemptMessage msg)
	{
		isExiting = msg.Exit;
	}

	private void OnMessage_TargetChange(InputManager.TargetChangeMessage msg)
	{
		// Ignored while dead or during a room transition. Swarmlings follow the new target only
		// while in SWARM.
		if(State == SwarmManager.SwarmState.DEATH || isTransition)
			return;

		_swarmBase.UpdateTarget(msg.TargetPos);
		if(_state == SwarmManager.SwarmState.SWARM)
			for(int i = 0; i < _swarmlings.Length; i++)
				_swarmlings[i].UpdateTarget(msg.TargetPos);
	}

	private void OnMessage_GameStateChange(GameManager.GameStateChangeMessage msg)
	{
		// The first switch unpauses when leaving an overlay state, and the second pauses when
		// entering one. Going from PAUSED to STORE therefore unpauses and then pauses again.
		switch(msg.PrevState)
		{
		case GameManager.GameState.MENU_OPTIONS:
		case GameManager.GameState.STORE:
		case GameManager.GameState.PAUSED:
			PauseSwarm(false);
			break;
		}
		
		switch(msg.NewState)
		{
		case GameManager.GameState.GAME:
			// Only the PREGAME to GAME transition resets position, colour, timer and state;
			// returning to GAME from a pause does not.
			if(msg.PrevState == GameManager.GameState.PREGAME)
			{
                isTransition = false;
				_durationSwarm = SWARM_DURATION_MAX;
				
				_swarmBase.transform.position = ObjectManager.Instance.PlayerStartPos;
				_swarmBase.UpdateColor(false);
				_swarmBase.ChangeState(SwarmBase.States.Idle);
				SwarmTarget = ObjectManager.Instance.PlayerStartPos;
				ChangeState(SwarmState.SINGLE);

			}
			break;
		case GameManager.GameState.MENU_OPTIONS:
		case GameManager.GameState.STORE:
		case GameManager.GameState.PAUSED:
			PauseSwarm(true);
			break;
		case GameManager.GameState.REVIVE:
			ChangeState(SwarmState.THAW);
			break;
		case GameManager.GameState.MENU:
			_swarmBase.ChangeState(SwarmBase.States.Inactive);
			for(int i = 0; i < _swarmlings.Length; i++)
				_swarmlings[i].ChangeState(Swarmling.States.Inactive);
			break;
		}
	}

	private void OnMessage_MultiplierIncrease(ScoreManager.MultiplierIncreaseMessage msg)
	{
		_swarmBase.UpdateSpeed(msg.Multiplier);
		for(int i = 0; i < _swarmlings.Length; i++)
			_swarmlings[i].UpdateSpeed(msg.Multiplier);

		// Shortens the swarm duration by a fixed step on every message, whatever the multiplier
		// value.
		_durationSwarm += SWARM_DURATION_INCREMENT;
		if(_durationSwarm < SWARM_DURATION_MIN)
			_durationSwarm = SWARM_DURATION_MIN;
	}
	
	void OnDestroy()
	{
		//we need to make sure that we clean up all the handlers.
		if (_messageHandler != null)
		{
			_messageHandler.RemoveAll();
		}
	}
}
