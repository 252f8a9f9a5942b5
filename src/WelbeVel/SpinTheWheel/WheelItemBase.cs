/*
 * Abstract base for one wheel slot: its winning weight, its displayed name and its win effect.
 * Awake records the Overlay color as the on state and a transparent copy as the off state, hides
 * the overlay and sets the item image to StartScale. Each enable subscribes to language changes
 * and refreshes the label. PlayWinningEffect fades the overlay in on unscaled time and plays the
 * win sound. ResetEffect kills the running tweens and tweens back to the off state. Subclasses
 * supply GetReward.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WelbeVel.Audio;
using I2.Loc;

namespace WelbeVel.SpinTheWheel{
    public abstract class WheelItemBase: MonoBehaviour{

        #region Variables

        /// <summary>
        /// Weight used by the weighted pick in SpinTheWheelBase. An item with 0 adds nothing to the
        /// cumulative total, so it is never picked.
        /// </summary>
        public uint ChancesOfWinning = 1;

        [SerializeField]
        [Header("ItemInfo")]
        protected string singleItemName = null;

        [TermsPopup]
        public string LocalisedID = null;

        [SerializeField]
        protected string multipleItemNames = null;

        public Text itemNameText;

        [Header("Objects")]
        public Image Overlay;

        [Space]
        public Image WinningItem;

        [Space]
        public AudioClip WinningSound;

        public float OverlayDuration = 1F, ScaleDuration = 1F, StartScale = 1F, EndScale = 1.2F;

        public Ease OverlayEase = Ease.Flash, scaleEase = Ease.OutBounce;

        protected Color overlayColorOn, overlayColorOff;

        private bool ColorInitalized = false;

        protected Tweener[] tweeners = new Tweener[2];
        #endregion

        #region Accessors

        /// <summary>
        /// A non-empty localisation key takes priority over singleItemName.
        /// </summary>
        public virtual string PopupMessage{ get{ 
                if(!string.IsNullOrEmpty(LocalisedID)){
                    return ScriptLocalization.Get(LocalisedID);
                }else{
                    return singleItemName;
                }
            } 
        }

        /// <summary>
        /// Resolves the same way as PopupMessage but writes a debug log on every access.
        /// </summary>
        public virtual string ItemName{
            get{
                if(!string.IsNullOrEmpty(LocalisedID)){
                    Debug.Log("Return localised text");
                    return ScriptLocalization.Get(LocalisedID);
                }else{
                    Debug.Log("LocalisedID is: " + LocalisedID);
                    return singleItemName;
                }
            }
        }
        #endregion

        #region MonoBehaviour
        protected virtual void Awake(){
            if(Overlay != null){
                overlayColorOn = Overlay.color;
                // Same RGB with alpha 0, so the fade changes only opacity.
                overlayColorOff = new Color(Overlay.color.r, Overlay.color.g, Overlay.color.b, 0F);

                Overlay.color = overlayColorOff;
                // Set only when an Overlay exists. ResetEffect checks this flag for both the
                // overlay and WinningItem.
                ColorInitalized = true;
            }

            if(WinningItem != null){
                WinningItem.transform.localScale = Vector3.one * StartScale;
            }
        }

        protected virtual void OnEnable(){
            EventManager.OnLanguageChanged += OnLanguageChanged;
            // Refreshing right after subscribing makes the label current even if the language
            // changed while the item was disabled.
            OnLanguageChanged();
        }

        protected virtual void OnDisable(){
            EventManager.OnLanguageChanged -= OnLanguageChanged;
        }

        protected void OnLanguageChanged(){
            if(itemNameText != null){
                itemNameText.text = ItemName;
            }
        }
        #endregion

        #region Get Winner
        public abstract void GetReward();
        #endregion

        #region Set Fie
        public virtual void PlayWinningEffect(){
            
            if(Overlay != null){
                // SetUpdate(true) lets the fade run while timeScale is 0.
                tweeners[0] = Overlay.DOColor(overlayColorOn, OverlayDuration).SetEase(OverlayEase).SetUpdate(true);
            }

            if(tweeners[1] != null && WinningItem != null){
                tweeners[1] = WinningItem.transform.DOScale(EndScale, ScaleDuration).SetEase(scaleEase).SetUpdate(true);
            }
            Singleton<AudioManager>.Instance.PlayOneShot(WinningSound, 1F, SoundType.UI);
        }

        public virtual void ResetEffect(){
            // Kills running tweens first, so the reverse tweens do not compete with them.
            foreach (Tween tween in tweeners) {
                if(tween != null){
                    tween.Kill();
                }
            }

            if(Overlay != null && ColorInitalized){
                // The return tweens use a fixed 1 second, not OverlayDuration or ScaleDuration.
                tweeners[0] = Overlay.DOColor(overlayColorOff, 1F).SetUpdate(true);
            }
            if(WinningItem != null && ColorInitalized){
                tweeners[1] = WinningItem.transform.DOScale(StartScale, 1F).SetUpdate(true);
            }

        }
        #endregion

        #region Set Value

        /// <summary>
        /// Empty by default; a slot that shows no value can skip overriding it.
        /// </summary>
        public virtual void SetValue(float value)
        {
        }
        #endregion
    }
}
