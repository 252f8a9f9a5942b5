/*
 * Drives the gem-mine page, a timed mine unlocked by a purchase that fills a cart with gems over
 * MaxHours until the player collects them. MenuUpdate rebuilds the TimeInfo from saved data,
 * saves, and reads the gem count and hours from the menu tab. It then either starts a new run, or
 * spawns the saved gem icons and tweens the cart to the elapsed fraction. Each frame,
 * SetUIInformation recomputes time, cart position and texts from the TimeInfo. Collecting pays the
 * gems covered by the elapsed fraction, ends the run and calls MenuUpdate again.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using WelbeVel.Analytics;
using WelbeVel.Hub;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.UI;
using WelbeVel.Utility;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace WelbeVel.GemMine {
	public class GemMineUI : PageBase {
		[Header("GemMineUI")]
		[SerializeField]
		protected int MaxGems = 5;
		[SerializeField]
		protected long MaxHours = 24;
		public int MaxDays = 7;
		public int UnlockLvl = 1;
		public int MaxTreasures = 5;

		public GemItemUI[] GemsPrefabs;

		[Header("Treasures")]
		public MiniGames.Treasury.TreasuryItemsData TreasuryItemsData;
		public Transform SpawnParent;
		public GameObject TreasuryUI;

		[Header("IAP")]
		[IAP.UI.IAPProductsName]
		public string ProductId;
		protected IAPProduct _product;

		[Header("Cart")]
		public RectTransform Cart;
		public RectTransform StartPoint;
		public RectTransform EndPoint;
		public RectTransform[] CartGems;

		[Header("UI")]
		public Text PriceText;
		public UIButton BuyButton;
		public UIButton CollectGemsButton;
		public RectTransform GemImageSpawn;
		public Text InCardText;
		public Text RemainingTimeText;
		public Text NextGemTimeText;
		public Text GemMineCurrentState;

		[Header("Localization")]
		[I2.Loc.TermsPopup]
		public string ActiveStateLocalization = "GemMine/Active";
		[I2.Loc.TermsPopup]
		public string InActiveStateLocalization = "GemMine/InActive";
		[I2.Loc.TermsPopup]
		public string DayLocalization = "GemMine/Day";
		[I2.Loc.TermsPopup]
		public string DaysLocalization = "GemMine/Days";
		[I2.Loc.TermsPopup]
		public string FullLocalization = "GemMine/Full";

		/// <summary>
		/// Cached translations, refreshed on enable and on each localization change, so per-frame
		/// text building does no lookups.
		/// </summary>
		protected string _activeStateLocalization;
		protected string _inActiveStateLocalization;
		protected string _dayLocalization;
		protected string _daysLocalization;
		protected string _fullLocalization;

		[Header("Cheats")]
		public long CheatTime;

		protected List<GemItemUI> _spawnedGems = new List<GemItemUI>();

		protected TimeInfo _timeInfo;
		protected Tween _cartTween;
		/// <summary>
		/// Last fraction passed to SetCartPosition; SetUIInformation counts gems in the cart from
		/// it.
		/// </summary>
		protected float _currentPos;

		protected GemMineSaveData _gemMineSaveData;
		protected GemMineTab _gemMineTab;

		protected override void Awake() {
			base.Awake();

			_gemMineSaveData = GemMineSaveData.Load();
			
			// Built with the serialized MaxHours; MenuUpdate rebuilds it and gives it the menu tab's
			// MaxHours.
			_timeInfo = new TimeInfo(_gemMineSaveData.Time, MaxHours);

			_product = Singleton<IAPManager>.Instance.GetProduct(ProductId);
			if (!_product.IsPurchased) {
				AnalyticsManager.CreateEvent("GemMine", "Opened while unpurchased");
			}

			if (PriceText != null && _product != null) {
				_product.GetProductMetadata((ProductMetadata metadata) => {
					PriceText.text = metadata.localizedPriceString;
				});
			}

			if (CollectGemsButton != null) {
				CollectGemsButton.onClick.AddListener(OnClickCollectGems);
			}

			if (BuyButton != null) {
				BuyButton.onClick.AddListener(OnClickBuy);
			}
		} // Awake

		protected override void OnEnable() {
			base.OnEnable();

			LocalizationManager.OnLocalizeEvent += SetLocalizationText;
			SetLocalizationText();

			Singleton<IAPManager>.Instance.OnPurchase.AddListener(OnProductPurchase);

			CheatTime = 0;

			if (_product != null) {
				_product.OnPurchase += MenuUpdate;
			}
			
		} // OnEnable

		protected override void OnDisable() {
			base.OnDisable();

			LocalizationManager.OnLocalizeEvent -= SetLocalizationText;

			Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);

			if (_product != null) {
				_product.OnPurchase -= MenuUpdate;
			}

			// Kills the cart tween and destroys the spawned icons, so the next MenuUpdate starts
			// from an empty list.
			ResetGemMine();
		} // OnDisable

		protected virtual void SetLocalizationText() {
			_activeStateLocalization = ScriptLocalization.Get(ActiveStateLocalization);
			_inActiveStateLocalization = ScriptLocalization.Get(InActiveStateLocalization);
			_dayLocalization = ScriptLocalization.Get(DayLocalization);
			_daysLocalization = ScriptLocalization.Get(DaysLocalization);
			_fullLocalization = ScriptLocalization.Get(FullLocalization);
		} // SetLocalizationText

		protected virtual void OnProductPurchase(IAPProduct product) {
			if (product == null || _product == null) { return; }

			if (_product == product) {
				AnalyticsManager.CreateEvent("GemMine", "Purchased");
			}
		} // OnProductPurchase

		protected void ResetGemMine() {
			if (_cartTween != null) {
				_cartTween.Kill();
			}
			
			foreach (GemItemUI gem in _spawnedGems) {
				if (gem != null) {
					Destroy(gem.gameObject);
				}
			}
			_spawnedGems.Clear();
		} // ResetGemMine

		protected virtual void SpawnGems(int[] gemIndex) {
			ResetGemMine();

			for (int i = 0; i < gemIndex.Length; i++) {
				// Each gemIndex entry picks a prefab, and the icons appear staggered by 0.15
				// seconds each.
				GameObject gemObject = Instantiate(GemsPrefabs[gemIndex[i]].gameObject, GemImageSpawn);
				((RectTransform)gemObject.transform).ResetLocalRectTransform();

				GemItemUI gemItemUI = gemObject.GetComponent<GemItemUI>();
				gemItemUI.SetActive(true, i * 0.15f);
				_spawnedGems.Add(gemItemUI);
			}
		} // SpawnGems

		protected virtual void SetCartPosition(float value) {
			Cart.transform.localPosition = Vector3.Lerp(StartPoint.localPosition, EndPoint.localPosition, value);

			// Splits the path into CartGems.Length+1 steps, so nothing shows in the first step:
			// with 4 cart gems, 0.5 gives floor(2.5)=2 visible and 0.8 shows all 4.
			float cartGemPercent = Mathf.FloorToInt((CartGems.Length + 1) * value);
			for (int i = 0; i < CartGems.Length; i++) {
				if (CartGems[i] != null) {
					CartGems[i].gameObject.SetActive(i + 1 <= cartGemPercent);
				}
			}

			if (_spawnedGems != null) {
				// Icons below the fraction jump into the cart; for example, 5 icons at 0.45 give
				// floor(2.25)=2 jumping.
				cartGemPercent = Mathf.FloorToInt(_spawnedGems.Count * value);

				for (int i = 0; i < _spawnedGems.Count; i++) {
					GemItemUI gemItem = _spawnedGems[i];
					if (gemItem.gameObject != null && gemItem.GemImage.enabled) {
						if (cartGemPercent > i && !gemItem.IsPlaying()) {
							gemItem.DoJumpFx(CartGems[0].transform);
						}
					}
				}
			}

			_currentPos = value;
		} // SetCartPosition

		protected override void MenuUpdate() {
			// Rebuilt from the save data each time to pick up a newly set end time, and saving
			// here persists changes made before this call.
			_timeInfo = new TimeInfo(_gemMineSaveData.Time, MaxHours);
			GemMineSaveData.Save(_gemMineSaveData);

			if (CollectGemsButton != null) {
				CollectGemsButton.gameObject.SetActive(_product.IsPurchased || _gemMineSaveData.Active);
			}

			if (BuyButton != null) {
				BuyButton.gameObject.SetActive(!_product.IsPurchased && !_gemMineSaveData.Active);
			}

			_gemMineTab = MenuData.GetMenuTab<GemMineTab>();
			MaxGems = _gemMineTab.GemAmount;
			MaxHours = _gemMineTab.MaxHours;
			// The TimeInfo was built with the previous MaxHours, so the tab's value is copied in
			// before any UpdateTime.
			_timeInfo.MaxHours = MaxHours;
			_currentPos = 0;

			if (_product.IsPurchased) {
				if (_gemMineSaveData.Active) {
					SetCartPosition(0);
					_gemMineSaveData.GenerateGems(GemsPrefabs.Length, MaxGems, false);
					SpawnGems(_gemMineSaveData.Gems);

					_timeInfo.CheatMinutes = CheatTime;
					_timeInfo.UpdateTime();
					// Animates the cart from empty to the elapsed fraction over 5 seconds after a
					// 0.3 second delay, ignoring time scale.
					_cartTween = DOVirtual.Float(0, (float)_timeInfo.NormalizedTimeInvert, 5, SetCartPosition).SetDelay(0.3f).SetUpdate(true);
				} else {
					// Purchased but inactive: generates gems, activates a run of MaxHours, then
					// calls MenuUpdate again to rebuild the page from the updated save data.
					_gemMineSaveData.GenerateGems(GemsPrefabs.Length, MaxGems, true);
					_gemMineSaveData.SetActive(MaxHours);
					MenuUpdate();
				}

			} else {
				// When unpurchased, gem icons are shown either way, and the cart animates only
				// while a run is still active.
				_gemMineSaveData.GenerateGems(GemsPrefabs.Length, MaxGems, false);
				SpawnGems(_gemMineSaveData.Gems);
				if (_gemMineSaveData.Active) {
					_timeInfo.CheatMinutes = CheatTime;
					_timeInfo.UpdateTime();
					_cartTween = DOVirtual.Float(0, (float)_timeInfo.NormalizedTimeInvert, 5, SetCartPosition).SetDelay(0.3f).SetUpdate(true);
				} else {
					SetCartPosition(0);
				}
			}
		} // MenuUpdate

		protected int CalcGemAmount(float value) {
			// Sums the prefab values of the gems below the fraction; 5 gems at 0.5 add the values
			// of the first 2.
			int index = Mathf.FloorToInt(_gemMineSaveData.Gems.Length * value);

			int gemAmount = 0;
			for (int i = 0; i < index; i++) {
				gemAmount += GemsPrefabs[_gemMineSaveData.Gems[i]].Value;
			}

			return gemAmount;
		} // CalcGemAmount

		protected virtual void Update() {
			if(MenuData != null) {
				SetUIInformation();
			}
		} // Update

		protected virtual void SetUIInformation() {
			if (_gemMineSaveData.Active) {
				_timeInfo.CheatMinutes = CheatTime;
				_timeInfo.UpdateTime();

				// The per-frame position applies only once the intro tween has finished or when
				// there is none, so the two never fight.
				if ((_cartTween != null && !_cartTween.IsPlaying()) || _cartTween == null) {
					SetCartPosition((float)_timeInfo.NormalizedTimeInvert);
				}
				
				int gemAmount = CalcGemAmount(_currentPos);
				if (InCardText != null) {
					if (gemAmount == 0) {
						InCardText.text = "<Color=#B40000FF>" + gemAmount + "/" + MaxGems + "</Color>";
					} else {
						InCardText.text = "<Color=Green>" + gemAmount + "/" + MaxGems + "</Color>";
					}
				}

				if (RemainingTimeText != null) {
					RemainingTimeText.text = DrawTime(_timeInfo.TimeSpan);
				}

				if (NextGemTimeText != null) {
					// NormalizedTime reaches 0 once the end time has passed, because RemainingTime
					// is clamped at 0.
					if (_timeInfo.NormalizedTime <= 0) {
						NextGemTimeText.text = "<Color=#B40000FF>00:00:00</Color>";
					} else {
						// The next gem lands at the end of the current gem interval. With MaxHours
						// 24, MaxGems 6 and 10 h left, 14 h have elapsed, so residual is
						// floor(3.5)+1=4. The span is then 10-24+4*4=2 h, which is the 16 h mark.
						double residual = Math.Floor(_timeInfo.NormalizedTimeInvert * MaxGems) + 1f;
						TimeSpan span = (_timeInfo.TimeSpan - TimeSpan.FromHours(MaxHours) + TimeSpan.FromHours(MaxHours / (double)MaxGems * residual));
						NextGemTimeText.text = DrawTime(span);
					}
				}

				if (CollectGemsButton != null) {
					CollectGemsButton.Interactable = gemAmount > 0;
				}

				if(GemMineCurrentState != null ) {
					if (_timeInfo.NormalizedTime <= 0) {
						GemMineCurrentState.text = "<Color=#B40000FF>" + _inActiveStateLocalization + "</Color>";
					} else {
						GemMineCurrentState.text = "<Color=Green>" + _activeStateLocalization + "</Color>";
					}
				}
			} else {
				if (InCardText != null) {
					InCardText.text = "<Color=#B40000FF>0/" + MaxGems + "</Color>";
				}

				if (RemainingTimeText != null) {
					RemainingTimeText.text = "--:--:--";
				}

				if (NextGemTimeText != null) {
					NextGemTimeText.text = "--:--:--";
				}

				if (GemMineCurrentState != null) {
					GemMineCurrentState.text = "<Color=#B40000FF>" + _inActiveStateLocalization + "</Color>";
				}
			}
		} // SetUIInformation

		protected virtual string DrawTime(TimeSpan time) {
			// More than one day uses the plural label and exactly one day the singular; under a
			// day it shows hh:mm:ss, and zero shows a red 00:00:00.
			if (time.Days > 1) {
				return "<Color=Green>" + time.Days + " " + _daysLocalization + "</Color>";
			} else if (time.Days > 0) {
				return "<Color=Green>" + time.Days + " " + _dayLocalization + "</Color>";
			}else if (time.Ticks > 0) {
				return "<Color=Green>" + string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds) + "</Color>";
			} else {
				return "<Color=#B40000FF>00:00:00</Color>";
			}
		} // DrawTime

		protected virtual void OnClickCollectGems() {
			_timeInfo.UpdateTime();
			// Pays by the current elapsed fraction, not the cart's animated position, so
			// collecting during the tween still gives the full amount earned.
			int gemAmount = CalcGemAmount((float)_timeInfo.NormalizedTimeInvert);
			Singleton<Account>.Instance.IapCurrencyProperty.AddCurrency(gemAmount, StartPoint.position);
			GemMineCollectedGems.AddCollectedGem(gemAmount);
			// Ending the run first makes MenuUpdate take the purchased-but-inactive branch for a
			// bought mine, which generates gems and starts a new run.
			_gemMineSaveData.Active = false;
			MenuUpdate();
		} // OnClickCollectGems

		protected virtual void OnClickBuy() {
			Singleton<IAPManager>.Instance.BuyProduct(ProductId);
		} // OnClickBuy
	} // GemMineUI
} // WelbeVel.GemMine
