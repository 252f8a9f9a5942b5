/*
 * Gem-mine reward that grants a random amount of premium currency plus random gold.
 * GenerateRewards rolls both amounts and a sort priority into a save record. ClaimReward pays the
 * item amount at once and the gold 1.5 seconds later through the base class. It invokes the
 * callback one second after that, with both delays ignoring time scale.
 */
using DG.Tweening;
using I2.Loc;
using System;
using WelbeVel.Tools;
using Newtonsoft.Json;
using UnityEngine;

namespace WelbeVel.GemMine {

	public class GemMineGemReward : GemMineRewardBase {
		[SerializeField]
		protected Sprite _icon;

		[Header("Amount")]
		public MinMaxInt AmountMinMax;
		public MinMaxInt GoldMinMax;

		[Header("Gem Reward")]
		[SerializeField]
		[TermsPopup]
		protected string _name = "GemMine/Gems";

		public override string Name {
			get {
				return ScriptLocalization.Get(_name);
			}
		} // Name

		public override Sprite Icon {
			get {
				return _icon;
			}
		} // Icon

		public override bool CanGenerateRewards() {
			return true;
		} // CanGenerateRewards

		public override void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, Action callBack) {
			Singleton<Account>.Instance.IapCurrencyProperty.AddCurrency(data.ItemAmount, UIWorldPos);

			DOVirtual.DelayedCall(1.5f, () => {
				ClaimGoldReward(data, UIWorldPos);
			}, true).OnComplete(() => {
				DOVirtual.DelayedCall(1f, callBack.Invoke, true);
			});
		} // ClaimReward

		public override GeneratedRewardSaveData GenerateRewards() {
			GeneratedRewardSaveData data = new GeneratedRewardSaveData();

			data.id = this.id;
			// The int overload of Random.Range excludes Max, so a 1..5 range rolls 1 to 4.
			data.ItemAmount = UnityEngine.Random.Range(AmountMinMax.Min, AmountMinMax.Max);
			data.GoldAmount = UnityEngine.Random.Range(GoldMinMax.Min, GoldMinMax.Max);
			// The item amount dominates the priority: 3 gems and 50 gold give 350.
			data.RewardPriority = data.ItemAmount * 100 + data.GoldAmount;

			return data;
		} // GenerateRewards
	} // GemMineGemReward
} // WelbeVel.GemMine
