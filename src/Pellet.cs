using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using SmoothMoves;
using Welderix.Util;

public class Pellet : MonoBehaviour 
{
	public bool Alive
	{
		get
		{
			return isAlive;
		}
	}

	public enum States
	{
		Idle,
		Spawned,
		Walk,
		Run,
		Death,
		Inactive
	}
	
	private const string ANIM_SPAWN_ENTRY = "Dazed_Entry";
	private const string ANIM_SPAWN_IDLE = "Dazed_Cycle";
	private const string ANIM_WALK_IDLE = "Walk_Cycle";
	private const string ANIM_RUN_ENTRY = "Run_Entry";
	private const string ANIM_RUN_IDLE = "Run_Cycle";
	private const string ANIM_DEATH = "Death";
	private const string ANIM_CELEBRATE = "Celebration";
	private const string ANIM_BLINK_1 = "Blink_Walk";
	private const string ANIM_BLINK_2 = "LookAround_Walk";

	private const float SPEED_RUN_MIN = 3.5f;
	private const float SPEED_RUN_MAX = 4.5f;
	private const float SPEED_WALK_MIN = 2f;
	private const float SPEED_WALK_MAX = 4f;
	private const float SPEED_INCREMENT = 0.1f;
	private const float SPEED_DECREMENT = 0.01f;
	private const float SPEED_DECREMENT_MIN = 0.07f;

	private const float TIME_FLEE_MIN = 4f;
	private const float TIME_FLEE_MAX = 7f;

	private const float TIME_DEATH = 1f;
	private const float TIME_UPDATE_PATH = 1f;
	private const float TIME_SUICIDE = 10f;

	private const float OFFSET_MAX = 2f;

	private const string COROUTINE_BLINK = "BlinkAnim";
	
	/**
	 * Public properties 
	 */
	public BoneAnimation animBase;
	public States _state;
	
	/**
	 * Private properties
	 */
	
	// Finite state machine
	private FiniteStateMachine<Pellet, States> _FSM;

	// Speeds
	private float _speedWalk;
	private float _speedRun;

	// Height the pellet keeps above the floor
	private float _idealHeight;

	// Boolean variables for indicating state
	public bool isAlive;
	private bool isIdle;
	private bool isWithinRange;
	private bool isSuicidal;
	private bool isPaused;
	
	// Object pellet is closest to in trigger radius
	private Transform closestObj;

	// Time until pellet kills itself
	private float suicideTimer;

	// How many objects are within the 'flee' trigger
	private int withinRangeCount;
	
	// Pathfinding
	private Seeker _seeker;

	// Component Commands
	private Transform _transform;

	// Animation states
	private AnimationState animStateCelebrate;

	// Pathfinding
	private bool pathActive;
	private Path path;
	private List<Vector3> pathPoints; 
	private int pathIndex;
	private Vector3 pathTarget;
	private float pathUpdateTimer;

	/**
	 * Methods
	 */

	// Sets up components and the state machine (specifies initial state)
	public void Initialize()
	{
		// Components
		_seeker = GetComponent<Seeker>();
		_transform = transform;

		// FSM
		_FSM = new FiniteStateMachine<Pellet, States>(this);
		_FSM.AddState(States.Idle, new IdleState());
		_FSM.AddState(States.Spawned, new SpawnedState());
		_FSM.AddState(States.Walk, new WalkState());
		_FSM.AddState(States.Run, new RunState());
		_FSM.AddState(States.Death, new DeathState());
		_FSM.AddState(States.Inactive, new InactiveState());

		// Animation
		animStateCelebrate = animBase.animation[ANIM_CELEBRATE];
		
		_FSM.Configure(States.Inactive, States.Idle);
		_FSM.Enter();
	}
	
	void FixedUpdate () 
	{
		if(!isPaused)
		{
			_FSM.Execute();
		}
	}

