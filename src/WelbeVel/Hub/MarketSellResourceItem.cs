/*
 * A market tile whose add bar shows only the amount being added against the maximum, without the
 * owned amount beneath it; e.g. 20 of 100 fills 0.2 whatever the player owns. It leaves the state
 * visuals as they are after the change.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Hub
{
	public class MarketSellResourceItem : MarketResourceItem
	{
		public override void SetAddAmount(int value, bool animate = true)
		{
			_addAmount = value; // before set state
			if (_addAmountTween != null)
			{
				_addAmountTween.Kill();
			}

			if (CurrentAmountText != null)
			{
				CurrentAmountText.gameObject.SetActive(CurrentState == StateType.Selected || value != 0);
				CurrentAmountText.text = value.ToString();
			}

			if (AddAmountImage != null)
			{
				float fill = value == 0 ? 0 : (float)_addAmount / _maxAmount;
				if (animate)
				{
					_addAmountTween = AddAmountImage.DOFillAmount(fill, 1f).SetEase(Ease.InOutElastic);
				}
				else
				{
					AddAmountImage.fillAmount = fill;
				}
			}
		}
	}
}
