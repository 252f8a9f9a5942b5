/*
 * Serializable record of one rolled reward; ItemAmount is a count, but a product index for IAP
 * rewards.
 */
using System;

namespace WelbeVel.GemMine {
	[Serializable]
	public class GeneratedRewardSaveData {
		public string id;
		public int ItemAmount;
		public int GoldAmount;
		public float RewardPriority;
		public RewardState State;
	} // GeneratedRewardSaveData
} // WelbeVel.GemMine
