/*
 * Shows the stored ship health as a bar and offers a repair paid in hard currency, one gem or a
 * rewarded video, depending on PayWith. CheckHealth recomputes the bar, the repair cost and the
 * button state on enable, on a ship change and on each health change from PlayerData. A click
 * routes through RepairClicked to the chosen payment, and every successful path ends in
 * RepairShip, which restores health to full.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using WelbeVel;
using WelbeVel.Utility;
using WelbeVel.UI;
using WelbeVel.Analytics;
using WelbeVel.Ads;

namespace WelbeVel.Hub {
	public class ShipHealthUI: MonoBehaviour {
        public PayWith PayWith;

		[SerializeField]
		protected Image shipHealthBar;

		[SerializeField]
		protected UIButton repairShipButton;

		[SerializeField]
		protected Text shipRepairCostText;

		[SerializeField]
		protected Transform GoldLocation;
        
        [SerializeField]
        protected CanvasGroup canvasGroup;

		/// <summary>
		/// Cost from the latest CheckHealth; RepairWithMoney charges exactly this value.
		/// </summary>
		protected int repairCost = 0;

        #region Mono Functions

        protected virtual void Awake() {
            shipHealthBar.fillAmount = PlayerData.GetHealthModifier();
            repairShipButton.onClick.AddListener(RepairClicked);
        }

        protected virtual void OnEnable() {
            Singleton<Account>.Instance.CurrentShipId.OnChanged += CheckHealth;
            PlayerData.OnHealthChanged += CheckHealth;
            CheckHealth();
        }

        protected virtual void OnDisable() {
            Singleton<Account>.Instance.CurrentShipId.OnChanged -= CheckHealth;
            PlayerData.OnHealthChanged -= CheckHealth;
        }
        #endregion

        #region Custom Functions
		
		protected virtual void CheckHealth() {
            float _newHealth = PlayerData.GetHealthModifier();

		    Transform player = EventManager.RequestPlayer();
            Health health = null;
		    if (player != null)
		    {
		        health = player.GetComponent<Health>();
            }

		    // With no registered player or no Health component the ship counts as alive. A dead
		    // player hides this panel, but the rest of the method still runs.
		    bool alive = health != null ? health.IsAlive() : true;

            if (alive == false)
		    {
		        gameObject.SetActive(false);
		    }

            shipHealthBar.fillAmount = _newHealth;

			if(_newHealth < 1) {
				PlayerShipData playerShipData = Singleton<Account>.Instance.CurrentPlayerShipData;
				float upgradeSum = Singleton<Account>.Instance.CalcUpgrade(UpgradeSlotType.Hull);
				float maxShipStat = Singleton<Database>.Instance.GlobalStats.GetShipStats(UpgradeSlotType.Hull).Value;

				// Sum of all hull upgrades (ex. 3 upgrades = 0,9 upgradeSum)
				// The equipment stat value from database (ex. 1,25)
				// Divides the sum with the highest value of both (ex. 0,75)
				float upgradeFactor = upgradeSum / Mathf.Max(maxShipStat, upgradeSum);

				float healthDeficit = 1f + -_newHealth;

				// The multiplier is a fifth of the hard-currency balance, held between 10 and
				// upgradeFactor × 1500. Example: upgradeSum 0.9 over 1.25 gives a factor of 0.72;
				// a balance of 500 gives 100, and health 0.5 gives a cost of 50. With upgradeSum 0
				// and a positive database value the upper bound is 0, so the cost settles at the
				// floor of 10.
				float cashMultiplier = Mathf.Clamp(Singleton<Account>.Instance.HardCurrencyProperty.Property * 0.2f, 10, upgradeFactor * 1500);

				repairCost = Mathf.Clamp(Mathf.CeilToInt(healthDeficit * cashMultiplier), 10, 2500);

                switch (PayWith)
                {
                    case PayWith.Money:
                        shipRepairCostText.text = repairCost.ToString();
                        // An analytics event naming the cost is sent on every health check, not
                        // only on purchase.
                        AnalyticsManager.CreateEvent("Ship_Repair_Gold_" + repairCost, string.Empty);
                        // Any positive balance enables the button; PurchaseItem then decides
                        // whether repairCost is covered.
                        repairShipButton.Interactable = Singleton<Account>.Instance.HardCurrencyProperty.Property > 0;
                        break;
                    case PayWith.Gems:
                        // A gem repair always costs one gem, whatever the health deficit.
                        shipRepairCostText.text = "-1";
                        AnalyticsManager.CreateEvent("Ship_Repair_Gem_1", string.Empty);
                        repairShipButton.Interactable = Singleton<Account>.Instance.IapCurrencyProperty.Property > 0;
                        break;
                    case PayWith.Ad:
                        repairShipButton.Interactable = true;
                        break;
                }
				canvasGroup.alpha = 1;
			} else {
				// At full health the button is disabled and dimmed, while the ad layout keeps its
				// text unchanged.
				repairShipButton.Interactable = false;
				canvasGroup.alpha = 0.5f;
                switch (PayWith)
                {
                    case PayWith.Money:
                    case PayWith.Gems:
                        shipRepairCostText.text = "0";
                        break;
                    case PayWith.Ad:
                        break;
                }
			}
		}

		protected virtual void RepairClicked() {
            switch (PayWith) {
                case PayWith.Money:
                    RepairWithMoney();
                    break;
                case PayWith.Gems:
                    RepairWithGems();
                    break;
                case PayWith.Ad:
                    AnalyticsManager.CreateEvent("VideoRewards", "Watch Free Gold in " + AnalyticsFacilitator.IAPLocation);
                    VideoAdHandler.ShowRewardVideo(RepairWithAd);
                    break;
                default:
                    Debug.LogError("Enum choice not supported.");
                    break;
            }
			
		}

		protected virtual void RepairWithMoney() {
            if (Singleton<Account>.Instance.HardCurrencyProperty.PurchaseItem(repairCost, GoldLocation.position, "ShipRepair"))
            {
                RepairShip();
                shipRepairCostText.text = "0";
            }
        }

	    protected virtual void RepairWithGems()
	    {
	        if (Singleton<Account>.Instance.IapCurrencyProperty.PurchaseItem(1, GoldLocation.position, "ShipRepair"))
	        {
	            RepairShip();
	            shipRepairCostText.text = "0";
	        }
	    }

        protected virtual void RepairWithAd() {
            RepairShip();
            shipRepairCostText.text = string.Empty;
        }

        /// <summary>
        /// Restores the stored health to 1 and animates the bar over 1.2 seconds with a bouncing
        /// ease on unscaled time, so it still moves while Time.timeScale is 0. It then disables and
        /// dims the button, matching the full-health state from CheckHealth.
        /// </summary>
        protected virtual void RepairShip() {
            PlayerData.SetHealthModifier(1f);

			#region Tween
			shipHealthBar.DOFillAmount (1.0f, 1.2f).SetUpdate (true).SetEase (Ease.OutBounce);
			#endregion
			repairShipButton.Interactable = false;
            canvasGroup.alpha = 0.5f;
        }

        #endregion
    }
}
