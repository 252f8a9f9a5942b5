/*
 * Drives a camera built on RCCCamera from accelerometer or touch input that arrives through
 * EventManager events. The input handlers store rounded values in curX, curY and baseY. Update
 * turns curX into yaw steps through YawCurve, adds the player car's own turn, and reports the
 * resulting heading. It then turns curY into a height-offset change that depends on the control
 * type. RegisterPlayer must run before the car-following code and OnSetCameraYaw can use
 * playerCar. Using a special weapon starts a zoom-out that raises zoomDistance until it reaches
 * zoomOutFirable.
 */
using UnityEngine;

public class GameCamera : RCCCamera
{
    private const float FOV_MULTIPLIER = 400f;
    private const float FOV_MAX_OLD = 200;
    private const float FOV_MIN_OLD = 0;

    /// <summary>
    /// Half-width of the band heightOffset may move in: it stays within baseHeighOffset ± 20.
    /// </summary>
    private float offsetRange = 20;
    private ControlType rotateControlInput = ControlType.Touch;
    [Header("Custom Tilt Properties")]
    public AnimationCurve YawCurve;
    [System.Serializable]
    public class CameraSetting
    {
        public float MinDistance;
        public float MaxDistance;

        public float MinHeight;
        public float MaxHeight;

        public float MinHeightOffset;
        public float MaxHeightOffset;
    }
    
    private float baseY;
    private float curX;
    public float curY;
    private float baseHeighOffset;
    public float zoomLerpMultiplier = 60;
    [Header("Minimap")]
    public Transform MinimapCamera;
    private float lastPlayerY;
    private Camera newCam;
    private GameObject camParent;

    private float zoomdist;
    private float scaledDeltaTime;

    public Transform Target;
    public Vector3 Offset;
    public Vector3 CameraLimits;
    private float curPosX;
    private float curPosZ;
    private Vector3 targetPos;
    private Vector3 dragFactor;
    private float dirX;
    private float dirZ;
    public MissionMap.CameraTarget CameraTarget;
    public Vector3 MapLimits;
    [Space]
    public Transform mainCamera;

    public float CameraSpeed = 60;
    public float DecaySpeed = 60;
    public float DRAG_MAX = 3;
    public float DRAGMULTIPLIER = 10;
    public float DragDecaySpeed = 1;

    protected void OnEnable()
    {
        EventManager.OnYAccelerationSet += EventManager_OnYAccelerationSet;
        EventManager.OnXAccelerationChanged += EventManager_OnXAccelerationChanged;
        EventManager.OnYAccelerationChanged += EventManager_OnYAccelerationChanged;
        EventManager.OnSetZoom += EventManager_OnSetZoom;
        EventManager.OnSetCameraYaw += EventManager_OnSetCameraYaw;

        EventManager.OnRotateControlSetupChanged += SetControlType;
        EventManager.OnRegisterPlayer += RegisterPlayer;
        EventManager.OnUseSpecialWeapon += OnUseSpecialWeapon;

        // Neutral tilt that Tilt mode measures curY against, until OnYAccelerationSet calibrates
        // it.
        baseY = -.5f;
        // The height offset at enable becomes the centre of the clamp in Update.
        baseHeighOffset = heightOffset;
    }

    private void OnUseSpecialWeapon(ProjectileType item)
    {
        firableZoom = true;
    }

    protected void OnDisable()
    {
        EventManager.OnYAccelerationSet -= EventManager_OnYAccelerationSet;
        EventManager.OnXAccelerationChanged -= EventManager_OnXAccelerationChanged;
        EventManager.OnYAccelerationChanged -= EventManager_OnYAccelerationChanged;
        EventManager.OnSetZoom -= EventManager_OnSetZoom;
        EventManager.OnSetCameraYaw -= EventManager_OnSetCameraYaw;

        EventManager.OnRotateControlSetupChanged -= SetControlType;
        EventManager.OnRegisterPlayer -= RegisterPlayer;
        EventManager.OnUseSpecialWeapon -= OnUseSpecialWeapon;
    }

    protected override void Start()
    {
        base.Start();
        EventManager.GetCameraControl(SetControlType);
        newCam = GetCam();
        
    }

