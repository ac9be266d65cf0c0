/*
 * Drives one enemy that walks toward the swarm, chases it or flees from it, and can kill it or be
 * killed by it. Behaviour runs as a finite state machine whose current state is executed on each
 * FixedUpdate unless paused. Movement follows A* paths requested from the Seeker; the result
 * arrives later in PathCalculated, and states move the enemy only while pathActive is set.
 * Initialize must run once before Spawn, since Spawn relies on the cached transform and the
 * machine. A typical life is Spawned, Walk, Chase or Run, Return, Despawn, then Inactive until the
 * next Spawn.
 */
using UnityEngine;
using System.Collections.Generic;
using Welderix.Util;
using Pathfinding;

public class EnemyChaser : MonoBehaviour
{
	public enum States
	{
		Spawned,
		Walk,
		Run,
		Chase,
		Return,
		Death,
		Despawn,
		Inactive
	}

	private const string ANIM_SPAWN_ENTRY = "Spawner_Entry";
	private const string ANIM_SPAWN_EXIT = "Spawner_Exit";
	private const string ANIM_WALK_IDLE = "Scouting_Cycle";
	private const string ANIM_RUN_ENTRY = "Frightened_Entry";
	private const string ANIM_RUN_IDLE = "Frightened_Cycle";
	private const string ANIM_RUN_EXIT = "Frightened_Exit";
	private const string ANIM_RUN_EXIT_VULN = "Timid_Frightened_Exit";
	private const string ANIM_VULN_ENTRY = "Timid_Entry";
	private const string ANIM_VULN_IDLE = "Timid_Cycle";
	private const string ANIM_VULN_EXIT = "Timid_Exit";
	private const string ANIM_CHASE_ENTRY = "Spotted_Entry";
	private const string ANIM_CHASE_IDLE = "Chasing_Cycle";
	private const string ANIM_DEATH = "Death";

	private const string VFX_CHASE_LEFT = "ChaseVFXLeft";

	/// <summary>
	/// Speeds are multiplied by Time.fixedDeltaTime in the states, so they are distances per
	/// second.
	/// </summary>
	private const float SPEED_RUN = 0.2f;
	private const float SPEED_INCREMENT = 0.45f;
	private const float SPEED_DECREMENT = 0.01f;
	private const float SPEED_DECREMENT_MIN = 0.07f;
	private const float SPEED_SWARM_FACTOR = 0.955f;
	private const float SPEED_SWARM_FACTOR_WALK = 0.735f;
	private const float TIME_ENTRY = 0.75f;
	private const float TIME_RUN_MAX = 3.0f;
	private const float TIME_CHASE_MAX = 3.5f;
	private const float TIME_CHASE_WALK = 3.0f;
	private const float TIME_CLOSE_MAX = 2.75f;
	private const float TIME_CLOSE_WALK = 1.5f;
	private const float TIME_UPDATE_PATH_WALK = 2.0f;
	private const float TIME_UPDATE_PATH_RUN = 1.0f;
	private const float TIME_UPDATE_PATH_CHASE = 0.25f;
	private const float TIME_CHASE_EVIL = 9999f;

	public SmoothMoves.BoneAnimation animBase;

	public ParticleSystem chaseTrail;
	public ParticleSystem chaseVFX;

	/// <summary>
	/// Last state passed to UpdateState; UpdateAnimation and PathInitialize read it to pick
	/// transitions and path targets.
	/// </summary>
	public States _state;	
	private FiniteStateMachine<EnemyChaser, States> _FSM;

	private float _speedWalk;
	private float _speedChase;
	private float _speedRun;
	
	private bool isAlive;
	private bool isWithinRange;
	private bool isVulnerable;
	/// <summary>
	/// Set by UpdateSwarmState and cleared at the end of each UpdateAnimation, so the vulnerability
	/// change animation plays once.
	/// </summary>
	private bool isVulnerableSwap;
	private bool isPaused;

