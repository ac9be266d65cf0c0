using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using Welderix.Util;

public class Enemy : MonoBehaviour
{
	#region Data, Constants, Variables

	// States
	public enum States
	{
		Spawned,
		Walk,
		Run,
		Chase,
		Attack,
		Return,
		Death,
		Despawn,
		Inactive,
	}
	
	// Animation Usage
	private const string ANIM_SPAWN_ENTRY = "Spawner_Entry";
	private const string ANIM_DESPAWN = "Spawner_Exit";
	private const string ANIM_VULN_ENTRY = "Timid_Entry";
	private const string ANIM_VULN_IDLE = "Timid_Cycle";
	private const string ANIM_VULN_EXIT = "Timid_Exit";
	private const string ANIM_WALK_IDLE = "Hover_Cycle";
	private const string ANIM_RUN_ENTRY = "Fightened_Entry";
	private const string ANIM_RUN_ENTRY_CHASE = "Air_Frightened_Entry";
	private const string ANIM_RUN_IDLE = "Fightened_Cycle";
	private const string ANIM_RUN_EXIT = "Frightened_Exit";
	private const string ANIM_CHASE_EXIT_VULN = "Air_Frightened_Exit";
	private const string ANIM_CHASE_ATTACK = "Enemy_Attack";
	private const string ANIM_CHASE_ENTRY = "Hover_Spotted_Entry";
	private const string ANIM_CHASE_IDLE = "Hover_Spotted_Cycle";
	private const string ANIM_CHASE_EXIT = "Hover_Spotted_Exit";
	private const string ANIM_HAIR_CHASE_EXIT_FAST = "Hair_QuickChaseExit_02";
	private const string ANIM_DEATH = "Death";
	private const string ANIM_BLINK_1 = "Blink";
	private const string ANIM_BLINK_2 = "ShiftyEyes";
	private const string ANIM_HAIR_WALK_BASE = "Hair_Walk_0";
	private const string ANIM_HAIR_CHASE_ENTRY_BASE = "Hair_ChaseEntry_0";
	private const string ANIM_HAIR_CHASE_IDLE_BASE = "Hair_Chase_0";
	private const string ANIM_HAIR_CHASE_EXIT_BASE = "Hair_ChaseExit_0";
	private string ANIM_HAIR_WALK;
	private string ANIM_HAIR_CHASE_ENTRY;
	private string ANIM_HAIR_CHASE_IDLE;
	private string ANIM_HAIR_CHASE_EXIT;
	private string ANIM_HAIR_SPAWN = "Hair_Spawn_02";
	
	public SmoothMoves.BoneAnimation animBase;							// SM_Animation component

	// VFX Usage
	public ParticleSystem chaseVFX;										// Particle system for movement during chase
	private const string VFX_ATTACK = "Attack";							// VFX for the attack collision

	// Coroutine Usage
	private const string COROUTINE_BLINK = "BlinkAnim";					// Name of the coroutine that handles blinking anims

	// Times
	private const float TIME_ENTRY = 1.0f;								// Amount of time to hit "ball" animation before moving
	private const float TIME_RUN_MAX = 3.0f;							// Amount of time between path updates while running
	private const float TIME_CHASE_MAX = 3.5f;							// Amount of time between path updates while chasing, and time between track updates
	private const float TIME_CHASE_WALK = 3.0f;							// Amount of time before giving up the chase and returning to Walk
	private const float TIME_CLOSE_MAX = 2.75f;							// Amount of time between path updates while close to a chase
	private const float TIME_CLOSE_WALK = 1.5f;							// Amount of time close to a chase before actually chasing
	private const float TIME_UPDATE_PATH_WALK = 2.0f;					// Amount of time between path updates while walking, after chase time expires
	private const float TIME_UPDATE_PATH_RUN = 1.0f;					// Amount of time between path updates while running/fleeing
	private const float TIME_UPDATE_PATH_CHASE = .25f;					// Amount of time between track updates while chasing
	
	// Speed Tuning
	public States _state = States.Spawned;								// Current state of the enemy
	
	private const float SPEED_WALK = 4.5f;								// Speed of movement while walking (Initial spawn)
	private const float SPEED_RUN = .25f;								// Speed of movement while running
	private const float SPEED_CHASE = 7.5f;								// Speed of movement while chasing
	private const float SPEED_RETURN = 15.0f;							// Speed of movement while returning to spawner
	private const float SPEED_INCREMENT = 0.5f;							// Speed increment for all base speeds
	private const float SPEED_DECREMENT = 0.01f;						// Speed decrement for all base speeds during vuln_enter
	private const float SPEED_DECREMENT_MIN = 0.07f;					// Minimum speed for any movement state during vuln_enter
	
	// State Machine
	private FiniteStateMachine<Enemy, States> _FSM;						// FSM for the enemy

