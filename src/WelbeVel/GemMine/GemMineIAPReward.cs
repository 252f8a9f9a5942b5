/*
 * Gem-mine reward that hands out the first unpurchased product from an ordered list of IAP
 * products, plus random gold. GenerateRewards stores that product's index in ItemAmount, and
 * GetIcon and GetName use it to look the product up again for display. ClaimReward instead grants
 * whichever DefaultProduct is unpurchased at claim time, then pays the gold. The reward can be
 * generated only while at least one listed product is an unpurchased DefaultProduct.
 */
using DG.Tweening;
using System;
using WelbeVel.IAP;
using WelbeVel.IAP.UI;
using WelbeVel.Tools;
using UnityEngine;
using WelbeVel.IAP.Products;

namespace WelbeVel.GemMine {
	public class GemMineIAPReward : GemMineRewardBase {
		[Header("IAP Reward")]
		[SerializeField]
		protected Sprite _icon;
		[IAPProductsName]
		public string[] ProductId;

		[Header("Amount")]
		public MinMaxInt GoldMinMax;

		public override Sprite Icon {
			get {
				return _icon;
			}
		} // Icon

		public override bool CanGenerateRewards() {
			return GetProduct() != null;
		} // CanGenerateRewards

		public override Sprite GetIcon(GeneratedRewardSaveData data) {
			// Here ItemAmount is a product index, not a count; an out-of-range index or a
			// non-DefaultProduct falls back to the plain icon.
			if (data.ItemAmount < ProductId.Length) {
				IAPProduct product = Singleton<IAPManager>.Instance.GetProduct(ProductId[data.ItemAmount]);

				DefaultProduct dp = product as DefaultProduct;
				if (dp != null) {
					return dp.Sprite;
				}
			}

			return Icon;
		} // GetIcon

		public override string GetName(GeneratedRewardSaveData data) {
			if (data.ItemAmount < ProductId.Length) {
				IAPProduct product = Singleton<IAPManager>.Instance.GetProduct(ProductId[data.ItemAmount]);

				DefaultProduct dp = product as DefaultProduct;
				if (dp != null) {
					return dp.Titel;
				}
			}

			return string.Empty;
		} // GetName

		public override string GetItemAmount(GeneratedRewardSaveData data) {
			return string.Empty;
		} // GetItemAmount

		public override void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, Action callBack) {
			try {
				DefaultProduct dp = GetProduct();
				if (dp != null) {
					// Any exception from granting the product is logged and swallowed, so the gold
					// and the callback still run.
					dp.OnProductPurchase();
				}
			} catch (Exception e) {
				Debug.LogError("GemMineIAPReward Error:" + e);
			}
			ClaimGoldReward(data, UIWorldPos);

			DOVirtual.DelayedCall(1f, callBack.Invoke, true);
		} // ClaimReward

		public override GeneratedRewardSaveData GenerateRewards() {
			GeneratedRewardSaveData data = new GeneratedRewardSaveData();

			data.id = this.id;
			for (int i = 0; i < ProductId.Length; i++) {
				IAPProduct product = Singleton<IAPManager>.Instance.GetProduct(ProductId[i]);
				if (product != null) {
					if (!product.IsPurchased) {
						// If every product is purchased or missing, ItemAmount keeps its default
						// of 0 and points at the first product.
						data.ItemAmount = i;
						break;
					}
				}
			}
			data.GoldAmount = UnityEngine.Random.Range(GoldMinMax.Min, GoldMinMax.Max);
			// The 100000 offset keeps this priority far above a gem reward's; for example, 9 gems
			// and 99 gold give only 999 there.
			data.RewardPriority = data.GoldAmount + 100000;

			return data;
		} // GenerateRewards

		protected DefaultProduct GetProduct() {
			foreach (string id in ProductId) {
				IAPProduct product = Singleton<IAPManager>.Instance.GetProduct(id);
				DefaultProduct dp = product as DefaultProduct;
				if (dp != null && !product.IsPurchased) {
					return dp;
				}
			}
			return null;
		} // GetProduct
	} // GemMineIAPReward
} // WelbeVel.GemMine
