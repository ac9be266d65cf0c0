using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using SmoothMoves;
using Pathfinding;
using Welderix.Util;

public class SwarmBase : MonoBehaviour {	
	#region Object Constants
	private const string ANIM_SWARM_ENTRY 		= "Spikes_Entry";
	private const string ANIM_SWARM_IDLE 		= "Roll_Spikes_Cycle";
	private const string ANIM_SWARM_EXIT 		= "Spikes_Exit";
	private const string ANIM_WALK_IDLE			= "Roll_Cycle";
	private const string ANIM_IDLE 				= "Idle_01";
	private const string ANIM_IDLE_SWARM		= "Idle_Spikes_01";
	private const string ANIM_DEATH				= "Freeze_Entry";
	private const string ANIM_REVIVE			= "Freeze_Break_Revive";
	private const string ANIM_RESPAWN_IDLE		= "Freeze_Idle";
	private const string ANIM_RESPAWN_1			= "Freeze_Break_01";
	private const string ANIM_RESPAWN_2			= "Freeze_Break_02";
	private const string ANIM_RESPAWN_EXIT		= "Freeze_Break_Exit";
	private const string BONE_BODY 				= "Body";
	private const string BONE_SHADOW 			= "Shadow";
	private const string BONE_SPIKE_BASE		= "Spike_0";
	private const string VFX_HELP				= "Help";
	
	// Other Constants
	private const string COROUTINE_REVIVE		= "ReviveAudio";
	public const float SPEED_BASE				= 18.5f;
	public const float SPEED_SWARM			 	= 28.5f;
	public const float SPEED_INCREMENT			= 0.75f;
	public const float SPEED_DECREMENT			= 0.02f;
	public const float SPEED_DECREMENT_MIN		= 0.05f;
	public const float SCALE_BASE				= 0.65f;
	#endregion
	
	#region Public Accessors / Mutators
	public float Speed {
		get { return _speedBase; }
	}
	
	public Vector3 Position {
		get { return _transform.position; }
	}
	
	public BoneAnimation animBase;
	
	public Color SwarmColor {
		set { _colorBase = value; }
	}
	#endregion

	public enum States : int {
		Idle = 0,
		Move,
		Transition,
		Death,
		Inactive
	}
	
	// Declare state variables
	public States 					_state;
	FiniteStateMachine<SwarmBase,States> 	_FSM;
	float 							_speedBase;
	float 							_speedSwarm;
	public Color 					_colorBase;
	public Color 					_colorSwarm;
	ObjectManager.Direction			_pathDir 			= ObjectManager.Direction.DOWN;
	Vector3 						desiredTarget 		= Vector3.zero;
	Seeker 							_seeker;
	float							_velocity;
	VectorLine						_pathLine;
	float							_idealHeight;
	Transform						_transform;
	bool							isPoweredUp;
	bool							isExiting;
	bool							isPaused;
	
	// Pathfinding members
	private bool 					pathActive;
	private Path 					path;
	private List<Vector3> 			pathPoints;
	private int 					pathIndex;
	private Vector3 				pathTarget;
	private float 					pathUpdateTimer;
	
	// Animation settings
	SmoothMoves.AnimationStateSM animStateWalk;
	SmoothMoves.AnimationStateSM animStateSwarm;
	