	private Transform closestObj;
	/// <summary>
	/// Counts overlapping detection areas so leaving one while still inside another keeps the enemy
	/// in range.
	/// </summary>
	private int withinRangeCount;

	private Seeker _seeker;
	private Transform _transform;
	private bool pathActive;
	private Path path;
	private List<Vector3> pathPoints;
	/// <summary>
	/// Swarm positions recorded while chasing; chaseIndex marks the one currently being pathed to.
	/// </summary>
	private List<Vector3> chasePoints;
	private float pathDir;
	private int pathIndex;
	private int chaseIndex;
	private Vector3 pathTarget;
	/// <summary>
	/// Countdown shared by all moving states; PathInitialize resets it per state and the states
	/// decrement it.
	/// </summary>
	private float pathUpdateTimer;
	private Vector3 spawnPosition;
	
	
	public bool Alive
	{
		get { return isAlive; }
	}

	/// <summary>
	/// Caches components and registers all eight states; Configure is given Inactive for both of
	/// its arguments before Enter. The collider stays off until a spawn finishes its entry delay.
	/// </summary>
	public void Initialize()
	{
		_seeker = GetComponent<Seeker>();
		_transform = transform;
		chasePoints = new List<Vector3>();

		collider.enabled = false;

		_FSM = new FiniteStateMachine<EnemyChaser, States>(this);
		_FSM.AddState(States.Spawned, new SpawnedState());
		_FSM.AddState(States.Walk, new WalkState());
		_FSM.AddState(States.Run, new RunState());
		_FSM.AddState(States.Chase, new ChaseState());
		_FSM.AddState(States.Return, new ReturnState());
		_FSM.AddState(States.Despawn, new DespawnState());
		_FSM.AddState(States.Death, new DeathState());
		_FSM.AddState(States.Inactive, new InactiveState());

		_FSM.Configure(States.Inactive, States.Inactive);
		_FSM.Enter();

		animBase.RegisterUserTriggerDelegate(ChaseVFX);
	}

	/// <summary>
	/// Goes through ChangeState, so an enemy that is not alive is left as it is.
	/// </summary>
	public void UpdateRoom()
	{
		ChangeState(States.Inactive);
	}

    /// <summary>
    /// Any trigger tag other than the left one places the effect on the right, mirrored on x.
    /// </summary>
    public void ChaseVFX(SmoothMoves.UserTriggerEvent triggerEvent)
    {
        if (triggerEvent.tag == VFX_CHASE_LEFT)
        {
            chaseVFX.transform.localPosition = new Vector3(-1.0f, 2.0f, 0.6f);
        }
        else
        {
            chaseVFX.transform.localPosition = new Vector3(1.0f, 2.0f, 0.6f);
        }
		
		chaseVFX.Play();
    }

	private void FixedUpdate()
	{
		if (!isPaused)
		{
			_FSM.Execute();
		}
	}

	/// <summary>
	/// The animation is picked before _state is overwritten because UpdateAnimation compares the
	/// new state with the previous one, for example Run to Chase plays the run exit instead of the
	/// chase entry.
	/// </summary>
	private void UpdateState(States s)
	{
		UpdateAnimation(s);
		_state = s;
		
		if (_state == States.Return || _state == States.Inactive)
			AudioManager.Instance.StopEvilAudio();
	}