	// Updates the FSM animation
	private void UpdateState(States s)
	{
		_state = s;
		UpdateAnimation();
	}

	private void UpdateAnimation()
	{
		switch(_state)
		{
			case States.Idle:
				animBase.Play(ANIM_CELEBRATE);
				// A random start time keeps the celebrating pellets out of sync with each other.
				animStateCelebrate.time = Random.Range(0f, animStateCelebrate.length);
				break;

			case States.Spawned:
				animBase.Play(ANIM_SPAWN_ENTRY, PlayMode.StopAll);
				animBase.PlayQueued(ANIM_SPAWN_IDLE);
				break;

			case States.Walk:
				animBase.Play(ANIM_WALK_IDLE);
				ActivateBlinkAnim(true);
				break;

			case States.Run:
				animBase.Play(ANIM_RUN_ENTRY);
				animBase.PlayQueued(ANIM_RUN_IDLE);
				break;

			case States.Death:
				animBase.Play(ANIM_DEATH);
				break;

			case States.Inactive:
				break;
		}

		UpdateAudio();
	}

	// Updates audio based on current state
	public void UpdateAudio()
	{
		switch(_state)
		{
			case States.Idle:
				AudioManager.Instance.StopPelletAudio();
				break;
			case States.Spawned:
				break;
			case States.Walk:
				AudioManager.Instance.PlayPelletWalkAudio();
				break;
			case States.Run:
				AudioManager.Instance.PlayPelletRunAudio();
				break;
			case States.Death:
				break;
			case States.Inactive:
				break;
		}
	}
	
	// Triggers a random blink animation
	private void ActivateBlinkAnim(bool activate)
	{
		if(isAlive || !activate)
		{
			// The coroutine is started and stopped by name so that StopCoroutine(string) can find
			// it.
			StopCoroutine(COROUTINE_BLINK);
			if(activate)
			{
				StartCoroutine(COROUTINE_BLINK);
			}
			else
			{
				animBase.Stop();
			}
		}
	}

	private IEnumerator BlinkAnim()
	{
		while(true)
		{
			// The integer overload returns 2 or 3 seconds. Random.Range(0, 2) below picks 0 or 1.
			yield return new WaitForSeconds(Random.Range(2, 4));
			animBase.Play(Random.Range(0, 2) == 0 ? ANIM_BLINK_1 : ANIM_BLINK_2);
		}
	}

