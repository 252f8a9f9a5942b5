/*
 * Moves the object along Direction while Direction decays toward zero, and adds a constant
 * downward Gravity set in Start.
 */
using UnityEngine;

public class MoveInDirection : MonoBehaviour, IDirectionMover
{

    public Vector3 Direction { get; set; }
    public Vector3 Gravity { get; set; }
    public float Speed { get; set; }

    void Start()
    {
        Gravity = new Vector3(0, -50f, 0);
    }

    void FixedUpdate()
    {
        // Each step scales Direction by (1 - 0.98·dt). With a 0.02 fixed step, that keeps about
        // 98% per step.
        Direction -= Direction * 0.98f * Time.deltaTime;
        transform.position += (Direction + Gravity) * Time.deltaTime;
    }

}
