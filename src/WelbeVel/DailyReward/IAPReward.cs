/*
 * A daily reward that grants the first unpurchased product from an ordered list of IAP product
 * ids. It falls back to AlternativeReward once the product is owned. GenerateRewards stores a
 * product index in ItemAmount, not an amount. GetIcon, GetName and GetItemAmount use that index to
 * show either the product or the alternative. ClaimReward runs the purchase handler of the first
 * unpurchased product, or hands the claim to AlternativeReward. CanGenerateRewards is true only
 * while some listed product is an unpurchased DefaultProduct.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;
using WelbeVel.Quests;

namespace WelbeVel.DailyReward
{
    public class IAPReward : RewardBase
    {
        [Header("IAP Reward")]
        [SerializeField]
        protected Sprite _icon;
        [IAPProductsName]
        public string[] ProductId;

        [Header("If the player already owns the reward take this reward")]
        public QuestReward AlternativeReward;

        [Space]
        public int RewardPriority;

        public override Sprite Icon
        {
            get
            {
                return _icon;
            }
        }

        public override bool CanGenerateRewards()
        {
            // Returns false once every listed product is purchased or missing from IAPManager.
            return (GetProduct() != null);
        }

        public override Sprite GetIcon(GeneratedRewardSaveData data)
        {
            // ItemAmount is a position in ProductId. An unpurchased product shows its own sprite;
            // otherwise the alternative's icon is shown if one is set, or the base Icon as a last
            // resort.
            if (data.ItemAmount < ProductId.Length)
            {
                var product = IAPManager.Instance.GetProduct(ProductId[data.ItemAmount]) as DefaultProduct;

                if (product != null && !product.IsPurchased)
                {
                    return product.Sprite;
                }
                else if (AlternativeReward != null)
                {
                    return AlternativeReward.Icon;
                }
            }

            return Icon;
        }

        public override string GetName(GeneratedRewardSaveData data)
        {
            if (data.ItemAmount < ProductId.Length)
            {
                var product = IAPManager.Instance.GetProduct(ProductId[data.ItemAmount]) as DefaultProduct;

                if (product != null && !product.IsPurchased)
                {
                    return product.Titel;
                }
                else if (AlternativeReward != null)
                {
                    return AlternativeReward.Name;
                }
            }
            return string.Empty;
        }

        public override string GetItemAmount(GeneratedRewardSaveData data)
        {
            // The amount text appears only when the product is already owned and an alternative
            // reward stands in; an unowned product shows no amount.
            var product = IAPManager.Instance.GetProduct(ProductId[data.ItemAmount]) as DefaultProduct;

            if (product != null && product.IsPurchased && AlternativeReward != null)
            {
                return AlternativeReward.Amount;
            }
            return string.Empty;
        }

        public override void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, System.Action callBack)
        {
            // GetProduct picks the first unpurchased product in list order, which is looked up
            // fresh at claim time and is not read from data.ItemAmount.
            var product = GetProduct();
            if (product != null && !product.IsPurchased)
            {
                if (product)
                {
                    try
                    {
                        if (product != null)
                        {
                            product.OnProductPurchase();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("Error:" + ex);
                    }
                }

                // Exceptions from the purchase handler are only logged, and the callback still
                // fires one second later in unscaled time.
                DOVirtual.DelayedCall(1, callBack.Invoke).SetUpdate(true);
            }
            else if (AlternativeReward != null)
            {
                AlternativeReward.ClaimReward(UIWorldPos, callBack);
            }
        }

        public override GeneratedRewardSaveData GenerateRewards()
        {
            GeneratedRewardSaveData saveData = new GeneratedRewardSaveData();
            saveData.id = id;

            // The loop stops at the first product IAPManager knows, and stores its index only if
            // that product is unpurchased. For ["a","b"], with "a" unknown and "b" unpurchased,
            // ItemAmount is 1. If "b" is already owned, ItemAmount stays 0.
            for (int i = 0; i < ProductId.Length; i++)
            {
                var product = IAPManager.Instance.GetProduct(ProductId[i]);

                if (product != null)
                {
                    if (!product.IsPurchased)
                    {
                        saveData.ItemAmount = i;
                    }
                    break;
                }
            }

            saveData.RewardPriority = RewardPriority;
            return saveData;
        }

        protected DefaultProduct GetProduct()
        {
            foreach (var item in ProductId)
            {
                var prdocut = IAPManager.Instance.GetProduct(item) as DefaultProduct;

                if (prdocut != null && !prdocut.IsPurchased)
                {
                    return prdocut;
                }
            }

            return null;
        }
    }
}