	/// <summary>
	/// Each case stops the current clip, plays a transition clip and queues the looping one behind
	/// it. Walk and Return share clips; when vulnerability has just changed, the exit clip depends
	/// on whether the enemy was running.
	/// </summary>
	private void UpdateAnimation(States newState)
	{
		animBase.Stop();
		
		switch (newState)
		{
			case States.Spawned:
				animBase.Play(ANIM_SPAWN_ENTRY);
				break;
			case States.Walk:
			case States.Return:
				if (isVulnerable)
				{
					if (_state == States.Run)
						animBase.Play(ANIM_RUN_EXIT_VULN);
					else
						animBase.Play(ANIM_VULN_ENTRY);
					animBase.PlayQueued(ANIM_VULN_IDLE);
				}
				else
				{
					if (isVulnerableSwap)
					{
						if (_state == States.Run)
							animBase.Play(ANIM_RUN_EXIT);
						else
							animBase.Play(ANIM_VULN_EXIT);
					}
					animBase.PlayQueued(ANIM_WALK_IDLE);
				}
				AudioManager.Instance.PlayEvilWalkAudio();
				break;
			case States.Run:
				animBase.Play(ANIM_RUN_ENTRY);
				animBase.PlayQueued(ANIM_RUN_IDLE);
				AudioManager.Instance.PlayEvilScaredAudio();
				break;
			case States.Chase:
				if (_state == States.Run)
					animBase.Play(ANIM_RUN_EXIT);
				else
					animBase.Play(ANIM_CHASE_ENTRY);
				animBase.PlayQueued(ANIM_CHASE_IDLE);
				AudioManager.Instance.PlayEvilSpotGlobberAudio();
				AudioManager.Instance.PlayEvilChaseAudio();
				break;
			case States.Death:
				animBase.Play(ANIM_DEATH);
				break;
			case States.Despawn:
				animBase.Play(ANIM_SPAWN_EXIT);
				break;
		}

		isVulnerableSwap = false;
	}

	/// <summary>
	/// Does nothing once the enemy is not alive, so a collected or dying enemy cannot kill the
	/// swarm. closestObj is the detection area entered most recently, not the nearest one.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (!isAlive)
			return;