	#region MonoBehaviour
	public void Initialize(Vector3 pos, Color color, Material mat) {
		// Initialize the current position
		_seeker = GetComponent<Seeker>();
		_transform = transform;
		_colorSwarm = color;
		
		// Initialize FSM
		_FSM = new FiniteStateMachine<SwarmBase, States>(this);
		_FSM.AddState(States.Idle, new IdleState());
		_FSM.AddState(States.Move, new MoveState());
		_FSM.AddState(States.Transition, new TransitionState());
		_FSM.AddState(States.Death, new DeathState());
		_FSM.AddState(States.Inactive, new InactiveState());
		
		// Initialize paramaters
		desiredTarget = pos;
		_idealHeight = ObjectManager.HEIGHT_SWARM;
		_transform.position = new Vector3(pos.x, _idealHeight, pos.z);
		
		// Initialize members
		_speedBase = SPEED_BASE;
		_speedSwarm = SPEED_SWARM;
		_velocity = _speedBase;
		
		// Initialize animation object states
		animStateWalk = animBase[ANIM_WALK_IDLE];
		animStateSwarm = animBase[ANIM_SWARM_IDLE];
		Debug.Log(animStateWalk + ", " + animStateSwarm);
		
		// Resize swarm
		animBase.transform.localScale = Vector3.one * SCALE_BASE;
		
		// Iterate over spikes and initialize colors
		for (int i = 1; i < 6; i++) {
			animBase.SetBoneColor(BONE_SPIKE_BASE + i, _colorSwarm);
		}
		
		// Initialize the vector path
		Vector3[] linePoints = { Vector3.zero, Vector3.zero };
		// The line is sized to 3% of the screen width at creation and is not rescaled later.
		_pathLine = new VectorLine(gameObject.name, linePoints, mat, Screen.width * 0.03f, LineType.Continuous, Joins.None);
		_pathLine.vectorObject.transform.localPosition = new Vector3(0, 0.06f, 0);
		_pathLine.vectorObject.renderer.castShadows = _pathLine.vectorObject.renderer.receiveShadows = false;
		
		// Enter the first state
		_FSM.Configure(States.Inactive, States.Idle);
		_FSM.Enter();
	}
	
	void FixedUpdate() {
		if (!isPaused)
			_FSM.Execute();
	}
	
	// Updates the way the swarm is facing
	void UpdateDirection(Vector3 target) {
		// Check if we have the need to update
		Quaternion rot;
		// Skips targets within 0.1 units, since LookRotation of a near-zero vector gives no usable
		// heading.
		if ((_transform.position - target).sqrMagnitude > 0.01f) {
			rot = Quaternion.LookRotation(-target + _transform.position, Vector3.forward);
		} else {
			return;
		}
		
		// Adds 90 degrees so the four 90-degree sectors below line up with the screen directions;
		// values above 360 are wrapped back down once.
		float theta = rot.eulerAngles.y + 90;
		
		// Correct the angle if out of bounds
		if (theta > 360) {
			theta = theta - 360;
		} else if (theta < -360) {
			theta = theta + 360;
		}
		
		// Check direction facing
		if (theta >= 225 && theta < 315) {
			// Directly updating rotation here to avoid LookRotation issues
			if (_pathDir != ObjectManager.Direction.UP) {
				animBase.transform.rotation = Quaternion.Euler(90, 180, 0);
				_pathDir = ObjectManager.Direction.UP;
			}
		} else if (theta >= 135 && theta < 225) {
			if (_pathDir != ObjectManager.Direction.LEFT) {
				animBase.transform.rotation = Quaternion.Euler(90, 90, 0);
				_pathDir = ObjectManager.Direction.LEFT;
			}
		} else if (theta >= 45 && theta < 135) {
			if (_pathDir != ObjectManager.Direction.DOWN) {
				animBase.transform.rotation = Quaternion.Euler(90, 0, 0);
				_pathDir = ObjectManager.Direction.DOWN;
			}
		} else {
			if (_pathDir != ObjectManager.Direction.RIGHT) {
				animBase.transform.rotation = Quaternion.Euler(90, 270, 0);
				_pathDir = ObjectManager.Direction.RIGHT;
			}
		}
	}
	
	void OnDestroy() {
		// Returns the claimed path to the pool and removes the path line when the object is destroyed.
		if (path != null) {
			path.Release(this);
		}
		path = null;
		Destroy(_pathLine.vectorObject);
	}
	#endregion
	
