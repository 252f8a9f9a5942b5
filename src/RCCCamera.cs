using UnityEngine;
using WelbeVel;

/// <summary>
/// 	Chase camera which is attached to main camera of the CarController.
/// </summary>
public class RCCCamera : MonoBehaviour {

    // Properties.
    [Header("Camera Properties")]
    public float distance = 6.0f;
    public float height = 2.0f;
    public float heightOffset = .75f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;
    public bool useSmoothRotation = true;

    protected Transform _transform;

    //Target the camera is following.
    public Transform playerCar;
    public Transform cameraPoint;
    public Rigidbody playerRigid;
    protected Camera cam;

    //Will stroe the cameras local position.
    private Vector3 cachedLocalPosition = Vector3.zero;

    //Will store yaw value for camera to control it. 

    public float yaw = 0f;

    private float tiltAngle = 0f;

    private Transform wallClippedChild;

    private Vector3 forward = Vector3.forward;
    private Vector3 dirVector = Vector3.forward;

    private Rigidbody cameraRigidbody;

    private Quaternion currentRotation;

    private float deltaTime;

    private Vector3 lookatVector;
    private Vector3 eulerVector;

    private float FOV_MIN = 10;
    private const float FOV_MAX = 70;
    protected float zoomDistance;

    private float oldDistance;
    private float newDistance;

    private const float FOV_MULTIPLIER = 1000;

    public bool zoomingIn = false;

    private bool UITouch;