	// Speed Calculations
	private float _speedWalk;											// Actual walk speed
	private float _speedRun;											// Actual run speed
	private float _speedChase;											// Actual chase speed
	private float _speedMod;											// Speed modifier, based on playfield size

	// Spawn Info
	public EnemyZone _zone;												// Zone #
	private Vector3 spawnPosition;										// Location of the spawner

	// Pacman Proximity
	private bool isAlive = false;										// Is the enemy alive
	private bool isWithinRange = false;									// Is close to Pacman
	private bool isVulnerable = false;									// Is vulnerable
	private bool isVulnerableSwap = false;								// Is swapping vulnerable animation
	private bool isPaused = false;										// Is the enemy paused
	private Transform closestObj = null;								// Current nearest target in chase
	private int withinRangeCount = 0;									// Number of overlapping player objects

	// CACHE variables
	private Seeker _seeker;
	private Transform _transform;

	// Path
	private bool pathActive = false;									// Is there a path to follow
	private Path path;													// Current path
	private List<Vector3> pathPoints = null;							// List of points on path
	private List<Vector3> chasePoints = null;							// List of points chased
	private float pathDir = 0.0f;										// Direction on path
	private int pathIndex = 0;											// Index position along path
	private int chaseIndex = 0;											// Index position along chase list
	private Vector3 pathTarget;											// Position along path to walk towards
	private float pathUpdateTimer = 0.0f;								// Timer to track when to re-check path
	private float pathLastTimer = 0.0f;									// Last time path was checked (used for running)
	private int _index = -1;											// Enemy Manager index (which enemy) for delayed hair animations

	#endregion

	public bool Alive { get { return isAlive; } }
	public EnemyZone Zone { get { return _zone; } set { _zone = value; } }

	#region Game Object Methods
	
	public void Initialize(int index)
	{
		// Assign room index
		_index = index;

		// Setup cache variables
		_seeker = GetComponent<Seeker>();
		_transform = transform;

		// Setup chase list
		chasePoints = new List<Vector3>();
		
		// Disabled collider unless spawned
		collider.enabled = false;

		// Initialize all states
		_FSM = new FiniteStateMachine<Enemy, States>(this);
		_FSM.AddState(States.Spawned, new SpawnedState());
		_FSM.AddState(States.Walk, new WalkState());
		_FSM.AddState(States.Run, new RunState());
		_FSM.AddState(States.Chase, new ChaseState());
		_FSM.AddState(States.Attack, new AttackState());
		_FSM.AddState(States.Return, new ReturnState());
		_FSM.AddState(States.Death, new DeathState());
		_FSM.AddState(States.Despawn, new DespawnState());
		_FSM.AddState(States.Inactive, new InactiveState());

		// Animation path tweaks
		ANIM_HAIR_WALK = ANIM_HAIR_WALK_BASE + index.ToString();
		ANIM_HAIR_CHASE_ENTRY = ANIM_HAIR_CHASE_ENTRY_BASE + index.ToString();
		ANIM_HAIR_CHASE_IDLE = ANIM_HAIR_CHASE_IDLE_BASE + index.ToString();
		ANIM_HAIR_CHASE_EXIT = ANIM_HAIR_CHASE_EXIT_BASE + index.ToString();

		// Change to inactive state to create proper animation and initialize it
		_FSM.Configure(States.Inactive, States.Inactive);
		_FSM.Enter();
	}

	public void UpdateRoom(int index, float speedMod, EnemyZone zone)
	{
		// Assign room index
		_index = index;

		// Update speeds
		_speedMod = speedMod;
		
		// Reassign Zone
		_zone = zone;

		// Animation path tweaks
		ANIM_HAIR_WALK = ANIM_HAIR_WALK_BASE + index.ToString();
		ANIM_HAIR_CHASE_ENTRY = ANIM_HAIR_CHASE_ENTRY_BASE + index.ToString();
		ANIM_HAIR_CHASE_IDLE = ANIM_HAIR_CHASE_IDLE_BASE + index.ToString();
		ANIM_HAIR_CHASE_EXIT = ANIM_HAIR_CHASE_EXIT_BASE + index.ToString();

		// Set to inactive
		ChangeState(States.Inactive);
	}

	void FixedUpdate()
	{
		if(!isPaused)
		{
			_FSM.Execute();
		}
	}

	private void UpdateState(States s)
	{
		UpdateAnimation(s);
		_state = s;

		if (_state == States.Return || _state == States.Inactive)
			AudioManager.Instance.StopEnemyAudio();
	}