	#region Public Interface
	public void Pause(bool pause) {
		isPaused = pause;
		animBase.animation.enabled = !pause;
		
		switch (_state) {
		case States.Move:
			if (pause) {
				AudioManager.Instance.StopGlobberMoveAudio();
				AudioManager.Instance.StopGlobberSuperAmbientAudio();
			} else {
				if (isPoweredUp) {
					AudioManager.Instance.PlayGlobberSuperMoveAudio();
					AudioManager.Instance.PlayGlobberSuperAmbientAudio();
				} else {
					AudioManager.Instance.PlayGlobberMoveAudio();
				}
			}
			break;
		default:
			break;
		}
		
		// Pause power-up looping audio
		if (isPoweredUp && !pause) {
			AudioManager.Instance.PlayGlobberSuperAmbientAudio();
		} else {
			AudioManager.Instance.StopGlobberSuperAmbientAudio();
		}
	}
	
	public void ChangeState(States s) {
		_FSM.ChangeState(s);
	}
	
	public void UpdateColor(bool power) {
		if (power) {
			animBase.SetBoneColor(BONE_BODY, _colorSwarm);
			animBase.SetBoneColor(BONE_SHADOW, _colorSwarm);
			SwarmManager.Instance.SwarmColor = _colorSwarm;
		} else {
			animBase.SetBoneColor(BONE_BODY, _colorBase);
			animBase.SetBoneColor(BONE_SHADOW, _colorBase);
			SwarmManager.Instance.SwarmColor = _colorBase;
		}
	}
	
	public void UpdateSpeed(int inc) {
		// Calculate speed step
		float step = 0;
		for (int i = 0; i < inc; i++) {
			// Each extra unit adds 0.02 less than the one before, floored at 0.05. The fourth unit
			// (i = 3) adds 0.75 - 0.06 = 0.69.
			if (SPEED_INCREMENT - SPEED_DECREMENT * i < SPEED_DECREMENT_MIN) { // Set lower bound on decrement
				step += SPEED_DECREMENT_MIN;
			} else {
				step += SPEED_INCREMENT - SPEED_DECREMENT * i;
			}
		}
		
		// Overwrites the tapered sum from the loop above, so speed grows linearly: inc = 4 gives
		// step 3.0, base 21.5 and swarm 31.5. The loop's result is never used.
		step = SPEED_INCREMENT * inc;
		
		// Track speed
		_speedBase = SPEED_BASE + step;
		_speedSwarm = SPEED_SWARM + step;
		// Re-picks the live velocity so a speed change takes effect right away in either mode.
		_velocity = (isPoweredUp) ? _speedSwarm : _speedBase;
		
		// Update anim state
		animStateWalk.speed = 1.0f + inc * 0.025f;
		animStateSwarm.speed = 1.0f + inc * 0.025f;
	}
	
	public void UpdateTarget(Vector3 pos) {
		// Update pathfinding
		desiredTarget = pos;
		if (_state != States.Move) {
			_FSM.ChangeState(States.Move);
		} else {
			SwarmManager.Instance.Waypoint = true;
			PathInitialize();
		}
	}
	
	public void UpdateRespawn(int count) {
		switch(count) {
		case 1:
			animBase.Play(ANIM_RESPAWN_1);
			animBase.PlayQueued(ANIM_RESPAWN_IDLE);
			break;
		case 2:
			animBase.Play(ANIM_RESPAWN_2);
			animBase.PlayQueued(ANIM_RESPAWN_IDLE);
			break;
		case 3:
			animBase.Play(ANIM_RESPAWN_EXIT);
			animBase.PlayQueued(ANIM_RESPAWN_IDLE);
			break;
		}
	}
	#endregion
	
	#region Pathfinding
	void UpdateLine() {
		// Resize
		_pathLine.Resize(pathPoints.ToArray());
	}
	
	private void SetActive(bool active) {
		// Activate (the base) on room enter update
		animBase.renderer.enabled = active;
	}
	
	private IEnumerator ReviveAudio() {
		// Play wake audio
		AudioManager.Instance.PlayGlobberIceTapAudio();
		yield return new WaitForSeconds(0.75f);
		AudioManager.Instance.PlayGlobberIceBreakAudio();
	}
	
