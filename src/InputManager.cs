/*
 * Merges touch buttons, the steering wheel, sail toggles, device tilt and editor keyboard axes
 * into one steering, throttle and brake value each frame, and sends these through EventManager. It
 * also shows the throttle control layout picked by the movement setup, animates a loot button in
 * and out as the player enters or leaves loot, drains a cooldown image, and opens the pause menu
 * when the app loses focus or pauses. Handlers are attached in Awake or OnEnable and detached in
 * OnDestroy or OnDisable. The left and right pressed flags are static, so every instance shares
 * them, and UITouch reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using DG.Tweening;

public class InputManager : MonoBehaviour
{
	#region Reference varaibles
	public GameObject TouchControlsScreen;

	/// <summary>
	/// Only one of these objects is active at a time; OnMovementSetupChanged picks it by index.
	/// </summary>
	public GameObject[] ThrottleControls;

	[Space]
	public UIButton LootButton;
	public Transform LootScale;
	#endregion

	#region Private varaibles

	private float rightInput = 0f;
	private float leftInput = 0f;
	private float steerInput = 0f;
	/// <summary>
	/// Last value reported by the steering wheel; Update uses it only when neither steer button is
	/// held.
	/// </summary>
	private float wheelInput = 0f;
	/// <summary>
	/// Throttle level sent while _PressedThrottle is set; the sail toggles raise or lower it in
	/// steps of 0.5, and Update overwrites it with each frame's result.
	/// </summary>
	private float throttleInput = 0f;
	private float brakeInput = 0f;

    /// <summary>
    /// Tilt is read and forwarded only while this is Touch; the camera control setting sets it
    /// through SetControlType.
    /// </summary>
    private ControlType rotateControlInput = ControlType.Touch;

	#endregion

	#region Static input checks

	/// <summary>
	/// True while either steer button is held.
	/// </summary>
	public static bool UITouch { get { return _PressedRight || _PressedLeft; } }

	#endregion

	#region Protected checks

	protected bool _PressedThrottle = false;
	protected bool _PressedBrake = false;

	protected static bool _PressedRight = false;
	protected static bool _PressedLeft = false;

	#endregion

	#region Awake

	protected void Awake()
	{
		// Subscribe first, then ask EventManager for the current setting with the same handler, so
		// the throttle layout matches from the start.
		EventManager.OnMovementSetupChanged += OnMovementSetupChanged;

		EventManager.GetMovementControl(OnMovementSetupChanged);

		// The button stays hidden and at zero scale until loot is entered, so the first pop-in
		// grows from nothing.
		LootButton.gameObject.SetActive(false);
		LootButton.onClick.AddListener(ShowLoot);

        if (LootScale != null)
            LootScale.localScale = Vector3.zero;
	}

	#endregion

	#region Event methods
	protected void OnMovementSetupChanged(int index)
	{
		if (ThrottleControls == null)
			return;

		// Out-of-range indices fall back to the nearest layout, e.g. index 5 with 3 layouts shows
		// layout 2 and -1 shows layout 0.
		index = Mathf.Clamp(index, 0, ThrottleControls.Length - 1);

		for(int i = 0; i < ThrottleControls.Length; i++)
		{
			ThrottleControls[i].SetActive(index == i);
		}
	}

	protected void OnDestroy()
	{
		EventManager.OnMovementSetupChanged -= OnMovementSetupChanged;
	}

	private void OnEnable()
	{
		Cooldown.fillAmount = 0;

		EventManager.GetMovementControl(OnMovementSetupChanged);

		EventManager.OnRotateControlSetupChanged += SetControlType;

		SteeringWheel.OnSteeringChanged += OnSteeringInputChanged;

		EventManager.OnCooldownChanged += EventManager_OnCooldownChanged;

		EventManager.OnPlayerLootEnter += EventManager_OnPlayerLootEnter;
		EventManager.OnPlayerLootExit += EventManager_OnPlayerLootExit;

		EventManager.OnPlayerDied += EventManager_OnPlayerDied;

		EventManager.OnApplicationLostFocus += EventManager_OnApplicationLostFocus;
		EventManager.OnApplicationPaused += EventManager_OnApplicationLostFocus;
	}
	
	private void OnDisable()
	{
		EventManager.OnRotateControlSetupChanged -= SetControlType;

		SteeringWheel.OnSteeringChanged -= OnSteeringInputChanged;

        // Reset input
        EventManager.UpdateThrottleInputChanged(0f);
        EventManager.UpdateBrakeInputChanged(0f);
        EventManager.UpdateSteeringInputChanged(0f);

		EventManager.OnCooldownChanged -= EventManager_OnCooldownChanged;

		EventManager.OnPlayerLootEnter -= EventManager_OnPlayerLootEnter;
		EventManager.OnPlayerLootExit -= EventManager_OnPlayerLootExit;

		EventManager.OnPlayerDied -= EventManager_OnPlayerDied;

		EventManager.OnApplicationLostFocus -= EventManager_OnApplicationLostFocus;
		EventManager.OnApplicationPaused -= EventManager_OnApplicationLostFocus;
	}

	private void Start()
	{
        EventManager.GetCameraControl(SetControlType);
	}

    private void EventManager_OnApplicationLostFocus()
    {
        // A time scale of 0 means the game is already frozen (the loot window does this), so no
        // pause menu is stacked on top.
        if (Time.timeScale > 0f)
        {
            MenuManager.Instance.OpenMenu(PauseMenu, false, true);
        }
    }

	[MenuName]
	public string PauseMenu;

	#endregion

	#region DOTween Cooldown
	public Image Cooldown;
	Tween cdFill;
	#endregion

	[Space]
	public float TiltSpeedX = 1f;
	public float TiltSpeedY = 1f;

    private void Update()
    {
        if (rotateControlInput == ControlType.Touch)
        {
            Vector3 rawAccelerometer = Vector3.zero;

            rawAccelerometer.x = Input.acceleration.x;
            rawAccelerometer.y = Input.acceleration.y;

            // Clamps tilt to unit length while keeping its direction, e.g. (0.9, 0.9) has squared
            // length 1.62 and becomes about (0.707, 0.707) before the tilt speeds scale it.
            if (rawAccelerometer.sqrMagnitude > 1f)
            {
                rawAccelerometer.Normalize();
            }
			
            EventManager.UpdateXAcceleration(rawAccelerometer.x * TiltSpeedX);
            EventManager.UpdateYAcceleration(rawAccelerometer.y * TiltSpeedY);
        }

        #region Throttle & brake

        {
			float newThrottle = 0f;
			float newBrake = 0f;
			float newSteer = 0f;

			// A held throttle sends the stored level, not 1; in the editor the positive half of
			// the Vertical axis stands in.
			if (_PressedThrottle)
                newThrottle = throttleInput;
			else if (Application.isEditor)
				newThrottle = Mathf.Clamp(Input.GetAxis("Vertical"), 0f, 1f);

            if (_PressedBrake)
                newBrake = 1f;
            else if (Application.isEditor)
				newBrake = Mathf.Clamp(Input.GetAxis("Vertical"), -1f, 0f) * -1f;


			// Steering priority is buttons, then wheel, then the editor axis; holding both buttons
			// gives 1 + -1 = 0.
			if(_PressedRight || _PressedLeft)
			{
				newSteer += (_PressedRight ? 1f : 0f) + (_PressedLeft ? -1f : 0f);
			}
			else if(!Mathf.Approximately(wheelInput, 0f))
			{
				newSteer = wheelInput;
			}
			else if(Application.isEditor)
			{
				newSteer = Input.GetAxis("Horizontal");

				if(newSteer == 0f)
				{
					EventManager.SteeringWheelReleased();
				}
			}

			EventManager.UpdateSteeringInputChanged(newSteer);

			// Any steer near zero counts as releasing the wheel.
			if(Mathf.Approximately(newSteer, 0f))
			{
				EventManager.SteeringWheelReleased();
			}

			EventManager.UpdateThrottleInputChanged(newThrottle);
			EventManager.UpdateBrakeInputChanged(newBrake);

			// Store this frame's values; when throttle is not held this resets throttleInput to 0,
			// or to the editor axis value.
			steerInput = newSteer;
			throttleInput = newThrottle;
			brakeInput = newBrake;
        }
        #endregion
    }

    private void EventManager_OnCooldownChanged(float time, float remaining)
    {
        // Kill the running drain so two tweens never fight over the fill.
        if(cdFill != null)
            cdFill.Kill();

        Cooldown.fillAmount = time;

        // Starts at the given fill and empties linearly over remaining seconds, e.g. time 1 and
        // remaining 3 drains a full bar in 3 seconds; with no time left the bar stays at the given
        // fill.
        if(remaining > 0)
            cdFill = Cooldown.DOFillAmount(0f, remaining).SetEase(Ease.Linear);
    }

    private void EventManager_OnPlayerLootEnter()
    {
        // Killing the exit tween stops its OnComplete from hiding the button after the player has
        // come back.
        if(_lootTween != null)
            _lootTween.Kill();

        LootButton.gameObject.SetActive(true);

        // Scale up to 1 over one second with an elastic overshoot.
        _lootTween = LootScale.DOScale(1, 1f);
        _lootTween.SetEase(Ease.OutElastic);
    }

    private void EventManager_OnPlayerLootExit()
    {
        if(_lootTween != null)
            _lootTween.Kill();

        // Shrinks over 0.7 seconds, and only hides the button once the shrink has finished.
        _lootTween = LootScale.DOScale(0, 0.7f);
        _lootTween.SetEase(Ease.InBack);   

        _lootTween.OnComplete(delegate() 
        {
            LootButton.gameObject.SetActive(false);
        });
    }

    private Tween _lootTween;

    private void EventManager_OnPlayerDied()
    {
        Cooldown.fillAmount = 0;    // Reset the cooldown
    }

    private void ShowLoot()
    {
        EventManager.ShowLoot();

        // Collapses the button visually once any loot tween has run; the button object itself
        // stays active.
        if(_lootTween != null)
            LootScale.localScale = Vector3.zero;
    }

    /// <summary>
    /// The int is cast straight to ControlType.
    /// </summary>
    private void SetControlType(int control) { rotateControlInput = (ControlType)control; }

    #region Steering

    public void OnSteeringInputChanged(float input) { wheelInput = input; }

    #endregion

    #region Button Events

    public void PressFire() { EventManager.FireInput(); }
    public void ToggleThrottle(bool state) { _PressedThrottle = state; }
    public void ToggleBrake(bool state) { _PressedBrake = state; }

    public void ToggleRight(bool state) { _PressedRight = state; }
    public void ToggleLeft(bool state) { _PressedLeft = state; }

    public void Sail1Toggle(bool state) { EventManager.SailSpeed(0, state); ToggleForwardInput(state); }
    public void Sail2Toggle(bool state) { EventManager.SailSpeed(1, state); ToggleForwardInput(state); }

    /// <summary>
    /// Each sail adds or removes 0.5 of throttle and throttle counts as held while the level is
    /// above 0, e.g. two sails on give 1, one off again leaves 0.5, both off give 0 and release it.
    /// </summary>
    public void ToggleForwardInput(bool state)
    {
        float sailSpeedBoost = state ? 0.5f : -0.5f;

        throttleInput = Mathf.Clamp01(throttleInput + sailSpeedBoost);
        _PressedThrottle = throttleInput != 0;
    }

    public void ToggleFreezeGame(bool state) { EventManager.FreezeGame(state); }
    #endregion
}