	private void UpdateAnimation(States newState)
	{
		animBase.Stop();

		switch(newState)
		{
			case States.Spawned:
				animBase.Play(ANIM_SPAWN_ENTRY);
				// Enemy index 0 plays no separate hair animations; index 2 has its own spawn hair
				// clip.
				if(_index > 0)	// delayed hair
				{
					if(_index == 2)
						animBase.Play(ANIM_HAIR_SPAWN, PlayMode.StopSameLayer);
					else
						animBase.Play(ANIM_HAIR_CHASE_ENTRY, PlayMode.StopSameLayer);
				}
				break;

			case States.Walk:
				if(isVulnerable)
				{
					ActivateBlinkAnim(false);
					// Leaving Run while vulnerable plays the frightened exit instead of the timid
					// entry, since the body is already in the frightened pose.
					if(_state == States.Run)	// user consumed pill while running
						animBase.Play(ANIM_RUN_EXIT);
					else
						animBase.Play(ANIM_VULN_ENTRY);
					animBase.PlayQueued(ANIM_VULN_IDLE);
					if(_index > 0)	// delayed hair
						animBase.Play(ANIM_HAIR_WALK, PlayMode.StopSameLayer);
				}
				else
				{
					if(isVulnerableSwap)	// power pill wore off
					{
						if(_state == States.Run)	// Fleeing exit
						{
							animBase.Play(ANIM_CHASE_EXIT_VULN);
							if(_index == 2)	// delayed hair
								animBase.Play(ANIM_HAIR_CHASE_EXIT_FAST, PlayMode.StopSameLayer);
						}
						else
						{
							animBase.Play(ANIM_VULN_EXIT);
						}
					}
					else if(_state == States.Chase)	// Chase
					{
						animBase.Play(ANIM_CHASE_EXIT);
						if(_index > 0)	// delayed hair
							animBase.Play(ANIM_HAIR_CHASE_EXIT, PlayMode.StopSameLayer);
						AudioManager.Instance.PlayEnemyLoseGlobberAudio();
						AudioManager.Instance.EnemyStopChase();
					}
					animBase.PlayQueued(ANIM_WALK_IDLE);
					if(_index > 0)	// delayed hair
						animBase.PlayQueued(ANIM_HAIR_WALK);
					ActivateBlinkAnim(true);
				}
				AudioManager.Instance.PlayEnemyWalkAudio();
				break;

			case States.Run:
				if(_state == States.Walk)
				{
					animBase.Play(ANIM_RUN_ENTRY);
					animBase.PlayQueued(ANIM_RUN_IDLE);
				}
				else
				{
					animBase.Play(ANIM_RUN_ENTRY_CHASE);
					animBase.PlayQueued(ANIM_RUN_IDLE);
				}
				if(_index > 0)				// delayed hair
				{
					animBase.Play(ANIM_HAIR_CHASE_ENTRY);
					animBase.PlayQueued(ANIM_HAIR_CHASE_IDLE);
				}
				AudioManager.Instance.PlayEnemyScaredAudio();
				break;

			case States.Attack:
				animBase.Play(ANIM_CHASE_ATTACK);
				animBase.PlayQueued(ANIM_CHASE_IDLE);
				break;

			case States.Despawn:
				animBase.Play(ANIM_DESPAWN);
				break;

			case States.Chase:
			case States.Return:
				if(_state == States.Run)	// Fleeing exit
					animBase.Play(ANIM_CHASE_EXIT_VULN);
				else if(_state != States.Attack)	// Walk spotted
				{
					animBase.Play(ANIM_CHASE_ENTRY);
					AudioManager.Instance.PlayEnemySpotGlobberAudio();
				}
				if(_index > 0)				// delayed hair
				{
					animBase.Play(ANIM_HAIR_CHASE_ENTRY, PlayMode.StopSameLayer);
					animBase.PlayQueued(ANIM_HAIR_CHASE_IDLE);
				}
				animBase.PlayQueued(ANIM_CHASE_IDLE);
				AudioManager.Instance.PlayEnemyChaseAudio();
				break;

			case States.Death:
				animBase.Play(ANIM_DEATH);
				break;
		}

		// The swap flag only marks one animation change, so it is cleared after any state's
		// animation is chosen.
		isVulnerableSwap = false;
	}

	private void ActivateBlinkAnim(bool activate)
	{
		if(isAlive)
		{
			// Blink is started and stopped by coroutine name, so BlinkAnim must keep this exact
			// name.
			StopCoroutine(COROUTINE_BLINK);
			if (activate)
				StartCoroutine(COROUTINE_BLINK);
			else
				animBase.Stop();
		}
	}