	public void UpdateSwarmState(SwarmManager.SwarmState newState, SwarmManager.SwarmState prevState) {
		// Track changes to the swarm
		isPoweredUp = (newState == SwarmManager.SwarmState.SWARM);
		
		// React to new state
		switch (newState) {
		case SwarmManager.SwarmState.DEATH:
			// Change FSM state
			_FSM.ChangeState(States.Death);
			break;
		case SwarmManager.SwarmState.RESPAWN:
			animBase.Play(ANIM_RESPAWN_EXIT);
			animBase.PlayQueued(ANIM_IDLE);
			AudioManager.Instance.PlayGlobberIceBreakAudio();
			break;
		case SwarmManager.SwarmState.REVIVE:
			// Play revive audio
			animBase.Play(ANIM_REVIVE);
			animBase.PlayQueued(ANIM_IDLE);
			// Started by name so it matches COROUTINE_REVIVE; renaming ReviveAudio without
			// updating the constant breaks this call.
			StartCoroutine(COROUTINE_REVIVE);
			break;
		case SwarmManager.SwarmState.SINGLE:
			AudioManager.Instance.StopGlobberSuperAmbientAudio();
			_velocity = _speedBase;
			
			// Set the state animation
			switch(_state) {
			case States.Inactive:
				_FSM.ChangeState(States.Move);
				break;
			case States.Death:
				_FSM.ChangeState(States.Idle);
				break;
			}
			
			// React to this state and the previous
			switch (prevState) {
			case SwarmManager.SwarmState.SWARM:
				// Update colors
				UpdateColor(false);
				
				// Play exit animation
				animBase.Play(ANIM_SWARM_EXIT);
				
				switch(_state) {
				case States.Move:
					AudioManager.Instance.PlayGlobberMoveAudio();
					animBase.PlayQueued(ANIM_WALK_IDLE);
					break;
				case States.Idle:
					animBase.PlayQueued(ANIM_IDLE);
					break;
				}
				break;
			case SwarmManager.SwarmState.RESPAWN:
			case SwarmManager.SwarmState.REVIVE:
				
				break;
			}
			break;
		case SwarmManager.SwarmState.SWARM:
			AudioManager.Instance.PlayGlobberSuperAmbientAudio();
			_velocity = _speedSwarm;
			
			// Update color
			UpdateColor(true);
			
			// Play state change animation
			animBase.Play(ANIM_SWARM_ENTRY);
			
			switch(_state) {
			case States.Move:
				AudioManager.Instance.PlayGlobberSuperMoveAudio();
				animBase.PlayQueued(ANIM_SWARM_IDLE);
				break;
			case States.Idle:
				animBase.PlayQueued(ANIM_IDLE_SWARM);
				break;
			}
			break;
		}
	}
	
	void PathStep() {
		// Distance allowed this physics tick. The loop below takes one-unit sub-steps so that
		// several close points can be passed in a single tick instead of stalling one tick at
		// each.
		float vd = _velocity * Time.fixedDeltaTime;
		
		do {
			if (pathIndex < pathPoints.Count) {
				_transform.position = Vector3.MoveTowards(_transform.position, pathTarget, vd);
				CheckNextPointOnPath();
				vd--;
			} else {
				vd = 0;
			}
		} while(vd > 0 && pathPoints != null);
	}
	
	/** Returns if there is a point close enough to the target with some room to spare
	 * and updates the pathIndex and pathTarget accordingly */
	void CheckNextPointOnPath() {
		// Reach threshold is squared: within about 0.63 units the point counts as reached.
		if (Vector3.SqrMagnitude(_transform.position - pathTarget) < ObjectManager.DIST_CLOSE) {
			// Advance indicies
			pathIndex++;
			
			// Advanced beyond path - set to last point
			if (pathIndex < pathPoints.Count) {
				pathTarget = new Vector3(pathPoints[pathIndex].x, _idealHeight, pathPoints[pathIndex].z);
			} else {
				// Once past the end, the target stays clamped to the last point so later
				// MoveTowards calls never index outside the list.
				pathTarget = new Vector3(pathPoints[pathPoints.Count - 1].x, _idealHeight, pathPoints[pathPoints.Count - 1].z);
			}
			
			// Update the line rendering
			_pathLine.drawStart = (pathIndex < pathPoints.Count) ? pathIndex : pathPoints.Count - 1;
			_pathLine.Draw3D();
			
			// Update direction faced by sprites and animation
			UpdateDirection(pathTarget);
			
			// Trigger end of path
			if (pathIndex > pathPoints.Count - 1) {
				PathComplete();
			}
		}
	}
	
