/*
 * Drives the ship from a NavMeshAgent by turning its path into steering and throttle inputs each
 * frame for the Ship base physics. The agent's transform is pinned to the ship's origin every
 * Update, so the agent only plans the route while movement comes from the computed inputs. The
 * default torque multiplier is recorded in Awake and swapped for a lower one whenever throttle is
 * below full.
 */
using UnityEngine;
using System;
using WelbeVel;
using WelbeVel.Utility;

public class EnemyShip : CharacterShip
{
    [Header("Input debug")]
    public bool showDebug;

    public UnityEngine.AI.NavMeshAgent Navigator;

    private Vector3 up;
    private Vector3 forward;

    public bool ReverseThrottle = false;
    public bool ReverseSteering = false;

    private Vector3 translateVector;
    private Vector3 rotateVector;
    private Vector3 targetPosition;
    private Vector3 targetRotation;

    private Vector3 currentVelocity;

    private const float SMOOTH_SHIP_SPEED = 30f;
    private const float SMOOTH_ROTATION_SPEED = 5f;

    private float torqueMultiplierDefault;

    public bool debug = false;

    float tempTorqueMultiplier = 0.2f;
    [Header("Sharp Turn Brake")]
    public bool CanBrakeSharpTurns = true;
    public float SharpTurnBrake = 15;
    float aiSteerMultiplier = 1.5f;

    protected override void OnEnable()
    {
        base.OnEnable();
        up = Vector3.up;
        forward = Vector3.forward;

        translateVector = forward;
        rotateVector = up;
    }

    protected override void Awake()
    {
        // Captured before base.Awake so CalculateInputs can restore this value later.
        torqueMultiplierDefault = torqueMultiplier;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // Agent speed is matched to the ship's Speed once at start.
        Navigator.speed = Speed;
        targetPosition = _transform.position;
        targetRotation = _transform.eulerAngles;
    }

    protected override void Update()
    {
        base.Update();

        // i have to do this in case i wanna use joystick there
        CalculateInputs();

        // adjust navagent position
        Navigator.transform.localPosition = Vector3.zero;
        // Resetting the agent's local transform each frame keeps it on the ship instead of letting
        // it drift away on its own.
        Navigator.transform.localEulerAngles = Vector3.zero;
    }

    protected virtual void CalculateInputs()
    {
        Vector3 targetDir = Navigator.desiredVelocity;

        if (showDebug)
        {
            // Fancy Ray shit
            Vector3 heightAdjustPos = new Vector3(_transform.position.x, _transform.position.y + 2, _transform.position.z);
            Debug.DrawRay(heightAdjustPos, Vector3.Normalize(targetDir) * 2);
        }

        Vector3 normalDesiredDir = Vector3.Normalize(targetDir);

        Vector3 targetPoint = new Vector3(0, 0, 0);
        bool pointSet = false;
        // pop waypoint if reached (I forgot to do this and wasted 4 days)
        for (int i = 1; i < Navigator.path.corners.Length - 1; ++i)
        {
            // Skips the first corner and the destination, and picks the first intermediate corner
            // more than about 3.16 units away (squared distance 10); if there is none, the
            // destination is used.
            if (Vector3.SqrMagnitude(Navigator.path.corners[i] - _transform.position) > 10)
            {
                targetPoint = Navigator.path.corners[i];
                pointSet = true;
                break;
            }
        }

        if (!pointSet)
        {
            targetPoint = Navigator.destination;
        }

        targetPoint = (targetPoint - _transform.position).normalized;

        float dotF = Vector3.Dot(targetPoint, _transform.forward);
        float dotR = Vector3.Dot(targetPoint, _transform.right);
        // When the target is behind the ship, steering goes to full lock toward the side given by
        // dotR.
        if (dotF < 0)
        {
            steerInput = 1 * Mathf.Sign(dotR);
        }
        else
        {
            // Otherwise steering follows how far the agent's desired velocity points to the ship's
            // right.
            steerInput = Vector3.Dot(normalDesiredDir, _transform.right);
        }

        steerInput *= ReverseSteering ? -1 : 1;
        // The multiplier amplifies steering; for example 0.4 becomes 0.6.
        steerInput *= aiSteerMultiplier;

        if (targetDir.sqrMagnitude == 0)
        {
            // With no desired velocity the ship keeps half throttle.
            throttleInput = 0.5f;
        }
        else
        {
            // Throttle follows how directly the target lies ahead, for example dotF 1 gives 1, 0
            // gives 0.5 and -1 clamps to 0.35; any throttle below 1 drops the torque multiplier to
            // 0.2, and full throttle restores the default.
            throttleInput = Mathf.Clamp(dotF + 0.5f, 0.35f, 1);
        }

        // steering control factor ... fiddle with it (only in ai)
        torqueMultiplier = throttleInput < 1f ? tempTorqueMultiplier : torqueMultiplierDefault;
    }
}
