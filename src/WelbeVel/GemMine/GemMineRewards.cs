/*
 * Drives a page of gem mine reward buttons that refreshes whenever GemMineCollectedGems reports a
 * change while the page is enabled. Each refresh first updates reward states and saves them, then
 * redraws the buttons. A click on an unlocked button claims that reward after a short delay. That
 * button is left out of redraws until the claim's callback runs and triggers another refresh. Load
 * and CreateButtons must both have run before MenuUpdate, because it reads _saveData and
 * _collectButtons.
 */
namespace WelbeVel.GemMine {
    using System;
    using DG.Tweening;
    using Hub;
    using IAP;
    using IAP.Products;
    using IAP.UI;
    using Serialize;
    using UnityEngine;

    public class GemMineRewards : PageBase {
        [HeaderAttribute("GemMine Rewards")]
        public GemMineRewardsData GemMineRewardsData;

        public GemMineCollectButton CollectButtonPrefab;

        public GameObject CollectArrows;

        public Transform SpawnParent;

        [Space]
        public int MaxSpawn = 4;

        [HeaderAttribute("IAP")]
        [IAPProductsName]
        public string ProductId;

        [HeaderAttribute("Buttons")]
        public UI.UIButton VideoAdButton;

        protected GemMineCollectButton[] _collectButtons;
        protected GemMineRewardsSaveData _saveData;
        protected int _effectWaitButton = -1;
        protected bool _showNewRewardsFx;
        protected IAPProduct _product;

        protected virtual void CreateButtons() {
            _collectButtons = new GemMineCollectButton[MaxSpawn];
            // Children are spawned alternating button then arrows; with MaxSpawn 4 the loop runs i
            // = 0..6, giving four buttons at even i and three arrows at odd i, so arrows sit only
            // between buttons.
            for (int i = 0, spawnIndex = 0; i < MaxSpawn * 2 - 1; i++) {
                var spawnType = i % 2;
                if (spawnType == 0) {
                    _collectButtons[spawnIndex] = Instantiate(CollectButtonPrefab, SpawnParent);
                    _collectButtons[spawnIndex].ButtonIndex = spawnIndex;
                    // A per-iteration copy is captured because a lambda over spawnIndex would read
                    // its final value, MaxSpawn, on every click.
                    var tempInt = spawnIndex;
                    _collectButtons[spawnIndex].OnClick += () => OnCollectButtonClick(tempInt);
                    spawnIndex++;
                }
                else {
                    Instantiate(CollectArrows, SpawnParent);
                }
            }
        }

        protected override void OnEnable() {
            base.OnEnable();
            // Subscribing here and unsubscribing in OnDisable limits refreshes to while the page
            // is enabled and avoids stacking handlers across enable cycles.
            GemMineCollectedGems.OnCollectedGemsUpdate += MenuUpdate;
        }

        protected override void OnDisable() {
            base.OnDisable();
            GemMineCollectedGems.OnCollectedGemsUpdate -= MenuUpdate;
        }

        protected override void Init() {
            Load();
            CreateButtons();
            _product = IAPManager.Instance.GetProduct(ProductId);
            if (VideoAdButton != null)
                VideoAdButton.onClick.AddListener(OnVideoAdButtonClick);
        }

        protected override void MenuUpdate() {
            CheckRewardsState();
            SetButtons();
        }

        protected void CheckRewardsState() {
            // A null array means no set exists yet; the collected reward count is passed as the
            // starting day index.
            if (_saveData.GenerateRewards == null)
                _saveData.GenerateRewards = GemMineRewardsData.GenerateRewards(GemMineCollectedGems.CollectedRewards, MaxSpawn);

            // allCollected reflects states on entry, so a reward unlocked in this pass still
            // counts as uncollected; an empty array leaves it true and forces regeneration.
            var allCollected = true;
            for (var i = 0; i < _saveData.GenerateRewards.Length; i++) {
                if (_saveData.GenerateRewards[i].State != RewardState.Collected)
                    allCollected = false;

                if (_saveData.GenerateRewards[i].State != RewardState.Collected &&
                    GemMineCollectedGems.CanUnlock(i))
                    _saveData.GenerateRewards[i].State = RewardState.UnLocked;
            }

            if (allCollected) {
                // When everything is collected, a fresh set replaces it, the next redraw glows,
                // and the amount GetRequiredGems gives for index 3 is subtracted.
                _saveData.GenerateRewards = GemMineRewardsData.GenerateRewards(GemMineCollectedGems.CollectedRewards, MaxSpawn);
                _showNewRewardsFx = true;
                GemMineCollectedGems.SubtractCollectedGem(GemMineCollectedGems.GetRequiredGems(3));
            }

            Save();
        }

        protected void SetButtons() {
            // Each button's UnlockDelay is 0.8 times the count of earlier non-collected buttons;
            // states Collected, UnLocked, Locked give delays 0, 0 and 0.8.
            var unLockDelay = 0;
            for (var i = 0; i < _collectButtons.Length; i++) {
                // The button whose claim is still pending keeps its current display until the
                // claim callback clears _effectWaitButton.
                if (_effectWaitButton == i)
                    continue;
                var saveData = _saveData.GenerateRewards[i];
                var reward = GemMineRewardsData.GetReward(saveData);
                var button = _collectButtons[i];
                button.UnlockDelay = unLockDelay * 0.8f;

                button.SetGemAmount(GemMineCollectedGems.GetRequiredGems(i));
                button.SetGoldAmount(saveData.GoldAmount);
                button.SetIcon(reward.GetIcon(saveData));
                button.SetItemAmountText(reward.GetItemAmount(saveData));
                button.SetName(reward.GetName(saveData));
                button.Setstate(saveData.State);
                if (_showNewRewardsFx)
                    button.PlayGlowEffect();

                if (saveData.State != RewardState.Collected)
                    unLockDelay++;
            }

            // The glow flag is one-shot, cleared after a single full pass.
            _showNewRewardsFx = false;
        }

        protected void Load() {
            // A null deserialization result falls back to a new save object, whose null
            // GenerateRewards makes CheckRewardsState generate a set.
            _saveData = SerializeToString.XmlDeserializeFromString<GemMineRewardsSaveData>(
                            SecurePlayerPrefs.GetString("GemMineRewards", string.Empty)) ??
                        new GemMineRewardsSaveData();
        }

        protected void Save() {
            SecurePlayerPrefs.SetString("GemMineRewards", SerializeToString.XmlSerializeToString(_saveData));
        }

        protected void OnCollectButtonClick(int index) {
            var rewardSaveData = _saveData.GenerateRewards[index];
            var collectButton = _collectButtons[index];

            if (rewardSaveData.State == RewardState.UnLocked) {
                // SetUpdate(true) makes the 0.6 second delay ignore Time.timeScale.
                DOVirtual.DelayedCall(0.6f, () => {
                    GemMineRewardsData.ClaimReward(rewardSaveData, collectButton.transform.position, () => {
                        _effectWaitButton = -1;
                        MenuUpdate();
                    });
                }).SetUpdate(true);
                // Set right away so any refresh during the delay leaves this button alone.
                _effectWaitButton = index;
                GemMineCollectedGems.AddCollectedReward(1);
            }
        }

        protected void OnVideoAdButtonClick() { }

        [Serializable]
        public class GemMineRewardsSaveData {
            public GeneratedRewardSaveData[] GenerateRewards;
        }
    }
}
