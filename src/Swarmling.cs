/*
 * One swarm member, ticked in FixedUpdate by a four-state machine, follows Pathfinding Seeker
 * paths to a random point near the manager's target or back to the swarm centre. SwarmManager
 * drives it through UpdateSwarmState, UpdateTarget, UpdateSpeed, ChangeRoom and Pause. Initialize
 * must run first because it caches components and builds the state machine. Path requests are
 * asynchronous: PathInitialize clears the old path and asks the seeker, then PathCalculated stores
 * the points and sets pathActive, which gates stepping. The member's index staggers its height,
 * reaction delay and scatter radius.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Vectrosity;
using Welderix.Util;
using Pathfinding;
using SmoothMoves;

public class Swarmling : MonoBehaviour
{
	public enum States
	{
		Idle,
		Move,
		Return,
		Inactive
	}
	
	private const string ANIM_SWARM_ENTRY = "Spikes_Entry";
	private const string ANIM_SWARM_IDLE = "Roll_Spikes_Cycle";
	private const string ANIM_RETURN_IDLE = "SpeedRoll_Cycle";
	
	private const string BONE_BODY = "Body";
	private const string BONE_SHADOW = "Shadow";
	
	private const string COROUTINE_MOVE = "DelayedMove";

	/// <summary>
	/// UpdateSpeed adds 0.6 per multiplier step to the base and return speeds. At multiplier 5, for
	/// example, they become 31.5 and 83.
	/// </summary>
	private const float SPEED_BASE = 28.5f;
	private const float SPEED_RETURN = 80.0f;
	private const float SPEED_INCREMENT = 0.6f;
	private const float SPEED_DECREMENT = 0.02f;
	private const float SPEED_DECREMENT_MIN = 0.05f;

	private const float SCALE_BASE = 0.4f;
	private const float SCALE_RETURN = 0.25f;

	private ObjectManager.Direction _pathDir = ObjectManager.Direction.DOWN;
	public	BoneAnimation	animBase;
	public Collider colliderMain;
	public Collider colliderArea;
	public States _state;
	private FiniteStateMachine<Swarmling, States> _FSM;
	private Vector3 desiredTarget = Vector3.zero;

	public float _speedBase;
	public float _speedReturn;
	private Seeker _seeker;
	private float _velocity;
	private VectorLine _pathLine;

	/// <summary>
	/// HEIGHT_SWARM plus 0.01 per index, so index 3 sits 0.03 higher. Path targets are flattened to
	/// this height.
	/// </summary>
	private float _idealHeight;
	private Transform _transform;

	private bool isPaused = false;
	private bool pathActive;
	private Path path;
	private List<Vector3> pathPoints;
	private int pathIndex;
	public Vector3 pathTarget;
	/// <summary>
	/// Set to 0.5 by PathInitialize and counted down only in Return, so a returning member
	/// re-requests its path about every half second to follow the moving centre.
	/// </summary>
	private float pathUpdateTimer = 0.0f;
	
	private int _atomNumber = -1;

	private AnimationState animStateSwarm;

	/// <summary>
	/// Caches components, registers one state object per state, colours the bones, and places the
	/// member at its height before configuring and entering the state machine.
	/// </summary>
	public void Initialize(int num, Vector3 pos, Color color)
	{
		_seeker = GetComponent<Seeker>();
		_velocity = SPEED_BASE;
		_transform = transform;
		_FSM = new FiniteStateMachine<Swarmling, States>(this);
		_FSM.AddState(States.Idle, new IdleState());
		_FSM.AddState(States.Move, new MoveState());
		_FSM.AddState(States.Return, new ReturnState());
		_FSM.AddState(States.Inactive, new InactiveState());
		
		_atomNumber = num;
		desiredTarget = pos;

		animStateSwarm = animBase.animation[ANIM_SWARM_IDLE];
		
		_idealHeight = ObjectManager.HEIGHT_SWARM + (0.01f*_atomNumber);
		_transform.position = new Vector3(pos.x, _idealHeight, pos.z);
		
		animBase.SetBoneColor(BONE_BODY, color, 1.0f);
		animBase.SetBoneColor(BONE_SHADOW, color, 1.0f);
		
		_speedBase = SPEED_BASE;
		_speedReturn = SPEED_RETURN;

		// Colours the five spike bones Spike_01 to Spike_05.
		for(int i = 1; i < 6; i++)
			animBase.SetBoneColor("Spike_0"+i, color, 1.0f);
		
		_FSM.Configure(States.Inactive,States.Idle);
		_FSM.Enter();
	}
	
	/// <summary>
	/// Paused members skip the state machine tick entirely. Ticking at the physics rate matches the
	/// fixedDeltaTime used in PathStep and ReturnState.
	/// </summary>
	void FixedUpdate()
	{
		if(!isPaused)
			_FSM.Execute();
	}
	
	/// <summary>
	/// Picks one of four facings from the yaw of the vector pointing away from the target, plus 90,
	/// and only rotates when the facing changes. Targets within 0.1 units (0.01 squared) are
	/// ignored. For example, a yaw of 180 gives 270, which is the up range.
	/// </summary>
	private void UpdateDirection(Vector3 target)
	{
		Quaternion spriteDir;
		float spriteAngle;

		if((_transform.position - target).sqrMagnitude > 0.01f)
			spriteDir = Quaternion.LookRotation(-target + _transform.position, Vector3.forward);
		else
			return;
		
		spriteAngle = spriteDir.eulerAngles.y + 90;
		// Yaw from eulerAngles lies in 0 to 360, so the sum lies in 90 to 450, and subtracting 360
		// folds it back.
		if(spriteAngle > 360)
			spriteAngle -= 360;
		else if (spriteAngle < -360)
			spriteAngle += 360;
		
		if(spriteAngle >= 225 && spriteAngle < 315) // up
		{
			if(_pathDir != ObjectManager.Direction.UP)
			{
				animBase.transform.rotation = Quaternion.Euler(new Vector3(90, 180, 0));
				_pathDir = ObjectManager.Direction.UP;
			}
		}
		else if(spriteAngle >= 135 && spriteAngle < 225) // left 
		{
			if(_pathDir != ObjectManager.Direction.LEFT)
			{
				animBase.transform.rotation = Quaternion.Euler(new Vector3(90, 90, 0));
				_pathDir = ObjectManager.Direction.LEFT;
			}
		}
		else if(spriteAngle >= 45 && spriteAngle < 135) // down
		{
			if(_pathDir != ObjectManager.Direction.DOWN)
			{
				animBase.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
				_pathDir = ObjectManager.Direction.DOWN;
			}
		}
		else // right 
		{
			if(_pathDir != ObjectManager.Direction.RIGHT)
			{
				animBase.transform.rotation = Quaternion.Euler(new Vector3(90, 270, 0));
				_pathDir = ObjectManager.Direction.RIGHT;
			}
		}
	}
	
	public void Pause(bool pause)
	{
		isPaused = pause;
		animBase.animation.enabled = !pause;
	}
	
	/// <summary>
	/// Teleports the member. Inactive members stay idle, returning members re-path to the centre,
	/// and all others request a new move after their stagger delay.
	/// </summary>
	public void ChangeRoom(Vector3 pos)
	{
		_transform.position = pos;
		
		switch(_state)
		{
		case States.Inactive:
			break;

		case States.Return:
			PathInitialize();
			break;

		default:
			UpdateTarget(pos);
			break;
		}
	}
	
	public void ChangeState(States s)	
	{
		_FSM.ChangeState(s);
	}
	
	/// <summary>
	/// For multiplier 5, velInc is 3, the speeds become 31.5 and 83, and the roll animation plays
	/// at 1.125 speed.
	/// </summary>
	public void UpdateSpeed(int inc)
	{
		float velInc;

		velInc = SPEED_INCREMENT * inc;
		_speedBase = SPEED_BASE + velInc;
		_speedReturn = SPEED_RETURN + velInc;
		_velocity = (_state == States.Return) ? _speedReturn : _speedBase;
		animStateSwarm.speed = 1 + (inc * 0.025f);
	}
	
	/// <summary>
	/// Only runs while the GameObject is active. Starting the coroutine by name means
	/// StopAllCoroutines cancels pending moves.
	/// </summary>
	public void UpdateTarget(Vector3 pos)
	{
		if(gameObject.activeSelf)
			StartCoroutine(COROUTINE_MOVE, pos);
	}
	
	private IEnumerator DelayedMove(Vector3 pos)
	{
		// Stagger: index 6 waits 0.6 seconds before reacting.
		yield return new WaitForSeconds(0.1f*_atomNumber);
		desiredTarget = pos;
		
		// A member already in Move re-paths now; in any other state, entering Move calls
		// PathInitialize through MoveState.Enter.
		switch(_state)
		{
		case States.Move:
			PathInitialize();
			break;
		default:
			_FSM.ChangeState(States.Move);
			break;
		}
	}
	
	public void UpdateSwarmState(SwarmManager.SwarmState newState, SwarmManager.SwarmState prevState)
	{
		// DEATH hides the member, SINGLE after SWARM sends it back, and SWARM brings it out at the
		// centre and sends it toward the target. Other states are ignored.
		switch(newState)
		{
		case SwarmManager.SwarmState.DEATH:
			StopAllCoroutines();
			_FSM.ChangeState(States.Inactive);
			break;
			
		case SwarmManager.SwarmState.SINGLE:
			
			if(prevState == SwarmManager.SwarmState.SWARM)
			{
				StopAllCoroutines();
				_FSM.ChangeState(States.Return);
			}
			
			break;
			
		case SwarmManager.SwarmState.SWARM:

			animBase.transform.localScale = Vector3.one * SCALE_BASE;

			if(_state == States.Inactive)
			{
				_transform.position = SwarmManager.Instance.SwarmCenter;
				
				SetActive(true);
			}
			
			UpdateTarget(SwarmManager.Instance.SwarmTarget);
			
			animBase.Play(ANIM_SWARM_ENTRY);
			animBase.PlayQueued(ANIM_SWARM_IDLE);
			break;
		}
	}
	
	void SetActive(bool active)
	{
		animBase.renderer.enabled = active;
	}
	
	// Follow Path Update Methods ///////////////////////////////////////////////
	
	private void PathStep()
	{
		float velocityStep;

		// Each tick's distance budget is speed times fixedDeltaTime, and each pass subtracts 1. At
		// 80 speed and 0.02s steps the budget is 1.6: one pass moves up to 1.6, a second up to
		// 0.6, then it stops. Several waypoints can be reached in one tick.
		velocityStep = ( (_state == States.Return) ? SPEED_RETURN : _velocity) * Time.fixedDeltaTime;

		do
		{
			if(pathIndex < pathPoints.Count)
			{
				_transform.position = Vector3.MoveTowards(_transform.position, pathTarget, velocityStep);
				CheckNextPointOnPath();
				velocityStep -= 1;
			}
			else
				velocityStep = 0;
		} while (velocityStep > 0 && pathPoints != null);
	}
	
	private void CheckNextPointOnPath()
	{
		
		// The arrival radius is squared: 0.4 is about 0.63 units.
		if(Vector3.SqrMagnitude(_transform.position - pathTarget) < ObjectManager.DIST_CLOSE)
		{
			// Past the last point the target is held on the final point, and PathComplete is
			// called below.
			pathIndex++;
			
			if(pathIndex < pathPoints.Count)
				pathTarget = new Vector3(pathPoints[pathIndex].x, _idealHeight, pathPoints[pathIndex].z );
			else
				pathTarget = new Vector3(pathPoints[pathPoints.Count-1].x, _idealHeight, pathPoints[pathPoints.Count-1].z );
			
			UpdateDirection(pathTarget);

			if(pathIndex > pathPoints.Count-1)
			{
				PathComplete();
			}
		}
	}
	
	/// <summary>
	/// In Move the end point is scattered up to 15 + 2.5 × index on x and z around the target;
	/// index 2 gives ±20. In Return the path goes straight to the swarm centre.
	/// </summary>
	private void PathInitialize()
	{
		PathClear();

		pathUpdateTimer = 0.5f;

		Path p = null;
		switch(_state)
		{
		case States.Move:
			float offset = 15 + (2.5f*_atomNumber);
			Vector3 end = SwarmManager.Instance.SwarmTarget + new Vector3(Random.Range(-offset, offset), 0, Random.Range(-offset, offset));
			p = ABPath.Construct(_transform.position, end);
			break;
		case States.Return:
			p = ABPath.Construct(_transform.position, SwarmManager.Instance.SwarmCenter);
			break;
		}
		
		// Calculate Path
		_seeker.StartPath(p, new OnPathDelegate(PathCalculated));
	}
	
	/// <summary>
	/// On success the path is claimed for this object until PathClear or OnDestroy releases it,
	/// stepping starts at point 0, and pathActive is set. On error the member goes Inactive.
	/// </summary>
	private void PathCalculated(Path points)
	{
		if(!points.error)
		{
			path = points;
			
			path.Claim(this);
			
			pathPoints = path.vectorPath;
			pathIndex = 0;
			pathTarget = new Vector3(pathPoints[pathIndex].x, _idealHeight, pathPoints[pathIndex].z);
			UpdateDirection(pathTarget);
			
			pathActive = true;
		}
		else
		{
			PathClear();
			_FSM.ChangeState(States.Inactive);
		}
	}
	
	/// <summary>
	/// A moving member keeps wandering by requesting a new random point, and a returning member
	/// hides; other states do nothing.
	/// </summary>
	private void PathComplete()
	{
		switch(_state)
		{
		case States.Move:
			PathInitialize();
			break;

		case States.Return:
			_FSM.ChangeState(States.Inactive);
			break;
		}
	}
	
	private void PathClear()
	{
		if(path != null)
			path.Release(this);
		
		path = null;
		pathPoints = null;
		
		pathActive = false;
	}
	
	void OnDestroy()
	{
		if(path != null)
			path.Release(this);
		path = null;
	}
	
	// States ////////////////////////////////////////////////////////////////////////////
	
	private class IdleState : FSMState<Swarmling, States>
	{
		public override void Enter()
		{
			// Idle does no per-tick work; it only restores the base speed.
			Owner._velocity = Owner._speedBase;
			Owner._state = States.Idle;
		}
		public override void Execute()
		{
		}
		
		public override void Exit()
		{
			
		}
	}
	
	private class MoveState : FSMState<Swarmling, States>
	{
		public override void Enter()
		{
			// Restores the normal scale that Return shrinks, then requests a path. Exit clears it.
			Owner.animBase.transform.localScale = Vector3.one * SCALE_BASE;
			Owner._velocity = Owner._speedBase;
			Owner._state = States.Move;
			Owner.PathInitialize();		
		}
		
		public override void Execute()
		{
			if(!Owner.pathActive)
			{
				return;
			}
			
			Owner.PathStep(); 
		}
		
		public override void Exit()
		{
			Owner.PathClear();
		}
	}
	
	private class ReturnState : FSMState<Swarmling, States>
	{
		private float pathUpdateTimer = 0.0f;

		/// <summary>
		/// Shrinks the member, disables its main collider and plays the fast roll. If it is already
		/// within range it completes at once and goes Inactive without pathing.
		/// </summary>
		public override void Enter()
		{
			Owner._velocity = SPEED_RETURN;
			Owner.animBase.transform.localScale = Vector3.one * SCALE_RETURN;
			Owner.animBase.Play(ANIM_RETURN_IDLE);
			Owner.colliderMain.enabled = false;
			Owner._state = States.Return;
			
			//Return distance is closer than one step
			if(CheckReturnDistance())
				return;

			Owner.PathInitialize();
		}
		
		public override void Execute()
		{
			if(!Owner.pathActive)
				return;

			// When the timer runs out it rechecks the distance and re-paths, and PathInitialize
			// sets the timer back to 0.5.
			Owner.pathUpdateTimer -= Time.fixedDeltaTime;
			if(Owner.pathUpdateTimer < 0)
			{
				//find new target
				if(CheckReturnDistance())
					return;
				
				Owner.PathInitialize();
				return;
			}

			Owner.PathStep();
		}

		public override void Exit()
		{
			Owner.PathClear();
		}
		
		private bool CheckReturnDistance()
		{
			Vector3 swarmPos = SwarmManager.Instance.SwarmCenter;
			float swarmDist = (Owner._transform.position - swarmPos).sqrMagnitude;
			
			if(swarmDist <= ObjectManager.DIST_CLOSE)
			{
				Owner.PathComplete();
				return true;
			}

			return false;
		}
	}
	
	private class InactiveState : FSMState<Swarmling, States>
	{
		/// <summary>
		/// Hides the member and disables both colliders. Exit restores them, which also re-enables
		/// the main collider that Return turned off.
		/// </summary>
		public override void Enter()
		{
			Owner._state = States.Inactive;
			Owner.colliderMain.enabled = false;
			Owner.colliderArea.enabled = false;
			
			Owner.SetActive(false);
		}
		
		public override void Execute()
		{
			
		}
		
		public override void Exit()
		{
			Owner.SetActive(true);
			Owner.colliderMain.enabled = true;
			Owner.colliderArea.enabled = true;
		}
	}
}
