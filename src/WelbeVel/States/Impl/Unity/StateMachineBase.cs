/*
 * Holds a list of states and one current state. SwitchState calls Exit on the old state, replaces
 * it, then calls Enter on the new one, and Update runs the current state's Execute each frame. The
 * list and the current state are independent: a state need not be in the list to become current,
 * and removing it from the list does not clear it.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.States.Api;

namespace WelbeVel.States.Impl.Unity
{
    /// <summary>
    /// A state machine on a GameObject: SwitchState exits the current state and enters the new one
    /// (null leaves no state), and Update executes the current state every frame.
    /// </summary>
    public class StateMachineBase : MonoBehaviour, IStateMachine
    {
        protected readonly List<IState> _states = new List<IState>();
        protected IState _currentState;

        public void AddState(IState state)
        {
            _states.Add(state);
        }

        public void RemoveState(IState state)
        {
            _states.Remove(state);
        }

        public IEnumerator<IState> GetEnumerator()
        {
            return _states.GetEnumerator();
        }

        public int Count()
        {
            return _states.Count;
        }

        public IState GetState(int index)
        {
            return _states[index];
        }

        public IState GetCurrentState()
        {
            return _currentState;
        }

        public IState[] GetAllStates()
        {
            return _states.ToArray();
        }

        public void SwitchState(int index)
        {
            // The index must be within the list, or the indexer throws before any state exits.
            SwitchState(_states[index]);
        }

        public void SwitchState(IState state)
        {
            // Switching to the state that is already current still runs its Exit and then its
            // Enter.
            if (_currentState != null)
            {
                _currentState.Exit();
            }

            _currentState = state;
            if (_currentState != null)
            {
                _currentState.Enter();
            }
        }

        public void ExecuteCurrentState()
        {
            if (_currentState != null)
            {
                _currentState.Execute();
            }
        }

        protected virtual void Update()
        {
            ExecuteCurrentState();
        }
    }
}