    private void Awake()
    {
        _transform = transform;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected virtual void Start()
    {

        // Only snaps when no rigidbody was assigned in the inspector; otherwise the first
        // LateUpdate moves the camera from wherever it is.
        if (!playerRigid)
            Init();

        // The account's zoom setting replaces the default lower clamp for pinch zoom.
        FOV_MIN = Singleton<Account>.Instance.CameraZoomDistance.Property;
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    private void Init()
    {
        // If there is no target, return.
        if (!playerCar)
        {
            return;
        }

        ForceSnap();
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected virtual void Update()
    {

        // If no target is set, return.
        if (!playerCar)
        {
            return;
        }

        // Setting tilt angle for linear interpolation.
        if (!playerRigid && playerRigid != playerCar.GetComponent<Rigidbody>())
        {
            playerRigid = playerCar.GetComponent<Rigidbody>();
        }

        // Sideways velocity, clamped to ±35 and smoothed, feeds the roll; the roll itself is
        // clamped to ±10 when applied.
        tiltAngle = Mathf.Lerp(tiltAngle, Mathf.Clamp(-playerCar.InverseTransformDirection(playerRigid.velocity).x, -35f, 35f), Time.unscaledDeltaTime * 2f);

        if (!cam)
            cam = GetComponent<Camera>();

        if (!cam)
            cam = GetComponentInChildren<Camera>();
    }

    public void ForceSnap()
    {

        if (!playerCar)
        {
            return;
        }

        // Only true when playerRigid is unset and the car has a rigidbody, so an assigned
        // rigidbody is never replaced.
        if (!playerRigid && playerRigid != playerCar.GetComponent<Rigidbody>())
        {
            playerRigid = playerCar.GetComponent<Rigidbody>();
        }


        Quaternion angle = Quaternion.Euler(0f, playerCar.eulerAngles.y, 0f);

        cachedLocalPosition = playerCar.position;

        // Places the camera `distance` units behind the car, using yaw only so pitch and roll do
        // not move it.
        cachedLocalPosition -= angle * Vector3.forward * distance;

        tiltAngle = Mathf.Lerp(tiltAngle, Mathf.Clamp(-playerCar.InverseTransformDirection(playerRigid.velocity).x, -35f, 35f), Time.unscaledDeltaTime * 2f);


        // Calculating cached vectors.
        float tempHeight = playerCar.localPosition.y + height;

        cachedLocalPosition = new Vector3(cachedLocalPosition.x, tempHeight, cachedLocalPosition.z);

        _transform.localPosition = cachedLocalPosition;

        _transform.LookAt(new Vector3(playerCar.localPosition.x, playerCar.localPosition.y + heightOffset, playerCar.localPosition.z));
        _transform.eulerAngles = new Vector3(_transform.eulerAngles.x, _transform.eulerAngles.y, Mathf.Clamp(tiltAngle, -10f, 10f));
    }

    /// <summary>
    /// LateUpdate this instance.
    /// </summary>
    private void LateUpdate()
    {
        DoLogic();
    }

    private void DoLogic()
    {

        // If no target is set, return.
        if (!playerCar || !playerRigid)
            return;

        // Pinch is ignored while a finger is on the steering wheel or other UI, so steering does
        // not zoom.
        UITouch = SteeringWheel.UITouch || InputManager.UITouch;

        // Unscaled time keeps the camera moving while the game is paused or slowed.
        deltaTime = Time.unscaledDeltaTime;

        if (!UITouch && Input.touchCount == 2)  //multitouch
        {
            // zoomingIn is never cleared in this class, so after the first pinch the camera stops
            // following yaw and roll until something else resets it.
            zoomingIn = true;
            OnMapPinch(Input.GetTouch(0), Input.GetTouch(1));

        }
        // Stores playerRigid current velocity magnitude.
        float _velocityMagnitude = playerCar.InverseTransformDirection(playerRigid.velocity).z * 3.0f;
        float _velocityMagnitude2 = playerRigid.velocity.magnitude * 3.0f;

        cachedLocalPosition = playerCar.position;

        // While zooming, the camera keeps its current heading instead of chasing yaw.
        float _wantedRotationAngle = zoomingIn ? _transform.eulerAngles.y : yaw;

        float tempHeight = cachedLocalPosition.y + height;

        // Current rotation angle.
        float currentRotationAngle = _transform.eulerAngles.y;

        float currentHeight = _transform.localPosition.y;

        float currentBoost = _transform.localRotation.x;


        // Calculating angles.
        if (useSmoothRotation)
            rotationDamping = Mathf.Lerp(0f, 3f, _velocityMagnitude2 / 40);

        // Rotate the rotation angle about the y axis 
        if (!zoomingIn)
            currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, _wantedRotationAngle, rotationDamping * deltaTime);

        // Damping the height.
        currentHeight = Mathf.Lerp(currentHeight, tempHeight + zoomDistance + Mathf.Lerp(-1, 0, _velocityMagnitude2 / 20), heightDamping * deltaTime);
        currentBoost = Mathf.Lerp(currentBoost, cachedLocalPosition.x + zoomDistance + Mathf.Lerp(-1, 0, _velocityMagnitude2 / 20), heightDamping * deltaTime);

        // Angle Vector3 of the current euler angles.
        if (!zoomingIn)
            currentRotation = Quaternion.Euler(0f, currentRotationAngle, 0f);

        // Place the cam at target's position.
        newDistance = Mathf.Lerp(oldDistance, distance + zoomDistance, 1);


        dirVector.z = forward.z * newDistance;

        cachedLocalPosition -= currentRotation * dirVector;

        oldDistance = newDistance;
        // Set the height of the camera.
        cachedLocalPosition.y = currentHeight;


        _transform.localPosition = cachedLocalPosition;

        lookatVector.x = playerCar.localPosition.x;
        lookatVector.y = playerCar.localPosition.y + heightOffset;
        lookatVector.z = playerCar.localPosition.z;

        _transform.LookAt(lookatVector);

        //Always look the target's position	




        // Calculating angles.
        if (!zoomingIn)
        {
            eulerVector.x = _transform.eulerAngles.x;
            eulerVector.y = _transform.eulerAngles.y;
            eulerVector.z = Mathf.Clamp(tiltAngle, -10f, 10f);

            _transform.eulerAngles = eulerVector;
        }
    }

    public Camera GetCam()
    {

        return cam;


    }

    private void OnMapPinch(Touch touchOne, Touch touchTwo)
    {
        // Skips pinching while paused, so zoom does not change behind a pause screen.
        if (Time.timeScale == 0)
            return;

        //get touches
        Vector2 t1 = cam.ScreenToViewportPoint(touchOne.position);
        Vector2 t2 = cam.ScreenToViewportPoint(touchTwo.position);

        //get deltas
        Vector2 t1Delta = cam.ScreenToViewportPoint(touchOne.deltaPosition);
        Vector2 t2Delta = cam.ScreenToViewportPoint(touchTwo.deltaPosition);


        //get previous positions
        Vector2 t1PrevPos = t1 - t1Delta;
        Vector2 t2PrevPos = t2 - t2Delta;

        //get previous frame length
        float prevLength = (t1PrevPos - t2PrevPos).magnitude;
        //get current frame length
        float currentLength = (t1 - t2).magnitude;

        //get the diff between the previous pinch and the current pinch
        float diffFromPreviousFrame = prevLength - currentLength;

        // Deltas are in viewport units (0 to 1), hence the ×1000 factor. Pinching in (the fingers
        // moving apart) lowers zoomDistance, clamped to FOV_MIN..FOV_MAX.
        zoomDistance = Mathf.Clamp(zoomDistance + (diffFromPreviousFrame * FOV_MULTIPLIER), FOV_MIN, FOV_MAX);
    }
}
