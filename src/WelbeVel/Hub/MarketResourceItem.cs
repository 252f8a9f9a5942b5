/*
 * Drives one resource tile of the market: an icon, a bar for the player's amount, a second bar for
 * the amount being added, a count text, and visuals for the unlocked, selected or locked state.
 * SetMaxAmount should come before the amount setters, since their fills divide by the stored
 * maximum. Each amount setter ends in SetState, which recomputes visibility and fading from the
 * stored amounts. A hidden copy of the icon plays a grow-and-fade pulse when the stack amount
 * changes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.Hub
{
	public class MarketResourceItem : MonoBehaviour
	{
		public enum StateType
		{
			UnLocked,
			Selected,
			Locked
		}

		public UIButton Button;
		[Space]
		public Image Icon;
		public Image CurrentAmountImage;
		public Image AddAmountImage;
		public Image BackgroundTimer;
		/// <summary>
		/// Copy of Icon made in Awake, drawn above it and used only for the pulse in PlayIconFx.
		/// </summary>
		protected Image _iconFx;
		[Space]
		public Text CurrentAmountText;
		public Text Price;
		[Space]
		public GameObject GrayPlane;
		public GameObject Locked;
		public GameObject UnLocked;
		[Space]
		public GameObject Frame;
		public CanvasGroup CanvasGroup;
		[Space]
		public Color AmountColorNormal = Color.white;
		public Color AmountColorSelected = Color.white;
		public float MaxAlpha = 0.6f;

		protected int _maxAmount;
		protected int _playerAmount;
		protected int _stackAmount;
		protected int _addAmount;

		protected Tween _currentAmountTween;
		protected Tween _addAmountTween;

		public ItemStats Stats { get; protected set; }

		public StateType CurrentState { get; protected set; }

		protected Tween[] IconFxTween = new Tween[2];

		protected void Awake()
		{
			if (Icon != null)
			{
				// SetSiblingIndex(int.MaxValue) moves the copy to the last sibling, so it draws
				// over the original icon.
				var clone = Instantiate(Icon.gameObject, Icon.transform.parent);
				var tClone = clone.transform as RectTransform;
				var tIcon = Icon.transform as RectTransform;

				tClone.localScale = tIcon.localScale;
				tClone.localRotation = tIcon.localRotation;
				tClone.anchoredPosition3D = tIcon.anchoredPosition3D;
				tClone.SetSiblingIndex(int.MaxValue);

				_iconFx = clone.GetComponent<Image>();
				clone.SetActive(false);
			}
		}

		public virtual void SetProduct(ItemStats stats)
		{
			Stats = stats;

			if (Icon != null)
			{
				Database.Item itemDatabase = Database.Instance.GetItem(stats.ItemType);
				if (itemDatabase != null)
				{
					Icon.sprite = itemDatabase.Icon;
					_iconFx.sprite = itemDatabase.Icon;
				}
			}
		}

		public virtual void SetMaxAmount(int value)
		{
			_maxAmount = value;
			if (CurrentAmountImage != null)
			{
				// A zero maximum gives an empty bar instead of a division by zero.
				CurrentAmountImage.fillAmount = _maxAmount == 0 ? 0 : (float)_playerAmount / _maxAmount;
			}

			if (AddAmountImage != null)
			{
				AddAmountImage.fillAmount = _maxAmount == 0 ? 0 : (float)_addAmount / _maxAmount;
			}
		}

		public virtual void SetPrice(int value)
		{
			if (Price != null)
			{
				Price.text = value.ToString();
			}
		}

		public virtual void SetCurrentPlayerAmount(int value, bool animate = true)
		{
			_playerAmount = value;

			// The old tween is killed so two fills don't animate the same image at once.
			if (_currentAmountTween != null)
			{
				_currentAmountTween.Kill();
			}

			if (CurrentAmountImage != null)
			{
				// E.g. 30 owned of 120 fills a quarter of the bar.
				float fill = _maxAmount == 0 ? 0 : (float)value / _maxAmount;
				if (animate)
				{
					// SetUpdate(true) makes the tween run on unscaled time, so it still plays
					// while the game is paused.
					_currentAmountTween = CurrentAmountImage.DOFillAmount(fill, 1f).SetEase(Ease.InOutElastic).SetUpdate(true);
				}
				else
				{
					CurrentAmountImage.fillAmount = fill;
				}
			}

			SetState(CurrentState);
		}

		public virtual void SetAddAmount(int value, bool animate = true)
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
				// The add bar holds owned plus added, so its part beyond the owned bar marks the
				// added amount; 30 owned and 20 added of 100 give 0.5.
				float fill = value == 0 ? 0 : (float)(_playerAmount + _addAmount) / _maxAmount;
				if (animate)
				{
					_addAmountTween = AddAmountImage.DOFillAmount(fill, 1f).SetEase(Ease.InOutElastic).SetUpdate(true);
				}
				else
				{
					AddAmountImage.fillAmount = fill;
				}
			}

			SetState(CurrentState);
		}

		public virtual void SetState(StateType state)
		{
			CurrentState = state;

			if (Button != null)
			{
				Button.Selected = state == StateType.Selected;
				Button.Interactable = state != StateType.Locked;
			}

			if (Locked != null)
			{
				Locked.SetActive(state == StateType.Locked);
			}

			if (UnLocked != null)
			{
				UnLocked.SetActive(state != StateType.Locked);
			}

			if (CurrentAmountText != null)
			{
				CurrentAmountText.gameObject.SetActive(state == StateType.Selected || (state != StateType.Locked && _addAmount != 0));
				CurrentAmountText.color = state == StateType.Selected ? AmountColorSelected : AmountColorNormal;
			}

			if (GrayPlane != null)
			{
				// The gray plane covers both selected and locked tiles.
				GrayPlane.SetActive(state != StateType.UnLocked);
			}

			// The tile is fully opaque and framed when the player owns some, is adding some or has
			// it selected; otherwise its alpha drops to MaxAlpha.
			bool grayPlaneActiv = (_playerAmount != 0 || _addAmount != 0 || state == StateType.Selected);
			if (CanvasGroup != null)
			{
				CanvasGroup.alpha = grayPlaneActiv ? 1f : MaxAlpha;
			}

			if (Frame != null)
			{
				Frame.SetActive(grayPlaneActiv);
			}
		}

		public void SetBackGroundTimer(float value)
		{
			if(BackgroundTimer!=null)
			{
				BackgroundTimer.fillAmount = value;
			}
		}

		public void SetStackAmount(int value, bool playFx = false)
		{
			// The pulse plays only when asked for and when the value actually changed.
			if (_stackAmount != value && playFx)
			{
				PlayIconFx();
            }
			_stackAmount = value;
		}

		public void PlayIconFx()
		{
			_iconFx.gameObject.SetActive(true);
			_iconFx.color = Color.white;
			_iconFx.transform.localScale = Vector3.one;
			_iconFx.transform.localRotation = Quaternion.identity;

			// Running tweens are killed so a repeated pulse restarts from full size and colour.
			foreach (var tween in IconFxTween) {
				if (tween != null)
				{
					tween.Kill();
				}
			}

			IconFxTween[0] = _iconFx.transform.DOScale(2f, 1f).SetUpdate(true);
            IconFxTween[1] = _iconFx.DOFade(0f, 1f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
			{
				_iconFx.gameObject.SetActive(false);
			});
		}
	}
}
