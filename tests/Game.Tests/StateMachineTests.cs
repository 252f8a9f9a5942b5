/*
 * Checks that the generic state machine calls the owner's private Begin_, Update_ and End_ methods
 * named after each enum value, and ignores a repeated state.
 */
using System.Collections.Generic;
using Xunit;

public class StateMachineTests
{
    private enum Phase { Logo, Loading }

    private class Owner
    {
        public readonly List<string> Calls = new List<string>();
        private void Begin_Logo() { Calls.Add("Begin_Logo"); }
        private void Update_Logo() { Calls.Add("Update_Logo"); }
        private void End_Logo() { Calls.Add("End_Logo"); }
        /// <summary>
        /// With no Update_Loading, the final Update adds nothing to Calls.
        /// </summary>
        private void Begin_Loading() { Calls.Add("Begin_Loading"); }
    }

    [Fact]
    public void StateChangeRunsEndOfOldThenBeginOfNewAndSkipsRepeats()
    {
        var owner = new Owner();
        var machine = new StateMachine<Phase>(owner);

        machine.SetState(Phase.Logo);
        machine.Update();
        // Logo is already current, so no End_Logo or Begin_Logo is recorded.
        machine.SetState(Phase.Logo);
        machine.SetState(Phase.Loading);
        machine.Update();

        Assert.Equal(new[] { "Begin_Logo", "Update_Logo", "End_Logo", "Begin_Loading" }, owner.Calls);
        // oldState holds the state left by the last change.
        Assert.Equal(Phase.Logo, machine.oldState);
    }
}