	/** Initialize path from current position to target position. */
	void PathInitialize() {
		// Clear any existing paths
		PathClear();
		
		// Regenerate path
		pathUpdateTimer = 0.5f;
		Path p = ABPath.Construct(_transform.position, desiredTarget);
		_seeker.StartPath(p, PathCalculated);
	}
	
	/** Callback for start path method */
	void PathCalculated(Path points) {
		if (_state != States.Move) return;
		if (!points.error) {
			// Initialize path object parameters
			path = points;
			// Claimed so the pathfinding pool does not reuse this path while it is held; every
			// release goes through PathClear or OnDestroy.
			path.Claim(this);
			pathPoints = path.vectorPath;
			pathIndex = 0;
			
			// Update swarm target
			if (pathPoints != null) {
				// Reports the final path point, which can differ from desiredTarget when the goal
				// is unreachable, as the end the rest of the group heads for.
				SwarmManager.Instance.SwarmTarget = pathPoints[pathPoints.Count-1];
			}
			
			// Update initial target
			pathTarget = new Vector3(pathPoints[pathIndex].x, _idealHeight, pathPoints[pathIndex].z);
			
			// Update sprite direction
			UpdateDirection(pathTarget);
			
			// Update state markers
			pathActive = true;
			
			_pathLine.active = true;
			_pathLine.Resize(pathPoints.ToArray());
			_pathLine.Draw3D();
		} else {
			// A failed search drops any old path and falls back to Idle, so Move never runs with
			// pathActive false indefinitely.
			PathClear();
			_FSM.ChangeState(States.Idle);
		}
	}
	
	/** Called when path is completed */
	void PathComplete() {
		// Update state on completion
		switch (_state) {
		case States.Move:
			// Enter the transition sequence if we are exiting the room
			if (SwarmManager.Instance.Exiting) {
				// Translate swarm into wall - short circuit pathing
				pathTarget = _transform.position;
				pathTarget.y = 0.05f;
				_transform.position = pathTarget;
				
				// Activate transition on swarm base and enter transition state
				SwarmManager.Instance.ActivateTransition(true);
				_FSM.ChangeState(States.Transition);
			} else {
				// Keeps the reached point as the goal so a later Move restarts from where it
				// stopped.
				desiredTarget = pathTarget;
				_FSM.ChangeState(States.Idle);
			}
			break;
		case States.Transition:
			SwarmManager.Instance.ActivateTransition(false);
			
			// Wrap-up from transition
			isExiting = false;
			pathTarget = _transform.position;
			// Sets the height after entering the new room; this differs from the 0.6 _idealHeight
			// used while walking.
			pathTarget.y = 0.5f;
			_transform.position = pathTarget;
			
			// Change state for idling
			_FSM.ChangeState(States.Idle);
			break;
		}
		
	}
	
	// Deactivate and invalidate path
	void PathClear() {
		// Release must match the Claim in PathCalculated.
		if (path != null) {
			path.Release(this);
		}
		path = null;
		pathPoints = null;
		pathActive = false;
	}
	#endregion
	
	#region State Machine
	private class IdleState : FSMState<SwarmBase,States> {
		public override void Enter() {
			// Update state markers
			Owner._state = States.Idle;
			
			// Update orientation and pathdir
			Owner.animBase.transform.rotation = Quaternion.Euler(90, 0, 0);
			Owner._pathDir = ObjectManager.Direction.DOWN;
			
			// Update animation
			if (Owner.isPoweredUp) {
				Owner.animBase.Play(ANIM_IDLE_SWARM);
			} else {
				Owner.animBase.Play(ANIM_IDLE);
			}
		}
		
		public override void Execute() {
			
		}
		
		public override void Exit()  {
			
		}
	}
	
