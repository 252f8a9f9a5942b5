/*
 * Drives the firing-cone visuals for four slot directions. SetCone shows one cone, and all four
 * share one material copy made in Awake. Enter and exit events from each cone's trigger are
 * forwarded to this component's own events. Each frame Update writes a pulse offset and a colour
 * blended from Color1 to Color2 by a cosine pulse scaled by _pulseAlpha, which SetPulse tweens,
 * then faded by _currentAlpha, which SetFadeValue derives from an angle. Fill amount and fill
 * colour alpha are set or tweened through the shader's _Fill and _FillColor.
 */
using UnityEngine;
using DG.Tweening;

public class FiringConeFx : MonoBehaviour
{
    public Material ConeMaterial;
    public float Min;
    public float Max;
    public float Speed = 1;

    public float PulseSpeed = 1;

    [Space]
    public Color Color1 = Color.white;
    public Color Color2 = Color.white;
    [Space]
    public Color FillColor = Color.red;

    [Space]
    public Transform FrontCone;
    public Transform BackCone;
    public Transform LeftCone;
    public Transform RightCone;

    [Header("TriggerEvents")]
    public TriggerEvents FrontTrigger;
    public TriggerEvents BackTrigger;
    public TriggerEvents LeftTrigger;
    public TriggerEvents RightTrigger;

    public float Fill;

    [Header("Events")]
    public TriggerEvents.TriggeredObjectEvent OnObjectEnteredTriggerEvent;
    public TriggerEvents.TriggeredObjectEvent OnObjectExitedTriggerEvent;

    protected float _currentAlpha = 1;
    protected float _pulseAlpha = 0;

	protected SlotType _curFireDirection;
	protected bool _pulse;
	protected DG.Tweening.Tweener _pulseTweener;

    protected DG.Tweening.Tween _fillTween;

    public virtual void SetCone(SlotType slot)
    {
        _curFireDirection = slot;
        FrontCone.gameObject.SetActive(slot == SlotType.Front);
        BackCone.gameObject.SetActive(slot == SlotType.Back);
        LeftCone.gameObject.SetActive(slot == SlotType.Left);
        RightCone.gameObject.SetActive(slot == SlotType.Right);
    }

    public virtual void Awake()
    {
        FrontCone.gameObject.SetActive(false);
        BackCone.gameObject.SetActive(false);
        LeftCone.gameObject.SetActive(false);
        RightCone.gameObject.SetActive(false);

        FrontTrigger.OnObjectEnteredTriggerEvent.AddListener(OnObjectEntered);
        BackTrigger.OnObjectEnteredTriggerEvent.AddListener(OnObjectEntered);
        LeftTrigger.OnObjectEnteredTriggerEvent.AddListener(OnObjectEntered);
        RightTrigger.OnObjectEnteredTriggerEvent.AddListener(OnObjectEntered);

        FrontTrigger.OnObjectExitedTriggerEvent.AddListener(OnObjectExit);
        BackTrigger.OnObjectExitedTriggerEvent.AddListener(OnObjectExit);
        LeftTrigger.OnObjectExitedTriggerEvent.AddListener(OnObjectExit);
        RightTrigger.OnObjectExitedTriggerEvent.AddListener(OnObjectExit);

		// Copies the material so edits stay per instance, then hands that one copy to all four
		// cones.
		ConeMaterial = new Material(ConeMaterial);
		FrontCone.GetComponent<Renderer>().sharedMaterial = ConeMaterial;
		BackCone.GetComponent<Renderer>().sharedMaterial = ConeMaterial;
		LeftCone.GetComponent<Renderer>().sharedMaterial = ConeMaterial;
		RightCone.GetComponent<Renderer>().sharedMaterial = ConeMaterial;

        // The fill colour starts transparent until SetFillActive fades it in.
        FillColor.a = 0;
        ConeMaterial.SetColor("_FillColor", FillColor);
    }

    protected void OnDestroy()
    {
        // Removes exactly the listeners added in Awake.
        FrontTrigger.OnObjectEnteredTriggerEvent.RemoveListener(OnObjectEntered);
        BackTrigger.OnObjectEnteredTriggerEvent.RemoveListener(OnObjectEntered);
        LeftTrigger.OnObjectEnteredTriggerEvent.RemoveListener(OnObjectEntered);
        RightTrigger.OnObjectEnteredTriggerEvent.RemoveListener(OnObjectEntered);

        FrontTrigger.OnObjectExitedTriggerEvent.RemoveListener(OnObjectExit);
        BackTrigger.OnObjectExitedTriggerEvent.RemoveListener(OnObjectExit);
        LeftTrigger.OnObjectExitedTriggerEvent.RemoveListener(OnObjectExit);
        RightTrigger.OnObjectExitedTriggerEvent.RemoveListener(OnObjectExit);
    }

