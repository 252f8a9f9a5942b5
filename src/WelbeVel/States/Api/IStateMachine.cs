using System.Collections.Generic;

namespace WelbeVel.States.Api
{
    /// <summary>
    /// Interface for the StateMachine class.
    /// </summary>
    public interface IStateMachine
    {

        // Add a state to this machine.
        void AddState( IState state );


        // Remove a state from this machine.
        void RemoveState( IState state );


        /// <summary>
        /// Gets an IEnumerator of the stateMachine.
        /// </summary>
        IEnumerator <IState> GetEnumerator();


        /// <summary>
        /// Gets the number of states in this machine.
        /// </summary>
        /// 
        /// <returns>
        /// The count of states.
        /// </returns>
        int Count();


        /// <summary>
        /// Gets a state by index from this machine.
        /// </summary>
        /// <param name='index'>
        /// The index of the state to retrieve.
        /// </param>
        /// <returns>
        /// The IState.
        /// </returns>
        IState GetState ( int index );


        /// <summary>
        /// Gets the currently executing state.
        /// </summary>
        /// 
        /// <returns>
        /// The IState.
        /// </returns>
        IState GetCurrentState ();


        /// <summary>
        /// Gets an array containing all states added to this state machine.
        /// </summary>
        /// 
        /// <returns>
        /// All IState instances added to this state machine.
        /// </returns>
        IState[] GetAllStates ();


        /// <summary>
        /// Switches the currently executing state.
        /// Exits the last IState and enters the state at index.
        /// </summary>
        /// <param name='index'>
        /// The index of the state to enter.
        /// </param>
        void SwitchState ( int index );


        /// <summary>
        /// Switches the currently executing state.
        /// Exits the last IState and enters the given state.
        /// </summary>
        /// <param name='state'>
        /// The IState to enter.
        /// </param>
        void SwitchState ( IState state );


        /// <summary>
        /// Executes the current State.
        /// </summary>
        void ExecuteCurrentState ();
    }
}
