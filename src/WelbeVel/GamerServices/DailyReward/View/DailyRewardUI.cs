/*
 * A view that fills one DailyCard per reward, pays a reward when its card is clicked, and shows
 * each card as claimed, claimable or locked from the model. Claims go straight to the model, which
 * saves the flag and raises the event that refreshes views. Ship rewards also write unlocked ship
 * stats and update the shop list.
 */
using System;
using WelbeVel.GamerServices.DailyReward.Model;
using UnityEngine;
using WelbeVel.Garage;
using WelbeVel.UI;

namespace WelbeVel.GamerServices.DailyReward.View
{
    /// <summary>
    /// Gets all the references from a DailyCard prefab and fills them.
    /// </summary>
    public class DailyRewardUI : MonoBehaviour, IDailyRewardView
    {
        public DailyCard[] dailyCards;

        private IDailyRewardModel model;

        public IDailyRewardModel Model
        {
            get { return model; }
            set { model = value; }
        }

        public event Action<int> ClaimReward;

        public void SetRewards(RewardModel[] rewards)
        {
            // Needs at least as many cards as rewards; card numbers start at 1.
            for (int i = 0; i < rewards.Length; i++)
            {
                var reward = rewards[i];
                dailyCards[i].CardNumber = i + 1;
                dailyCards[i].Titel = reward.Name;
                dailyCards[i].Ammount = reward.Amount;
                dailyCards[i].SetPageText();

                // A per-iteration copy, because the for loop variable is shared by every lambda
                // the loop creates.
                var tempInt = i;
                dailyCards[i].OnClick.AddListener(() => OnClick(tempInt, reward, dailyCards[tempInt].transform));
            }
        }

        public void OnClick(int index, RewardModel reward, Transform trans)
        {
            // The claim is recorded before the payout. Money pays gold like Gold; gold flies from
            // the card's position, Gems from this view's position.
            model.ClaimReward(index);

            // Any type not listed pays nothing, though the claim above is already stored.
            switch (reward.RewardType)
            {
                case RewardType.Money:
                case RewardType.Gold:
                    Singleton<Account>.Instance
                      .HardCurrencyProperty
                      .AddCurrency(reward.Amount, trans.position);
                    break;
                case RewardType.Ship1:
                    // ShipName is the key both for the database lookup and for the shop's ShipID
                    // match.
                    FreeShip1(reward.ShipName);
                    break;
                case RewardType.Gems:
                    Singleton<Account>.Instance
                      .IapCurrencyProperty
                      .AddCurrency(reward.Amount, this.transform.position);
                    break;
            }
        }

        /// <summary>
        /// Saves unlocked default stats under the ship data's name + "_Stats", where ShipStats reads
        /// them. The "Shop" garage entry is marked purchased only if that menu exists and lists the ship.
        /// </summary>
        public void FreeShip1(string ShipName)
        {
            ShipStats _shipStats = ShipStats.CreateDefaultShipsStats(true);
            _shipStats.Unlocked = true;
            // Overwrites any stats already saved for that ship with fresh unlocked defaults.
            SecurePlayerPrefs.SetString(Database.Instance.GetShipData(ShipName).name + "_Stats", Serialize.SerializeToString.XmlSerializeToString(_shipStats));

            GarageMenu _garageMenu = (GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop");

            if (_garageMenu != null)
            {
                int _index = _garageMenu.Items.FindIndex(x => x.ShipID == ShipName);
                if (_index != -1)
                {
                    _garageMenu.ItemPurchased(_index);
                    _garageMenu.Items[_index].ShipStatsChanged();
                }
            }
        }

        public void ShowAvailable()
        {
            UpdateView();
        }

        public void UpdateView()
        {
            for (int i = 0; i < dailyCards.Length; i++)
            {
                // The latest granted day as a card index: CurrentDay 3 means cards 0 to 2 are due.
                var day = (model.CurrentDay - 1);

                // Each card needs the model for its own claim check on click.
                dailyCards[i].Model = this.Model;

                // Example with CurrentDay 3 and only card 0 claimed: card 0 shows Unlocked, cards
                // 1 and 2 show Current, and card 3 onward shows Locked.
                if (model.RewardClaimed(i))
                {
                    dailyCards[i].SetButtonState(RewardState.Unlocked);
                    continue;
                }

                if (day >= i)
                {
                    dailyCards[i].SetButtonState(RewardState.Current);
                    continue;
                }
                else
                {
                    dailyCards[i].SetButtonState(RewardState.Locked);
                    continue;
                }
            }
        }
    }
}