    protected void OnObjectEntered(Transform trans)
    {
        if (OnObjectEnteredTriggerEvent != null)
        {
            OnObjectEnteredTriggerEvent.Invoke(trans);
        }
    }

    protected void OnObjectExit(Transform trans)
    {
        if (OnObjectExitedTriggerEvent != null)
        {
            OnObjectExitedTriggerEvent.Invoke(trans);
        }
    }

    public void SetFadeValue(float angle)
    {
		switch (_curFireDirection)
		{
			case SlotType.Front:
                // Angles above 310 are shifted by 360 and tested against a window starting at 675,
                // so they fade in toward 360: 350 becomes 710, giving (710-675)/50 = 0.7.
                if (angle > 310)
                {
                    _currentAlpha = GetConeFadeValue(angle + 360, 360 + 315, 360 + 45);
                }
                else
                {
                    _currentAlpha = GetConeFadeValue(angle, -45, 0 + 45);
                }
				break;
			case SlotType.Right:
				// Each 90-degree window is narrower than two 50-degree ramps, so the value peaks
				// near 0.9: Right at 90 gives (90-45)/50 = 0.9 and at 100 gives 1-(100-85)/50 =
				// 0.7.
				_currentAlpha = GetConeFadeValue(angle, 0 + 45, 90 + 45);
				break;
			case SlotType.Back:
				_currentAlpha = GetConeFadeValue(angle, 90 + 45, 180 + 45);
				break;
			case SlotType.Left:
				_currentAlpha = GetConeFadeValue(angle, 180 + 45, 270 + 45);
				break;
		}
    }

	public void SetPulse(bool value)
	{
		// Repeating the current state is ignored, so a running tween is not restarted.
		if (_pulse == value)
			return;

		_pulse = value;

		if (_pulseTweener != null)
        {
			_pulseTweener.Kill(false);
        }

		// The previous tween is killed without completing, and the new one starts from the current
		// _pulseAlpha, so a reversal mid-fade continues smoothly.
		_pulseTweener = DOVirtual.Float(_pulseAlpha, value ? 1 : 0, 1f, (a) => { _pulseAlpha = a; });
	}

    public Tween DoFill(float value, float duration)
    {
        // The tween is returned for the caller to control; it is not stored in _fillTween.
        return ConeMaterial.DOFloat(value, "_Fill", duration).SetEase(Ease.Linear);
    }

    public void SetFill(float value)
    {
        ConeMaterial.SetFloat("_Fill", value);
    }

    public void SetFillActive(bool value)
    {
        if (_fillTween != null)
        {
            _fillTween.Kill();
        }
        // Any running fade is killed before fading the fill colour's alpha over one second.
        _fillTween = ConeMaterial.DOFade(value ? 1 : 0, "_FillColor", 1f); ;
    }

    private float GetConeFadeValue(float current, float min, float max)
    {
        // Width in degrees of each fade ramp at the window edges.
        float threshold = 50f;

        if (current < min + threshold)
        {            
            return Mathf.Clamp01((current - min) / threshold);
        }
        else if (current > max - threshold)
        {
            return Mathf.Clamp01(1 - (current - (max - threshold)) / threshold);
        }
        else
        {            
            return 1;
        }       
    }

    protected virtual void Update()
    {
        if (ConeMaterial != null)
        {
            if (ConeMaterial != null)
            {
                // Offset runs from Min up to Min plus Max, wrapping every Max seconds.
                ConeMaterial.SetFloat("_PulseOffset", Min + Mathf.Repeat(Time.time, Max));
            }
            Color c;
            // Cosine mapped to 0 to 1 and clamped to 0.5 to 1, so the pulse never drops below
            // half.
            float alpha = Mathf.Clamp((Mathf.Cos(Time.time * PulseSpeed) + 1) * 0.5f, 0.5f, 1);
            // With the pulse off (_pulseAlpha 0) the colour stays at Color1.
            c = Color.Lerp(Color1, Color2, alpha * _pulseAlpha);

			Color c2 = c;
			c2.a = 0;
			// Fades from fully transparent to the pulse colour by the angle-based alpha.
			c = Color.Lerp(c2, c, _currentAlpha);

            ConeMaterial.SetColor("_Color", c);
        }
    }
}
