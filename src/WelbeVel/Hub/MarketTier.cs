/*
 * Groups market tiles under one tier heading. Tiles are moved under its content with scale and
 * rotation reset. The heading shows the tier number counted from 1 with a localised prefix, or the
 * red unlock text when SetLocked gets false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Hub
{
	public class MarketTier : MonoBehaviour
	{
		public Text TierText;

		[Space]
		public Transform Content;

		protected int _tierNumber;

		public virtual void SetTier(int tier)
		{
			_tierNumber = tier;
		}

		public virtual void SetMarketResourceItem(MarketResourceItem ResourceItem)
		{
			ResourceItem.transform.SetParent(Content);
			ResourceItem.transform.localScale = Vector3.one;
			ResourceItem.transform.localRotation = Quaternion.identity;
		}

		public virtual void SetLocked(bool value)
		{
			if (TierText != null)
			{
				if(value)
				{
					string text = I2.Loc.ScriptLocalization.Get("Market/Tier");
					TierText.text = string.Format("{0} {1}", text, _tierNumber + 1);
				}
				else
				{
					string text = I2.Loc.ScriptLocalization.Get("Market/UnlockMarket");
					TierText.text = "<color=#FF0000FF>" + string.Format("{0} {1}", text, _tierNumber + 1) + "</color> ";
				}
			}
		}
	}
}