	IEnumerator BlinkAnim()
	{
		for(;;)
		{
			// Integer Random.Range excludes the maximum, so the wait is always 2 or 3 seconds.
			yield return new WaitForSeconds(Random.Range(2, 4));
			animBase.Play(Random.Range(0, 2) == 0 ? ANIM_BLINK_1 : ANIM_BLINK_2);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Triggers are ignored while the collider is off during spawn entry, return and inactive.
		if(!isAlive || !collider.enabled)
			return;

		switch(other.gameObject.layer)
		{
			case ObjectManager.LAYER_SWARMAREA:	// Player Objects
				withinRangeCount++;
				isWithinRange = true;
				// Only the most recent player object is kept as the target; the count tracks how
				// many still overlap.
				closestObj = other.transform;
				break;

			case ObjectManager.LAYER_SWARM:		// Player
				if (isVulnerable)
					Collect (true);
				else
				{
					ChangeState (Enemy.States.Attack);
					ScoreManager.Instance.ChaserDeath = false;
					SwarmManager.Instance.ChangeState (SwarmManager.SwarmState.DEATH);
				}
				break;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(!isAlive)
			return;

		switch(other.gameObject.layer)
		{
			case ObjectManager.LAYER_SWARMAREA:	// Player Objects
				withinRangeCount--;
				// Counts are clamped at zero because exits can arrive after the count was reset by
				// Spawn or an overlap recount.
				if(withinRangeCount <= 0)
				{
					withinRangeCount = 0;
					isWithinRange = false;
					closestObj = null;
				}
				break;

			default:
				break;
		}
	}

	public void Pause(bool pause)
	{
		isPaused = pause;
		animBase.animation.enabled = !pause;

		// Restart audio after pause
		if (!pause)
		{
			if (_state == States.Walk)			AudioManager.Instance.PlayEnemyWalkAudio();
			else if (_state == States.Chase)	AudioManager.Instance.PlayEnemyChaseAudio();
		}
		else
		{
			AudioManager.Instance.StopEnemyAudio();
		}
	}

	#endregion

	#region Enemy Methods
	
	public void Spawn(Vector3 pos, int inc)
	{
		// Basic controls
		isAlive = true;
		isWithinRange = false;
		withinRangeCount = 0;

		// Disable collider until entry is complete
		collider.enabled = false;

		// Inherit vulnerability fromw swarm
		isVulnerable = SwarmManager.Instance.State == SwarmManager.SwarmState.SWARM;

		// Place at spawner point and save that point to return to later
		_transform.position = pos;
		spawnPosition = _transform.position;
		
		// Update speed
		UpdateSpeed(inc);

		// Set to spawned state
		_FSM.ChangeState(States.Spawned);
	}

	public void Return()
	{
		// An attacking enemy is not sent back early; AttackState starts Return itself after its
		// delay.
		if(_state != States.Attack)
			ChangeState(States.Return);
	}
	
	public void ChangeState(States s)
	{
		// Requests while not alive are dropped, so a collected or inactive enemy can only be
		// restarted by Spawn.
		if (isAlive)     _FSM.ChangeState(s);
	}
	
	public void Collect(bool death)
	{
		// Flag as dead
		isAlive = false;

		// Send collected message
		MessageRouter.Instance.SendMessage(new ObjectManager.EnemyCollectedMessage(_transform.position, death, false));		// true = death
		// Death plays its animation and moves to the player before going inactive; a plain collect
		// goes inactive at once.
		_FSM.ChangeState( death ? States.Death : States.Inactive);
	}
	
	public void UpdateSwarmState(SwarmManager.SwarmState s)
	{
		if(isAlive)
		{
			if (s == SwarmManager.SwarmState.SWARM)
			{
				if (!isVulnerable)
				{
					isVulnerable = true;
					isVulnerableSwap = true;
				}
			}
			else
			{
				// Check for objects when vuln timer expires
				if (isWithinRange)
				{
					// Trigger counts may be stale when the power time ends, so the player-object
					// layer is rescanned to recount overlaps.
					Collider[] nearby = Physics.OverlapSphere(_transform.position, GetComponent<SphereCollider>().radius, 1 << ObjectManager.LAYER_SWARMAREA);
					if (nearby.Length > 0) { withinRangeCount = nearby.Length; isWithinRange = true; }
					else { withinRangeCount = 0; isWithinRange = false; }
				}
				if (isVulnerable)
				{
					isVulnerable = false;
					isVulnerableSwap = true;
				}
			}
		}
	}

	public void UpdateSpeed(int speed)
	{
		float inc = 0.0f;							// Doesn't change speed on Player death / new chaser spawned
		// Capping at 95.5% of the swarm speed keeps every enemy slightly slower than the player at
		// any level.
		float maxSpeed = SwarmManager.Instance.Speed * 0.955f;

		// Update speed based on game level
		inc = SPEED_INCREMENT * speed;
		// Example: level 3 with speedMod 1 gives walk (4.5 + 1.5) = 6.0, clamped between 4.5 and
		// the cap; the base value is the floor even when speedMod is below 1.
		_speedWalk  = Mathf.Clamp((SPEED_WALK  + inc) * _speedMod, SPEED_WALK,  maxSpeed);
		_speedChase = Mathf.Clamp((SPEED_CHASE + inc) * _speedMod, SPEED_CHASE, maxSpeed);
		_speedRun   = Mathf.Clamp((SPEED_RUN   + inc) * _speedMod, SPEED_RUN,   maxSpeed);
	}
	
	private void SetActive(bool active)
	{
		animBase.renderer.enabled = active;
		animBase.Stop();
	}

	#endregion

	#region Path Methods
	
	private void StepPath(float step)
	{
		do
		{
			if (pathIndex < pathPoints.Count)
			{
				_transform.position = Vector3.MoveTowards(_transform.position, pathTarget, step);
				CheckNextPointOnPath();
				// step drops by one whole unit per pass, so the loop moves more than once only
				// when a frame's step exceeds 1; at 50 fixed steps a second that takes a speed
				// above 50.
				step--;
			}
			else
			{
				step = 0.0f;
			}
		} while (step > 0.0f && pathPoints != null);
	}

	private void CheckNextPointOnPath()
	{
		if (Vector3.SqrMagnitude(_transform.position - pathTarget) < ObjectManager.DIST_CLOSE)
		{
			pathIndex++;
			if (pathIndex < pathPoints.Count)
			{
				// Y is pinned to 0.5 so movement stays on one plane whatever height the path nodes
				// report; 0.4 squared distance is about 0.63 units of slack.
				pathTarget = new Vector3(pathPoints[pathIndex].x, ObjectManager.HEIGHT_ENEMY, pathPoints[pathIndex].z);
			}
			else
			{
				// Past the last point the target stays on the final node so MoveTowards keeps a
				// valid goal until PathComplete replaces the path.
				pathTarget = new Vector3(pathPoints[pathPoints.Count-1].x, ObjectManager.HEIGHT_ENEMY, pathPoints[pathPoints.Count-1].z);
			}
			if (pathIndex > pathPoints.Count-1)
			{
				PathComplete();
			}
		}
	}

	private void PathInitialize(bool flee = false)
	{
		// Clear Current Path
		PathClear();
		
		// Gather swarm center
		Vector3 targetPosition = SwarmManager.Instance.SwarmCenter;
		Path p = null;
		
		// Construct path based on state
		switch (_state)
		{
			case States.Walk:	// Walking around playfield before spawn
				
				Vector3 idealPoint = _zone.ZonePosition + new Vector3(Random.Range(-_zone.ZoneRadius, _zone.ZoneRadius), 0, Random.Range(-_zone.ZoneRadius, _zone.ZoneRadius));
				idealPoint.x += ObjectManager.RoomOffset;
				p = ABPath.Construct(_transform.position, idealPoint);
				break;

			case States.Run:	// Running from pacman
				
				// Using run because the AI has been beaten (not swarm state during death / level complete)
				if(flee)
				{
					p = FleePath.Construct(_transform.position, targetPosition, 30000);
					pathUpdateTimer = TIME_UPDATE_PATH_RUN;
					pathLastTimer = Time.time;
				}
				else
				{
					// Cheat for path
					if (closestObj)
						targetPosition = closestObj.position;
					
					// Ensure enemy doesn't go out of playfield while running
					Vector3 origin = _transform.position;
					Vector3 view = (origin - targetPosition).normalized;
					Vector3 runPoint = origin + view*10.0f;
					Vector3 force = Vector3.zero;
					bool forceX = false;
					bool forceZ = false;
					// Bounds as (maxX, maxZ, minX, minZ), shifted on X by the room offset; a run
					// point beyond X gets a sideways push on Z and one beyond Z a push on X.
					Vector4 rect = new Vector4(30.0f + ObjectManager.RoomOffset, 40.0f, -30.0f + ObjectManager.RoomOffset, -40);
					
					if (runPoint.x >= rect.x || runPoint.x <= rect.z)
					{
						if (view.z > 0)		force.z = Random.Range(5.0f, 10.0f);
						else						force.z = Random.Range(-10.0f, -5.0f);
						forceZ = true;
					}
					if (runPoint.z >= rect.y || runPoint.z <= rect.w)
					{
						if (view.x > 0)		force.x = Random.Range(5.0f, 10.0f);
						else						force.x = Random.Range(-10.0f, -5.0f);
						forceX = true;
					}
					
					// Special case for corners
					if (forceX && forceZ)
					{
						if (view.x < 0)	view.x *= -1.0f;
						if (view.z < 0)	view.z *= -1.0f;
						
						// In a corner only one push is kept, flipped, on the axis the flee
						// direction leans on least, so the enemy slides along a wall instead of
						// into the corner.
						if (view.x < view.z) { force.x *= -1.0f; force.z = 0.0f; }
						else					 { force.x = 0.0f;        force.z *= -1.0f; }
					
						pathUpdateTimer = TIME_UPDATE_PATH_RUN;
						pathLastTimer = Time.time;
					}
					else
					{
						pathUpdateTimer = TIME_UPDATE_PATH_RUN;
						pathLastTimer = Time.time;
					}
					
					p = ABPath.Construct(_transform.position, runPoint + force);
				}
				break;
				
			case States.Chase:	// Chasing after pacman
				
				// Chase follows the recorded trail of swarm centers in order; once the trail runs
				// out it heads straight for the current center.
				if (chaseIndex <= chasePoints.Count-1)
				{
					p = ABPath.Construct(_transform.position, chasePoints[chaseIndex]);
				}
				else
				{
					p = ABPath.Construct(_transform.position, targetPosition);
				}
				
				pathUpdateTimer = TIME_UPDATE_PATH_CHASE;
				break;
			
			case States.Return:	// Return back to spawner
				
				p = ABPath.Construct(_transform.position, spawnPosition);
				break;
				
		}

		// Start searching path and assign result
		_seeker.StartPath (p, PathCalculated);
		
		// Cleanup local vars
		p = null;
	}

	private void PathCalculated(Path points)
	{
		if(!points.error)
		{	
			if (points.vectorPath.Count < 2)
			{
				// A result with fewer than two points gives nothing to walk along, so a flee path
				// from the swarm center is requested instead.
				PathInitialize(true);
			}
			else
			{
				// Save Path and claim it
				path = points;
				// The path is claimed so the pathfinding pool does not recycle it while pathPoints
				// still reads its vectorPath; every claim is released in PathClear or OnDestroy.
				path.Claim (this);
				
				// Grab points as Vector3 for speed
				pathPoints = path.vectorPath;
				pathIndex = 0;
				pathTarget = new Vector3(pathPoints[pathIndex].x, ObjectManager.HEIGHT_ENEMY, pathPoints[pathIndex].z);
			
				// Flag path is now valid
				pathActive = true;
			}

		}
		else
		{
			// No path found, deactivate
			path = null;
			pathPoints = null;
			// A failed search leaves the enemy with no route, so it is retired rather than left
			// standing with pathActive false.
			_FSM.ChangeState(States.Inactive);
		}
	}

	private void PathComplete()
	{
		switch(_state)
		{
			case States.Return:	// Return state, disable / remove
				
				// Reached spawner, start despawning and then disable
				_FSM.ChangeState(States.Despawn);
				break;
		
			case States.Chase:	// Chase state, update path to player
				
				PathChaseIndex();
				PathInitialize();
				break;

			case States.Run:	// Run state, update path during run away
				
				// A run path that ends before the one-second refresh interval is not replaced, and
				// the enemy stands still until the RunState timer asks for a new one.
				if(Time.time - pathLastTimer >= TIME_UPDATE_PATH_RUN)
				{
					PathInitialize();
				}
				break;

			default:		// Walking state gets new path
				
				PathInitialize();
				break;
		}
	}
	
	private void PathClear()
	{
		// Release old path if necessary
		if(path != null)
		{
			path.Release(this);
		}
		
		// Reset path stuff
		path = null;
		pathPoints = null;
		pathActive = false;
	}

	private void PathChaseIndex()
	{
		chaseIndex++;
	}

	private void PathChasePoint()
	{
		Vector3 point = SwarmManager.Instance.SwarmCenter;
		// Points within about 0.63 units of the enemy are not recorded, so the trail holds no
		// targets it has already reached.
		if(Vector3.SqrMagnitude(_transform.position - point) > ObjectManager.DIST_CLOSE)
		{
			chasePoints.Add(point);
		}
	}

	private void OnDestroy()
	{
		if(path != null)
		{	
			// Releases the claim made in PathCalculated so the pooled path can be reused.
			path.Release(this);
		}

		path = null;
	}

	#endregion
	
	#region State Classes
	
	class SpawnedState : FSMState<Enemy, States>
	{
		private float timer;

		public override void Enter()
		{
			Owner.UpdateState(States.Spawned);
			timer = TIME_ENTRY;
		}
		
		public override void Execute()
		{
			timer -= Time.fixedDeltaTime;
			if(timer <= 0.0f)
			{
				// The collider is enabled only after the entry animation time, and objects already
				// overlapping are fed to OnTriggerEnter by hand because no enter event fires for
				// them.
				Owner.collider.enabled = true;
				Owner._FSM.ChangeState(States.Walk);

				// Perform overlap test to check for objects directly below / above (one level cube) and not call OnTriggerEnter
				Collider[] objs = Physics.OverlapSphere(Owner._transform.position, .1f, (1 << ObjectManager.LAYER_SWARM) | (1 << ObjectManager.LAYER_SWARMAREA));
				foreach(Collider c in objs)
					Owner.OnTriggerEnter(c);
			}
		}
		
		public override void Exit()
		{
		}
	}
	
	class WalkState : FSMState<Enemy, States>
	{
		private float chaseTimer;
		private float closeTimer;
		private bool	chaseExit;
		
		public override void Enter()
		{
			// Chase exit
			chaseExit = Owner._state == States.Chase;

			// Update state
			Owner.UpdateState(States.Walk);
			
			// Initialize path timers
			chaseTimer = TIME_UPDATE_PATH_WALK;
			closeTimer = TIME_CLOSE_WALK;
			
			//setup initial path
			if (!chaseExit)		Owner.PathInitialize ();
		}
		
		public override void Execute()
		{
			
			// Special Case: Chase has been exited, need to update move once the initial timer expires (gives time to animate)
			if (chaseExit)
			{
				chaseTimer -= Time.fixedDeltaTime;
				if (chaseTimer <= 0.0f)
				{
					chaseExit = false;
					chaseTimer = TIME_CHASE_WALK;
					Owner.PathInitialize ();
				}
				return;
			}

			// Do not process if no path is active
			if (!Owner.pathActive)	return;
			
			// Update animation when swarm transitions and we are not chasing
			if (Owner.isVulnerableSwap)
			{
				Owner.UpdateAnimation(Owner._state);
			}

			// Instantly move enemy towards player
			if (Owner.isWithinRange)
			{
				// Store player oin final chase point
				Owner.chasePoints.Add(SwarmManager.Instance.SwarmCenter);
				
				// The swarm center is recorded as a chase point before switching, although
				// ChaseState clears the list on entry.
				Owner._FSM.ChangeState((Owner.isVulnerable ? States.Run : States.Chase));
			}
			else
			{	
				Owner.StepPath( Owner._speedWalk * Time.fixedDeltaTime);
			}
		}

		public override void Exit()
		{
			Owner.PathClear();
			Owner.ActivateBlinkAnim(false);
		}
	}
	
	class RunState : FSMState<Enemy, States>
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
			// Do not process if no path is active
			if (!Owner.pathActive)	return;
			
			// Update path timer, only when not exclusively running away
			Owner.pathUpdateTimer -= Time.fixedDeltaTime;
			if (Owner.pathUpdateTimer <= 0.0f)
			{
				if (Owner.isWithinRange)
				{
					// Increased update rate when running because Pacman is relatively close
					if (Owner.isVulnerable)
					{
						// Close enough to Pacman, update path to re-flee
						if ((Owner._transform.position - Owner.closestObj.position).sqrMagnitude < 250f)
						{
							Owner.PathInitialize();
							return;
						}
						else	// Pacman might be moving away, keep moving until he is closer before updating
						{
							Owner.pathUpdateTimer = TIME_UPDATE_PATH_RUN;
						}
					}
					else	// Back to chase state after power pill has been eaten
					{
						Owner._FSM.ChangeState(States.Chase);
						return;
					}
				}
				else if (Owner.isVulnerable)
				{
					// Counts down by one per refresh interval, so three one-second intervals out
					// of range return the enemy to Walk.
					runTimer--;
					if (runTimer <= 0.0f)
					{
						// Run for about 3 seconds without updating path when Pacman has moved away & swarm is still in power time
						Owner._FSM.ChangeState(States.Walk);
						return;
					}
				}
				else
				{
					Owner.ChangeState(States.Walk);
					return;
				}
				Owner.pathUpdateTimer = TIME_UPDATE_PATH_RUN;
			}
			Owner.StepPath( Owner._speedRun * Time.fixedDeltaTime);
		}
		
		public override void Exit()
		{
			Owner.PathClear();
		}
	}
	
