/*
 * A button that plays a rewarded video. In the reward callback it logs an analytics event and adds
 * one spin to the assigned wheel through the SpinCount setter, which notifies listeners and saves.
 * The click listener is attached once in Awake, and the required UIButton guarantees the component
 * is present.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.Ads;
using WelbeVel.UI;
using WelbeVel.Analytics;

namespace WelbeVel.SpinTheWheel{
    [RequireComponent(typeof(UIButton))]
    public class VideoAdFreeSpinButton : MonoBehaviour{

        #region Variables
        public SpinTheWheelBase SpinTheWheelObject;
        #endregion

        protected UIButton button;

        #region MonoBehaviour
        protected virtual void Awake(){
            button = GetComponent<UIButton>();
            button.onClick.AddListener(OnClick);
        }
        #endregion

        #region Click
        protected virtual void OnClick(){
            VideoAdHandler.ShowRewardVideo(delegate {
                AnalyticsManager.CreateEvent("VideoRewards", "Free Spin");
                // Runs only inside the reward callback, so the spin is added only when the ad
                // handler reports a reward.
                SpinTheWheelObject.SpinCount++;
            });
        }
        #endregion
    }
}
