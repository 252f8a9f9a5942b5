/*
 * Plain data holder for a timestamped ship snapshot of steering, sail, transform and speed values.
 */
using UnityEngine;

class RemoteShipState
{
    public long timestamp;
    public long fixedUpdateCounter;
    public float currentSteeringInput;
    public byte currentSailState;

    public Vector3 position;
    public Quaternion rotation;
    public float currentSpeed;
    public float desiredRotation;
    public float currentRotation;
}
