/*
 * Offers, as a quest reward, the first configured in-app product not yet purchased and shows it in
 * the treasure-chest screen. When no product is left it defers to a fallback QuestReward. The
 * Icon, Name and Amount getters choose between the override sprite, the product and the fallback.
 * The key-based GetIcon, GetName and ClaimReward look up the key directly and do not check the ID
 * list or purchase state. Combining is forwarded to the fallback and allowed only when no product
 * remains.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;
using WelbeVel.MiniGames.Treasury;

namespace WelbeVel.Quests
{
    [Serializable]
    [CreateAssetMenu(fileName = "IAP Reward", menuName = "Warships/Rewards/IAP Reward")]
    public class IAPReward : QuestReward
    {
        /// <summary>
        /// Order matters: GetProduct returns the first entry that resolves to an unpurchased
        /// DefaultProduct.
        /// </summary>
        [IAPProductsName]
        public string[] ProductId;

        /// <summary>
        /// When set, Icon returns it, while Name and Amount return empty strings without looking up
        /// any product.
        /// </summary>
        [SerializeField]
        protected Sprite _overrideSprite;
        [Header("If IAP is not available use this reward")]
        public QuestReward QuestReward;

        public override string Key { get { return "IAP"; } }
        /// <summary>
        /// Without an override it uses the product sprite, then the fallback's icon, and otherwise
        /// returns null.
        /// </summary>
        public override Sprite Icon
        {
            get
            {
                if (_overrideSprite == null)
                {
                    DefaultProduct product = GetProduct();
                    if (product != null)
                    {
                        return product.Sprite;
                    }
                    else if (QuestReward != null)
                    {
                        return QuestReward.Icon;
                    }
                }

                return _overrideSprite;
            }
        }

        /// <summary>
        /// Uses the product's raw Titel, which is not run through localization, unlike GetName.
        /// </summary>
        public override string Name
        {
            get
            {
                if (_overrideSprite == null)
                {
                    DefaultProduct product = GetProduct();
                    if (product != null)
                    {
                        return product.Titel;
                    }
                    else if (QuestReward != null)
                    {
                        return QuestReward.Name;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// An unknown key falls back to the override sprite, which may be null.
        /// </summary>
        public override Sprite GetIcon(string key, int amount = 0)
        {
            DefaultProduct product = IAPManager.Instance.GetProduct(key) as DefaultProduct;

            Sprite result = _overrideSprite;

            if (product != null)
            {
                result = product.Sprite;
            }

            return result;
        }

        /// <summary>
        /// Uses the localized LocalizedTitle term, falls back to the raw Titel when localization
        /// yields nothing, and returns empty for an unknown key.
        /// </summary>
        public override string GetName(string key, int amount = 0)
        {
            DefaultProduct product = IAPManager.Instance.GetProduct(key) as DefaultProduct;

            string result = string.Empty;

            if (product != null)
            {
                result = I2.Loc.ScriptLocalization.Get(product.LocalizedTitle);
            }

            if (string.IsNullOrEmpty(result) && product != null) result = product.Titel;

            return result;
        }

        /// <summary>
        /// For a product this shows its Description rather than a number.
        /// </summary>
        public override string Amount
        {
            get
            {
                if (_overrideSprite == null)
                {
                    DefaultProduct product = GetProduct();
                    if (product != null)
                    {
                        return product.Description;
                    }
                    else if (QuestReward != null)
                    {
                        return QuestReward.Amount;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Marks the product purchased, wraps its icon and title in a one-item TreasureReward for
        /// the "Legendary" chest and opens the treasure scene. onComplete runs 0.5 s after that
        /// scene reports back.
        /// </summary>
        public override void ClaimReward(Vector3 UILocation, Action onComplete = null)
        {
            DefaultProduct product = GetProduct();
            if(product != null)
            {
                product.OnProductPurchase();

                TreasureReward reward = new TreasureReward();
                reward.TreasureInfo = new TreasureInfoSaveData();

                reward.TreasureInfo.TreasureChestId = "Legendary"; 
                reward.Rewards = new List<TreasureItem>();

                // A runtime-only ScriptableObject carrying just the display data for the chest
                // screen.
                DummyTreasure item = ScriptableObject.CreateInstance<DummyTreasure>();
                item.icon = product.Sprite;
                item.itemName = product.Titel;
                reward.Rewards.Add(item);

                TreasureSceneLoaderUI.OpenTreasure(reward, () => {
                    if (onComplete != null)
                    {
                        DOVirtual.DelayedCall(0.5f, onComplete.Invoke);
                    }
                });
            }
            else if (QuestReward != null)
            {
                QuestReward.ClaimReward(UILocation, onComplete);
            }
            else if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }
        /// <summary>
        /// True only when every listed product is bought and the fallback itself combines, so
        /// grouping follows the fallback's combine id.
        /// </summary>
        public override bool CanCombine
        {
            get
            {
                if (QuestReward != null)
                {
                    return GetProduct() == null && QuestReward.CanCombine;
                }
                return false;
            }
        }

        /// <summary>
        /// This and the next two members forward to the fallback. ClaimRewards reaches them only
        /// when CanCombine is true, which requires a non-null QuestReward.
        /// </summary>
        public override string GetCombineId()
        {
            return QuestReward.GetCombineId();
        }

        public override object GetCombinedItem()
        {
            return QuestReward.GetCombinedItem();
        }

        public override void ClaimReward(List<object> combineItems, Vector3 UILocation, Action onComplete = null)
        {
            QuestReward.ClaimReward(combineItems, UILocation, onComplete);
        }

        /// <summary>
        /// Skips IDs that do not resolve to a DefaultProduct or that are already purchased, and
        /// returns null when none qualify.
        /// </summary>
        protected DefaultProduct GetProduct()
        {
            foreach(string productID in ProductId)
            {
                var iap = IAPManager.Instance.GetProduct(productID);
                DefaultProduct product = iap as DefaultProduct;

                if(product != null && !iap.IsPurchased)
                {
                    return product;
                }
            }

            return null;
        }

        /// <summary>
        /// An unknown key falls back to QuestReward like the other overload, or just calls
        /// onComplete when there is no fallback.
        /// </summary>
        public override void ClaimReward(Vector3 UILocation, int amount, string key = "", Action onComplete = null)
        {
            // The amount argument is not used, and the fallback is called through its amount-less
            // overload.
            DefaultProduct product = IAPManager.Instance.GetProduct(key) as DefaultProduct;
            if(product != null)
            {
                product.OnProductPurchase();

                TreasureReward reward = new TreasureReward();
                reward.TreasureInfo = new TreasureInfoSaveData();

                reward.TreasureInfo.TreasureChestId = "Legendary"; 
                reward.Rewards = new List<TreasureItem>();

                DummyTreasure item = ScriptableObject.CreateInstance<DummyTreasure>();
                item.icon = product.Sprite;
                item.itemName = product.Titel;
                reward.Rewards.Add(item);

                TreasureSceneLoaderUI.OpenTreasure(reward, () => {
                    if (onComplete != null)
                    {
                        DOVirtual.DelayedCall(0.5f, onComplete.Invoke);
                    }
                });
            }
            else if (QuestReward != null)
            {
                QuestReward.ClaimReward(UILocation, onComplete);
            }
            else if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }
    }
}
