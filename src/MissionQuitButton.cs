/*
 * Drives the in-mission quit button through two states. Before completion a click opens the
 * abandon-battle menu. After the pre-completion event or a treasure mission start moves it to the
 * complete state, a click loads the mission map. The label switches between the abandon and
 * leave-area terms and is rebuilt on every localisation change, and while the mission is not
 * complete, visibility is rechecked on enable and on player registration.
 */
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.UI;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

[RequireComponent(typeof(UIButton))]
public class MissionQuitButton : MonoBehaviour {

    public Image CompleteFx;
    public DOTweenAnimation DOTweenAnimation;
    public AudioClip QuitReadySound;
    public GameObject ButtonParent;

    protected UIButton _button;
    protected Tween _tween;
    protected int _tweenCount;

    protected bool _missionComplete = false;

    [MenuName]
    public string AbandonBattleMenu = "AbandonBattle";

    [Header("Localization")]
    [I2.Loc.TermsPopup]
    public string LeaveAreaLocalized = "AbandonBattle/Leave Area";
    [I2.Loc.TermsPopup]
    public string AbandonBattleLocalization = "AbandonBattle/Abandon battle";

    protected enum MissionState
    {
        MissionNotComplete,
        MissionComplete
    }

    /// <summary>
    /// Starts as MissionNotComplete, the enum's first value.
    /// </summary>
    protected MissionState _state;

    protected virtual void Awake()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.AddListener(OnClick);

        if (CompleteFx != null)
            CompleteFx.gameObject.SetActive(false);
        EventManager.OnStartTreasureMission += EventManager_OnStartTreasureMission;
        EventManager.OnPreMissionComplete += EventManager_OnPreMissionComplete;

        EventManager.OnRegisterPlayer += CheckToBeActive;

        SetLocalizationText();
    }


    protected void SetLocalizationText()
    {
        if (_button.Text != null)
        {
            if (_missionComplete)
            {
                _button.Text.text = ScriptLocalization.Get(LeaveAreaLocalized);
            }
            else
            {
                _button.Text.text = ScriptLocalization.Get(AbandonBattleLocalization);
            }
        }
    }

    protected void CheckToBeActive(Transform trans)
    {
        if (_state == MissionState.MissionNotComplete)
        {
            DisableQuitButton dButton = FindObjectOfType<DisableQuitButton>();
            if (ButtonParent != null)
            {
                bool active = true;
                // With no DisableQuitButton in the scene the button stays visible; with one, its
                // Active flag decides.
                if (dButton != null)
                {
                    active = dButton.Active;
                }
                ButtonParent.SetActive(active);
            }
        }
    }

    protected void OnEnable()
    {
        LocalizationManager.OnLocalizeEvent += SetLocalizationText;
        // Passes null because the transform argument is never read.
        CheckToBeActive(null);
    }

    protected void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
        if (_tween != null)
        {
            _tween.Kill();
        }
        // Killing the pending call and zeroing the counter restarts the pulse delays at 10 seconds
        // if PlayPulseFx runs again.
        _tweenCount = 0;
    }

    protected virtual void OnDestroy()
    {
        EventManager.OnStartTreasureMission -= EventManager_OnStartTreasureMission;
        EventManager.OnPreMissionComplete -= EventManager_OnPreMissionComplete;

        EventManager.OnRegisterPlayer -= CheckToBeActive;
    }

    protected virtual void OnClick()
    {
        switch (_state)
        {
            case MissionState.MissionNotComplete:
                MenuManager.Instance.OpenMenu(AbandonBattleMenu, true, true);
                break;
            case MissionState.MissionComplete:
                // Goto world map
                Singleton<LoadInScenes>.Instance.LoadMissionMap();
                break;
        }
    }

    protected void MissionFaild()
    {
        MissionEvents.MissionFail();
    }

    protected virtual void EventManager_OnPreMissionComplete()
    {
        _state = MissionState.MissionComplete;
        // Sets the flag before the refresh so the label switches to the leave-area term.
        _missionComplete = true;
        SetLocalizationText();
    }

    protected void PlayPulseFx()
    {
        if (CompleteFx != null)
        {
            Singleton<AudioManager>.Instance.PlayOneShot(QuitReadySound, 1f, SoundType.UI, 1f);

            CompleteFx.gameObject.SetActive(true);
            CompleteFx.transform.localScale = Vector3.one;
            CompleteFx.color = Color.white;

            // Over one second the image grows from scale 1 to 1.8 while fading from white to
            // transparent.
            CompleteFx.transform.DOScale(1.8f, 1f);
            CompleteFx.DOFade(0.0f, 1f);

            _tweenCount++;

            // Reschedules itself with a delay of 10 times the count: 10 seconds after the first
            // pulse, 20 after the second and 30 after the third. SetUpdate(false) keeps the delay
            // on scaled time, so it stalls while Time.timeScale is 0.
            _tween = DOVirtual.DelayedCall(10 * _tweenCount, PlayPulseFx).SetUpdate(false);
        }
    }

    protected virtual void EventManager_OnStartTreasureMission()
    {
        // Only the state changes here: clicks now go to the mission map, but the label keeps the
        // abandon text.
        _state = MissionState.MissionComplete;
    }

}
