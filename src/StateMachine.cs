/*
 * Runs an enum-driven state machine that uses reflection to find an owner's Begin_, Update_ and
 * End_ methods by name and stores them as delegates indexed by enum value. SetState runs End_ for
 * the state being left, then Begin_ for the new one. The owner calls Update each frame to run the
 * current state's Update_.
 */
using System;
using UnityEngine;

public class StateMachine<T> where T : struct, IConvertible
{
    public T oldState { get; private set; }
    public T currentState { get; private set; }
    public T newState { get; private set; }

    private Action[] StartState;
    private Action[] UpdateState;
    private Action[] EndState;

    private object stateClass;
    private bool isInitialized;

    /// <summary>
    /// The enum's values must be 0 to n-1, because delegates are stored by position in
    /// Enum.GetNames and looked up by each value's integer.
    /// </summary>
    public StateMachine(object className)
    {
        if (typeof(T).IsEnum == false)
        {
            throw new ArgumentException("T must be an enumerated type");
        }

        stateClass = className;
        CreateDelegate();
    }

    ~StateMachine()
    {
        for (int i = 0; i < StartState.Length; i++)
        {
            StartState[i] = null;
            UpdateState[i] = null;
            EndState[i] = null;
        }
    }

    public void SetState(T state, bool forceUpdate = false)
    {
        if (typeof(T).IsEnum == false)
        {
            throw new ArgumentException("T must be an enumerated type");
        }

        Int32 state_index = Convert.ToInt32(state);

        // Before the first call, both fields hold the enum's 0 value, yet setting that state still
        // runs because isInitialized is false. After that, a target that is current or pending is
        // ignored.
        if (Convert.ToInt32(currentState) == state_index || Convert.ToInt32(newState) == state_index)
        {
            if (isInitialized == true)
                return;
        }

        Int32 currentStateIndex = Convert.ToInt32(currentState);

        // newState is set before End_ runs, so a SetState call to the same target made from inside
        // End_ is ignored.
        newState = state;

        // No End_ runs on the first transition, because no state has begun yet.
        if (EndState[currentStateIndex] != null && isInitialized == true)
        {
            EndState[currentStateIndex]();
        }

        isInitialized = true;

        oldState = currentState;
        currentState = state;

        if (StartState[state_index] != null)
        {
            StartState[state_index]();
        }

        if (forceUpdate == true)
        {
            if (UpdateState[state_index] != null)
            {
                UpdateState[state_index]();
            }
        }
    }

    private void CreateDelegate()
    {
        Array values = Enum.GetNames(typeof(T));
        Array.Resize(ref StartState, values.Length);
        Array.Resize(ref UpdateState, values.Length);
        Array.Resize(ref EndState, values.Length);
        for (int i = 0; i < values.Length; i++)
        {
            StartState[i] = ConfigureDelegate("Begin_" + values.GetValue(i).ToString());
            UpdateState[i] = ConfigureDelegate("Update_" + values.GetValue(i).ToString());
            EndState[i] = ConfigureDelegate("End_" + values.GetValue(i).ToString());
        }
    }

    private Action ConfigureDelegate(string functionName)
    {
        System.Reflection.MethodInfo method = stateClass.GetType().GetMethod(functionName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod);
        if (method != null)
        {
            // A matching method must take no parameters and return void to bind as an Action.
            return (Action)Delegate.CreateDelegate(typeof(Action), stateClass, functionName);
        }
        return null;
    }

    public void Update()
    {
        int stateIndex = Convert.ToInt32(currentState);

        if (UpdateState[stateIndex] != null)
        {
            UpdateState[stateIndex]();
        }
    }
}