	private class MoveState : FSMState<SwarmBase,States> {
		public override void Enter() {
			// Update animation state if not already there (protect from pausing)
			if (Owner._state != States.Move) {
				if (Owner.isPoweredUp) {
					Owner.animBase.Play(ANIM_SWARM_IDLE);
				} else {
					Owner.animBase.Play(ANIM_WALK_IDLE);
				}
			}
			
			// Update state markers
			Owner._state = States.Move;
			
			// pathfinding
			Owner.PathInitialize();
			
			// Move sounds
			if (Owner.isPoweredUp) {
				AudioManager.Instance.PlayGlobberSuperMoveAudio();
			} else {
				AudioManager.Instance.PlayGlobberMoveAudio();
			}
			
			// Set after PathInitialize and cleared in Exit, so the waypoint flag matches exactly
			// the time spent in Move.
			SwarmManager.Instance.Waypoint = true;
		}
		
		public override void Execute() {
			if (!Owner.pathActive) return;
			
			Owner.PathStep();
		}
		
		public override void Exit()  {
			// Stop pathing
			Owner.PathClear();
			AudioManager.Instance.StopGlobberMoveAudio();
			SwarmManager.Instance.Waypoint = false;
		}
	}
	
	private class TransitionState : FSMState<SwarmBase,States> {
		private bool roomChange;
		
		public override void Enter() {
			// Update state markers
			Owner._state = States.Transition;
			
			// Define interim exit target
			Owner.pathTarget = RoomManager.Instance.ExitTarget;
			Owner.UpdateDirection(Owner.pathTarget);
			
			roomChange = true;
		}
		
		public override void Execute() {
			// Step through transition
			float vd = Owner._velocity * Time.fixedDeltaTime;
			
			do {
				Owner._transform.position = Vector3.MoveTowards(Owner._transform.position, Owner.pathTarget, vd);
				// Same 0.4 squared reach threshold as normal path following.
				if (Vector3.SqrMagnitude(Owner._transform.position - Owner.pathTarget) < ObjectManager.DIST_CLOSE) {
					// The first arrival is at the exit: the room change is requested and the body
					// is moved to the transition point. The second arrival, at the enter target,
					// ends the transition through PathComplete.
					if (roomChange) {
						RoomManager.Instance.AttemptChangeRoom();
						Owner._transform.position = RoomManager.Instance.TransitionTarget;
						Owner.pathTarget = RoomManager.Instance.EnterTarget;
						roomChange = false;
					} else {
						Owner.PathComplete();
					}
					
					// EXIT CONDITION
					return;
				}
				vd--;
			} while (vd > 0);
		}
		
		public override void Exit()  {
			Owner.pathActive = false;
		}
	}

	private class DeathState : FSMState<SwarmBase,States> {
		public override void Enter() {
			// Play VFX from swarm position here Owner._transform.position
			EffectsManager.Instance.PlayEffect(VFX_HELP, Owner._transform.position, Vector3.one);
			
			// Play death animation
			Owner.animBase.transform.rotation = Quaternion.Euler(90, 0, 0);
			Owner.animBase.Play(ANIM_DEATH);
			Owner.animBase.PlayQueued(ANIM_RESPAWN_IDLE);
			
			// Hide path
			Owner._pathLine.active = false;
			
			Owner._state = States.Death;
		}
		
		public override void Execute() {
			
		}
		
		public override void Exit()  {
			// Stop any VFX in effect on death state
			EffectsManager.Instance.StopEffect(VFX_HELP);
		}
	}
	
	private class InactiveState : FSMState<SwarmBase,States> {
		public override void Enter() {
			// Stop audio
			if (Owner.isPoweredUp) {
				AudioManager.Instance.StopGlobberSuperAmbientAudio();
			}
			
			// Update state markers
			Owner._state = States.Inactive;
			
			// Disable swarm
			Owner.SetActive(false);
			Owner._pathLine.active = false;
		}
		
		public override void Execute() {
			
		}
		
		public override void Exit()  {
			Owner.SetActive(true);
		}
	}
	#endregion
}
