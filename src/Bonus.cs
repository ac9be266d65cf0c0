/*
 * Runs a bonus pickup that spawns at a point, flies away from the swarm along a two-leg path, can
 * be collected for a few seconds, then plays its exit animation and hides. A finite state machine,
 * stepped from FixedUpdate, drives it: Spawn enters Spawned, which asks the Seeker for a path, and
 * the asynchronous PathCalculated callback fills the targets that SpawnedState moves toward. Decay
 * turns the collider on, Death waits out the exit animation, and Inactive hides the renderer.
 * Initialize must run before Spawn or FixedUpdate, because it caches the components and builds the
 * machine. A swarm-layer trigger hit applies the reward and jumps straight to Inactive.
 */
using UnityEngine;
using SmoothMoves;
using Pathfinding;

public class Bonus : MonoBehaviour
{
	#region Internal Constants
	private const string ANIM_MULTIPLIER_ENTRY = "Multiplier_Entry";
	private const string ANIM_MULTIPLIER_IDLE = "Multiplier_Idle";
	private const string ANIM_MULTIPLIER_EXIT = "Multiplier_Exit";
	
	private const string ANIM_RETRY_ENTRY = "Retry_Entry";
	private const string ANIM_RETRY_IDLE = "Retry_Idle";
	private const string ANIM_RETRY_EXIT = "Retry_Exit";
	
	private const string VFX_MULTIPLIER = "Multiplier";
	
	private const float SPEED = 35f;
	/// <summary>
	/// UpdateSpeed gives SPEED + SPEED_INCREMENT * inc, so inc 5 gives a speed of 38.
	/// </summary>
	private const float SPEED_INCREMENT = 0.6f;
	/// <summary>
	/// This is compared against squared distances, so a waypoint counts as reached within 0.2
	/// units.
	/// </summary>
	private const float DIST_CLOSE = 0.04f;
	
	private const float TIME_DECAY = 4f;
	private const float TIME_DEATH = 1f;
	
	private const float SCALE_MAX = 2f;
	#endregion
	
	#region Enums
	public enum BonusType
	{
		MULTIPLIER,
		RETRY
	}
	
	public enum States
	{
		Idle,
		Spawned,
		Decay,
		Death,
		Inactive
	}
	#endregion
	
	#region Bonus Members
	// Bonus Variables
	public BonusType type;
	bool isAlive;
	public bool Alive {
		get { return isAlive; }
	}
	bool isPaused;
	
	
	// Target and Pathing varaibles
	Vector3 desiredTarget;
	Vector3 pathTarget;
	Vector2 pathDistance;
	bool pathActive;
	
	// Movement Variables
	float _speed;
	float _idealHeight;
	
	// Cached components
	Seeker _seeker;
	Transform _transform;
	
	// State Members
	public SmoothMoves.BoneAnimation animBase;
	public States _state;
	private Welderix.Util.FiniteStateMachine<Bonus, States> _FSM;
	#endregion
	
	#region Robomodo.Util.FSMState Bonus Members
	private class IdleState : Welderix.Util.FSMState<Bonus, States>
	{
		public override void Enter ()
		{
			Owner.UpdateState(States.Idle);
		}
		public override void Execute ()
		{
			
		}
		public override void Exit ()
		{
			
		}
	}
	
	private class SpawnedState : Welderix.Util.FSMState<Bonus, States>
	{
		bool halfway;
		
		public override void Enter ()
		{
			halfway = false;
			Owner.UpdateState(States.Spawned);
			Owner.PathInitialize();
		}
		public override void Execute ()
		{
			if(!Owner.pathActive)
				return;
			
			// The do-while takes steps of this length and lowers it by 1 after each step. With
			// fixedDeltaTime at 0.02 and speed 35 it makes one 0.7 step. A running speed of 2.5
			// makes steps of 2.5, 1.5 and 0.5.
			float _runningSpeed = Owner._speed * Time.fixedDeltaTime;
			
			do
			{
				Owner._transform.position = Vector3.MoveTowards(Owner._transform.position, Owner.pathTarget, _runningSpeed);
				
				if(Vector3.SqrMagnitude(Owner._transform.position - Owner.pathTarget) < DIST_CLOSE)
				{
					Owner._transform.position = Owner.pathTarget;
					// The first arrival is at the path midpoint and switches the target to the
					// path end. The second arrival moves the bonus into Decay.
					if(!halfway)
					{
						halfway = true;
						Owner.pathTarget = Owner.desiredTarget;	
					}
					else
					{
						Owner._FSM.ChangeState(States.Decay);	
					}
				}
				
				_runningSpeed--;
			}while(_runningSpeed > 0);
		}
		public override void Exit ()
		{
			
		}
	}
	
