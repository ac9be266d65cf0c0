using System.Collections.Generic;

namespace Welderix.Util
{
	/// <summary>
	/// One state of a FiniteStateMachine; the machine sets Owner when the state is added.
	/// </summary>
	public abstract class FSMState<TOwner, TState>
	{
		public TOwner Owner;

		public virtual void Enter()
		{
		}

		public virtual void Execute()
		{
		}

		public virtual void Exit()
		{
		}
	}

	/// <summary>
	/// A state machine over an enum of states: Enter enters the first state given to Configure,
	/// Execute runs the current state, ChangeState exits the current state and enters the new one.
	/// </summary>
	public class FiniteStateMachine<TOwner, TState>
	{
		#region Members
		private TOwner _owner;
		private Dictionary<TState, FSMState<TOwner, TState>> _states = new Dictionary<TState, FSMState<TOwner, TState>>();
		private TState _first;
		private TState _current;
		#endregion

		#region Constructor
		public FiniteStateMachine(TOwner owner)
		{
			_owner = owner;
		}
		#endregion

		#region Methods
		public void AddState(TState id, FSMState<TOwner, TState> state)
		{
			state.Owner = _owner;
			_states[id] = state;
		}

		public void Configure(TState first, TState previous)
		{
			_first = first;
			_current = first;
		}

		public void Enter()
		{
			_current = _first;
			_states[_current].Enter();
		}

		public void Execute()
		{
			_states[_current].Execute();
		}

		public void ChangeState(TState next)
		{
			_states[_current].Exit();
			_current = next;
			_states[_current].Enter();
		}
		#endregion
	}
}