	// Trigger functionality
	private void OnTriggerEnter(Collider other)
	{
		// Not alive? Don't process event
		if(!isAlive)
		{
			return;
		}

		switch(other.gameObject.layer)
		{
			// Pellet layer
			case ObjectManager.LAYER_PELLET:
				Pellet p = other.GetComponent<Pellet>();
				// Running spreads by touch. A pellet that is not yet running joins any running
				// pellet it touches.
				if(p._state == States.Run && _state != States.Run)
				{
					_FSM.ChangeState(States.Run);
				}
				break;

			// Toy layer
			case ObjectManager.LAYER_SWARM:
				closestObj = other.transform;
				Collect();
				break;

			// WithinRange layer, enter
			case ObjectManager.LAYER_SWARMAREA:
				withinRangeCount++;
				isWithinRange = true;
				closestObj = other.transform;
				break;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		// Not alive? Don't process event
		if(!isAlive)
		{
			return;
		}

		switch(other.gameObject.layer)
		{
			// WithinRange layer, exit
			case ObjectManager.LAYER_SWARMAREA:
				withinRangeCount--;
				// The count is clamped so that extra exit events cannot leave it negative and keep
				// the pellet marked in range.
				if(withinRangeCount <= 0)
				{
					withinRangeCount = 0;
					isWithinRange = false;
					closestObj = null;
				}
				break;
		}
	}

	public void Pause(bool pause)
	{
		isPaused = pause;
		// Freezes animation alongside the FSM, because FixedUpdate skips Execute while paused.
		animBase.animation.enabled = !pause;
		
		if(!pause)
		{
			UpdateAudio();
		}
		else
		{
			AudioManager.Instance.StopPelletAudio();
		}
	}
	
	// public method to give spawn info
	public void Spawn(Vector3 pos, Vector3 target, int speedInc)
	{
		// Position slightly offset to give more 'randomness' to their walk
		Vector3 offsetPos = new Vector3(Random.Range(-OFFSET_MAX, OFFSET_MAX), 0f, Random.Range(-OFFSET_MAX, OFFSET_MAX));
		animBase.transform.localPosition = offsetPos;

		// General
		suicideTimer = TIME_SUICIDE;
		isSuicidal = false;
		isAlive = true;
		isWithinRange = false;
		// The collider is re-enabled here because Collect disables it.
		collider.enabled = true;
		withinRangeCount = 0;
		// SpawnedState moves the pellet onto this point before it starts to walk.
		pathTarget = new Vector3(target.x, 0.1f, target.z);

		// Speed calcs	
		float speedOffset = 0f;
		// Each step of speedInc adds 0.1 to both speeds. For example, speedInc 5 adds 0.5, giving
		// a walk speed of 2.5 to 4.5.
		speedOffset += SPEED_INCREMENT * speedInc;
		_speedWalk = Random.Range(SPEED_WALK_MIN, SPEED_WALK_MAX) + speedOffset;
		_speedRun = Random.Range(SPEED_RUN_MIN, SPEED_RUN_MAX) + speedOffset;

		// Ideal height (for 3d floor model)
		_idealHeight = ObjectManager.HEIGHT_PELLET;

		// Position
		_transform.position = new Vector3(pos.x, 0.1f, pos.z);

		// Execute states
		_FSM.ChangeState(States.Spawned);
	}
	
	public void ChangeState(States s)
	{
		if(isAlive)
		{
			_FSM.ChangeState(s);
		}
	}
	
	// Idle event (usually affected by AI communication when it's idle as well)
	public void Idle(bool idle)
	{
		isIdle = idle;
		// While Spawned, only isIdle is stored, and SpawnedState reads it when its delay runs out.
		if(isAlive && _state != States.Spawned)
		{
			if(!idle)
			{
				if(!isWithinRange)
				{
					_FSM.ChangeState(States.Walk);
				}
				else
				{
					_FSM.ChangeState(States.Run);
				}
			}
			else
			{
				_FSM.ChangeState(States.Idle);
			}
		}
	}
	
	// Touched toy event
	private void Collect()
	{
		collider.enabled = false;
		// isAlive is cleared first, so triggers and public ChangeState calls are ignored from now
		// on.
		isAlive = false;
		// Death.Enter overwrites this with a point derived from closestObj, so the midpoint is
		// only a fallback value.
		pathTarget = _transform.position + (closestObj.position-_transform.position) * .5f;
		MessageRouter.Instance.SendMessage (new ObjectManager.PelletCollectedMessage(animBase.transform.position));
		_FSM.ChangeState(States.Death);
	}

	// Set pellet model active
	private void SetActive(bool active)
	{
		animBase.renderer.enabled = active;
	}

	/// <summary>
	/// Moves along the path by at most step, then step-1 and so on while step stays above zero. For
	/// example, a step of 2.5 allows moves of up to 2.5, 1.5 and 0.5, so one large step can pass
	/// several waypoints.
	/// </summary>
	private void StepPath(float step)
	{
		do
		{
			if(pathIndex < pathPoints.Count)
			{
				_transform.position = Vector3.MoveTowards(_transform.position, pathTarget, step);
				CheckNextPointOnPath();
				step --;
			}
			else
			{
				step = 0f;
			}
		}
		while(step > 0 && pathPoints != null);
	}

	private void CheckNextPointOnPath()
	{
		// A squared distance of .4 means the pellet is within about 0.63 units of the waypoint.
		if((_transform.position - pathTarget).sqrMagnitude < ObjectManager.DIST_CLOSE)
		{
			// Set current position height to target position's height
			// Thus bypassing checks limited to xz-plane offsets in our paths
			Vector3 offsetHeight = _transform.position;
			offsetHeight.y = pathTarget.y;
			_transform.position = offsetHeight;

			pathIndex ++;
			if(pathIndex < pathPoints.Count)
			{
				pathTarget = pathPoints[pathIndex];
			}
			else
			{
				// Past the end, the target is held on the last point so pathTarget never indexes
				// out of range before PathComplete runs.
				pathTarget = pathPoints[pathPoints.Count-1];
			}

			// Sets ideal height based on the current z-height
			float percCleared = (pathTarget.z + animBase.transform.localPosition.z + 50f) / 100f;
			_idealHeight = ObjectManager.HEIGHT_PELLET + .09f * -percCleared;
			pathTarget.y = _idealHeight;
		
			// This is true only after the last waypoint has been reached.
			if(pathIndex > pathPoints.Count-1)
			{
				PathComplete();
			}
		}
	}

	// Creation of new path
	private void PathInitialize(bool flee = false)
	{
		// Clear paths
		PathClear();
		pathUpdateTimer = TIME_UPDATE_PATH;
		Path p = null;
		
		// Random path
		if(_state == States.Walk)
		{
			// Initialize random path
			if(!isSuicidal || flee)
			{
				// Note: Random number is GScale
				p = RandomPath.Construct(_transform.position, Random.Range(30000, 50000), null);
			}
			else
			{
				// We're suspect func is innefficient, so swarm target is cached
				pathTarget = SwarmManager.Instance.SwarmTarget;
				p = ABPath.Construct(_transform.position, pathTarget, null);
			}
		}
		// Find target to run away towards
		else if(_state == States.Run)
		{	
			// Initialize flee path
			if(flee)
			{
				// Flees from the swarm centre with a fixed search length of 30000.
				p = FleePath.Construct(_transform.position, SwarmManager.Instance.SwarmCenter, 30000, null);
			}
			// Override current path with target itself and boundary-tested variables
			else
			{
				Vector3 threat = closestObj ? closestObj.position : SwarmManager.Instance.SwarmCenter;
				Vector3 origin = _transform.position;
				Vector3 fleeDir = (origin-threat).normalized;
				// Projects a point 10 units directly away from the threat.
				Vector3 runPoint = origin + fleeDir * 10f;
				Vector3 waypointOffset = Vector3.zero;
				bool hitX = false;
				bool hitZ = false;

				// Bounds
				Vector4 bounds = new Vector4(30f + ObjectManager.RoomOffset, 40f, -30f + ObjectManager.RoomOffset, -40f);
				// Leaving through an x edge is steered by a z offset of 5 to 10 units, keeping its
				// sign from the flee direction.
				if(runPoint.x >= bounds.x || runPoint.x <= bounds.z)
				{
					if(fleeDir.z > 0)
					{
						waypointOffset.z = Random.Range(5f, 10f);
					}
					else
					{
						waypointOffset.z = Random.Range(-10f, -5f);
					}
					hitZ = true;
				}

				// Leaving through a z edge is steered by an x offset in the same way.
				if(runPoint.z >= bounds.y || runPoint.z <= bounds.w)
				{
					if(fleeDir.x > 0)
					{
						waypointOffset.x = Random.Range(5f, 10f);
					}
					else
					{
						waypointOffset.x = Random.Range(-10f, -5f);
					}
					hitX = true;
				}

				// Hit x and z axis => bounce back
				if(hitX && hitZ)
				{
					if(Mathf.Abs(fleeDir.x) < Mathf.Abs(fleeDir.z))
					{
						waypointOffset.x *= -1;
						waypointOffset.z = 0;
					}
					else
					{
						waypointOffset.x = 0;
						waypointOffset.z *= -1;
					}
					pathUpdateTimer = TIME_UPDATE_PATH * 2;
				}
				else
				{

					pathUpdateTimer = TIME_UPDATE_PATH;
				}

				// Variable override
				p = ABPath.Construct(_transform.position, runPoint + waypointOffset, null);
			}
		}
		
		// Path calculation requests are added to a queue to be processed at a later time, e.g. at the end of the frame
		_seeker.StartPath (p, PathCalculated);
		p = null;
	}

	private void PathCalculated(Path points)
	{
		if(!points.error)
		{
			// Erroneous path
			if(points.vectorPath.Count < 2)
			{
				// Recalculate path if construct errors out
				PathInitialize(true);
				return;
			}
			// Set manual variables
			path = points;
			// Claim must be paired with the Release in PathClear or OnDestroy.
			path.Claim(this);
			pathPoints = path.vectorPath;
			pathIndex = 0;
			pathTarget = new Vector3(pathPoints[pathIndex].x, _idealHeight, pathPoints[pathIndex].z);

			// Allow pellet to walk
			pathActive = true;
		}
		else
		{
			PathClear();
			// A failed path parks the pellet as Inactive until it is spawned again.
			_FSM.ChangeState(States.Inactive);
		}
	}

	private void PathComplete()
	{
		switch(_state)
		{
			// Start a new path
			case States.Walk:
				PathInitialize(false);
				break;

		}
	}

	// Remove pathfinding reference[s]
	private void PathClear()
	{
		if(path != null)
		{
			path.Release(this);
		}
		path = null;
		pathPoints = null;
		pathActive = false;
	}

	// Clear the path when object is destroyed
	private void OnDestroy()
	{
		if(path != null)
		{
			path.Release(this);
		}
		path = null;
	}
	
	/**
	 * FSM States 
	 */
	private class IdleState : FSMState<Pellet, States>
	{
		public override void Enter()
		{
			Owner.UpdateState(States.Idle);
		}
		public override void Execute()
		{
			// No-op
		}
		public override void Exit()
		{
			// No-op
		}
	}

	private class SpawnedState : FSMState<Pellet, States>
	{
		// Whether or not the position of the newly
		// spawned pellet has reached its target
		private bool spawnComplete;
		
		// Delay for walking
		private float walkDelay;

		public override void Enter()
		{
			Owner.UpdateState(States.Spawned);
			spawnComplete = false;
			walkDelay = Random.Range(0.1f, 2.75f);
		}
		
		public override void Execute()
		{
			if(Owner.isAlive)
			{
				if(!spawnComplete)
				{
					// Always be faster than run until spawn move has completed
					float step = Owner._speedRun * 4f * Time.fixedDeltaTime;

					do
					{
						Owner._transform.position = Vector3.MoveTowards(Owner._transform.position, Owner.pathTarget, step);
						if((Owner._transform.position - Owner.pathTarget).sqrMagnitude < ObjectManager.DIST_CLOSE)
						{
							spawnComplete = true;
							Owner._transform.position = Owner.pathTarget;
						}
						step --;
					}
					while(step > 0);
				}
				else
				{
					walkDelay -= Time.fixedDeltaTime;
					if(walkDelay <= 0f)
					{
						Owner._FSM.ChangeState(Owner.isIdle ? States.Idle : States.Walk);
					}
				}
			}
		}
		
		public override void Exit()
		{
			// No-op
		}
	}

	private class WalkState : FSMState<Pellet, States>
	{
		public override void Enter()
		{
			Owner.UpdateState(States.Walk);
			Owner.PathInitialize();
		}

		public override void Execute()
		{
			if(Owner.pathActive)
			{
				if(Owner.isWithinRange)
				{
					Owner._FSM.ChangeState(States.Run);
				}
				else
				{
					// Start suicidal countdown
					if(!Owner.isSuicidal)
					{
						Owner.suicideTimer -= Time.fixedDeltaTime;
						if(Owner.suicideTimer <= 0)
						{
							Owner.isSuicidal = true;
							Owner.PathInitialize();
							// Returns because PathInitialize cleared pathPoints, and stepping has
							// to wait for the new path.
							return;
						}
					}
					// Walk normally
					Owner.StepPath (Owner._speedWalk * Time.fixedDeltaTime);
				}
			}
		}
		
		public override void Exit()
		{
			Owner.PathClear();
			Owner.ActivateBlinkAnim(false);
		}
	}

	private class RunState : FSMState<Pellet, States>
	{
		// Seperate timer for fleeing (different style path)
		private float runTimer;

		public override void Enter()
		{
			runTimer = Random.Range(TIME_FLEE_MIN, TIME_FLEE_MAX);
			Owner.UpdateState(States.Run);
			Owner.PathInitialize();
		}
		
		public override void Execute()
		{
			if(Owner.pathActive)
			{
				// Update path periodically
				Owner.pathUpdateTimer -= Time.fixedDeltaTime;
				if(Owner.pathUpdateTimer < 0f)
				{
					// Still near the target: recalculate the run path,
					// otherwise count down until walking again
					if(Owner.isWithinRange)
					{
						// A squared distance of 250 is about 15.8 units. closestObj is set here
						// because isWithinRange and closestObj are set and cleared together by the
						// triggers.
						if((Owner._transform.position - Owner.closestObj.position).sqrMagnitude < 250f)
						{
							Owner.PathInitialize();
							return;
						}
					}
					else
					{
						// Counts whole path updates of about one second, so the 4 to 7 range is
						// roughly that many updates spent outside range before walking again.
						runTimer --;
						if(runTimer <= 0)
						{
							Owner._FSM.ChangeState(States.Walk);
							return;
						}
					}
					Owner.pathUpdateTimer = TIME_UPDATE_PATH;
				}

			
				Owner.StepPath (Owner._speedRun * Time.fixedDeltaTime);
			}
		}
		
		public override void Exit()
		{
			Owner.PathClear();
		}
	}

	private class DeathState : FSMState<Pellet, States>
	{
		public override void Enter()
		{
			Owner.UpdateState(States.Death);

			// Target is to approach an _ideally placed_ point to the toy itself
			Vector3 target = Owner.closestObj != null ? Owner.closestObj.position : SwarmManager.Instance.SwarmCenter;
			// Subtracts the sprite's random offset so that the visible model, not the root, lands
			// on the toy.
			target -= Owner.animBase.transform.localPosition;
			target.y = Owner._idealHeight;
			Owner.pathTarget = target;
		}

		public override void Execute()
		{
			float step = Owner._speedRun * Time.fixedDeltaTime;
			do
			{
				Owner._transform.position = Vector3.MoveTowards(Owner._transform.position, Owner.pathTarget, step);
				float delta = (Owner._transform.position - Owner.pathTarget).sqrMagnitude;
				if(delta < ObjectManager.DIST_CLOSE)
				{
					// Reaching the toy hides the pellet and frees it for respawn.
					Owner._FSM.ChangeState(States.Inactive);
					return;
				}
				step --;
			}
			while(step > 0);
		}
		
		public override void Exit()
		{
			// No-op
		}
	}

	// Inactive state is ultra lightweight, allowing the pellet to be
	// respawned by the object manager
	private class InactiveState : FSMState<Pellet, States>
	{
		public override void Enter()
		{
			Owner.isAlive = false;
			Owner.SetActive(false);
			Owner.UpdateState(States.Inactive);
		}
		public override void Execute()
		{
			// No-op
		}
		public override void Exit()
		{
			// Shows the renderer again when the pellet leaves Inactive on respawn.
			Owner.SetActive(true);
		}
	}
}
