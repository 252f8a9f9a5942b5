namespace WelbeVel.States.Api
{
    /// <summary>
    /// Interface for a state of the StateMachine.
    /// </summary>
    public interface IState
    {
        // Called when the state is entered.
        void Enter();

        // Called when the state is executed.
        void Execute();

        // Called when the state is exited.
        void Exit();
    }
}
