using UnityEngine;
using System.Collections.Generic;
using SmoothMoves;
using Welderix.Util;

/// <summary>
/// The power pellet: spawned on the current room's power-pellet polygon, it circles that polygon
/// until the globber touches it, which starts the SWARM power-up.
/// </summary>
public class PowerPellet : MonoBehaviour
{
	#region Internal Constants
	private const string ANIM_ENTRY = "PowerPellet_Entry";
	private const string ANIM_IDLE = "PowerPellet_Idle";

	/// <summary>
	/// Units per second along the polygon.
	/// </summary>
	private const float SPEED = 8f;
	#endregion

	#region Enums
	public enum States
	{
		Idle,
		Move,
		Inactive
	}
	#endregion

	#region PowerPellet Members
	bool isAlive;
	public bool Alive {
		get { return isAlive; }
	}
	bool isPaused;

	// Polygon in world space (the room's points moved to the room's x), walked as a closed loop
	List<Vector3> _points = new List<Vector3>();
	int _pointIndex;

	// Cached components
	Transform _transform;

	// State Members
	public BoneAnimation animBase;
	public States _state;
	private FiniteStateMachine<PowerPellet, States> _FSM;
	#endregion

	#region FSMState PowerPellet Members
	private class IdleState : FSMState<PowerPellet, States>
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

	private class MoveState : FSMState<PowerPellet, States>
	{
		public override void Enter ()
		{
			Owner.UpdateState(States.Move);
		}
		public override void Execute ()
		{
			Owner.StepLoop(SPEED * Time.fixedDeltaTime);
		}
		public override void Exit ()
		{

		}
	}

	private class InactiveState : FSMState<PowerPellet, States>
	{
		public override void Enter ()
		{
			Owner.UpdateState(States.Inactive);
			Owner.isAlive = false;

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
		_transform = transform;
		_FSM = new FiniteStateMachine<PowerPellet, States>(this);
		_FSM.AddState(States.Idle, new IdleState());
		_FSM.AddState(States.Move, new MoveState());
		_FSM.AddState(States.Inactive, new InactiveState());
		// Starts hidden until the first Spawn.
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

	void UpdateState (States s)
	{
		_state = s;

		switch(s)
		{
		case States.Move:
			animBase.Play(ANIM_ENTRY, PlayMode.StopAll);
			animBase.PlayQueued(ANIM_IDLE);
			break;
		}
	}
	#endregion

	#region Logic
	void OnTriggerEnter (Collider other)
	{
		if(!isAlive) return;
		if(other.gameObject.layer == ObjectManager.LAYER_SWARM)
		{
			Collect();
		}
	}

	private void Collect()
	{
		// Cleared first, so further triggers in the same step are ignored.
		isAlive = false;
		MessageRouter.Instance.SendMessage(new ObjectManager.PowerPelletCollectedMessage(_transform.position));
		AudioManager.Instance.PlayPowerupEatenAudio();
		SwarmManager.Instance.ChangeState(SwarmManager.SwarmState.SWARM);
		_FSM.ChangeState(States.Inactive);
	}

	/// <summary>
	/// Moves step units along the loop, passing as many corners as the step covers.
	/// </summary>
	private void StepLoop(float step)
	{
		while(step > 0f)
		{
			Vector3 target = _points[_pointIndex];
			float dist = (target - _transform.position).magnitude;
			if(dist > step)
			{
				_transform.position = Vector3.MoveTowards(_transform.position, target, step);
				step = 0f;
			}
			else
			{
				_transform.position = target;
				step -= dist;
				_pointIndex = (_pointIndex + 1) % _points.Count;
			}
		}
	}

	// Update active state
	private void SetActive(bool active)
	{
		animBase.renderer.enabled = active;
		collider.enabled = active;
	}
	#endregion

	#region Interface Methods
	public void Pause(bool pause)
	{
		isPaused = pause;
		animBase.animation.enabled = !pause;
	}

	public void ChangeState(States s)
	{
		// Requests are dropped while the pellet is collected or inactive.
		if(isAlive) _FSM.ChangeState(s);
	}

	/// <summary>
	/// Appears on the first corner of the current room's polygon and heads for the next. A live
	/// pellet ignores Spawn.
	/// </summary>
	public void Spawn()
	{
		if(isAlive)
			return;

		isAlive = true;
		_transform.position = _points[0];
		_pointIndex = 1;
		// Leaving Inactive runs its Exit, which shows the pellet again.
		_FSM.ChangeState(States.Move);
	}

	/// <summary>
	/// Takes the new room's polygon (points relative to the room, as PatternManager's gizmo draws
	/// them). A pellet still alive from the previous room is put away.
	/// </summary>
	public void UpdateRoom(List<Vector3> points)
	{
		_points.Clear();
		for(int i = 0; i < points.Count; i++)
		{
			_points.Add(new Vector3(ObjectManager.RoomOffset + points[i].x, ObjectManager.HEIGHT_PELLET, points[i].z));
		}

		ChangeState(States.Inactive);
	}
	#endregion
	#endregion
}
