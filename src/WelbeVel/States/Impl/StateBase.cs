using WelbeVel.States.Api;

namespace WelbeVel.States.Impl
{
    /// <summary>
    /// A state that does nothing until a subclass overrides what it needs.
    /// </summary>
    public abstract class StateBase : IState
    {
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
}