	private class DecayState : Welderix.Util.FSMState<Bonus, States>
	{
		float decayTimer;
		public override void Enter ()
		{
			Owner.UpdateState(States.Decay);
			decayTimer = TIME_DECAY;
			// Enable the collision
			Owner.collider.enabled = true;
		}
		public override void Execute ()
		{
			decayTimer -= Time.fixedDeltaTime;
			if(decayTimer <= 0)
			{
				Owner._FSM.ChangeState(States.Death);
			}
		}
		public override void Exit ()
		{
			
		}
	}
	
	private class DeathState : Welderix.Util.FSMState<Bonus, States>
	{
		float deathTimer;
		public override void Enter ()
		{
			Owner.UpdateState(States.Death);
			deathTimer = TIME_DEATH;
		}
		public override void Execute ()
		{
			deathTimer -= Time.fixedDeltaTime;
			if(deathTimer <= 0)
			{
				Owner._FSM.ChangeState(States.Inactive);
			}
		}
		public override void Exit ()
		{
		}
	}
	
	private class InactiveState : Welderix.Util.FSMState<Bonus, States>
	{
		public override void Enter ()
		{
			Owner.UpdateState(States.Inactive);
			Owner.isAlive = false;
		
			// Only the renderer is hidden; the GameObject stays active and Exit shows it again.
			Owner.SetActive(false);
		}
		public override void Execute ()
		{
			
		}
		public override void Exit ()
		{
			Owner.SetActive(true);
		}
	}
	#endregion
	
	#region Methods
	
	public void Initialize()
	{
		_seeker = this.GetComponent(typeof(Seeker)) as Seeker;
		_speed = SPEED;
		
		_transform = transform;
		_idealHeight = 0.4f;
		_FSM = new Welderix.Util.FiniteStateMachine<Bonus, States>(this);
		_FSM.AddState(States.Idle, new IdleState());
		_FSM.AddState(States.Spawned, new SpawnedState());
		_FSM.AddState(States.Decay, new DecayState());
		_FSM.AddState(States.Death, new DeathState());
		_FSM.AddState(States.Inactive, new InactiveState());
		_FSM.Configure(States.Inactive, States.Inactive);
		_FSM.Enter();
	}
	
	#region Component Methods
	void FixedUpdate ()
	{
		if(!isPaused)
		{
			_FSM.Execute();
		}
	}
	
	/// <summary>
	/// Records the current state and picks the animation for the bonus type. Entry and Exit stop
	/// all other clips. Idle is queued so the entry clip finishes first. The Idle and Inactive
	/// states play nothing here.
	/// </summary>
	void UpdateState (States s)
	{
		_state = s;
		
		switch(s)
		{
		case States.Spawned:
			switch(type)
			{
			case BonusType.MULTIPLIER:
				animBase.Play(ANIM_MULTIPLIER_ENTRY, PlayMode.StopAll);
				break;
			case BonusType.RETRY:
				animBase.Play(ANIM_RETRY_ENTRY, PlayMode.StopAll);
				break;
			}
			break;
		case States.Decay:
			switch(type)
			{
			case BonusType.MULTIPLIER:
				animBase.PlayQueued(ANIM_MULTIPLIER_IDLE);
				break;
			case BonusType.RETRY:
				animBase.PlayQueued(ANIM_RETRY_IDLE);
				break;
			}
			break;
		case States.Death:
			switch(type)
			{
			case BonusType.MULTIPLIER:
				animBase.Play(ANIM_MULTIPLIER_EXIT, PlayMode.StopAll);
				break;
			case BonusType.RETRY:
				animBase.Play(ANIM_RETRY_EXIT, PlayMode.StopAll);
				break;
			}
			break;
		}
	}
	#endregion
	
	#region Logic
	void OnTriggerEnter (Collider other)
	{		
		// Collection counts only while the bonus is alive and in Idle or Decay; during Spawned the
		// collider is off anyway.
		if(!isAlive) return;
		switch(_state)
		{
		case States.Idle:
		case States.Decay:
			if(other.gameObject.layer == ObjectManager.LAYER_SWARM)
			{
				Collect();
			}
			break;
		}
	}
	
