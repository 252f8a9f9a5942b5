/*
 * Base ScriptableObject for gem-mine reward kinds. Each subclass decides whether it can be
 * offered, rolls a GeneratedRewardSaveData tagged with its id and later claims from that record.
 * The display methods default to the Icon and Name properties and the stored ItemAmount.
 * ClaimGoldReward pays the record's GoldAmount in hard currency.
 */
using System;
using UnityEngine;
using WelbeVel.Tools;

namespace WelbeVel.GemMine {
	public abstract class GemMineRewardBase : ScriptableObject {
		[SerializeField]
		[UniqueIdentifier]
		protected string _id;

		public virtual string id {
			get {
				return _id;
			}
		} // id

		public virtual Sprite Icon {
			get {
				return null;
			}
		} // Icon

		public virtual string Name {
			get {
				return string.Empty;
			}
		} // Name

		public virtual string GetItemAmount(GeneratedRewardSaveData data) {
			return data.ItemAmount.ToString();
		} // GetItemAmount

		public virtual Sprite GetIcon(GeneratedRewardSaveData data) {
			return Icon;
		} // GetIcon

		public virtual string GetName(GeneratedRewardSaveData data) {
			return Name;
		} // GetName

		public abstract bool CanGenerateRewards();

		public abstract GeneratedRewardSaveData GenerateRewards();

		public abstract void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, Action callback);

		protected virtual void ClaimGoldReward(GeneratedRewardSaveData data, Vector3 UIWorldPos) {
			Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(data.GoldAmount, UIWorldPos);
		} // ClaimGoldReward
	} // GemMineRewardBase
} // WelbeVel.GemMine
