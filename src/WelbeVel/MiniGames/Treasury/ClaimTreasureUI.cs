/*
 * Drives the screen shown after a chest is won. Awake rolls a new unsaved chest into
 * _currentTreasure and wires the screen's claim, open and unlock buttons plus the per-slot
 * buttons. The player can claim that chest into a free slot, unlock a chest at once with a reward
 * video or IAP currency, or open a chest that is already unlocked. Opening passes the rewards from
 * Data.OpenTreasure to TreasureSceneLoaderUI and redraws when it returns. Handlers that take an
 * index act on _treasureInfoList, while the overloads that take TreasureInfoSaveData act on the
 * unclaimed chest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.Analytics;
using WelbeVel.Ads;
using WelbeVel.UI;
using Random = UnityEngine.Random;

namespace WelbeVel.MiniGames.Treasury
{
    public class ClaimTreasureUI : BaseTreasureUI
    {
        public UIButton ClaimButton;
        public UIButton OpenButton;
        public UIButton GemUnlockButton;
        public UIButton AdUnlockButton;

        public GameObject SlotsFull;
        
        public Text TitleText;
        public Image TreasureImage;
        
        [Header("Localization")]
        [I2.Loc.TermsPopup]
        public string ClaimLocalization;
        protected string _claimlocalized;

        [I2.Loc.TermsPopup]
        public string SlotsAreFullLocalization;
        protected string _slotsAreFullLocalized;
        
        /// <summary>
        /// SlotOnly entries copied from Data on enable, on claim and in UpdateSlotsUI; slot button
        /// i reads entry i, so it must be refreshed after any change to the saved list.
        /// </summary>
        protected List<TreasureInfoSaveData> _treasureInfoList;
        /// <summary>
        /// The chest won this time; it is SlotOnly but stays out of Data.TreasureSaveData until
        /// OnClaimButton adds it.
        /// </summary>
        protected TreasureInfoSaveData _currentTreasure;

        [Header("Open Treasure UI")]
        [MenuName]
        public string TreasureMenu;

        /// <summary>
        /// Last chest passed to an open handler.
        /// </summary>
        private TreasureInfoSaveData curInfo;
        
        protected override void Awake()
        {
            base.Awake();

            if (ClaimButton != null)
            {
                ClaimButton.onClick.AddListener(OnClaimButton);
            }

            if (OpenButton != null)
            {
                OpenButton.onClick.AddListener(() => OnOpenClick(_currentTreasure));
            }

            if (AdUnlockButton != null)
            {
                AdUnlockButton.onClick.AddListener(() => OnUnlockAdClick(_currentTreasure));
            }

            if (GemUnlockButton != null)
            {
                GemUnlockButton.onClick.AddListener(() => OnUnlockIAPCurrencyClick(_currentTreasure));
            }

            UpdateSlotsUI();

            GameManager gameManager = GameManager.Instance;

            // A Neptune-class ship rolls with multiplier 2. Other ships, or no GameManager, use
            // GetNewRandom's default of 1.
            if (gameManager != null && gameManager.Player.GetComponent<Player>().PlayerShipData.ShipClass == ShipClass.Neptune)
            {
                // save is false, so the chest lives only in memory until claimed.
                _currentTreasure = Data.GetNewRandom(true, false, 2);
            }
            else
            {
                _currentTreasure = Data.GetNewRandom(true, false);
            }
            
            AnalyticsManager.CreateEvent("TreasureChests", "Game: Received: " + _currentTreasure.TreasureChestId);
        }

        protected override void OnEnable()
        {
            if (GameManager.Instance != null)
            {
                // A true flag means this chest was already dealt with, so the screen hides and the
                // loot step runs. The flag is set afterwards so that any later enable takes that
                // route.
                if (GameManager.Instance.TreasureHandled)
                {
                    gameObject.SetActive(false);
                    
                    EventManager.ShowLoot();
                }
                
                GameManager.Instance.TreasureHandled = true;
            }
            
            // Read before base.OnEnable, because the SetLocalizationText call made there redraws
            // the screen from this state.
            _treasureInfoList = Data.GetSavedSlotOnlyTreasureSlots();
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventManager.ShowLoot();
        }

        protected override void SetLocalizationText()
        {
            // Unlike the base version this does not call OnChanged, so _slotOnlyTreasureIndex is
            // refreshed only when Data raises OnChanged on a Load or Save.
            _claimlocalized = ScriptLocalization.Get(ClaimLocalization);
            _slotsAreFullLocalized = ScriptLocalization.Get(SlotsAreFullLocalization);

            SetTreasureUI();
        }

        protected void SetTreasureUI()
        {
            TreasureChest treasureChest = Data.GetTreasureChest(_currentTreasure);

            if (treasureChest != null)
            {
                if (TreasureImage != null)
                {
                    TreasureImage.sprite = treasureChest.Icon;
                }

                if (TitleText != null)
                {
                    TitleText.text = treasureChest.ItemName;
                }
            }
            
            if (OpenButton != null)
            {
                // Open shows only for a chest with Unlocking set and RemainingTime -1, the state
                // UnlockTreasure leaves.
                OpenButton.gameObject.SetActive(_currentTreasure.Unlocking && _currentTreasure.RemainingTime == -1);
            }

            // Only the button that matches the chest's UnlockType is switched on; this method
            // never switches either one off.
            if (treasureChest.UnlockType == UnlockType.Ad)
            {
                if (AdUnlockButton != null)
                {
                    AdUnlockButton.gameObject.SetActive(true);
                }
            }
            else
            {
                if (GemUnlockButton != null)
                {
                    GemUnlockButton.gameObject.SetActive(true);
                    // Full-wait price: WaitTime seconds over GemPerSecondRatio, rounded up. A
                    // WaitTime of 10800 gives 1.5, shown as 2.
                    GemUnlockButton.Text.text = Mathf.CeilToInt(treasureChest.WaitTime/TreasuryItemsData.GemPerSecondRatio).ToString();
                }
            }
        }

        protected void Update()
        {
            UpdateSlotTimers();
        }

        protected virtual void UpdateSlotTimers()
        {
            // Slot i uses the i-th SlotOnly position from _slotOnlyTreasureIndex, and slots past
            // that list are left untouched. Only entries with a running timer (RemainingTime >= 0)
            // have their text redrawn each frame.
            for (int i = 0; i < SlotItems.Length; i++)
            {
                TreasurySlotItem slotItem = SlotItems[i];

                if (i < _slotOnlyTreasureIndex.Count)
                {
                    int index = _slotOnlyTreasureIndex[i];

                    TreasureInfoSaveData data = Data.TreasureSaveData[index];

                    if (data != null && data.RemainingTime >= 0)
                    {
                        slotItem.SetBottomText(data);
                    }
                }
            }
        }

        protected override void CreateSlotItems()
        {
            base.CreateSlotItems();

            for (int i = 0; i < SlotItems.Length; i++)
            {
                int tempIndex = i;
                SlotItems[i].OpenButton.onClick.AddListener(() => OnOpenClick(tempIndex));
                SlotItems[i].AdButton.onClick.AddListener(() => OnUnlockAdClick(tempIndex));
                SlotItems[i].GemUnlockButton.onClick.AddListener(() => OnUnlockIAPCurrencyClick(tempIndex));
            }
        }

        protected virtual void UpdateSlotsUI()
        {
            if (Data == null)
            {
                return;
            }
            
            _treasureInfoList = Data.GetSavedSlotOnlyTreasureSlots();

            int activeSlots = 0;
            for (int i = 0; i < SlotItems.Length; i++)
            {
                TreasurySlotItem slotItem = SlotItems[i];
                // The first _treasureInfoList.Count slots are filled in save order; the others are
                // switched off.
                if (i < _treasureInfoList.Count)
                {
                    TreasureInfoSaveData info = _treasureInfoList[i];

                    TreasureChest treasureChest = Data.GetTreasureChest(info);

                    activeSlots++;

                    slotItem.SetState(true);
                    slotItem.SetIcon(treasureChest.Icon);

                    slotItem.SetBottomText(info);
                    
                    // A locked chest, or one whose timer is still running, hides Open and offers
                    // an instant unlock. An unlocked chest with RemainingTime -1 shows only Open.
                    if (info.SlotOnly && (info.Unlocking == false || info.RemainingTime > -1))
                    {
                        slotItem.OpenButton.gameObject.SetActive(false);
                        if (treasureChest.UnlockType == UnlockType.Ad)
                        {
                            slotItem.AdButton.gameObject.SetActive(true);
                            slotItem.GemUnlockButton.gameObject.SetActive(false);
                        }
                        else
                        {
                            slotItem.AdButton.gameObject.SetActive(false);
                            slotItem.GemUnlockButton.gameObject.SetActive(true);
                            
                            if (info.RemainingTime > -1)
                            {
                                // RemainingTime holds the UTC tick count at which the timer ends,
                                // so subtracting now leaves the ticks still to wait. For example,
                                // 3600 seconds left gives 3600/7200 = 0.5, shown as 1 gem.
                                TimeSpan impliedTimeSpan = new TimeSpan(info.RemainingTime - WelbeVel.TimeTools.ProtectedTime.GetUTCTime().Ticks);
                                slotItem.GemUnlockButton.Text.text = Mathf.CeilToInt((float) (TimeSpan.FromTicks(impliedTimeSpan.Ticks).TotalSeconds / TreasuryItemsData.GemPerSecondRatio)).ToString();
                            }
                            else
                            {
                                // No timer started yet, so the full WaitTime is priced.
                                slotItem.GemUnlockButton.Text.text = Mathf.CeilToInt(treasureChest.WaitTime/TreasuryItemsData.GemPerSecondRatio).ToString();
                            }
                        }
                    }
                    else
                    {
                        slotItem.OpenButton.gameObject.SetActive(true);
                        slotItem.AdButton.gameObject.SetActive(false);
                        slotItem.GemUnlockButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    slotItem.SetState(false);
                }
            }

            if (ClaimButton != null)
            {
                // Claiming is allowed while fewer slots are filled than MaxSlots; when it is not,
                // the SlotsFull notice shows.
                ClaimButton.Interactable = activeSlots < Data.MaxSlots;
                SlotsFull.SetActive(ClaimButton.Interactable == false);
            }
        }

        protected virtual void OnClaimButton()
        {
            // The claim goes ahead only if there is room.
            if (Data.HasFreeSlot())
            {
                // Adding and saving raises OnChanged, which refreshes the base slot indices before
                // the redraw below.
                Data.TreasureSaveData.Add(_currentTreasure);
                Data.Save();
                _treasureInfoList = Data.GetSavedSlotOnlyTreasureSlots();
                
                UpdateSlotsUI();
                
                // Marks the chest as dealt with so a later OnEnable hides this screen.
                GameManager.Instance.TreasureHandled = true;

                EventManager.ShowLoot();

                AnalyticsManager.CreateEvent("TreasureChests", "Game: Claimed Chest");
                
                MenuManager.Instance.CloseMenu(TreasureMenu);
            }
        }

        protected virtual void OnOpenClick(int index)
        {
            // Data.OpenTreasure(string) removes the first saved entry with this TreasureChestId,
            // rolls its rewards and saves.
            curInfo = _treasureInfoList[index];
            
            // The callback redraws the slots and the won chest once the treasure scene returns.
            TreasureSceneLoaderUI.OpenTreasure(new TreasureReward(curInfo,Data.OpenTreasure(curInfo.TreasureChestId)), () =>
            {
                UpdateSlotsUI();
                SetTreasureUI();
            });

            AnalyticsManager.CreateEvent("TreasureChests", "Game: Opened Slot Chest");
        }

        protected virtual void OnOpenClick(TreasureInfoSaveData treasure)
        {
            curInfo = treasure;
            GameManager.Instance.TreasureHandled = true;
            // This overload rolls rewards for the given chest without removing any saved entry,
            // then saves.
            TreasureSceneLoaderUI.OpenTreasure(new TreasureReward(treasure,Data.OpenTreasure(treasure)), () =>
            {
                UpdateSlotsUI();
                SetTreasureUI();
            });

            AnalyticsManager.CreateEvent("TreasureChests", "Game: Opened Unclaimed Chest");
        }

        protected virtual void OnUnlockAdClick(int index)
        {
            // The unlock happens only inside the callback handed to ShowRewardVideo.
            VideoAdHandler.ShowRewardVideo(() => UnlockTreasure(index));
        }

        protected virtual void OnUnlockAdClick(TreasureInfoSaveData treasure)
        {
            VideoAdHandler.ShowRewardVideo(() => UnlockTreasure(treasure, true, true));
        }

        protected virtual void OnUnlockIAPCurrencyClick(int index)
        {
            TreasureInfoSaveData data = _treasureInfoList[index];

            // false tags the unlock as a slot chest for analytics.
            OnUnlockIAPCurrencyClick(data, false);
        }

        protected virtual void OnUnlockIAPCurrencyClick(TreasureInfoSaveData treasure, bool unclaimed = true)
        {
            if (treasure != null)
            {
                TreasureChest treasureChest = Data.GetTreasureChest(treasure.TreasureChestId);

                int gemsRequired;

                // Uses the same pricing as UpdateSlotsUI, so the amount charged matches the number
                // shown on the slot.
                if (treasure.RemainingTime > -1)
                {
                    TimeSpan impliedTimeSpan = new TimeSpan(treasure.RemainingTime - WelbeVel.TimeTools.ProtectedTime.GetUTCTime().Ticks);
                    gemsRequired = Mathf.CeilToInt((float) (TimeSpan.FromTicks(impliedTimeSpan.Ticks).TotalSeconds / TreasuryItemsData.GemPerSecondRatio));
                }
                else
                {
                    gemsRequired = Mathf.CeilToInt(treasureChest.WaitTime/TreasuryItemsData.GemPerSecondRatio);
                }

                // PurchaseItem decides whether the spend goes through, and only a true result
                // unlocks the chest.
                if (Account.Instance.IapCurrencyProperty.PurchaseItem(gemsRequired, GemUnlockButton.transform.position,"Unlock: "+treasureChest.ItemName))
                {
                    UnlockTreasure(treasure, unclaimed, false);
                }
            }
        }

        protected virtual void UnlockTreasure(int index)
        {
            // ad is true because this overload is reached only through OnUnlockAdClick(int).
            UnlockTreasure(_treasureInfoList[index], false, true);
        }

        /// <summary>
        /// Instant unlock: RemainingTime -1 marks the chest as ready to open; the save raises
        /// OnChanged.
        /// </summary>
        protected virtual void UnlockTreasure(TreasureInfoSaveData treasure, bool unclaimed = true, bool ad = true)
        {
            if (treasure != null)
            {
                treasure.Unlocking = true;
                treasure.RemainingTime = -1;
                Data.Save();
            }

            UpdateSlotsUI();
            SetTreasureUI();

            // Analytics events are sent only in device builds with IAP test mode off.
            if (Application.isEditor == false && Singleton<WelbeVel.IAP.IAPManager>.Instance.TestMode == false)
            {
                string freemoney = ad ? "Ad" : "Gem";    
                if (unclaimed)
                {
                    AnalyticsManager.CreateEvent("TreasureChests", "Game: " + freemoney + " Unlocked Unclaimed " + treasure.TreasureChestId);
                }
                else
                {
                    AnalyticsManager.CreateEvent("TreasureChests", "Game: " + freemoney + " Unlocked " + treasure.TreasureChestId + " in slots");
                }
            }
        }
    }
}