	class ChaseState : FSMState<Enemy, States>
	{
		private float chaseTimer;
		private float closeTimer;
		private bool chaseDelay;
		
		public override void Enter()
		{
			Owner.UpdateState(States.Chase);
			Owner.chaseVFX.Play ();
			Owner.chasePoints.Clear ();
			Owner.chaseIndex = 0;
			// Twice the chase refresh interval, half a second, before the first path, giving the
			// spotted animation time to play.
			chaseTimer = TIME_UPDATE_PATH_CHASE * 2;
			closeTimer = TIME_CLOSE_MAX;
			chaseDelay = true;
		}
		
		public override void Execute()
		{
			// Temporary delay to give walk -> chase effect some time to animate
			if (chaseDelay)
			{
				chaseTimer -= Time.fixedDeltaTime;
				if (chaseTimer <= 0.0f)
				{
					chaseDelay = false;	// enable regular updates
					chaseTimer = TIME_CHASE_MAX;
					Owner.PathChasePoint();
					Owner.PathInitialize();
				}
				return;
			}

			// Do not process if no path is active
			if (!Owner.pathActive)	return;
			
			// Transition to run when vulnerable
			if (Owner.isVulnerable)
			{
				Owner._FSM.ChangeState(States.Run);
				return;
			}

			// Update path timer
			Owner.pathUpdateTimer -= Time.fixedDeltaTime;
			// While the refresh timer runs, the give-up countdown does not tick in that frame.
			if (Owner.pathUpdateTimer < 0.0f)
			{
				Owner.PathChasePoint();
				Owner.pathUpdateTimer = TIME_UPDATE_PATH_CHASE;
			}
			else if (!Owner.isWithinRange)
			{
				// Countdown if Pacman has not been seen recently to exit chase state
				chaseTimer -= Time.fixedDeltaTime;
				if (chaseTimer <= 0.0f)
				{
					Owner._FSM.ChangeState(States.Walk);
					return;
				}
			}
			
			Owner.StepPath(Owner._speedChase * Time.fixedDeltaTime);
		}
		
