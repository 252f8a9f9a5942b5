/*
 * Runs the daily wheel: a spin picks a result index, turns the wheel through many full turns to
 * land inside that slot, pays out the slot's reward and consumes one spin. SpinWheel computes the
 * target angle and starts the rotation. Its completion callback, OnSpinWheelComplete, grants the
 * reward, shows the popup, recentres the wheel, saves and raises events. OnEnable gives every slot
 * the gold value for the player's level, and OnDisable resets visuals, kills tweens and saves the
 * spin data.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;
using UnityEngine.Events;
using UnityEngine.UI;
using BattleShip.IAP;
using WelbeVel.Analytics;
using WelbeVel.ShaderFx;
using WelbeVel.Effects;

namespace WelbeVel.SpinTheWheel
{
    [RequireComponent(typeof(AudioSource))]
    public class DailySpin : SpinTheWheelBase
    {
        /// <summary>
        /// Full turns added to every spin; 60 turns at 360 degrees adds 21600 degrees of travel.
        /// </summary>
        public int totalSpins = 60;
        [Header("Debug")]
        public bool DebugWheel;
        public int CurrentItem;

        [Header("Settings")]
        public Ease EaseType;
        public bool UseAnimationCurve;
        public AnimationCurve SpinCurve;
        public float duration;
        public Ease ScaleEase;
        [Space]
        public float StartScale = 0.9f;
        [Space]
        public float EndScale = 1.3f;
        public float StartScaleDelay;
        public float EndScaleDelay;


        [Header("Objects")]
        public GameObject Wheel;
        public Image WheelImage;
        public UIButton SpinButton;
        public GameObject SpinEffect;
        public WaveFx WaveFx;
        public TextShakeEffect TextShakeEffect;
        public Text SpinCounterText;

        [Header("Audio")]
        public AudioClip StartWheelSound;

        protected AudioSource audioSource;

        [Header("Unity Events")]
        public UnityEvent SpinWheelStarted;

        public UnityEvent SpinWheelComplete;

        /// <summary>
        /// SpinWheel and TweenWheelToMidPoint both store into slot 0. Reset kills every non-null
        /// slot.
        /// </summary>
        protected Tween[] wheeltween = new Tween[5];

        /// <summary>
        /// Zeroed only in Awake, so the count reported in OnDisable accumulates across enables.
        /// </summary>
        public int spinCounter = 0;
        public IAPCurrencyProduct productToBuy;
        public int IAPspinBuyAmount;
        /// <summary>
        /// Degrees per slot; for example, 8 slots give 45.
        /// </summary>
        public float ItemAngle { get { return 360f / WheelItems.Length; } }

        public static Action<DailySpin> OnSpinComplete;

        protected override void Awake()
        {
            base.Awake();
            spinCounter = 0;

            if (SpinButton != null)
            {
                SpinButton.onClick.AddListener(SpinWheel);
            }

            audioSource = GetComponent<AudioSource>();
            audioSource.clip = StartWheelSound;

            if (Wheel != null)
            {
                Wheel.transform.localScale = Vector3.one * StartScale;
                // Random starting angle from 2 to 357 degrees, since the int overload of
                // Random.Range excludes its maximum.
                Wheel.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(2, 358));
            }
            else
            {
                Debug.LogError("Wheel GameObject is missing");
            }

            if (SpinEffect != null)
            {
                SpinEffect.SetActive(false);
            }

            if (TextShakeEffect != null)
            {
                TextShakeEffect.gameObject.SetActive(false);
            }
        }

        protected override void SpinChanged()
        {
            base.SpinChanged();

            if (SpinCounterText != null)
            {
                SpinCounterText.text = SpinCount.ToString();
            }

            if (SpinButton != null)
            {
                SpinButton.Interactable = SpinCount > 0;
            }
        }

        protected virtual void OnEnable()
        {
            // Update wheels values
            int reward = RewardManager.GetGoldForLevel(Singleton<Account>.Instance.Level);

            // Every slot receives the same level-based gold value, and each item type's SetValue
            // decides how to scale it or whether to ignore it.
            int length = WheelItems.Length;
            for (int i = 0; i < length; i++)
            {
                WheelItems[i].SetValue(reward);
            }

            SpinChanged();
        }

        protected virtual void OnDisable()
        {
            // Reset kills any running wheel tween, so a spin interrupted by disabling never
            // reaches OnSpinWheelComplete.
            Reset();

            if (SpinWheelComplete != null)
            {
                SpinWheelComplete.Invoke();
            }

            SaveSpin();

            AnalyticsManager.CreateEvent("DailySpin", "Spun " + spinCounter + " times in a row");
        }

        protected override void ItemClaimed(int item)
        {
            // Consumes one spin and sets _generateItem to -1 before persisting.
            _spinCount--;
            _generateItem = -1;
            Save();
        }

        public virtual void SpinWheel()
        {
            // A disabled instance ignores clicks; ChangeSpinType keeps only the active wheel's
            // script enabled.
            if (!enabled) return;

            if (Wheel == null)
            {
                Debug.LogWarning("Wheel GameObject is missing");
                return;
            }

            ResetAllItemEffects();

            if (SpinButton != null)
            {
                SpinButton.Interactable = false;
            }

            if (!DebugWheel)
            {
                CurrentItem = GetGenerateItem();
            }
            // The target is a random point inside the chosen slot, minus totalSpins full turns.
            // With 8 slots, item 3 and 60 turns, the slot spans 135 to 180 degrees, giving a
            // target between -21465 and -21420.
            float wheelAngle = ItemAngle * CurrentItem + UnityEngine.Random.Range(0, ItemAngle);
            wheelAngle -= 360f * totalSpins;

            PlaySpinEffect(wheelAngle);

            if (WaveFx != null)
            {
                WaveFx.Fade(1, 100).SetUpdate(true);
                WaveFx.FadeAlpha(1, 5f).SetDelay(2).SetUpdate(true);
            }

            audioSource.Play();

            if (SpinWheelStarted != null)
            {
                SpinWheelStarted.Invoke();
            }
            spinCounter += 1;

        }

        protected void TweenWheelToMidPoint()
        {
            // Recentres the wheel on the winning slot after 1 s; for example, slot 3 of 8 goes to
            // 157.5 degrees.
            float wheelAngle = ItemAngle * CurrentItem + ItemAngle / 2;
            wheeltween[0] = Wheel.transform.DORotate(new Vector3(0, 0, wheelAngle), 1f).SetDelay(1).SetUpdate(true);
        }

        protected virtual void PlaySpinEffect(float wheelAngle)
        {
            if (UseAnimationCurve)
            {
                // FastBeyond360 keeps the full negative angle, so the wheel really turns through
                // every extra turn instead of taking the shortest path. The ease is either
                // SpinCurve or EaseType.
                wheeltween[0] = Wheel.transform.DORotate(new Vector3(0, 0, wheelAngle), duration, RotateMode.FastBeyond360).SetEase(SpinCurve).OnComplete(OnSpinWheelComplete).SetUpdate(true);
            }
            else
            {
                wheeltween[0] = Wheel.transform.DORotate(new Vector3(0, 0, wheelAngle), duration, RotateMode.FastBeyond360).SetEase(EaseType).OnComplete(OnSpinWheelComplete).SetUpdate(true);
            }
        }

        protected virtual void OnSpinOverDriveEffect(bool active)
        {
            if (SpinEffect != null)
            {
                SpinEffect.SetActive(active);
            }

            if (active)
            {
                WaveFx.TweenScale(0.2f, 1f).SetUpdate(true);
            }
            else if (WaveFx != null)
            {
                WaveFx.TweenScale(0f, 2f).SetUpdate(true);
                WaveFx.Fade(WaveFx.DefaultBackground.a, 500).SetUpdate(true);
                WaveFx.FadeAlpha(0, 2f).SetDelay(1).SetUpdate(true);
            }
        }

        protected virtual void OnSpinWheelComplete()
        {
            // GetReward must run before PopupMessage is read, because FreeSpinWheelItem picks its
            // spin amount inside GetReward and its message reports that amount.
            WheelItems[CurrentItem].PlayWinningEffect();
            WheelItems[CurrentItem].GetReward();

            if (TextShakeEffect != null)
            {
                TextShakeEffect.gameObject.SetActive(true);
                TextShakeEffect.SetTextValue(WheelItems[CurrentItem].PopupMessage);
            }

            TweenWheelToMidPoint();
            // ItemClaimed consumes the spin before SpinChanged refreshes the counter text and
            // button.
            ItemClaimed(CurrentItem);

            if (SpinWheelComplete != null)
            {
                SpinWheelComplete.Invoke();
            }

            Save();
            SpinChanged();

            if (OnSpinComplete != null)
            {
                OnSpinComplete.Invoke(this);
            }
        }

        public void ResetAllItemEffects()
        {
            foreach (var wheelItem in WheelItems)
            {
                if (wheelItem != null)
                {
                    wheelItem.ResetEffect();
                }
            }
        }

        /// <summary>
        /// The base save always runs with true whatever the argument; the flag only controls the
        /// extra SaveSpin.
        /// </summary>
        public override void Save(bool doSaveSpin = true)
        {
            base.Save(true);

            if (doSaveSpin)
            {
                SaveSpin();
            }
        }

        /// <summary>
        /// The base load always runs with true; the flag only controls the extra LoadSpin.
        /// </summary>
        public override void Load(bool doLoadSpin = true)
        {
            base.Load(true);

            if (doLoadSpin)
            {
                LoadSpin();
            }
        }

        /// <summary>
        /// Returns scale, colour, audio, effects and the spin button to their idle state, then
        /// kills the stored wheel tweens.
        /// </summary>
        protected void Reset()
        {
            if (SpinEffect != null)
            {
                SpinEffect.SetActive(false);
            }

            if (TextShakeEffect != null)
            {
                TextShakeEffect.gameObject.SetActive(false);
            }

            if (audioSource != null)
            {
                audioSource.Stop();
            }

            ResetAllItemEffects();

            Wheel.transform.localScale = Vector3.one * StartScale;
            WheelImage.color = Color.white;

            if (SpinButton != null)
            {
                SpinButton.Interactable = SpinCount > 0;
            }

            if (WaveFx != null)
            {
                WaveFx.Reset();
            }


            foreach (var tween in wheeltween)
            {
                if (tween != null)
                {
                    tween.Kill();
                }
            }
        }
    }
}
