/*
 * Drives a treasure-chest inventory screen: a ring of pooled 3D chest models turned around a pivot
 * with DOTween, plus a row of slot buttons and action buttons whose visibility follows the
 * selected chest's state. _currentIndex is the shared cursor into Data.TreasureSaveData. Next,
 * previous and slot clicks move it while the ring animates, and each move ends in OnChanged, which
 * derives a TreasureState and redraws the slots. Assigning that state runs OnTreasureStateChanged,
 * which hides the previous state's button before showing the new one and sets the ad and gem
 * unlock buttons and their price. Unlock, open, reduce-time and purchase actions change the save
 * data and then call OnChanged again, while Update refreshes countdown texts every frame once Data
 * is set.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Ads;
using WelbeVel.Analytics;
using WelbeVel.IAP;
using WelbeVel.Notification;
using WelbeVel.TimeTools;
using WelbeVel.UI;

namespace WelbeVel.MiniGames.Treasury
{
    public class TreasureInventoryUI : BaseTreasureUI
    {

        /// <summary>
        /// One pooled chest model. An entry counts as free for reuse while its Obj is inactive, so
        /// deactivating Obj returns it to the pool.
        /// </summary>
        [Serializable]
        protected class TreasuresPool
        {
            /// <summary>
            /// Index into Data.TreasureChest (the chest type), not into the save data;
            /// GetTreasureItem matches pooled entries on this value.
            /// </summary>
            public int Index;
            public GameObject Obj;
            public AlmeVex.MiniGames.Treasury.TreasureFX TreasureFX;
        }


        [Header("Treasure select")]
        public UIButton NextButton;
        public UIButton PreviewButton;
        /// <summary>
        /// Base uniform scale of every chest model; the ring multiplies it by (1 + s) to enlarge
        /// the front item.
        /// </summary>
        public float Scale = 1f;
        [Header("Treasury 3D Item")]
        public Transform TreasuryParent;
        [Header("Rotation fx")]
        public bool debugRotation;
        /// <summary>
        /// Centre of the ring. Each chest sits PositionOffset units from here, along a direction
        /// built from SpinRotation plus a multiple of 90 degrees on the Y axis.
        /// </summary>
        public Transform RotationPivot;
        public Vector3 SpinRotation;
        public Vector3 TreasuryRotation;
        public float PositionOffset = 6;
        public Ease RotationEase;
        /// <summary>
        /// Used as the duration in seconds of each DOVirtual.Float rotation tween, so a larger
        /// value turns the ring more slowly.
        /// </summary>
        public float RotationSpeed = 1f;
        protected float _currentRotation;
        protected Tween _rotationTween;
        /// <summary>
        /// Every chest model ever created. Entries are only deactivated, never removed, so the pool
        /// grows to the largest number of each chest type shown at once.
        /// </summary>
        protected List<TreasuresPool> _treasureChestPool = new List<TreasuresPool>();
        /// <summary>
        /// Models currently on the ring, 90 degrees apart: index 0 shows the entry after
        /// _currentIndex, index 1 the current one, and index 2 the one before. A fourth entry
        /// exists only while a turn is running.
        /// </summary>
        protected List<TreasuresPool> _currentTreasures = new List<TreasuresPool>();



        [Header("Sprites")]
        public Sprite EmptyTreasureSprite;

        public TreasureInfoSaveData CurrentTreasureInfo
        {
            get
            {
                // _currentIndex can run past the saved entries up to MaxTreasureItems() - 1; those
                // positions are empty slots and yield null. Example: with 2 saved chests and
                // MaxSlots 4, index 3 gives null.
                if (_currentIndex < Data.TreasureSaveData.Count)
                {
                    return Data.TreasureSaveData[_currentIndex];
                }
                return null;
            }
        }

        #region Button behaviour

        [Header("Treasure Info")]
        public Text ItemNameInfoText;
        public Text TreasureContainsText;
        public Image TreasureIconImage;

        public UIButton UnlockButton;
        public UIButton OpenButton;
        public UIButton InstantUnlockButton;
        public UIButton AdButton;
        public UIButton UnlockInProgressButton;
        public UIButton TimerButton;
        public UIButton ReduceTime;
        public UIButton BuyChests;

        public Text CurrentItemNameText;
        public Text CurrentIndexText;

        [Header("Open Treasure UI")]
        public TreasureSceneLoaderUI TreasureSceneLoader;
        protected string _emptySlotLocalized;

        [I2.Loc.TermsPopup]
        [Header("Localization")]
        public string EmptySlotLocalization = "TreasureChest/Empty slot";

        protected string _reduceTimeLocalized;
        [I2.Loc.TermsPopup]
        public string ReduceTimeLocalization = "TreasureChest/Hour";

        /// <summary>
        /// Cursor into Data.TreasureSaveData, kept in 0..MaxTreasureItems()-1 by Mathf.Repeat on
        /// every move and reset to 0 when the component is disabled.
        /// </summary>
        protected int _currentIndex;
        private TreasureState _ts;


        /// <summary>
        /// Every assignment, even of the same value, calls OnTreasureStateChanged with the new and
        /// previous values, so button visibility is reapplied each time OnChanged runs.
        /// </summary>
        protected TreasureState _treasureState
        {
            get
            {
                return _ts;
            }

            set
            {
                var pre = _ts;
                _ts = value;
                OnTreasureStateChanged(_ts, pre);
            }
        }

        /// <summary>
        /// Instantiates the mesh of chest type treasuresTypeIndex under TreasuryParent, inactive
        /// and at base Scale, and registers it in the pool; GetTreasureItem activates it
        /// afterwards. The prefab must carry a TreasureFX component, because it is read straight
        /// away.
        /// </summary>
        protected virtual TreasuresPool CreateTreasuresPool(int treasuresTypeIndex)
        {
            var newItem = new TreasuresPool();
            var typeMesh = Data.TreasureChest[treasuresTypeIndex].MeshPrefab;

            newItem.Index = treasuresTypeIndex;
            newItem.Obj = Instantiate(typeMesh, TreasuryParent);
            newItem.Obj.SetActive(false);
            newItem.Obj.transform.localScale = Vector3.one * Scale;
            newItem.TreasureFX = newItem.Obj.GetComponent<AlmeVex.MiniGames.Treasury.TreasureFX>();
            newItem.TreasureFX.DisableAnimtions(false);
            _treasureChestPool.Add(newItem);
            return newItem;
        }

        /// <summary>
        /// Returns an active pooled model for a chest type, reusing an inactive one of the same
        /// type or creating one. Index -1, which GetTreasureItemsIndex returns for a slot with no
        /// saved chest, shows the type-0 chest with its empty effect switched on. Any other index
        /// switches the empty effect off, so a reused model never keeps it.
        /// </summary>
        protected virtual TreasuresPool GetTreasureItem(int treasuresTypeIndex)
        {
            bool empty = false;
            /// Set to basic chest
            if (treasuresTypeIndex == -1)
            {
                treasuresTypeIndex = 0;
                empty = true;
            }
            var temp = _treasureChestPool.Find(new Predicate<TreasuresPool>((pool) => pool.Index == treasuresTypeIndex && !pool.Obj.activeSelf));
            if (temp == null)
            {
                temp = CreateTreasuresPool(treasuresTypeIndex);
            }
            temp.Obj.SetActive(true);
            temp.TreasureFX.EmptyFx(empty);
            return temp;
        }

        /// <summary>
        /// Hooks only the buttons that are assigned. The button fields toggled in
        /// OnTreasureStateChanged are used there without null checks, so they must be assigned even
        /// though the listeners here are optional.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (NextButton != null)
                NextButton.onClick.AddListener(OnNextClick);
            if (PreviewButton != null)
                PreviewButton.onClick.AddListener(OnPreviewClick);
            if (UnlockButton != null)
                UnlockButton.onClick.AddListener(OnUnlockClick);
            if (OpenButton != null)
                OpenButton.onClick.AddListener(OnOpenClick);
            if (ReduceTime != null)
                ReduceTime.onClick.AddListener(ReduceTimeClick);
            if (InstantUnlockButton != null)
                InstantUnlockButton.onClick.AddListener(OnUnlockIAPCurrencyClick);
            if (AdButton != null)
                AdButton.onClick.AddListener(OnUnlockAdClick);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // OnChanged runs first so the state and slot selection are current. SpawnTreasures
            // without refresh lays the ring out as if _currentIndex were 0, which holds because
            // OnDisable resets it.
            OnChanged();
            SpawnTreasures();
            TreasuryParent.gameObject.SetActive(true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Resetting here keeps the next OnEnable's non-refresh SpawnTreasures consistent with
            // the cursor.
            _currentIndex = 0;
            TreasuryParent.gameObject.SetActive(false);
        }

        protected override void SetLocalizationText()
        {
            // The localized strings are needed before SetTreasureInfoText, which shows
            // _emptySlotLocalized for an empty slot.
            _emptySlotLocalized = I2.Loc.ScriptLocalization.Get(EmptySlotLocalization);
            _reduceTimeLocalized = I2.Loc.ScriptLocalization.Get(ReduceTimeLocalization);

            if (ReduceTime != null)
                ReduceTime.Text.text = "-1 " + _reduceTimeLocalized;
            SetTreasureInfoText();
            base.SetLocalizationText();
        }
        #endregion

        /// <summary>
        /// Rebuilds the ring of maxDisplayedItem models. Current models are deactivated back into
        /// the pool, then each position i takes saved entry (_currentIndex + 1 - i), wrapped by
        /// MaxTreasureItems(); with refresh false the cursor is taken as 0. Example with
        /// MaxTreasureItems() = 5, refresh true and _currentIndex 0: positions 0, 1 and 2 show
        /// entries 1, 0 and 4.
        /// </summary>
        protected virtual void SpawnTreasures(bool refresh = false)
        {
            foreach (var item in _currentTreasures)
            {
                if (item.Obj != null)
                {
                    item.Obj.SetActive(false);
                }
            }
            _currentTreasures.Clear();
            for (int i = 0; i < maxDisplayedItem; i++)
            {
                int newValue = 0;
                if (refresh)
                    newValue = (int)Mathf.Repeat(_currentIndex + 1 - (i), MaxTreasureItems());
                else
                    newValue = (int)Mathf.Repeat(-i + 1, MaxTreasureItems());

                int listIndex = GetTreasureItemsIndex(newValue);
                // Positions are 90 degrees apart, starting 90 degrees past SpinRotation.y. This
                // matches where RotateTreasures leaves items 0 to 2 when a turn ends, so the spot
                // at SpinRotation.y itself stays free for a model entering or leaving.
                Quaternion spawnPointQrot = Quaternion.Euler(new Vector3(SpinRotation.x, SpinRotation.y + 90f + (90 * i), SpinRotation.z));
                var treasureItem = GetTreasureItem(listIndex);
                treasureItem.Obj.transform.position = RotationPivot.position + (spawnPointQrot * Vector3.forward) * PositionOffset;
                treasureItem.Obj.transform.localRotation = Quaternion.Euler(TreasuryRotation);
                // s is the fifth power of 0.9 times how closely the model's inward direction lines
                // up with SpinRotation's forward, clamped at 0. For position 1, 180 degrees
                // around, the dot is 1 and s is about 0.59, so the model is drawn at about 1.59
                // times Scale. With no X or Z tilt, the side positions 90 degrees off get a dot of
                // 0 and normal size.
                float s = Mathf.Pow(Mathf.Clamp01(Vector3.Dot(Quaternion.Euler(SpinRotation) * Vector3.forward, spawnPointQrot * Vector3.back)) * 0.9f, 5);
                treasureItem.Obj.transform.localScale = Vector3.one * Scale * (1 + s); // display the item with better size!!

                _currentTreasures.Add(treasureItem);
            }
        }
        /// <summary>
        /// Number of models on the ring at rest; RotateTreasures and RotateComplete also handle a
        /// fourth model at index 3 during a turn.
        /// </summary>
        const int maxDisplayedItem = 3;
        /// <summary>
        /// Skips all per-frame refreshes until Data is available, since both updates read the save
        /// data.
        /// </summary>
        protected void Update()
        {
            if (Data == null) {
                return;
            }
            UpdateUnlockButton();
            UpdateSlotTimers();
        }

        // Debug-Set-Rotations
        protected void DebugRotation()
        {
            // Places the current models at SpinRotation.y plus 90 degrees per index, without the
            // 90-degree start offset SpawnTreasures uses, and sets world rather than local
            // rotation.
            for (int i = 0; i < _currentTreasures.Count; i++)
            {
                var item = _currentTreasures[i];
                Quaternion spawnPointQrot = Quaternion.Euler(new Vector3(SpinRotation.x, SpinRotation.y  + (90 * i), SpinRotation.z));
                item.Obj.transform.position =  RotationPivot.position + (spawnPointQrot * Vector3.forward) * PositionOffset;
                item.Obj.transform.rotation = Quaternion.Euler(TreasuryRotation);
            }
        }

        #region Update functions
        /// <summary>
        /// While the selected chest is Unlocking, recomputes the countdown each frame.
        /// RemainingTime is compared with ProtectedTime's UTC ticks, so it holds the finish moment
        /// in ticks. The gap is clamped at zero, so the text stops at 00:00:00 instead of going
        /// negative.
        /// </summary>
        protected virtual void UpdateUnlockButton()
        {
            var tr = CurrentTreasureInfo;
            if (tr != null && _treasureState == TreasureState.Unlocking)
            {
                var time = new TimeSpan(Math.Max(tr.RemainingTime - ProtectedTime.GetUTCTime().Ticks, 0));
                TimerButton.Text.text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
                double ts = TimeSpan.FromTicks(time.Ticks).TotalSeconds;
                // The gem price is one per started two hours (7200 seconds): 3 hours left is 10800
                // seconds, giving 1.5, which rounds up to 2.
                InstantUnlockButton.Text.text = Mathf.CeilToInt((float)(TimeSpan.FromTicks(time.Ticks).TotalSeconds / 7200)).ToString();
            }
        }

        /// <summary>
        /// Refreshes only the bottom text of slots mapped through _slotOnlyTreasureIndex whose
        /// entry has a running timer (RemainingTime 0 or more). Icons and selection are left to
        /// UpdateTreasurySlots.
        /// </summary>
        protected virtual void UpdateSlotTimers()
        {
            for (int i = 0; i < SlotItems.Length; i++)
            {
                var slot = SlotItems[i];
                if (i < _slotOnlyTreasureIndex.Count)
                {
                    var index = _slotOnlyTreasureIndex[i];
                    var treasureInfo = Data.TreasureSaveData[index];
                    if (treasureInfo != null && treasureInfo.RemainingTime >= 0)
                        slot.SetBottomText(treasureInfo);
                }
            }
        }

        /// <summary>
        /// Fills each slot button from the save data. Normally slot i shows the entry that
        /// _slotOnlyTreasureIndex[i] points to and is selected when that entry is the cursor; slots
        /// beyond the list are disabled.
        /// </summary>
        protected virtual void UpdateTreasurySlots()
        {
            // When the save data has entries not listed in _slotOnlyTreasureIndex, slots fall back
            // to showing save entries by position.
            bool overflow = _slotOnlyTreasureIndex.Count < Data.TreasureSaveData.Count;
            TreasureInfoSaveData treasure = null;
            for (int i = 0; i < SlotItems.Length; i++)
            {
                var slot = SlotItems[i];
                if (overflow)
                {
                    if (i < Data.TreasureSaveData.Count)
                    {
                        treasure = Data.TreasureSaveData[i];
                        slot.SetSelected(_currentIndex == i);
                        Debug.Log("Something went wrong with fetching treasures");
                    }
                }
                else
                {
                    if (i < _slotOnlyTreasureIndex.Count)
                    {
                        var index = _slotOnlyTreasureIndex[i];
                        treasure = Data.TreasureSaveData[index];
                        slot.SetSelected(_currentIndex == index);
                    }
                    else
                    {
                        slot.SetState(false);

                        if (i < Data.TreasureSaveData.Count)
                        {
                            // A disabled slot can still be marked selected when the cursor sits on
                            // a slot-only save entry at that position.
                            slot.SetSelected(Data.TreasureSaveData[i].SlotOnly && _currentIndex == i);
                        }
                        else
                        {
                            slot.SetSelected(false);
                        }
                    }
                }

                if (treasure != null)
                {
                    TreasureChest treasureChest = Data.GetTreasureChest(treasure);
                    slot.SetIcon(treasureChest.Icon);
                    slot.SetBottomText(treasure);
                    slot.SetState(true);
                }
                else
                {
                    slot.SetState(false);
                }
                // Cleared on each pass so a slot without an entry is disabled rather than showing
                // the previous slot's chest.
                treasure = null;
            }
        }
        #endregion

        /// <summary>
        /// Places the ring partway through a turn: value is the fraction 0..1 of the turn, and
        /// direction is +1 for next or -1 for previous. The caller must already have added the
        /// fourth model. Positions are SpinRotation.y + offset + 90·i, with the offset running from
        /// 0 to 90 for +1 and from 90 to 0 for -1, so at the end items 0 to 2 land on the spots
        /// SpawnTreasures uses.
        /// </summary>
        protected virtual void RotateTreasures(float value, int direction)
        {
            float directionalRotation = (1 + -value);
            float directioneZ = direction < 0 ? Mathf.Lerp(90, 0, value) : Mathf.Lerp(0, 90, value);
            for (int i = 0; i < _currentTreasures.Count; i++)
            {
                var item = _currentTreasures[i];
                float s = 0;
                Quaternion spawnPointQrot = Quaternion.Euler(new Vector3(SpinRotation.x, directioneZ + SpinRotation.y + (90 * i), SpinRotation.z));
                item.Obj.transform.position = RotationPivot.position + (spawnPointQrot * Vector3.forward) * PositionOffset;
                item.Obj.transform.localRotation = Quaternion.Euler(TreasuryRotation);

                // Items 0 and 3 are the models entering or leaving at the free spot. They fade
                // along steep curves, so the change shows only near one end of the turn. For
                // direction +1 at value 0.5, item 0 has alpha 0.5^10 ≈ 0.001 (fading in) and item
                // 3 has 0.5^5 ≈ 0.03 (fading out).
                if (i == 0)
                {
                    item.TreasureFX.SetAlpha(direction < 0 ? Mathf.Pow(directionalRotation, 5) : Mathf.Pow(value, 10));
                }
                else if (i == 3)
                {
                    item.TreasureFX.SetAlpha(direction > 0 ? Mathf.Pow(directionalRotation, 5) : Mathf.Pow(value, 10));
                }
                else
                {
                    item.TreasureFX.SetAlpha(1);
                }
                // Uses the same size rule as SpawnTreasures, recomputed each frame so a model
                // grows as it turns into the front position.
                s = Mathf.Pow(Mathf.Clamp01(Vector3.Dot(Quaternion.Euler(SpinRotation) * Vector3.forward, spawnPointQrot * Vector3.back)) * 0.9f, 5);
                item.Obj.transform.localScale = Vector3.one * Scale * (1 + s); // display the item with better size!!
            }
        }

        /// <summary>
        /// Ends a turn by deactivating and dropping the model that faded out: the first for -1, the
        /// fourth for +1. Expects four entries in _currentTreasures.
        /// </summary>
        protected virtual void RotateComplete(int direction)
        {
            if (direction < 0)
            {
                _currentTreasures[0].Obj.SetActive(false);
                _currentTreasures.RemoveAt(0);
            }
            else
            {
                _currentTreasures[3].Obj.SetActive(false);
                _currentTreasures.RemoveAt(3);
            }
        }

        /// <summary>
        /// Ring length is the number of saved chests once there are more than three, otherwise
        /// Data.MaxSlots, so unused slots show as empty chests. Example: 2 saved and MaxSlots 4
        /// gives 4; 6 saved gives 6.
        /// </summary>
        protected int MaxTreasureItems()
        {
            if (Data.TreasureSaveData.Count > 3)
                return Data.TreasureSaveData.Count;
            return Data.MaxSlots;
        }


        /// <summary>
        /// Check if selected index is also unlocked!
        /// </summary>
        /// <param name="index">Index of unlocked items</param>
        /// <returns></returns>
        protected int GetTreasureItemsIndex(int index)
        {
            index = (int)Mathf.Repeat(index, MaxTreasureItems());
            if (index < Data.TreasureSaveData.Count)
            {
                // Maps a save entry to its chest type by Id. FindIndex gives -1 when no type
                // matches, which GetTreasureItem then shows as an empty chest.
                return Data.TreasureChest.FindIndex(new Predicate<TreasureChest>((chest) => chest.Id == Data.TreasureSaveData[index].TreasureChestId));
            }
            return -1;
        }

        /// <summary>
        /// Turns the ring to the chest behind a slot button. It ignores slots beyond
        /// _slotOnlyTreasureIndex, the chest already selected, and clicks made while a turn is
        /// playing.
        /// </summary>
        protected override void ShowTreasure(int index)
        {
            if (index >= _slotOnlyTreasureIndex.Count)
            {
                return;
            }

            index = _slotOnlyTreasureIndex[index];
            if (index == _currentIndex || (_rotationTween != null && _rotationTween.IsPlaying()))
            {
                return;
            }
            int dir = 1;
            int spinCount = 0;

            int step = 0;
            // Candidate step counts: the shortest non-zero one that wraps onto the target wins,
            // and its sign gives the direction. Example: with MaxTreasureItems() 5, cursor 1 and
            // target 4, the candidates are 3, -2 and 0. Both 3 and -2 land on 4 and 0 is skipped,
            // so the ring turns back two steps.
            int[] arr = { (index - _currentIndex), (index - _currentIndex) - MaxTreasureItems(), (MaxTreasureItems() - _currentIndex) - index };
            int absMin = int.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                int abs = Math.Abs(arr[i]);
                int landing = (int)Mathf.Repeat(_currentIndex + (arr[i]), MaxTreasureItems());
                if (abs < absMin && abs != 0 && landing == index)
                {
                    step = arr[i];
                    absMin = abs;
                }
            }
            spinCount = Math.Abs(step);
            dir = Math.Sign(step);
            int count = 0;
            // Tweens from 0 to spinCount. Each time the value passes a whole number, the faded
            // model is dropped if four are present, the cursor moves one step while steps remain,
            // and a model for the entry beyond the cursor is added on the leading side before
            // OnChanged. The fractional part drives RotateTreasures.
            _rotationTween = DOVirtual.Float(0, spinCount, RotationSpeed, (value) =>
            {
                var st = value % 1;
                if (value >= count)
                {
                    count++;
                    if (_currentTreasures.Count > 3)
                    {
                        RotateComplete(dir);
                    }
                    // Reaching spinCount itself adds a model without moving the cursor; OnComplete
                    // removes it again by using the opposite direction.
                    if (count <= spinCount)
                        _currentIndex = (int)Mathf.Repeat(_currentIndex + dir, MaxTreasureItems());
                    if (dir == -1)
                    {
                        _currentTreasures.Add(GetTreasureItem(GetTreasureItemsIndex(_currentIndex - 1)));
                    }
                    else
                    {
                        _currentTreasures.Insert(0, GetTreasureItem(GetTreasureItemsIndex(_currentIndex + 1)));
                    }

                    OnChanged();
                }
                RotateTreasures(st, dir);
            });
            // RotateComplete with the reversed direction drops the extra model added at the last
            // whole number, leaving three.
            _rotationTween.OnComplete(() =>
            {
                RotateComplete(dir * -1);
                CurrentTreasureFx(true);
            });
            CurrentTreasureFx(true);
            // SetUpdate(true) runs the tween independently of Time.timeScale, so the ring still
            // turns while the game is paused.
            _rotationTween.SetUpdate(true);
            _rotationTween.SetEase(RotationEase);
        }

        /// <summary>
        /// Moves the cursor forward at once, then inserts the model for the entry after the new
        /// cursor at index 0 and animates one +1 turn. Completion drops the model at index 3.
        /// Clicks are ignored while a turn is playing.
        /// </summary>
        protected virtual void OnNextClick()
        {
            if (_rotationTween != null && _rotationTween.IsPlaying())
            {
                return;
            }
            _currentIndex = (int)Mathf.Repeat(_currentIndex + 1, MaxTreasureItems());
            var listIndex = GetTreasureItemsIndex(_currentIndex + 1);
            _currentTreasures.Insert(0, GetTreasureItem(listIndex));

            _rotationTween = DOVirtual.Float(0, 1, RotationSpeed, (value) =>
            {
                RotateTreasures(value, 1);
            });
            _rotationTween.SetUpdate(true);
            _rotationTween.SetEase(RotationEase);
            _rotationTween.OnComplete(() => RotateComplete(1));
            CurrentTreasureFx(true);
            OnChanged();
        }

        /// <summary>
        /// Mirror of OnNextClick: the cursor moves back, the model for the entry before it is
        /// appended as index 3, and after the -1 turn index 0 is dropped.
        /// </summary>
        protected virtual void OnPreviewClick()
        {
            if (_rotationTween != null && _rotationTween.IsPlaying())
            {
                return;
            }
            _currentIndex = (int)Mathf.Repeat(_currentIndex - 1, MaxTreasureItems());
            var listIndex = GetTreasureItemsIndex(_currentIndex - 1);
            _currentTreasures.Add(GetTreasureItem(listIndex));
            _rotationTween = DOVirtual.Float(0, 1, RotationSpeed, (value) =>
            {
                RotateTreasures(value, -1);
            });
            _rotationTween.SetUpdate(true);
            _rotationTween.SetEase(RotationEase);
            _rotationTween.OnComplete(() => RotateComplete(-1));
            CurrentTreasureFx(true);
            OnChanged();
        }

        protected virtual void CurrentTreasureFx(bool active)
        {
            if (active)
            {
                SetTreasureInfoText();
            }
        }

        /// <summary>
        /// Shows the icon, name and supported-content list of the selected chest type. An empty
        /// slot (no saved entry, or no matching type) gets EmptyTreasureSprite, the localized
        /// empty-slot name and no content text.
        /// </summary>
        protected virtual void SetTreasureInfoText()
        {
            var treasure = Data.GetTreasureChest(CurrentTreasureInfo);
            if (treasure != null)
            {
                if (TreasureIconImage != null)
                    TreasureIconImage.sprite = treasure.Icon;
                if (ItemNameInfoText != null)
                    ItemNameInfoText.text = treasure.ItemName;
                if (TreasureContainsText != null)
                    TreasureContainsText.text = GetTreasureContainsList(treasure.SupportedTypes);
            }
            else
            {
                if (TreasureIconImage != null)
                    TreasureIconImage.sprite = EmptyTreasureSprite;
                if (ItemNameInfoText != null)
                    ItemNameInfoText.text = _emptySlotLocalized;
                if (TreasureContainsText != null)
                    TreasureContainsText.text = string.Empty;
            }
        }

        /// <summary>
        /// Central refresh after any cursor or save-data change: it updates the texts, derives the
        /// TreasureState (which triggers the button updates), then redraws the slot buttons.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            var treasure = Data.GetTreasureChest(CurrentTreasureInfo);
            if (CurrentItemNameText != null)
                CurrentItemNameText.text = treasure != null ? treasure.ItemName : _emptySlotLocalized;
            if (CurrentIndexText != null)
                CurrentIndexText.text = (_currentIndex + 1) + "/" + MaxTreasureItems();


            var currentInfo = CurrentTreasureInfo;
            if (currentInfo != null)
            {
                var treasureChest = Data.GetTreasureChest(currentInfo.TreasureChestId);
                // A slot-only chest that is not yet unlocking can start only when no other chest
                // is unlocking. One with RemainingTime above -1 is counting down, and every other
                // saved chest can be opened.
                if (!currentInfo.Unlocking && currentInfo.SlotOnly)
                {
                    _treasureState = UnlockInProgress() ? TreasureState.UnlockInProgress : TreasureState.CanUnlock;
                }
                else if (currentInfo.RemainingTime > -1 && currentInfo.SlotOnly)
                {
                    _treasureState = TreasureState.Unlocking;
                }
                else
                {
                    _treasureState = TreasureState.CanOpen;
                }
            }
            else
            {
                _treasureState = TreasureState.None;
            }
            UpdateTreasurySlots();
        }


        /// <summary>
        /// Turns off the button group of the previous state before turning on the new one, so when
        /// both states are the same the button ends up visible. ReduceTime is hidden on leaving
        /// Unlocking, but is shown again below only for gem chests.
        /// </summary>
        protected virtual void OnTreasureStateChanged(TreasureState _ts, TreasureState _prevState)
        {
            switch (_prevState)
            {
                case TreasureState.None:
                    BuyChests.gameObject.SetActive(false);
                    break;
                case TreasureState.CanOpen:
                    OpenButton.gameObject.SetActive(false);
                    break;
                case TreasureState.CanUnlock:
                    UnlockButton.gameObject.SetActive(false);
                    break;
                case TreasureState.UnlockInProgress:
                    UnlockInProgressButton.gameObject.SetActive(false);
                    break;
                case TreasureState.Unlocking:
                    TimerButton.gameObject.SetActive(false);
                    ReduceTime.gameObject.SetActive(false);
                    break;
                default:
                    break; // Do not do anything
            }

            switch (_ts)
            {
                case TreasureState.None:
                    BuyChests.gameObject.SetActive(true);
                    break;
                case TreasureState.CanOpen:
                    OpenButton.gameObject.SetActive(true);
                    break;
                case TreasureState.CanUnlock:
                    UnlockButton.gameObject.SetActive(true);
                    break;
                case TreasureState.UnlockInProgress:
                    UnlockInProgressButton.gameObject.SetActive(true);
                    break;
                case TreasureState.Unlocking:
                    TimerButton.gameObject.SetActive(true);
                    break;
                default:
                    break; // Do not do anything
            }
            var currentInfo = CurrentTreasureInfo;
            var treasure = Data.GetTreasureChest(CurrentTreasureInfo);

            if (treasure != null)
            {
                // The ad and gem unlock buttons show while the chest is not yet unlocking or still
                // has a timer. Once Unlocking is set with RemainingTime -1, both hide.
                var unlocking = (!currentInfo.Unlocking || currentInfo.RemainingTime > -1);
                AdButton.gameObject.SetActive(unlocking && treasure.UnlockType == UnlockType.Ad);
                InstantUnlockButton.gameObject.SetActive(unlocking && treasure.UnlockType == UnlockType.Gems);
                if (_ts == TreasureState.Unlocking)
                {
                    var time = new TimeSpan(currentInfo.RemainingTime - ProtectedTime.GetUTCTime().Ticks);
                    // The gem price comes from the time left, rounded up per two hours; before
                    // unlocking starts, it comes from the chest's full WaitTime instead.
                    InstantUnlockButton.Text.text = Mathf.CeilToInt((float)(TimeSpan.FromTicks(time.Ticks).TotalSeconds / 7200)).ToString();
                    ReduceTime.gameObject.SetActive(treasure.UnlockType == UnlockType.Gems);
                }
                else if (_ts != TreasureState.CanOpen)
                {
                    InstantUnlockButton.Text.text = Mathf.CeilToInt(treasure.WaitTime / 7200f).ToString();
                }
            }
            else
            {
                AdButton.gameObject.SetActive(false);
                InstantUnlockButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// True when any saved chest is unlocking with a running timer; OnChanged uses this to
        /// block starting a second unlock.
        /// </summary>
        protected virtual bool UnlockInProgress()
        {
            var count = Data.TreasureSaveData.Count;
            for (int i = 0; i < count; i++)
            {
                var tin = Data.TreasureSaveData[i];
                if (tin.Unlocking && tin.RemainingTime > -1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Starts the timed unlock of the selected chest through Data.UnlockTreasure; nothing
        /// happens on an empty slot.
        /// </summary>
        protected virtual void OnUnlockClick()
        {
            var treasureInfo = CurrentTreasureInfo;
            if (treasureInfo == null)
                return;
            var treasure = Data.GetTreasureChest(treasureInfo.TreasureChestId);
            Data.UnlockTreasure(treasureInfo, false);
        }

        /// <summary>
        /// Opens the selected chest: Data.OpenTreasure returns its reward items, and OnChanged
        /// refreshes the screen before the reward scene opens. When the scene calls back, the slots
        /// and the ring are rebuilt around the cursor. treasureInfo is captured first, so the
        /// reward and the analytics keep the opened entry.
        /// </summary>
        protected virtual void OnOpenClick()
        {
            if (CurrentTreasureInfo == null)
                return;
            var treasureInfo = CurrentTreasureInfo;
            var items = Data.OpenTreasure(CurrentTreasureInfo.TreasureChestId);
            OnChanged();
            TreasureSceneLoaderUI.OpenTreasure(new TreasureReward(treasureInfo, items), () =>
            {
                UpdateTreasurySlots();
                SpawnTreasures(true);
            });
            // Analytics events are sent only outside the editor and when IAP test mode is off; the
            // same check guards the other events below.
            if (!UnityEngine.Application.isEditor && !IAPManager.Instance.TestMode)
            {
                AnalyticsManager.CreateEvent("TreasureChests", (AnalyticsFacilitator.IAPLocation + ": Opened " + treasureInfo.TreasureChestId));
            }
        }

        /// <summary>
        /// The hour is taken off only after the reward video succeeds, through OnReduceTime.
        /// </summary>
        private void ReduceTimeClick()
        {
            VideoAdHandler.ShowRewardVideo(OnReduceTime);
        }

        /// <summary>
        /// Moves the selected chest's finish moment one hour earlier and replaces its local
        /// notification. A non-positive result becomes -1, the no-timer value; otherwise a new
        /// notification is scheduled for the time still left, if any remains. The data is then
        /// saved and the screen refreshed.
        /// </summary>
        protected virtual void OnReduceTime()
        {
            CurrentTreasureInfo.RemainingTime -= TimeSpan.FromHours(1).Ticks;
            PushNotification.RemoveLocalNotifications(CurrentTreasureInfo.PushNotificationId);
            if (CurrentTreasureInfo.RemainingTime <= 0)
            {
                CurrentTreasureInfo.RemainingTime = -1;
            }
            else
            {
                var timeTicks = CurrentTreasureInfo.RemainingTime - ProtectedTime.GetUTCTime().Ticks;
                if (timeTicks >= 0)
                    CurrentTreasureInfo.PushNotificationId = PushNotification.ScheduleLocalNotification("Chest opened. Claim Now!",
                        TimeSpan.FromTicks(timeTicks), IconType.TreasureIcon, false);
            }
            Data.Save();
            OnChanged();
            if (!UnityEngine.Application.isEditor && !IAPManager.Instance.TestMode)
            {
                AnalyticsManager.CreateEvent("TreasureChests", (AnalyticsFacilitator.IAPLocation + ": Reduce time for " + CurrentTreasureInfo.TreasureChestId));
            }
        }

        protected virtual void OnUnlockAdClick()
        {
            VideoAdHandler.ShowRewardVideo(() => UnlockTreasure(true));
        }

        /// <summary>
        /// Buys an instant unlock with in-app currency, at one unit per started two hours. The time
        /// counted is the time left while Unlocking, otherwise the chest's WaitTime clamped at
        /// zero; for example, a WaitTime of 14400 costs 2. The chest unlocks only when PurchaseItem
        /// reports success.
        /// </summary>
        protected virtual void OnUnlockIAPCurrencyClick()
        {
            var ti = CurrentTreasureInfo;
            if (ti != null)
            {
                var treasure = Data.GetTreasureChest(ti.TreasureChestId);
                int cost = 0;
                if (_ts == TreasureState.Unlocking)
                {
                    var time = new TimeSpan(ti.RemainingTime - ProtectedTime.GetUTCTime().Ticks);
                    cost = Mathf.CeilToInt((float)(TimeSpan.FromTicks(time.Ticks).TotalSeconds / 7200f));
                }
                else
                {
                    cost = Mathf.Max(Mathf.CeilToInt(treasure.WaitTime / 7200f), 0);
                }
                if (Account.Instance.IapCurrencyProperty.PurchaseItem(cost, InstantUnlockButton.transform.position, treasure.Id))
                {
                    UnlockTreasure(false);
                }
            }
        }

        /// <summary>
        /// Finishes an unlock at once: setting Unlocking to true with RemainingTime -1 makes
        /// OnChanged report CanOpen. The pending notification is cancelled, then the screen
        /// refreshes and the data is saved. The ad flag only picks the analytics label.
        /// </summary>
        protected virtual void UnlockTreasure(bool ad = true)
        {
            var ti = CurrentTreasureInfo;
            if (ti != null)
            {
                ti.Unlocking = true;
                ti.RemainingTime = -1;
                PushNotification.RemoveLocalNotifications(ti.PushNotificationId);
                OnChanged();
                Data.Save();
                if (!UnityEngine.Application.isEditor && !IAPManager.Instance.TestMode)
                {
                    string pref = ad ? "Ad" : "Gem";
                    AnalyticsManager.CreateEvent("TreasureChests", (AnalyticsFacilitator.IAPLocation + ": " + pref + " Unlocked " + ti.TreasureChestId + " in slots"));
                }
            }
        }
    }
}
