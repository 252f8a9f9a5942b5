/*
 * Gem-mine reward that awards several copies of one treasure chest plus random gold. Icon and Name
 * look the chest up in the global treasury database by TreasureName on every read, and fall back
 * to null or an empty string when the chest is unknown. ClaimReward opens the treasure scene with
 * a single entry. It pays the gold only when that flow calls back, then invokes the caller's
 * callback 1.5 seconds later.
 */
using DG.Tweening;
using I2.Loc;
using System;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.Tools;
using Newtonsoft.Json;
using UnityEngine;

namespace WelbeVel.GemMine {

	public class GemMineTreasureChestReward : GemMineRewardBase {
		[Header("TreasureChest")]
		[TreasureChestId]
		public string TreasureName;

		[Header("Amount")]
		public MinMaxInt AmountMinMax;
		public MinMaxInt GoldMinMax;

		public override Sprite Icon {
			get {
				TreasureChest chest = Singleton<Database>.Instance.GlobalTreasuryItems.GetTreasureChest(TreasureName);
				if (chest != null) {
					return chest.Icon;
				}

				return null;
			}
		} // Icon

		public override string Name {
			get {
				TreasureChest chest = Singleton<Database>.Instance.GlobalTreasuryItems.GetTreasureChest(TreasureName);
				if (chest != null) {
					return chest.ItemName;
				}

				return string.Empty;
			}
		} // Name

		public override bool CanGenerateRewards() {
			return true;
		} // CanGenerateRewards

		public override string GetItemAmount(GeneratedRewardSaveData data) {
			return "X" + data.ItemAmount;
		} // GetItemAmount

		public override void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, Action callBack) {
			TreasureInfo[] info = new TreasureInfo[1];
			info[0] = new TreasureInfo();
			info[0].Name = TreasureName;
			info[0].Amount = data.ItemAmount;
			TreasureSceneLoaderUI.OpenTreasure(info, () => {
				ClaimGoldReward(data, UIWorldPos);
				DOVirtual.DelayedCall(1.5f, callBack.Invoke, true);
			});
		} // ClaimReward

		public override GeneratedRewardSaveData GenerateRewards() {
			GeneratedRewardSaveData data = new GeneratedRewardSaveData();

			data.id = this.id;
			// Max is exclusive for the int Random.Range, so an AmountMinMax of 1..3 yields 1 or 2
			// chests.
			data.ItemAmount = UnityEngine.Random.Range(AmountMinMax.Min, AmountMinMax.Max);
			data.GoldAmount = UnityEngine.Random.Range(GoldMinMax.Min, GoldMinMax.Max);
			// Unlike the gem reward, the chest count is not weighted here, so 2 chests and 40 gold
			// give 42.
			data.RewardPriority = data.ItemAmount + data.GoldAmount;
			
			return data;
		} // GenerateRewards
	} // GemMineTreasureChestReward
} // WelbeVel.GemMine
