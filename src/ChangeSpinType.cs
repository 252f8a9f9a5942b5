/*
 * Switches a spin-the-wheel screen between a free daily wheel and a paid wheel. It flips one wheel
 * out and the other in, and slides the purchase buttons between two marker positions.
 * OnChangeSpinType toggles CurrentMode, enables only the matching wheel script, and swaps the sign
 * sprite and button label. With rotation on, it calls RotateWheel, which only sets flags that
 * Update then steps through frame by frame: front wheel edge-on, swap the active objects, back
 * wheel face-on. During that flip Update holds the spin button disabled; after it, the button is
 * enabled once the active wheel has spins. ResetWheelOnExit, wired to the back button, snaps
 * everything back to the free wheel without animation.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.IAP;
using WelbeVel.UI;
public class ChangeSpinType : MonoBehaviour
{
    [Header("Wheels")]
    public WelbeVel.SpinTheWheel.DailySpin FreeWheelScript;
    public GameObject FreeWheel;
    public PaidSpin IAPWheelScript;
    public GameObject IAPWheel;

    [Header("Buttons and Objects")]
    public UIButton BackBtn;
    public UIButton ChangeWheelBtn;
    public UIButton SpinBtn;
    public GameObject FreeSpinBtn;
    /// <summary>
    /// Purchase buttons slide horizontally between TweenStartPos.x and TweenEndPos.x. Their list
    /// order sets the stagger order in MoveIAPButtons.
    /// </summary>
    public List<GameObject> IAPBuyButtons = new List<GameObject>();
    public GameObject BuyIAPSpins;
    public Sprite DailySpinSign;
    public Sprite IAPSpinSign;
    public Image Sign;
    public Text IAPSpinBtnText;
    [Header("Tween Positions")]
    public Transform TweenStartPos;
    public Transform TweenEndPos;

    private WheelMode CurrentMode;
    /// <summary>
    /// FlipWheel gates the flip sequence in Update. frontrotation, backrotation and nextRotation
    /// mark its stages, so each stage's tween is created only once.
    /// </summary>
    private bool FlipWheel;
    private bool frontrotation;
    private bool backrotation;
    private bool nextRotation;
    private Tween front;
    private Tween back;
    private GameObject frontWheel;
    private GameObject backWheel;
    /// <summary>
    /// While true, Update keeps syncing SpinBtn.Interactable with the active wheel's SpinCount. It
    /// is set when a flip starts and cleared once the button has been enabled.
    /// </summary>
    private bool isSpinButtonInteracableUpdate;
    /// <summary>
    /// False while a flip runs, so Update keeps the spin button disabled even if spins remain.
    /// </summary>
    private bool isSpinButtonInteracable = true;
    string premiumSpins = "PREMIUM SPINS";
    string dailySpins = "DAILY SPINS";

    public void Awake()
    {
        premiumSpins = ScriptLocalization.Get("Daily Spins/Premium Spins");
        dailySpins = ScriptLocalization.Get("Daily Spins/Daily Spins");
        // The label names the mode the change button leads to, so the free wheel shows the premium
        // label.
        IAPSpinBtnText.text = premiumSpins;
        // The paid wheel reuses the free wheel's easing curve, so both wheels spin with the same
        // curve.
        IAPWheelScript.SpinCurve = FreeWheelScript.SpinCurve;
        BackBtn.onClick.AddListener(ResetWheelOnExit);
        ChangeWheelBtn.onClick.AddListener(OnChangeWheelButtonClicked);
        Sign.sprite = DailySpinSign;
    }

    public void OnChangeSpinType(bool rotatewheel = true)
    {
        // RotateWheel must run before CurrentMode changes, because it picks the front wheel (the
        // one being left) from the current mode.
        if (rotatewheel)
        {
            RotateWheel();
        }

        if (CurrentMode == WheelMode.IAP)
        {
            CurrentMode = WheelMode.Free;
            IAPWheelScript.enabled = false;
            FreeWheelScript.enabled = true;
            Sign.sprite = DailySpinSign;
            IAPSpinBtnText.text = premiumSpins;
            ShowExtraButtons(false);
            FreeWheelScript.ResetAllItemEffects();

            // Without the flip, the wheels swap at once and the free wheel is reset to zero
            // rotation. Every purchase button is snapped to TweenStartPos.x, keeping its own y and
            // z.
            if (!rotatewheel)
            {
                IAPWheel.SetActive(false);
                FreeWheel.SetActive(true);
                FreeWheel.transform.eulerAngles = Vector3.zero;

                for (int i = 0; i < IAPBuyButtons.Count; i++)
                {
                    IAPBuyButtons[i].transform.position = new Vector3(TweenStartPos.position.x, IAPBuyButtons[i].transform.position.y,
                    IAPBuyButtons[i].transform.position.z);
                }
            }
        }
        else
        {
            CurrentMode = WheelMode.IAP;
            FreeWheelScript.enabled = false;
            IAPWheelScript.enabled = true;
            Sign.sprite = IAPSpinSign;
            IAPSpinBtnText.text = dailySpins;
            ShowExtraButtons(true);
            IAPWheelScript.ResetAllItemEffects();
        }
    }

    public void RotateWheel()
    {
        // Completing any running flip tween jumps it to its end state, so a new flip starts from
        // settled rotations.
        if (front != null)
        {
            front.Complete();
        }

        if (back != null)
        {
            back.Complete();
        }

        if (CurrentMode == WheelMode.Free)
        {
            frontWheel = FreeWheel.gameObject;
            backWheel = IAPWheel.gameObject;
        }
        else if (CurrentMode == WheelMode.IAP)
        {
            frontWheel = IAPWheel.gameObject;
            backWheel = FreeWheel.gameObject;
        }

        // The incoming wheel starts turned -90 degrees on Y (edge-on), so the later tween to Y 0
        // turns it face-on.
        backWheel.transform.eulerAngles = new Vector3(0, -90, backWheel.transform.rotation.z);

        FlipWheel = true;
        frontrotation = true;
        backrotation = false;
        nextRotation = false;
        // Both buttons stay locked until Update sees the back tween finish.
        ChangeWheelBtn.Interactable = false;
        isSpinButtonInteracable = false;
    }

    public void ShowExtraButtons(bool ShowIAPButtons)
    {
        if (ShowIAPButtons)
        {
            // Showing the purchase buttons sends the free-spin button to TweenStartPos.x; hiding
            // them sends it to TweenEndPos.x + 20. SetUpdate(true) runs the tween on unscaled
            // time, so it plays even with Time.timeScale at 0.
            FreeSpinBtn.transform.DOMoveX(TweenStartPos.position.x, 1.5f).SetUpdate(true);
            StartCoroutine(MoveIAPButtons(ShowIAPButtons));
        }
        else
        {
            FreeSpinBtn.transform.DOMoveX(TweenEndPos.position.x + 20, 1.5f).SetUpdate(true);
            StartCoroutine(MoveIAPButtons(ShowIAPButtons));
        }
    }

    /// <summary>
    /// Staggers the buttons by 0.2 s of real time. Showing goes first to last toward TweenEndPos.x,
    /// and hiding goes last to first toward TweenStartPos.x. With three buttons, the tweens start
    /// at 0, 0.2 and 0.4 s and each takes 1 s.
    /// </summary>
    IEnumerator MoveIAPButtons(bool show)
    {
        if (show)
        {
            for (int i = 0; i < IAPBuyButtons.Count; i++)
            {
                if (i != 0)
                {
                    yield return new WaitForSecondsRealtime(0.2f);
                }
                IAPBuyButtons[i].transform.DOMoveX(TweenEndPos.position.x, 1).SetUpdate(true);
            }
        }
        else
        {
            for (int i = IAPBuyButtons.Count - 1; i > -1; i--)
            {
                if (i != (IAPBuyButtons.Count - 1))
                {
                    yield return new WaitForSecondsRealtime(0.2f);
                }
                IAPBuyButtons[i].transform.DOMoveX(TweenStartPos.position.x, 1).SetUpdate(true);
            }
        }
    }

    public void Update()
    {
        if (isSpinButtonInteracableUpdate)
        {
            // If the active wheel has spins, the button is enabled once the flip is over and
            // polling stops, or it is kept disabled mid-flip. With no spins it stays disabled and
            // polling continues.
            if ((CurrentMode == WheelMode.Free && FreeWheelScript.SpinCount > 0) || (CurrentMode == WheelMode.IAP && IAPWheelScript.SpinCount > 0))
            {
                if (isSpinButtonInteracable && !SpinBtn.Interactable)
                {
                    SpinBtn.Interactable = true;
                    isSpinButtonInteracableUpdate = false;
                }
                else if (!isSpinButtonInteracable && SpinBtn.Interactable)
                {
                    SpinBtn.Interactable = false;
                }
            }
            else
            {
                SpinBtn.Interactable = false;
            }
        }

        if (FlipWheel)
        {
            if (frontrotation)
            {
                // Stage one: turn the front wheel edge-on over 0.75 s and start syncing the spin
                // button.
                front = frontWheel.transform.DORotate(new Vector3(0, -90, frontWheel.transform.rotation.z), 0.75f).SetUpdate(true);
                frontrotation = false;
                isSpinButtonInteracableUpdate = true;
            }

            // Stage two: once the front tween stops playing, swap which wheel is active.
            // nextRotation keeps this from running again.
            if (!backrotation && !nextRotation && !front.IsPlaying())
            {
                backrotation = true;
                nextRotation = true;
                frontWheel.SetActive(false);
                backWheel.SetActive(true);
            }

            if (backrotation)
            {
                // Stage three runs in the same frame as the swap and turns the back wheel face-on.
                back = backWheel.transform.DORotate(new Vector3(0, 0, backWheel.transform.rotation.z), 0.75f).SetUpdate(true);
                backrotation = false;
            }

            // Stage four: after the back tween stops, end the flip and unlock the change and spin
            // buttons.
            if (!frontrotation && !backrotation && nextRotation && back != null && !back.IsPlaying())
            {
                FlipWheel = false;
                ChangeWheelBtn.Interactable = true;
                isSpinButtonInteracable = true;
            }
        }
    }

    public void ResetWheelOnExit()
    {
        // Forcing IAP makes OnChangeSpinType take its IAP-to-free branch, so leaving always lands
        // on the free wheel, unanimated, whatever mode was showing.
        CurrentMode = WheelMode.IAP;
        OnChangeSpinType(false);
    }

    public void OnChangeWheelButtonClicked()
    {
        // This only sends analytics, and only outside the editor and outside IAP test mode. The
        // label reflects CurrentMode at the moment of the click.
        if (!Application.isEditor && !Singleton<IAPManager>.Instance.TestMode)
        {
            if (CurrentMode == WheelMode.IAP)
            {
                AnalyticsManager.CreateEvent("SpinWheel Changed", " Premium spins");
            }
            else
            {
                AnalyticsManager.CreateEvent("SpinWheel Changed", " Daily Spins");
            }
        }
    }
}
