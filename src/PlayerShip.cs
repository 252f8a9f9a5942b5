using UnityEngine;

/// <summary>
/// The player-controlled ship. Subclasses subscribe the input handlers to EventManager's input
/// events (Player at once, NetworkPlayerShip only for the local ship); the handlers store the
/// input that Ship.Navigation turns into speed and turn rate.
/// </summary>
public class PlayerShip : CharacterShip
{
    public override bool IsPlayerController
    {
        get { return true; }
    }

    /// <summary>
    /// -1 is full port, 1 full starboard.
    /// </summary>
    protected virtual void OnSteeringInputChanged(float input)
    {
        steerInput = Mathf.Clamp(input, -1f, 1f);
    }

    protected virtual void OnThrottleInputChanged(float input)
    {
        throttleInput = Mathf.Clamp01(input);
    }

    protected virtual void OnBrakeInputChanged(float input)
    {
        brakeInput = Mathf.Clamp01(input);
    }
}
