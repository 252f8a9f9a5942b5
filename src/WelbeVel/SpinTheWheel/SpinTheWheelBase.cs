/*
 * Keeps the spin count, the weighted pick of the winning wheel item and a daily free-spin timer,
 * saved with SecurePlayerPrefs. Awake calls TryToAddFreeDailySpin, which loads state, schedules a
 * check every 100 seconds and also checks at once. When the stored time has passed, the check adds
 * a spin, sets the next time one day ahead, schedules a notification and saves. GetGenerateItem
 * picks once and caches the result until ItemClaimed clears it. The SpinCount setter goes through
 * SpinChanged, which raises OnSpinChanged and saves. Save and Load here leave the spin count
 * alone; only SaveSpin and LoadSpin touch it.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.Notification;
using WelbeVel.TimeTools;

using System;

namespace WelbeVel.SpinTheWheel{
    public class SpinTheWheelBase : MonoBehaviour{

        #region Variables
        public Action OnSpinChanged;

        public WheelItemBase[] WheelItems;

        /// <summary>
        /// A scratch field holding the weight of the item currently examined by the pick loops. It
        /// is also saved, so after a pick it holds the weight of the last item examined.
        /// </summary>
        protected int _chancesOfWinningCurrentItem;

        /// <summary>
        /// UTC ticks of the next free spin. A value of 0 is always in the past, so the first check
        /// grants a spin immediately.
        /// </summary>
        protected long _NextFreeSpin;

        protected Tween _freeSpinUpdate;

        /// <summary>
        /// Starts at 3 here. LoadSpin's default of 2 applies only when LoadSpin runs with nothing
        /// stored.
        /// </summary>
        protected int _spinCount = 3;
        protected int _generateItem = -1;

        protected int _lastGenerateItem = -1;
        #endregion

        #region Accessors

        public virtual int SpinCount{ 
            get{
                return _spinCount;
            }

            set{
                _spinCount = value;
                SpinChanged();
            }
        }
        #endregion

        #region MonoBehaviour
        protected virtual void Awake(){
            TryToAddFreeDailySpin();
        }
        #endregion

        #region Spintheweel Logic
        public virtual void TryToAddFreeDailySpin(){
            Load();
            // The IsInvoking guard stops a repeated call, such as one from
            // SpinWheelNotification.Awake, from stacking a second repeating schedule.
            if(!IsInvoking("TryToAddFreeDailySpinUpdate")){
                InvokeRepeating("TryToAddFreeDailySpinUpdate", 0F, 100F);
            }

            TryToAddFreeDailySpinUpdate();
        }

        protected virtual void TryToAddFreeDailySpinUpdate(){
            // A negative difference means the scheduled time has passed. The next time is set from
            // now, not from the old time, so two missed days still grant one spin.
            if(_NextFreeSpin - ProtectedTime.GetUTCTime().Ticks < 0){
                _NextFreeSpin = ProtectedTime.GetUTCTime().AddDays(1).Ticks;

                // Goes through the setter, so listeners hear about the change before the explicit
                // Save below.
                SpinCount ++;

                PushNotification.ScheduleLocalNotification("There is a free daily spin available at the port.", TimeSpan.FromDays(1D), IconType.SpinWheelIcon, false);

                Save();
            }
        }

        protected virtual int GetGenerateItem(){
            // Returning the cached pick keeps the winner fixed across repeated calls and reloads
            // until ItemClaimed resets it to -1.
            if(_generateItem >= 0){
                return _generateItem;
            }

            int WheelItemAmount = WheelItems.Length;

            int ChanceTotal = 0;
            for(int i = 0; i < WheelItemAmount; i++){
                WheelItemBase WheelItem = WheelItems[i];

                if(_lastGenerateItem == i){
                    // The last winner's weight is a third of its own chance, e.g. 9 becomes 3.
                    _chancesOfWinningCurrentItem = Mathf.RoundToInt(Mathf.Max(WheelItem.ChancesOfWinning / 3F, 0F));
                }else{
                    _chancesOfWinningCurrentItem = (int)WheelItem.ChancesOfWinning;
                }

                ChanceTotal += _chancesOfWinningCurrentItem;

            }

            #region Random position


            // The integer Range excludes its maximum. With weights 5, 3 and 2, the total is 10 and
            // Random falls in 0 to 9. A 6 fails at the cumulative 5 and passes at 8, so index 1
            // wins. With a total of 0, nothing passes and _generateItem stays -1.
            int Random = UnityEngine.Random.Range(0, ChanceTotal);

            ChanceTotal = 0;
            // The second pass must reproduce the first pass's weights exactly, so that the
            // cumulative totals match the range drawn above.
            for(int i = 0; i < WheelItemAmount; i++){
                WheelItemBase WheelItem = WheelItems[i];

                if(_lastGenerateItem == i){
                    _chancesOfWinningCurrentItem = Mathf.RoundToInt(Mathf.Max(WheelItem.ChancesOfWinning / 3F, 0F));
                }else{
                    _chancesOfWinningCurrentItem = (int)WheelItem.ChancesOfWinning;
                }

                ChanceTotal += _chancesOfWinningCurrentItem;

                if(Random < ChanceTotal){
                    _generateItem = i;
                    break;
                }
            }
            #endregion

            Save();
            return _generateItem;
        }

        protected virtual void ItemClaimed(int item){
            // Decrements the field directly rather than through the setter, so OnSpinChanged is
            // not raised here.
            _spinCount --;

            _generateItem = -1;

            Save();
        }

        protected virtual void SpinChanged(){
            if(OnSpinChanged != null){
                OnSpinChanged();
            }

            Save();
        }
        #endregion

        #region Save Load
        public virtual void Save(bool doSaveSpin = true){
            SecurePlayerPrefs.SetInt("SpinTheWheel_LastGenerateItem", _lastGenerateItem);
            SecurePlayerPrefs.SetInt("SpinTheWheel_GenerateItem", _generateItem);
            SecurePlayerPrefs.SetInt("SpinTheWheel_ChancesOfWinningCurrentItem", _chancesOfWinningCurrentItem);
            // The long is stored as a string; Load parses it back.
            SecurePlayerPrefs.SetString("SpinTheWheel_NextFreeSpin", _NextFreeSpin.ToString());
        }

        public virtual void Load(bool doLoadSpin = true){
            _lastGenerateItem = SecurePlayerPrefs.GetInt("SpinTheWheel_LastGenerateItem", -1);
            _generateItem = SecurePlayerPrefs.GetInt("SpinTheWheel_GenerateItem", -1);
            _chancesOfWinningCurrentItem = SecurePlayerPrefs.GetInt("SpinTheWheel_ChancesOfWinningCurrentItem", 0);

            string nextFreeSpin = SecurePlayerPrefs.GetString("SpinTheWheel_NextFreeSpin", "0");
            // A missing or "0" value means no time is set, and the next check grants a spin.
            if(string.IsNullOrEmpty(nextFreeSpin) || nextFreeSpin == "0"){
                _NextFreeSpin = 0;
            }else{
                // long.Parse throws a FormatException if the stored text is not numeric.
                _NextFreeSpin = long.Parse(nextFreeSpin);
            }
        }
            
        public virtual void SaveSpin(){
            SecurePlayerPrefs.SetInt("SpinTheWheel_SpinCount", _spinCount);
        }

        public virtual void LoadSpin(){
            _spinCount = SecurePlayerPrefs.GetInt("SpinTheWheel_SpinCount", 2);
        }

        public virtual void AddFreeSpin(int amount){
            // Going through the setter raises OnSpinChanged and saves.
            SpinCount += amount;
        }
        #endregion
    }
}