		switch(other.gameObject.layer)
		{
			case ObjectManager.LAYER_SWARMAREA: // detection
				withinRangeCount++;
				isWithinRange = true;
				closestObj = other.transform;
				break;
			case ObjectManager.LAYER_SWARM:
				// Touching the swarm while vulnerable kills this enemy. Otherwise the
				// swarm dies.
				if (isVulnerable)
				{
					Collect(true);
				}
				else
				{
					ScoreManager.Instance.ChaserDeath = true;
					SwarmManager.Instance.ChangeState(SwarmManager.SwarmState.DEATH);
				}
				break;
		}
	}

	/// <summary>
	/// The count is clamped at zero, and closestObj is cleared only when no detection area is left,
	/// so it can still point at an area already exited while another overlaps.
	/// </summary>
	private void OnTriggerExit(Collider other)
	{
		if (!isAlive)
			return;

		switch (other.gameObject.layer)
		{
			case ObjectManager.LAYER_SWARMAREA: // detection
				withinRangeCount--;
				if (withinRangeCount <= 0)
				{
					withinRangeCount = 0;
					isWithinRange = false;
					closestObj = null;
				}
				break;
		}
	}

	/// <summary>
	/// Pausing stops state execution and the animation component; on resume only Walk and Chase
	/// restart their looping audio.
	/// </summary>
	public void Pause(bool pause)
	{
		isPaused = pause;
		animBase.animation.enabled = !pause;

		if (!pause)
		{
			if (_state == States.Walk)
			{
				AudioManager.Instance.PlayEvilWalkAudio();
			}
			else if (_state == States.Chase)
			{
				AudioManager.Instance.PlayEvilChaseAudio();
			}
		}
		else
		{
			AudioManager.Instance.StopEvilAudio();
		}
	}
	
	/// <summary>
	/// Resets range tracking and reads vulnerability from the current swarm state. Example:
	/// spawning while the swarm is in SWARM makes the enemy start vulnerable and run on first
	/// contact instead of chasing.
	/// </summary>
	public void Spawn(Vector3 pos, int inc)
	{
		isAlive = true;
		isWithinRange = false;
		withinRangeCount = 0;
		collider.enabled = false;
		isVulnerable = (SwarmManager.Instance.State == SwarmManager.SwarmState.SWARM);
		_transform.position = pos;
		spawnPosition = pos;
	
		UpdateSpeed(inc);
		
		_FSM.ChangeState(States.Spawned);
	}

	/// <summary>
	/// External state requests are ignored once the enemy is not alive.
	/// </summary>
	public void ChangeState(States s)
	{
		if (isAlive)
		{
			_FSM.ChangeState(s);
		}
	}
	
	/// <summary>
	/// isAlive is cleared first so later triggers and ChangeState calls are ignored. death picks
	/// Death, which moves toward the swarm, or Inactive at once.
	/// </summary>
	public void Collect(bool death)
	{
		isAlive = false;
		MessageRouter.Instance.SendMessage(new ObjectManager.EnemyCollectedMessage(_transform.position, death, true));
		
		_FSM.ChangeState((death) ? States.Death : States.Inactive);
	}
	
	/// <summary>
	/// Only SINGLE and SWARM change vulnerability, but the swap flag is set for any swarm state.
	/// </summary>
	public void UpdateSwarmState(SwarmManager.SwarmState s)
	{
		if (isAlive)
		{
			isVulnerableSwap = true;
			switch(s)
			{
				case SwarmManager.SwarmState.SINGLE:		
					isVulnerable = false;
					break;
				case SwarmManager.SwarmState.SWARM:
					isVulnerable = true;
					break;
			}
		}
	}
	
	/// <summary>
	/// Walk and chase speeds follow the swarm speed, while run speed grows with the argument.
	/// Example: speed 2 gives a run speed of 0.2 + 0.45 * 2 = 1.1.
	/// </summary>
	public void UpdateSpeed(int speed)
	{
		float inc = 0;
		
		inc = SPEED_INCREMENT * speed;
		_speedWalk = SwarmManager.Instance.Speed * SPEED_SWARM_FACTOR_WALK;
		_speedChase = SwarmManager.Instance.Speed * SPEED_SWARM_FACTOR;
		_speedRun = SPEED_RUN + inc;
	}

	private void SetActive(bool active)
	{
		animBase.renderer.enabled = active;
	}

	/// <summary>
	/// Needs pathPoints set, which the states ensure by checking pathActive. After each move the
	/// step drops by one and the move repeats while it stays positive. Example: a step of 2.5 moves
	/// up to 2.5, then 1.5, then 0.5. The loop stops when the path is cleared by completion or a
	/// state change.
	/// </summary>
	private void StepPath(float step)
	{
		do
		{
			if (pathIndex < pathPoints.Count)
			{
				_transform.position = Vector3.MoveTowards(_transform.position, pathTarget, step);
				CheckNextPointOnPath();
				step--;
			}
			else
			{
				step = 0;
			}
		}
		while (step > 0 && pathPoints != null);
	}

	/// <summary>
	/// DIST_CLOSE is compared with a squared distance. Targets are flattened to HEIGHT_CHASER, and
	/// passing the last point hands control to PathComplete.
	/// </summary>
	private void CheckNextPointOnPath()
	{
		if (Vector3.SqrMagnitude(_transform.position - pathTarget) < ObjectManager.DIST_CLOSE)
		{
			pathIndex++;
			if (pathIndex < pathPoints.Count)
			{
				pathTarget = new Vector3(pathPoints[pathIndex].x, ObjectManager.HEIGHT_CHASER, pathPoints[pathIndex].z);
			}
			else
			{
				pathTarget = new Vector3(pathPoints[pathPoints.Count - 1].x, ObjectManager.HEIGHT_CHASER, pathPoints[pathPoints.Count - 1].z);
			}

			if (pathIndex > pathPoints.Count - 1)
			{
				PathComplete();
			}
		}
	}

	/// <summary>
	/// Clears the old path first, so pathActive stays false and the states wait until
	/// PathCalculated delivers the new one. The target depends on _state, so callers must update
	/// the state before calling.
	/// </summary>
	private void PathInitialize(bool flee = false)
	{
		PathClear();
		Vector3 swarmPosition = SwarmManager.Instance.SwarmCenter;
		Path p = null;
		switch (_state)
		{
			case States.Walk:
				p = ABPath.Construct(_transform.position, swarmPosition);
				pathUpdateTimer = TIME_UPDATE_PATH_WALK;
				break;
			case States.Run:
				if (flee)
				{
					// Used after a too-short path; the swarm center is the point to flee from.
					p = FleePath.Construct(_transform.position, swarmPosition, 30000);
					pathUpdateTimer = TIME_UPDATE_PATH_RUN;
				}
				else
				{
					// Runs 10 units directly away from the nearest known detection area, or from
					// the swarm center if there is none.
					if (closestObj)
					{
						swarmPosition = closestObj.position;
					}
					
					Vector3 origin = _transform.position;
					Vector3 fleeDir = (origin - swarmPosition).normalized;
					Vector3 runPoint = origin + (fleeDir * 10);

					Vector3 bounceOffset = Vector3.zero;
					bool bounceX = false;
					bool bounceZ = false;
					// x holds the max x, y the max z, z the min x and w the min z of the room,
					// shifted on x by RoomOffset.
					Vector4 roomBounds = new Vector4(30 + ObjectManager.RoomOffset, 40, -30 + ObjectManager.RoomOffset, -40);
					// Crossing an x wall slides the target along z, and crossing a z wall slides
					// it along x, 5 to 10 units in the direction the enemy was already fleeing.
					if (runPoint.x >= roomBounds.x || runPoint.x <= roomBounds.z)
					{
						if (fleeDir.z > 0)
							bounceOffset.z = Random.Range(5.0f, 10.0f);
						else
							bounceOffset.z = Random.Range(-10.0f, -5.0f);
						bounceZ = true;
					}

					if (runPoint.z >= roomBounds.y || runPoint.z <= roomBounds.w)
					{
						if (fleeDir.x > 0)
							bounceOffset.x = Random.Range(5.0f, 10.0f);
						else
							bounceOffset.x = Random.Range(-10.0f, -5.0f);
						bounceX = true;
					}

					// In a corner only one slide is kept, pointed back into the room, and the
					// retry waits the longer walk interval. Example: flee direction (0.6, 0, 0.8)
					// keeps the x slide with its sign flipped and drops the z slide.
					if (bounceX && bounceZ)
					{
						if (fleeDir.x < 0)
							fleeDir.x *= -1;
						if (fleeDir.z < 0)
							fleeDir.z *= -1;

						if (fleeDir.x < fleeDir.z)
						{
							bounceOffset.x *= -1;
							bounceOffset.z = 0;
						}
						else
						{
							bounceOffset.x = 0;
							bounceOffset.z *= -1;
						}

						pathUpdateTimer = TIME_UPDATE_PATH_WALK;
					}
					else
					{
						pathUpdateTimer = TIME_UPDATE_PATH_RUN;
					}

					p = ABPath.Construct(_transform.position, runPoint + bounceOffset);
				}
				break;
			// Follows the recorded chase points in order, then falls back to the live swarm center
			// once they run out.
			case States.Chase:
				if (chaseIndex <= chasePoints.Count - 1)
				{
					p = ABPath.Construct(_transform.position, chasePoints[chaseIndex]);
				}
				else
				{
					p = ABPath.Construct(_transform.position, swarmPosition);
				}

				pathUpdateTimer = TIME_UPDATE_PATH_CHASE;
				break;
			// pathUpdateTimer is not reset here; only ReturnState uses this path, and it does not
			// read the timer.
			case States.Return:
				p = ABPath.Construct(_transform.position, spawnPosition);
				break;
		}

		_seeker.StartPath(p, PathCalculated, -1);
		p = null;
	}

	/// <summary>
	/// Runs when the Seeker finishes. A path of fewer than two points is retried with flee set,
	/// which only changes the target in Run. The path is claimed for this object and released in
	/// PathClear and OnDestroy. An error sends the enemy straight to Inactive, bypassing the
	/// isAlive check.
	/// </summary>
	private void PathCalculated(Path points)
	{
		if (!points.error)
		{

			if (points.vectorPath.Count < 2)
			{
				PathInitialize(true);
				return;
			}

			path = points;
			path.Claim(this);
			pathPoints = path.vectorPath;
			pathIndex = 0;
			pathTarget = new Vector3(pathPoints[pathIndex].x, ObjectManager.HEIGHT_CHASER, pathPoints[pathIndex].z);
			pathActive = true;
		}
		else
		{
			path = null;
			pathPoints = null;
			_FSM.ChangeState(States.Inactive);
		}
	}

	/// <summary>
	/// Return ends at the spawn point and despawns. Chase moves on to the next recorded point, and
	/// other states request a fresh path to their usual target.
	/// </summary>
	private void PathComplete()
	{
		switch(_state)
		{
			case States.Return:
				// go to despawn state
				_FSM.ChangeState(States.Despawn);
				break;
			case States.Chase:
				PathChaseIndex();
				PathInitialize();
				break;
			default:
				PathInitialize();
				break;
		}
	}

	private void PathClear()
	{
		if (path != null)
		{
			path.Release(this);
		}
		path = null;
		pathPoints = null;
		pathActive = false;
	}

	private void PathChaseIndex()
	{
		chaseIndex++; 
	}

	/// <summary>
	/// Skips a swarm position already within DIST_CLOSE of the enemy, so no point is recorded on
	/// top of it.
	/// </summary>
	private void PathChasePoint()
	{
		Vector3 swarmPosition = SwarmManager.Instance.SwarmCenter;
		if (Vector3.SqrMagnitude(_transform.position - swarmPosition) > ObjectManager.DIST_CLOSE)
			chasePoints.Add(swarmPosition); 
	}

	/// <summary>
	/// Releases a claimed path if the object is destroyed mid-route.
	/// </summary>
	private void OnDestroy()
	{
		if (path != null)
		{
			path.Release(this);
		}
		path = null;
	}
	
	// states
	private class SpawnedState : FSMState<EnemyChaser, States>
	{
		private float timer;

		public override void Enter()
		{
			Owner.UpdateState(States.Spawned);
			// The entry animation plays for this long before the enemy becomes solid and starts
			// walking.
			timer = TIME_ENTRY;
		}

		public override void Execute()
		{
			timer -= Time.fixedDeltaTime;
			
			if (timer <= 0)
			{
				Owner.collider.enabled = true;
				// Walk is entered first, so any overlap found next is handled with the walking
				// state in place. A swarm hit can kill either side at once.
				Owner._FSM.ChangeState(States.Walk);

				// Check for object already within range.
				Collider[] hitColliders = Physics.OverlapSphere(Owner._transform.position, 0.1f, (1 << ObjectManager.LAYER_SWARM) | (1 << ObjectManager.LAYER_SWARMAREA));
				foreach (Collider c in hitColliders)
					Owner.OnTriggerEnter(c);
			}
		}

		public override void Exit() { }
	}

	/// <summary>
	/// When entered from Chase, the enemy waits TIME_UPDATE_PATH_WALK seconds before pathing again,
	/// so it pauses after losing the swarm.
	/// </summary>
	private class WalkState : FSMState<EnemyChaser, States>
	{
		private float chaseTimer;
		private float closeTimer;
		private bool chaseExit;

		public override void Enter()
		{
			chaseExit = (Owner._state == States.Chase);
			
			Owner.UpdateState(States.Walk);

			chaseTimer = TIME_UPDATE_PATH_WALK;
			closeTimer = TIME_CLOSE_WALK;

			if (!chaseExit)
				Owner.PathInitialize();
		}

		public override void Execute()
		{
			if (chaseExit)
			{
				chaseTimer -= Time.fixedDeltaTime;
				if (chaseTimer <= 0)
				{
					chaseExit = false;
					chaseTimer = TIME_CHASE_WALK;
					Owner.PathInitialize();
				}
				return;
			}

			if (!Owner.pathActive)
				return;

			// Replays the Walk clips when vulnerability changed while walking.
			if (Owner.isVulnerableSwap)
			{
				Owner.UpdateAnimation(Owner._state);
			}

			Owner.pathUpdateTimer -= Time.fixedDeltaTime;

			if (Owner.pathUpdateTimer <= 0)
			{
				Owner.PathInitialize();
			}
			else
			{
				// Detection chooses by vulnerability: a vulnerable enemy runs and an invulnerable
				// one chases.
				if (Owner.isWithinRange)
				{
					Owner.chasePoints.Add(SwarmManager.Instance.SwarmCenter);
					Owner._FSM.ChangeState((Owner.isVulnerable) ? States.Run : States.Chase);
				}
				else
				{
					Owner.StepPath(Owner._speedWalk * Time.fixedDeltaTime);
				}
			}
		}

		public override void Exit()
		{
			Owner.PathClear();
		}
	}

	/// <summary>
	/// runTimer is lowered by one per path update rather than by time. Out of range and vulnerable,
	/// three updates about a second apart pass before the enemy returns to Walk.
	/// </summary>
	private class RunState : FSMState<EnemyChaser, States>
	{
		private float runTimer;

		public override void Enter()
		{
			Owner.UpdateState(States.Run);
			
			runTimer = TIME_RUN_MAX;
			Owner.PathInitialize();
		}

		public override void Execute()
		{
			if (!Owner.pathActive)
				return;

			Owner.pathUpdateTimer -= Time.fixedDeltaTime;

			if (Owner.pathUpdateTimer <= 0)
			{
				if (Owner.isWithinRange)
				{
					if (Owner.isVulnerable)
					{
						// A vulnerable enemy still within about 15.8 units (squared 250) of the
						// area re-paths to run further, and waits for that path.
						if ((Owner._transform.position - Owner.closestObj.position).sqrMagnitude < 250.0f)
						{
							Owner.PathInitialize();
							return;
						}
						Owner.pathUpdateTimer = TIME_UPDATE_PATH_RUN;
					}
					else
					{
						Owner._FSM.ChangeState(States.Chase);
						return;
					}

				}
				else
				{
					if (Owner.isVulnerable)
					{
						runTimer--;
						if (runTimer <= 0)
						{
							Owner._FSM.ChangeState(States.Walk);
							return;
						}
					}
					else
					{
						// An invulnerable enemy out of range goes back to walking on the next
						// update.
						Owner.ChangeState(States.Walk);
						return;
					}
				}

				Owner.pathUpdateTimer = TIME_UPDATE_PATH_RUN;
			}

			Owner.StepPath(Owner._speedRun * Time.fixedDeltaTime);
		}

		public override void Exit()
		{
			Owner.PathClear();
		}
	}

	private class ChaseState : FSMState<EnemyChaser, States>
	{
		private float chaseTimer;
		private bool chaseDelay;

		/// <summary>
		/// The first chase point and path are delayed 0.5 seconds, during which the enemy does not
		/// move.
		/// </summary>
		public override void Enter()
		{
			Owner.UpdateState(States.Chase);
			
			Owner.chaseTrail.Play();
			Owner.chasePoints.Clear();
			Owner.chaseIndex = 0;

			chaseTimer = 0.5f;

			chaseDelay = true;
		}

		public override void Execute()
		{
			if (chaseDelay)
			{
				chaseTimer -= Time.fixedDeltaTime;
				if (chaseTimer <= 0)
				{
					// Add first point after timer delay
					chaseDelay = false;
					
					Owner.PathChasePoint();

					Owner.PathInitialize();
				}
				return;
			}
			
			if (!Owner.pathActive)
				return;

			if (Owner.isVulnerable)
			{
				Owner._FSM.ChangeState(States.Run);
			}
			else
			{
				// A new swarm position is recorded every TIME_UPDATE_PATH_CHASE seconds, so the
				// enemy follows the swarm's trail rather than its live position.
				Owner.pathUpdateTimer -= Time.fixedDeltaTime;
				if (Owner.pathUpdateTimer < 0)
				{
					Owner.PathChasePoint();
					Owner.pathUpdateTimer = TIME_UPDATE_PATH_CHASE;
				}

				Owner.StepPath(Owner._speedChase * Time.fixedDeltaTime);
			}
		}

		/// <summary>
		/// Clears the trail so the next chase starts from an empty list.
		/// </summary>
		public override void Exit()
		{
			Owner.PathClear();
			Owner.chasePoints.Clear();
			Owner.chaseTrail.Stop();
		}
	}

	private class ReturnState : FSMState<EnemyChaser, States>
	{
		/// <summary>
		/// Paths back to the position given to Spawn; reaching it leads to Despawn through
		/// PathComplete.
		/// </summary>
		public override void Enter()
		{
			Owner.UpdateState(States.Return);
			Owner.PathInitialize();
		}

		public override void Execute()
		{
			if (!Owner.pathActive)
				return;

			Owner.StepPath(Owner._speedChase * Time.fixedDeltaTime);
		}

		public override void Exit()
		{
			Owner.PathClear();
		}
	}

	/// <summary>
	/// Waits one second for the exit animation, then collects without a death. removed keeps
	/// Collect from running twice.
	/// </summary>
	private class DespawnState : FSMState<EnemyChaser, States>
	{
		private float delay;
		private bool removed;

		public override void Enter()
		{
			removed = false;
			delay = 1.0f;
			Owner.UpdateState(States.Despawn);
		}

		public override void Execute()
		{
			if (removed)
				return;

			delay -= Time.fixedDeltaTime;
			if (delay < 0)
			{
				removed = true;
				Owner.Collect(false);
			}
		}

		public override void Exit() { }
	}

	private class DeathState : FSMState<EnemyChaser, States>
	{
		public override void Enter()
		{
			Owner.UpdateState(States.Death);
			// The target is captured once here, so the enemy moves toward where the swarm was at
			// death.
			Owner.pathTarget = (Owner.closestObj != null) ? Owner.closestObj.position : SwarmManager.Instance.SwarmCenter;
		}

		public override void Execute()
		{
			float step = Owner._speedChase * Time.fixedDeltaTime;

			// Uses the same shrinking-step loop as StepPath and ends in Inactive once within
			// DIST_CLOSE.
			do
			{
				Owner._transform.position = Vector3.MoveTowards(Owner._transform.position, Owner.pathTarget, step);
				if (Vector3.SqrMagnitude(Owner._transform.position - Owner.pathTarget) < ObjectManager.DIST_CLOSE)
				{
					Owner._FSM.ChangeState(States.Inactive);
					return;
				}
				step--;
			}
			while (step > 0);
		}

		public override void Exit() { }
	}

	private class InactiveState : FSMState<EnemyChaser, States>
	{
		/// <summary>
		/// Hides and disables the enemy and clears isAlive; UpdateState stops the enemy audio. Exit
		/// makes it visible again when Spawn changes state.
		/// </summary>
		public override void Enter()
		{
			Owner.collider.enabled = false;
			Owner.UpdateState(States.Inactive);

			Owner.isAlive = false;
			Owner._state = States.Inactive;
			Owner.SetActive(false);
		}

		public override void Execute() { }

		public override void Exit()
		{
			Owner.SetActive(true);
		}
	}
}