	private void Collect()
	{
		// Cleared first so that a second trigger hit cannot collect the bonus twice.
		isAlive = false;
		switch(type)
		{
		case BonusType.MULTIPLIER:
			EffectsManager.Instance.PlayEffect(VFX_MULTIPLIER, animBase.transform.position, Vector3.one);
			ScoreManager.Instance.AddMultiplier(1);
			AudioManager.Instance.PlayMultiplierEatenAudio();
			break;
		case BonusType.RETRY:
			EffectsManager.Instance.PlayEffect(VFX_MULTIPLIER, animBase.transform.position, Vector3.one);
			ScoreManager.Instance.AddRetry(1);
			AudioManager.Instance.PlayRetryEatenAudio();
			break;
		}
		_FSM.ChangeState(States.Inactive);
	}
	
	public void UpdateSpeed(int inc)
	{
		_speed = SPEED + SPEED_INCREMENT * inc;
	}
	
	// Update active state
	private void SetActive(bool active)
	{	
		animBase.renderer.enabled = active;
	}
	#endregion
	
	#region Pathfinding 
	// Initialize a new path for the bonus
	private void PathInitialize()
	{
		// Clear the path data
		PathClear();
		Vector3 swarmCenter = SwarmManager.Instance.SwarmCenter;
		// Points away from the swarm center, rotated by a random whole-degree angle in [-30, 30),
		// and goes 20 to 30 units out. For example, a bonus at (0,0,10) with the swarm at the
		// origin and angle 0 at distance 25 targets (0,0,35). Targets past z ±40, or more than 30
		// from RoomOffset in x, are pulled back inward.
		Vector3 directionVector = (_transform.position - swarmCenter).normalized;
		Quaternion angle = Quaternion.AngleAxis(Random.Range(-30,30), Vector3.up);
		Vector3 pathTarget = _transform.position + angle * directionVector * Random.Range(20f,30f);
		if(pathTarget.z > 40f) pathTarget.z -= 15f;
		else if(pathTarget.z < -40f) pathTarget.z += 18f;
				
		if(pathTarget.x > ObjectManager.RoomOffset + 30f) pathTarget.x -= 15f;
		else if(pathTarget.x < ObjectManager.RoomOffset - 30f) pathTarget.x += 15f;
		// The result arrives later through PathCalculated. Until it does, pathActive stays false
		// and SpawnedState does not move.
		_seeker.StartPath(ABPath.Construct(_transform.position, pathTarget, null), PathCalculated, -1);
	}
	// Pathfinding calculations
	void PathCalculated (Path points)
	{		
		// Only assign target if the path found is valid, else deactivate the bonus
		if(!points.error)
		{
			// Only the last waypoint is used. The first leg aims at the midpoint pushed 5 units
			// along +z, so going from (0,0,0) to (0,0,20) passes through (0,0,15).
			desiredTarget = points.vectorPath[points.vectorPath.Count-1];
			pathTarget = (desiredTarget - _transform.position)*0.5f + _transform.position + new Vector3(0,0,5);
			
			pathDistance = new Vector2(Vector3.SqrMagnitude(_transform.position - pathTarget), Vector3.SqrMagnitude(pathTarget - desiredTarget));
			pathActive = true;
		}
		else
		{
			// Reset and deactivate if something went wrong
			PathClear();
			// If no path is found, the bonus goes straight to Inactive, which clears isAlive so it
			// can be spawned again.
			_FSM.ChangeState(States.Inactive);
		}
	}
	// Assign a new target from the current to desired
	void PathComplete ()
	{
		PathInitialize();
	}
	// Reset the path data
	void PathClear()
	{
		pathActive = false;
	}
	#endregion
	
	#region Interface Methods
	public void Pause(bool pause)
	{
		isPaused = pause;
		// Pausing also freezes the animation component, not just the state machine.
		animBase.animation.enabled = !pause;
	}
	
	public void ChangeState(States s)
	{
		// Requests from outside are ignored once the bonus is no longer alive.
		if(isAlive) _FSM.ChangeState(s);
	}
	
	public void Spawn(Vector3 pos, BonusType t)
	{
		// Calls made while the bonus is already alive are ignored, so a live bonus cannot be
		// respawned in mid-flight.
		if(!isAlive)
		{
			type = t;
			collider.enabled = false;
			isAlive = true;
			_transform.position = pos;
			_FSM.ChangeState(States.Spawned);
		}
	}
	#endregion
	#endregion
}
