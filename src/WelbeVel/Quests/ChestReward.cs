/*
 * A quest reward asset that grants treasure chests by opening the treasure scene. The chest's
 * display name and icon are looked up by id in the global treasury database, and a custom sprite
 * takes priority over the chest's own icon. Rewards can be combined: each one yields a
 * TreasureInfo holding its chest id and amount, and the list overload opens all collected chests
 * in a single treasure scene call.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.MiniGames.Treasury;

namespace WelbeVel.Quests
{
    [Serializable]
    [CreateAssetMenu(fileName = "Chest Reward", menuName = "Warships/Rewards/Chest Reward")]
    public class ChestReward : QuestReward
    {
        [SerializeField, TreasureChestId]
        protected string _name;
        [SerializeField]
        protected Sprite _customSprite;

        [SerializeField]
        protected int _amount = 1;

        public override string Name
        {
            get
            {
                var chest = Database.Instance.GlobalTreasuryItems.GetTreasureChest(_name);
                // An unknown chest id gives an empty name rather than null.
                return (chest != null) ? chest.ItemName : string.Empty;
            }
        }
        public override string Key => "Chest";
        public override string Amount => "X" + _amount;

        public override Sprite Icon
        {
            get
            {
                // The database icon is used only when no custom sprite is set; if the chest id is
                // also not found, null is returned.
                if (_customSprite == null)
                {
                    var treasureChest = Database.Instance.GlobalTreasuryItems.GetTreasureChest(_name);
                    if (treasureChest != null)
                    {
                        return treasureChest.Icon;
                    }
                }

                return _customSprite;
            }
        }

        /// <summary>
        /// Same icon rule as Icon, but it looks up the chest id passed as key instead of this
        /// asset's own; amount is ignored.
        /// </summary>
        public override Sprite GetIcon(string key, int amount = 0)
        {
            if (_customSprite == null)
            {
                var treasureChest = Database.Instance.GlobalTreasuryItems.GetTreasureChest(key);
                if (treasureChest != null)
                {
                    return treasureChest.Icon;
                }
            }
            return _customSprite;
        }
        public override string GetName(string key, int amount = 0)
        {
            var chest = Database.Instance.GlobalTreasuryItems.GetTreasureChest(key);
            return (chest != null) ? chest.ItemName : string.Empty;
        }

        public override bool CanCombine => true;
        public override object GetCombinedItem()
        {
            return new TreasureInfo() { Name = _name, Amount = _amount };
        }

        public override void ClaimReward(System.Collections.Generic.List<object> combineItems, Vector3 UILocation, Action onComplete = null)
        {
            // Every entry must be a TreasureInfo, as produced by GetCombinedItem; any other type
            // makes Cast throw while the array is built.
            TreasureSceneLoaderUI.OpenTreasure(combineItems.Cast<TreasureInfo>().ToArray(), onComplete);
        }

        public override void ClaimReward(Vector3 UILocation, Action onComplete = null)
        {
            // Passes this asset's amount, with its chest id as the key, so one chest type opens
            // once.
            ClaimReward(UILocation, _amount, _name, onComplete);
        }
        public override void ClaimReward(Vector3 UILocation, int amount, string key = "", Action onComplete = null)
        {
            TreasureSceneLoaderUI.OpenTreasure(new TreasureInfo() { Name = key, Amount = amount }, onComplete);
        }

    }
}
