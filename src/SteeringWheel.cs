/*
 * Turns pointer drags on a UI graphic into a steering value. Start waits _secondsForUIToAdjust,
 * then measures the graphic's screen centre and dead zone; until then, every pointer handler only
 * logs a warning. OnDrag turns the wheel by the change in pointer angle. When the wheel is not
 * held, Update spins it back toward zero. Update then rotates the graphic and calls SetSteerInput,
 * which shapes the angle, plays clicks and reports the result through OnSteeringChanged.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.Audio;


/// <summary>
/// Create a Steering Wheel using Unity UI
/// 1) Right-Click in the Hierarchy and select UI -> Image
/// 2) Select chosen image for Wheel
/// 3) Add this script to the Wheel UI object in the hierarchy
/// 4) Hit Play and drag the UI object to rotate it !
/// </summary>
public class SteeringWheel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
#pragma warning disable 649
    [SerializeField] private float _maximumSteeringAngle = 200f;
    [SerializeField] private float _wheelReleasedSpeed = 800f;
    [Range(0.0f, 1.0f)]
    [SerializeField] private float _percentageOfWidthForDeadZone = 0.2f;
    [SerializeField] private float _secondsForUIToAdjust = 1f;

    [SerializeField] private Graphic _uiElement;
    [SerializeField] private AnimationCurve _inputModifier;
    /// <summary>
    /// Static, so it is shared by every wheel instance; it is true from pointer down until pointer
    /// up.
    /// </summary>
    [SerializeField] static bool _uiTouch;
    [SerializeField] AudioClip _clip;
#pragma warning restore 649

    private RectTransform _rectT;
    private Vector2 _centerPoint;
    private float _clickCounter = 0f;
    private float _lastAngle = 0f;
    private bool _released;

    private float _deadZone;
    private bool _isInitialized;
    private float _wheelAngle;
    private float _wheelPrevAngle;
    bool _wheelBeingHeld;

    static public bool UITouch
    {
        get { return _uiTouch; }
    }
    /// <summary>
    /// Static, so every listener hears every wheel. It receives the shaped input each Update and 0
    /// on disable.
    /// </summary>
    public static GenericDelegate<float> OnSteeringChanged = null;
    public delegate void GenericDelegate<T>(T item);


    public float GetClampedValue()
    {
        // OnDrag clamps the angle to ±_maximumSteeringAngle and Update only moves it toward zero,
        // so this stays between -1 and 1.
        return _wheelAngle / _maximumSteeringAngle;
    }

    public float GetAngle()
    {
        return _wheelAngle;
    }

    private IEnumerator Start()
    {
        // UpdateRect runs only here, so the centre and dead zone are measured once, after this
        // delay.
        yield return new WaitForSeconds(_secondsForUIToAdjust);

        if (_uiElement == null)
        {
            Debug.LogError("SteeringWheel: Missing reference to ui element !");
            yield break;
        }

        _rectT = _uiElement.rectTransform;
        UpdateRect();
        _isInitialized = true;
    }
    private void OnDisable()
    {
        // Disabling recentres the wheel at once, reports zero steering and raises the release
        // event; _released keeps Update from raising it again.
        _released = true;
        EventManager.SteeringWheelReleased();
        if(OnSteeringChanged != null)
            OnSteeringChanged(0f);

        _wheelAngle = 0f;
        if (_rectT != null)
            _rectT.localEulerAngles = Vector3.back * _wheelAngle;
    }

    
    private void Update()
    {
        if (!_isInitialized)
            return;

        // Example with the default 800 at 60 fps: each frame moves about 13.3 degrees toward zero.
        // A step larger than the remaining angle snaps the wheel to 0 instead of overshooting.
        if (!_wheelBeingHeld && !Mathf.Approximately(0, _wheelAngle))
        {
            float deltaAngle = _wheelReleasedSpeed * Time.deltaTime;
            if (Mathf.Abs(deltaAngle) > Mathf.Abs(_wheelAngle))
            {
                _wheelAngle = 0;
            }
            else if (_wheelAngle > 0)
            {
                _wheelAngle -= deltaAngle;
            }
            else
            {
                _wheelAngle += deltaAngle;
            }
        }
        _rectT.localEulerAngles = Vector3.back * _wheelAngle;

        SetSteerInput();

        if (!_wheelBeingHeld && !_released && Mathf.Approximately(_wheelAngle, 0))
        {
            _released = true;
            EventManager.SteeringWheelReleased();
        }
    }

    public void SetSteerInput()
    {
        // Example with max 200: an angle of -100 gives basicAngle -0.5 and sign -1. The curve is
        // read at 0.5 and the result negated, so the curve only needs to cover 0 to 1 and left
        // turns mirror right ones.
        var basicAngle = Mathf.Clamp(_wheelAngle / _maximumSteeringAngle, -1.0f, 1.0f);
        var sign = Mathf.Sign(basicAngle);
        var input = _inputModifier.Evaluate(basicAngle * sign) * sign;

        var absAngle = Mathf.Abs(input);
        // Sums how far the shaped input has moved. Each 0.2 of travel plays one click and the
        // remainder is kept, with at most one click per frame.
        _clickCounter += Mathf.Abs(absAngle - _lastAngle);
        _lastAngle = absAngle;

        if (_clickCounter > 0.2f)
        {
            WelbeVel.Singleton<WelbeVel.Audio.AudioManager>.Instance.PlayOneShot(_clip, 0.4f, SoundType.FX, 0.75f);
            _clickCounter -= 0.2f;
        }
     

        if (OnSteeringChanged != null)
        {
            OnSteeringChanged(input);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_isInitialized)
        {
            Vector2 inputPosition = eventData.position;
            _wheelBeingHeld = true;
            _uiTouch = true;
            // Vector2.Angle is unsigned, 0 to 180 degrees from straight up, so OnDrag uses the
            // pointer's side of the centre to choose the sign.
            _wheelPrevAngle = Vector2.Angle(Vector2.up, inputPosition - _centerPoint);
            _released = false;
            return;
        }

        LogNotInitializedWarning();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_isInitialized)
        {
            OnDrag(eventData);
            _uiTouch = false;
            _wheelBeingHeld = false;
            return;
        }

        LogNotInitializedWarning();
    }


    private void UpdateRect()
    {
        var corners = new Vector3[4];
        _rectT.GetWorldCorners(corners);
        for (int i = 0; i < 4; i++) corners[i] = RectTransformUtility.WorldToScreenPoint(null, corners[i]);

        Vector2 bottomLeft = corners[0];
        Vector2 topRight = corners[2];
        float width = topRight.x - bottomLeft.x;
        float height = topRight.y - bottomLeft.y;
        Rect r = new Rect(bottomLeft.x, topRight.y, width, height);
        _centerPoint = new Vector2(r.x + r.width * 0.5f, r.y - r.height * 0.5f); // Swapped from + to - because width and height are positive values
        // Example: a 300-pixel-wide wheel with the default 0.2 gets a dead-zone radius of 60
        // pixels around the centre.
        _deadZone = width * _percentageOfWidthForDeadZone;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_isInitialized)
        {
            Vector2 currentPoint = eventData.position;
            float currentAngle = Vector2.Angle(Vector2.up, currentPoint - _centerPoint);


            // Inside the dead zone the angle is left alone, but _wheelPrevAngle is still updated
            // below, so leaving the zone causes no jump.
            if (Vector2.Distance(currentPoint, _centerPoint) > _deadZone)
            {
                // Example: a pointer moving from 30 to 50 degrees on the right adds 20, and the
                // same move on the left subtracts 20.
                if (currentPoint.x > _centerPoint.x)
                {
                    _wheelAngle += (currentAngle - _wheelPrevAngle);
                }
                else
                {
                    _wheelAngle -= (currentAngle - _wheelPrevAngle);
                }
            }

            _wheelAngle = Mathf.Clamp(_wheelAngle, -_maximumSteeringAngle, _maximumSteeringAngle);
            _wheelPrevAngle = currentAngle;
            _released = false;
            return;
        }

        LogNotInitializedWarning();
    }

    private void LogNotInitializedWarning()
    {
        Debug.LogWarning("SteeringWheel: Not Initialized !");
    }
}
