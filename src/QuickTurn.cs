/*
 * Camera quick-turn panel: each direction button sends a preset yaw to EventManager. While
 * rotation is unlocked, the Anchor turns to show the camera yaw relative to the player's heading.
 * The lock state is read from PlayerPrefs in Awake and saved in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

public class QuickTurn : MonoBehaviour {

	public Transform Anchor;
	public Toggle LockToggle;
	public GameObject ToggleLocked;
	public GameObject ToggleUnlocked;
	public UIButton[] DirectionButtons;

	public float[] Yaw;

	Transform player;
	bool rotationUnlocked = true;
	
	void Awake () {
		EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;
		EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
		// With no saved value GetInt returns 0, so rotation starts locked despite the field's
		// default of true.
		rotationUnlocked = ( PlayerPrefs.GetInt("RotationUnlocked") == 0 ? false : true );
		if(LockToggle != null) {
			LockToggle.onValueChanged.AddListener(OnLockRotation);
			LockToggle.isOn = rotationUnlocked;
			// Called directly because setting isOn to its current value raises no onValueChanged,
			// which would leave the indicators unset.
			OnLockRotation(rotationUnlocked);
		}
		Init();
	}

    void OnDestroy() {
        EventManager.OnCameraYawChanged -= EventManager_OnCameraYawChanged;
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
		PlayerPrefs.SetInt("RotationUnlocked", rotationUnlocked ? 1 : 0);
    }

    void EventManager_OnRegisterPlayer(Transform item) {
       player = item;
	}

	void EventManager_OnCameraYawChanged(float yaw) {
		if(rotationUnlocked && player != null)
			Anchor.localEulerAngles = new Vector3(0, 0, yaw - player.localEulerAngles.y);
	}

	void Init() {
		for(int i = 0, length = DirectionButtons.Length; i < length; i++) {
			// A per-iteration copy, so each listener captures its own index; that index is cast to
			// SlotType and then indexes Yaw, so Yaw needs an entry per button.
			int tempI = i;
			DirectionButtons[i].onClick.AddListener(delegate()
			{
				SwitchCamera((SlotType) tempI);
			});
		}
	}
	
	public void OnLockRotation(bool state) {
		rotationUnlocked = state;
		if(!rotationUnlocked)
			Anchor.localEulerAngles = new Vector3(0, 0, 0);

		ToggleLocked.SetActive(!state);
		ToggleUnlocked.SetActive(state);
	}
	
	void SwitchCamera(SlotType type) {
        EventManager.SetCameraYaw(Yaw[(int)type]);
	}
}
