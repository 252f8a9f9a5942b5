/*
 * Defines a reward that grants a random count of one named treasure chest, which is opened through
 * the treasure scene when claimed. Icon and Name look the chest up in the global database on every
 * read. They fall back to null or empty when no chest matches TreasureName.
 */
using UnityEngine;
using System;
using WelbeVel.Tools;
using DG.Tweening;
using WelbeVel.MiniGames.Treasury;
namespace WelbeVel.DailyReward
{
    public class TreasureChestReward : RewardBase
    {
        [TreasureChestId]
        [Header("TreasureChest")]
        public string TreasureName;
        [Header("Amount")]
        public MinMaxInt AmountMinMax;
        public int RewardPriority;

        public override Sprite Icon
        {
            get
            {
                var treasCH = Database.Instance.GlobalTreasuryItems.GetTreasureChest(TreasureName);
                if (treasCH != null)
                    return treasCH.Icon;
                return null;
            }
        }

        public override string Name
        {
            get
            {
                var treasCH = Database.Instance.GlobalTreasuryItems.GetTreasureChest(TreasureName);
                if (treasCH != null)
                    return treasCH.ItemName;
                return string.Empty;
            }
        }

        public override bool CanGenerateRewards()
        {
            return true;
        }

        public override string GetItemAmount(GeneratedRewardSaveData data)
        {
            // Shows the amount with an X prefix, for example X3.
            return "X" + data.ItemAmount.ToString();
        }

        public override void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, Action callBack)
        {
            TreasureInfo[] treasureInfos = new TreasureInfo[1] { new TreasureInfo() };
            treasureInfos[0].Name = TreasureName;
            treasureInfos[0].Amount = data.ItemAmount;
            // The caller's callback fires 1.2 seconds after the treasure scene reports back, not
            // when the claim starts.
            TreasureSceneLoaderUI.OpenTreasure(treasureInfos, () =>
            {
                DOVirtual.DelayedCall(1.2f, callBack.Invoke);
            });
        }

        public override GeneratedRewardSaveData GenerateRewards()
        {
            GeneratedRewardSaveData saveData = new GeneratedRewardSaveData();
            saveData.id = id;
            // Integer Random.Range excludes Max: with Min 2 and Max 5 the amount is 2, 3 or 4.
            saveData.ItemAmount = UnityEngine.Random.Range(AmountMinMax.Min, AmountMinMax.Max);
            // Bigger rolls sort later among random rewards; with RewardPriority 10, an amount of 3
            // gives 13.
            saveData.RewardPriority = saveData.ItemAmount + RewardPriority;
            return saveData;
        }
    }
}