    protected override void Update()
    {
        base.Update();

        if (!zoomingIn)
        {
            // The curve is evaluated on the magnitude and the sign is put back afterwards, so left
            // and right respond the same way. For example, curX = -0.3 evaluates the curve at 0.3
            // and then negates the result. Mathf.Sign(0) is 1, so zero input evaluates the curve
            // at 0.
            float inputSign = Mathf.Sign(curX);
            float value = YawCurve.Evaluate(curX * inputSign);
            float rotationAngle = 5f;
            // Added once per frame with no deltaTime factor, so the turn speed depends on frame
            // rate.
            float playerYaw = value * inputSign * rotationAngle;

            yaw += playerYaw;

            if (playerCar != null)
            {
                // Adds the car's change in heading since the last frame, so the camera turns with
                // the car while keeping the player's extra yaw.
                if (lastPlayerY != playerCar.eulerAngles.y)
                {
                    yaw += playerCar.eulerAngles.y - lastPlayerY;
                    lastPlayerY = playerCar.eulerAngles.y;
                }
            }
            // Reports the transform's actual heading rather than the yaw field; GameRadar uses
            // this value as its rotation.
            EventManager.CameraYawChanged(_transform.eulerAngles.y);
        }

        float delta = 0;
        float speedMultiplier = 0;
        float input = 0;
        float lerpedInput = 0;
        float sign = 0;
        float lookAtValue = 0;
        float tiltCorrection = 0;
        switch (rotateControlInput)
        {
            case ControlType.Tilt:
                speedMultiplier = .4f;
                // Because delta / 0.4 - 1 equals (curY - baseY) / 0.4, the input is the deviation
                // from calibration, clamped to ±0.4. For example, with baseY -0.5 and curY -0.3:
                // delta = 0.6, 0.6 / 0.4 - 1 = 0.5, clamped to 0.4.
                delta = curY - baseY + speedMultiplier;
                input = speedMultiplier;
                lerpedInput = Mathf.Clamp(delta / speedMultiplier - 1, -input, input);
                sign = Mathf.Sign(lerpedInput);
                lookAtValue = YawCurve.Evaluate(lerpedInput * sign);
                tiltCorrection = 3f;
                break;
            case ControlType.Touch:
                // While zooming, Touch mode leaves lookAtValue and sign at 0, so heightOffset does
                // not change that frame.
                if (!zoomingIn)
                {
                    lerpedInput = curY;
                    sign = Mathf.Sign(lerpedInput);
                    lookAtValue = -YawCurve.Evaluate(lerpedInput * sign);
                    tiltCorrection = 3f;
                }
                break;
        }

        // Steps heightOffset by -lookAtValue·sign·3 each frame and keeps it within ±offsetRange of
        // the value captured at enable.
        heightOffset = Mathf.Clamp(heightOffset + -lookAtValue * sign * tiltCorrection, baseHeighOffset - offsetRange, baseHeighOffset + offsetRange);

        if (MinimapCamera != null && playerCar != null)
            MinimapCamera.position = new Vector3(playerCar.position.x, MinimapCamera.position.y, playerCar.position.z);

        // Cleared here after use, so it suppresses yaw and touch input only on a frame where it
        // has been set true again.
        zoomingIn = false;
        if (firableZoom)
        {
            // Grows by zoomOutFirableSpeed per second. For example, at 30/s it goes from 10 to 70
            // in 2 s, then stops growing. It is not restored afterwards.
            zoomDistance += UnityEngine.Time.deltaTime * zoomOutFirableSpeed;
            if(zoomDistance >= zoomOutFirable) {
                firableZoom = false;
            }
        }
    }

    private void SetControlType(int control)
    {
        rotateControlInput = (ControlType)control;
    }

    private void EventManager_OnYAccelerationSet(float input)
    {
        // Rounded to one decimal, so 0.47 becomes 0.5.
        baseY = Mathf.Round(input * 10) / 10;
    }

    private void EventManager_OnXAccelerationChanged(float input)
    {
        // Rounded to two decimals to damp sensor jitter.
        curX = Mathf.Round(input * 100) / 100;
    }

    private void EventManager_OnYAccelerationChanged(float input)
    {
        curY = Mathf.Round(input * 100) / 100;
    }

    private void RegisterPlayer(Transform playerTransform)
    {
        playerCar = playerTransform;
        playerRigid = playerTransform.GetComponent<Rigidbody>();
        // Both yaw and lastPlayerY start from the car's heading, so the first Update adds no jump.
        yaw = playerCar.localEulerAngles.y;
        lastPlayerY = yaw;
    }

    private void EventManager_OnSetCameraYaw(float _yaw)
    {
        // The yaw is set relative to the car and needs RegisterPlayer to have run first.
        yaw = playerCar.localEulerAngles.y + _yaw;
    }

    private void EventManager_OnSetZoom(float zoom)
    {
        zoomDistance = zoom;
    }

    [Header("SpecialFirable (mortar)")]
    public bool firableZoom = false;
    public float zoomOutFirable = 70.0f;
    public float zoomOutFirableSpeed = 30.0f;
}