		public override void Exit()
		{
			Owner.chaseVFX.Stop ();
			Owner.PathClear();
			Owner.chasePoints.Clear ();
		}
	}
	
	class AttackState : FSMState<Enemy, States>
	{
		private float returnDelay;

		public override void Enter()
		{
			// Return shortly after attacking
			returnDelay = 1.0f;

			// Play attack effect
			EffectsManager.Instance.PlayEffect(VFX_ATTACK, Owner._transform.position + new Vector3(0.0f, -0.01f, 0.0f), Vector3.one);

			// Change animation
			Owner.UpdateState(States.Attack);
		}
		
		public override void Execute()
		{
			returnDelay -= Time.fixedDeltaTime;
			if (returnDelay < 0.0f)
			{
				Owner.ChangeState(States.Return);
				return;
			}
		}
		
		public override void Exit()
		{
			Owner.PathClear();
		}
	}
	
	class ReturnState : FSMState<Enemy, States>
	{
		public override void Enter()
		{
			// Disable collider 
			Owner.collider.enabled = false;
			
			Owner.UpdateState(States.Return);
			Owner.PathInitialize();
		}
		
		public override void Execute()
		{
			// Do not process if no path is active
			if (!Owner.pathActive)	return;

			// Step along path
			Owner.StepPath(SPEED_RETURN * Time.fixedDeltaTime);
		}
		
