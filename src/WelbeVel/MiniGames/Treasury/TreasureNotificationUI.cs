/*
 * Shows a badge with the number of saved treasures and plays a "bling" effect on the icon. On
 * enable it loads treasury save data if none is present and subscribes to its change event so the
 * count stays current. When any treasure is not unlocking, it plays the bling after ten seconds. A
 * static timestamp shared by all instances throttles the bling: after it plays, or after the
 * button is clicked, it is held off for two hours of protected UTC time.
 */
using WelbeVel.Audio;
using WelbeVel.UI;
using WelbeVel.TimeTools;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Utility;

namespace WelbeVel.MiniGames.Treasury
{
    public class TreasureNotificationUI : MonoBehaviour
    {
        public TreasuryItemsData TreasuryItemsData;
        public Text NotificationText;
        public GameObject NotificationObject;
        public Image Icon;

        public AudioClip BlingSound;
        public UIButton Button;
        protected Image _blingIcon;
        /// <summary>
        /// Slot 0 holds the scale tween and slot 1 the fade tween, so KillBlingTween can stop both
        /// together.
        /// </summary>
        protected Tween[] _blingTween = new Tween[2];
        /// <summary>
        /// Protected-UTC ticks before which no bling may start; static, so every instance shares
        /// one cooldown.
        /// </summary>
        protected static long _lastBling;

        protected virtual void Awake()
        {
            if (Icon != null)
            {
                // A copy of the icon, parented to it, becomes the growing and fading overlay; it
                // stays hidden until a bling actually starts.
                GameObject blingIconObject = Instantiate(Icon.gameObject, Icon.transform);
                blingIconObject.transform.ResetLocalTransform();
                _blingIcon = blingIconObject.GetComponent<Image>();
                _blingIcon.gameObject.SetActive(false);
            }
        }

        protected virtual void OnEnable()
        {
            // Save data must exist before the count and the Unlocking search below read it.
            if (TreasuryItemsData.TreasureSaveData == null)
                TreasuryItemsData.Load();
            NotificationText = GetComponentInChildren<Text>();
            if (TreasuryItemsData != null)
                TreasuryItemsData.OnChanged += OnTreasureAdded;
            // Refresh once now so the badge matches the current data without waiting for a change.
            OnTreasureAdded();

            // True when at least one saved treasure has Unlocking set to false.
            var hasTreasure = TreasuryItemsData.TreasureSaveData.Find(a => !a.Unlocking) != null;
            if (hasTreasure)
                PlayBlingFx(10);

            if (Button!=null)
                Button.onClick.AddListener(SetBlingTime);
        }

        protected virtual void OnDisable()
        {
            if (TreasuryItemsData != null)
                TreasuryItemsData.OnChanged -= OnTreasureAdded;
            if (Button != null)
                Button.onClick.RemoveListener(SetBlingTime);
        }

        protected virtual void OnTreasureAdded()
        {
            int count = TreasuryItemsData.TreasureSaveData.Count;
            if (NotificationObject != null)
                NotificationObject.SetActive(count != 0);
            if (NotificationText != null)
                NotificationText.text = count.ToString();
        }

        protected void SetBlingTime()
        {
            // A button click pushes the next bling two hours out and stops any bling in progress.
            _lastBling = ProtectedTime.GetUTCTime().AddHours(2).Ticks;
            KillBlingTween();
        }

        protected void PlayBlingFx(float delay)
        {
            if (_blingIcon == null)
                return;
            // A bling is refused until two hours after the last one, or after the last click.
            if (_lastBling > ProtectedTime.GetUTCTime().Ticks)
                return;           

            _lastBling = ProtectedTime.GetUTCTime().AddHours(2).Ticks;
            KillBlingTween();
            // Scale and alpha are reset because the previous bling ended at scale 2 and alpha 0.
            _blingIcon.transform.localScale = Vector3.one;
            _blingIcon.color = Color.white;
            _blingTween[0] = _blingIcon.transform.DOScale(2, 3).SetDelay(delay).SetEase(Ease.Linear).SetUpdate(true);
            // The overlay appears and the sound plays only when the delayed fade starts, so a
            // tween killed during its ten-second delay shows nothing.
            _blingTween[1] = _blingIcon.DOFade(0, 3).SetDelay(delay).SetEase(Ease.InCubic).SetUpdate(true).OnStart(()=> 
            {                
                Singleton<AudioManager>.Instance.PlayOneShot(BlingSound, 1f, SoundType.UI, 1f);
                _blingIcon.gameObject.SetActive(true);
            }).OnComplete(()=> 
            {
                _blingIcon.gameObject.SetActive(false);
            });
        }

        protected void KillBlingTween()
        {
            foreach (var item in _blingTween)
            {
                if (item != null)
                    item.Kill();
            }
        }
    }
}
