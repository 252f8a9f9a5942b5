using System.Collections;
using UnityEngine;

/// <summary>
/// Moves a ship: each physics step Navigation turns the throttle, brake and steering inputs into
/// currentSpeed and currentRotation, which are then applied to the Rigidbody (or the transform
/// when there is none). Subclasses set the inputs: the player from input events, the AI from its
/// agent, the network ships from the wire.
/// </summary>
public class Ship : MonoBehaviour
{
    [Header("Ship Movement")]
    public float Speed = 20f;
    public float Acceleration = 5f;
    public float RotationSpeed = 20f;

    /// <summary>
    /// Scales how fast the turn rate follows the steering; the AI lowers it while it slows down.
    /// </summary>
    [SerializeField]
    protected float torqueMultiplier = 1f;

    protected float steerInput;
    protected float throttleInput;
    protected float brakeInput;

    protected float currentSpeed;
    protected float currentRotation;
    protected float desiredRotation;
    /// <summary>
    /// 1 at full health; damage lowers it (see CharacterShip.OnTakenDamage), 0 leaves the ship dead in the water.
    /// </summary>
    protected float speedModifier = 1f;
    protected float speedIncrease;

    protected Transform _transform;
    protected Vector3 _rotation;
    protected Vector3 _up;

    private Coroutine speedIncreaseRoutine;

    public Rigidbody Rigidbody { get; protected set; }
    public float CurrentSpeed { get { return currentSpeed; } }
    public float ShipSize { get; private set; }

    protected virtual void Awake()
    {
        _transform = transform;
        _up = Vector3.up;
        Rigidbody = GetComponent<Rigidbody>();
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// Coroutines stop with the object, so a running speed boost is dropped here.
    /// </summary>
    protected virtual void OnDisable()
    {
        speedIncrease = 0f;
        speedIncreaseRoutine = null;
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void FixedUpdate()
    {
        Navigation();
        Move(Vector3.zero);
    }

    /// <summary>
    /// Sails as usual and drifts toward centre at force units per second (a whirlpool's pull).
    /// </summary>
    protected void FixedPullForceUpdate(float force, Vector3 centre, Vector3 position)
    {
        Navigation();
        Vector3 pull = centre - position;
        pull.y = 0f;
        Move(pull.sqrMagnitude > 0f ? pull.normalized * force : Vector3.zero);
    }

    /// <summary>
    /// Speed follows (Speed + speedIncrease) * speedModifier * (throttle - brake) at Acceleration per
    /// second (half of it when easing off without braking). The turn rate aims at RotationSpeed *
    /// steer, weakened to 40% when stopped and reversed when sailing backwards.
    /// </summary>
    protected virtual void Navigation()
    {
        float dt = Time.deltaTime;
        float desiredSpeed = (Speed + speedIncrease) * speedModifier * (throttleInput - brakeInput);
        if (Mathf.Abs(currentSpeed - desiredSpeed) > Mathf.Epsilon)
        {
            float acceleration = Acceleration;
            if (currentSpeed > desiredSpeed && Mathf.Abs(brakeInput) < Mathf.Epsilon)
                acceleration = Acceleration / 2f;
            currentSpeed = Mathf.MoveTowards(currentSpeed, desiredSpeed, dt * acceleration);
            OnSpeedChanged();
        }

        float sway = currentSpeed / (Speed * speedModifier);
        if (float.IsNaN(sway))
            sway = 0f;
        float swayMulti = Mathf.Clamp01(0.4f + Mathf.Abs(sway));
        desiredRotation = RotationSpeed * steerInput * swayMulti * (sway < 0f ? -1f : 1f);

        if (Mathf.Abs(desiredRotation - currentRotation) > Mathf.Epsilon)
            currentRotation = Mathf.MoveTowards(currentRotation, desiredRotation, dt * RotationSpeed * torqueMultiplier);
    }

    /// <summary>
    /// Advances along the bow by currentSpeed and yaws by currentRotation degrees per second. A
    /// Rigidbody is given the velocity (the physics step moves it; the chase camera and the ram
    /// hits read it); NetworkPlayerShip integrates by hand instead.
    /// </summary>
    private void Move(Vector3 drift)
    {
        float dt = Time.deltaTime;
        _rotation = _up * (currentRotation * dt);
        if (Rigidbody != null)
        {
            Rigidbody.velocity = Rigidbody.rotation * Vector3.forward * currentSpeed + drift;
            Rigidbody.rotation = Rigidbody.rotation * Quaternion.Euler(_rotation);
        }
        else
        {
            _transform.position += (_transform.rotation * Vector3.forward * currentSpeed + drift) * dt;
            _transform.rotation = _transform.rotation * Quaternion.Euler(_rotation);
        }
    }

    protected virtual void OnSpeedChanged()
    {
    }

    /// <summary>
    /// Adds amount to the top speed for seconds; a new boost replaces a running one.
    /// </summary>
    protected void IncreaseSpeed(float amount, float seconds)
    {
        if (speedIncreaseRoutine != null)
            StopCoroutine(speedIncreaseRoutine);
        speedIncreaseRoutine = StartCoroutine(SpeedIncrease(amount, seconds));
    }

    private IEnumerator SpeedIncrease(float amount, float seconds)
    {
        speedIncrease = amount;
        yield return new WaitForSeconds(seconds);
        speedIncrease = 0f;
        speedIncreaseRoutine = null;
    }

    /// <summary>
    /// Called by ShipInfo once the hull is measured.
    /// </summary>
    public void SetShipSize(float size)
    {
        ShipSize = size;
        EventManager.RegisterShipSize(transform, size);
    }
}
