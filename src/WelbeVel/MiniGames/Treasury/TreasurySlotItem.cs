/*
 * Drives the visuals of one treasury slot: its icon, normal or inactive state, selection
 * highlight, and bottom status text. The ready and locked labels are looked up through I2
 * Localization on enable and again whenever the language changes.
 * SetBottomText(TreasureInfoSaveData) chooses between those labels and a countdown, based on the
 * saved RemainingTime ticks and the entry's flags.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.MiniGames.Treasury
{
    public class TreasurySlotItem : MonoBehaviour
    {
        public UIButton Button;
        public Image IconImage;
        public Text TimerText;

        [Space]
        public GameObject NormalState;
        public GameObject InActiveState;
        public GameObject Selected;
        public UIButton OpenButton;
        public UIButton GemUnlockButton;
        public UIButton AdButton;

        [Space]
        public Color ReadyColor = Color.green;
        public Color TimerColor = Color.red;
        public Color LockedColor = Color.red;

        [Header("Localization")]
        [I2.Loc.TermsPopup]
        public string ReadyLocalization = "TreasureChest/READY";
        [I2.Loc.TermsPopup]
        public string LockedLocalization = "TreasureChest/Locked";

        /// <summary>
        /// Cached translations, refreshed by SetLocalizationText and read by SetBottomText.
        /// </summary>
        protected string _readyLocalized;
        protected string _lockedLocalized;

        public void SetIcon(Sprite icon)
        {
            if (IconImage != null)
                IconImage.sprite = icon;        
        }

        protected virtual void OnEnable() 
        {
            // Subscribing keeps the cached labels current if the language changes while the slot
            // is enabled.
            LocalizationManager.OnLocalizeEvent += SetLocalizationText;
            SetLocalizationText();
        }

        protected virtual void OnDisable() 
        {
            LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
        }

        protected virtual void SetLocalizationText() 
        {
            _readyLocalized = ScriptLocalization.Get(ReadyLocalization);
            _lockedLocalized = ScriptLocalization.Get(LockedLocalization);
        }

        public void SetBottomText(string value, Color color)
        {
            if (TimerText != null)
            {         
                TimerText.text= value;
                TimerText.color = color;
            }
        }

        public void SetBottomText(TreasureInfoSaveData treasureInfo)
        {            
            // RemainingTime holds the UTC tick at which unlocking ends; the difference is the time
            // left, and it turns negative once that tick has passed.
            TimeSpan timeSpan = new TimeSpan(treasureInfo.RemainingTime - DateTime.UtcNow.Ticks);

            // Branch order: a slot-only chest that is not unlocking shows Locked; a slot-only
            // chest with time left shows a countdown; anything else shows Ready.
            if (!treasureInfo.Unlocking && treasureInfo.SlotOnly)
            {
                SetBottomText(_lockedLocalized, LockedColor);
            }
            else if (timeSpan.Ticks >= 0 && treasureInfo.SlotOnly)
            {
                // Built from the span's Hours, Minutes and Seconds components, two digits each;
                // for example, 1 h 5 min 9 s shows 01:05:09.
                string value = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                SetBottomText(value, TimerColor);

                if (GemUnlockButton != null)
                    GemUnlockButton.Text.text = Mathf.CeilToInt((float)(TimeSpan.FromTicks(timeSpan.Ticks).TotalSeconds / 7200)).ToString();//7200 is the sec in 2 hours
            }
            else
            {
                SetBottomText(_readyLocalized, ReadyColor);
                // A value of -1 lies before any current tick, so later calls land in the Ready
                // branch again.
                treasureInfo.RemainingTime = -1;
            }
        }

        public void SetState(bool active)
        {
            // true shows NormalState and hides InActiveState; false does the reverse.
            if (NormalState != null)
                NormalState.SetActive(active);
            if (InActiveState != null)
                InActiveState.SetActive(!active);
        }

        public void SetSelected(bool value)
        {
            if (Selected != null)
                Selected.SetActive(value);
        }
    }
}