		public override void Exit()
		{
			Owner.PathClear();
		}
	}
	
	class DeathState : FSMState<Enemy, States>
	{
		public override void Enter()
		{
			// Update animation
			Owner.UpdateState(States.Death);

			// Update position once so spawners go to the correct place
			Owner.pathTarget = (Owner.closestObj != null) ? Owner.closestObj.position : SwarmManager.Instance.SwarmCenter; // player center
		}
		
		public override void Execute()
		{
			float step = Owner._speedChase * Time.fixedDeltaTime;

			// skip to the end of the path
			do
			{
				// Move to the distance targeted
				Owner._transform.position = Vector3.MoveTowards(Owner._transform.position, Owner.pathTarget, step);

				// Check for end of path
				if (Vector3.SqrMagnitude(Owner._transform.position - Owner.pathTarget) < ObjectManager.DIST_CLOSE)
				{
					Owner._FSM.ChangeState(States.Inactive);
					return;
				}
				// Same rule as StepPath: step falls by one unit per pass, so a normal per-frame
				// step moves once and the next frame resumes toward the same target.
				step--;

			} while (step > 0.0f);
		}
		
		public override void Exit()
		{
		}
	}
	
	class DespawnState : FSMState<Enemy, States>
	{
		private float delay;
		private bool removed;
		
		public override void Enter()
		{
			// Update animation
			removed = false;
			delay = TIME_ENTRY;
			Owner.UpdateState(States.Despawn);
		}
		
		public override void Execute()
		{
			// Guards against a second Collect and a second collected message before Inactive takes
			// over.
			if (removed)	return;
			
			delay -= Time.fixedDeltaTime;
			if (delay < 0.0f)
			{
				// Flag remove
				removed = true;
				
				// Remove enemy
				Owner.Collect(false);
			}
		}
		
		public override void Exit()
		{
		}
	}

	class InactiveState : FSMState<Enemy, States>
	{
		public override void Enter()
		{
			// Disable stuff
			Owner.collider.enabled = false;
			Owner.UpdateState(States.Inactive);

			// Kill enemy
			Owner.isAlive = false;
			// Set again after UpdateState because SetActive must see the inactive state; Exit
			// re-shows the renderer on the next spawn.
			Owner._state = States.Inactive;
			Owner.SetActive(false);
		}

		public override void Execute()
		{
		}
		
		public override void Exit()
		{
			Owner.SetActive(true);
		}
	}

	#endregion
}
