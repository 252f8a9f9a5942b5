/*
 * Builds one market tile per database item type once. On each menu update it sorts the tiles into
 * tier groups up to the market tab's highest tier and keeps one tile selected. Unused tiers and
 * tiles are hidden rather than destroyed, and tier groups are created only when first needed and
 * then reused. Subclasses fill each tile in SetListdata and can keep a list of unlocked item names
 * with Load and Save.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Serialize;
using WelbeVel.Utility;

namespace WelbeVel.Hub
{
	public abstract class MarketResourceList : PageBase
	{
		public abstract string SaveID { get; }

		[Header ("Prefabs")]
		public MarketTier MarketTierPrefab;
		public MarketResourceItem MarketProductPrefab;

		[Header("Content")]
		public Transform Content;

		protected List<MarketTier> _marketTiers = new List<MarketTier>();
		protected List<MarketResourceItem> _marketResourceItems = new List<MarketResourceItem>();
		protected int _currentSelected = 0;
		protected MarketBuyTab _marketTab;
		protected SettlementAddon _settlementAddon;

		protected List<string> _unLockedItem = new List<string>();
		private MenuBaseData _oldMenudata;

		protected override void Awake()
		{
			base.Awake();
			CreateList();
		}

		protected override void MenuUpdate()
		{
			_marketTab = MenuData.GetMenuTab<MarketBuyTab>();
			_settlementAddon = MenuData.GetAddon<SettlementAddon>();
			UpdateList();
		}

		protected virtual void CreateList()
		{
			for (int i = 0; i < Database.Instance.GlobalStats.ItemStats.Length; i++)
			{
				ItemStats itemStats = Database.Instance.GlobalStats.ItemStats[i];

				var resourceGo = Instantiate(MarketProductPrefab.gameObject, Content);
				resourceGo.SetActive(false);
				var tResource = resourceGo.transform as RectTransform;
				tResource.ResetLocalRectTransform();

				var resource = resourceGo.GetComponent<MarketResourceItem>();

				resource.SetProduct(itemStats);

				// A copy made on each pass, since a lambda capturing i would see its final value.
				int index = i;
				resource.Button.onClick.AddListener(() =>
				{
					OnSelect(index);
				});

				_marketResourceItems.Add(resource);
			}
		}

		protected virtual MarketTier GetMarketTier(int index)
		{
			MarketTier marketTier = null;
			// Indexes must come in order from 0, because a new tier is only ever appended at the
			// end.
			if (index < _marketTiers.Count)
			{
				marketTier = _marketTiers[index];
			}
			else
			{
				var tierGo = Instantiate(MarketTierPrefab.gameObject, Content);

				tierGo.transform.localScale = Vector3.one;
				tierGo.transform.localRotation = Quaternion.identity;

				marketTier = tierGo.GetComponent<MarketTier>();
				marketTier.SetTier(index);
				_marketTiers.Add(marketTier);
			}
			marketTier.gameObject.SetActive(true);
			return marketTier;
		}

		protected virtual void UpdateList(bool forceUnlock = false)
		{
			// disable all resource
			foreach (var resource in _marketResourceItems)
			{
				resource.gameObject.SetActive(false);
			}

			// Compares against the menu data of the previous refresh, to tell reopening the same
			// page from showing a new one.
			bool isSamePage = _oldMenudata == MenuData;
            _oldMenudata = MenuData;

			// GetMaxTier is the highest tier index, so tiers 0 through it are shown.
			int maxTier = _marketTab.GetMaxTier() + 1;
			for (int i = 0; i < maxTier; i++)
			{
				MarketTier marketTier = GetMarketTier(i);

				var marketItems = MarketItemHelper.GetTierItems(_marketTab.ItemMultipliere, i);

				if (marketItems == null || marketItems.Length == 0)
				{ // turn of tier with no item
					marketTier.gameObject.SetActive(false);
				}
				else
				{
					for (int j = 0; j < _marketResourceItems.Count; j++)
					{
						MarketResourceItem resource = _marketResourceItems[j];

						var MarketItem = MarketItemHelper.GetItem(marketItems, resource.Stats.ItemType);
						if (MarketItem == null)
						{ // turn of item not in its tier
							continue;
						}

						// Select first unlocked market item
						if (!isSamePage && i <= MenuData.GetLevel())
                        {
							isSamePage = true;
                            _currentSelected = j;
                        }

						resource.gameObject.SetActive(true);

						// E.g. at level 2, tiers 0–2 get true and tier 3 gets false, unless
						// forceUnlock is set.
						marketTier.SetLocked(forceUnlock || i < MenuData.GetLevel() + 1);
						marketTier.SetMarketResourceItem(resource);
						SetListdata(resource, j);
					}
				}
			}

			// turn of tier not existing in Database
			for (int i = maxTier; i < _marketTiers.Count; i++)
			{
				_marketTiers[i].gameObject.SetActive(false);
			}

			// If a new page has no reachable tile, selection falls back to the first tile.
			if (!isSamePage)
            {
				_currentSelected = 0;
			}

			OnSelect(_currentSelected, true);
		}

		protected virtual void OnSelect(int index, bool forceUpdate = false)
		{
			// Picking the current tile again does nothing unless forced; UpdateList forces it to
			// redraw the selected state.
			if (index == _currentSelected && forceUpdate == false || _marketResourceItems.Count == 0)
			{
				return;
			}

			if (_currentSelected > -1 && _currentSelected != index)
			{
				_marketResourceItems[_currentSelected].SetState(MarketResourceItem.StateType.UnLocked);
			}

			_marketResourceItems[index].SetState(MarketResourceItem.StateType.Selected);
			_currentSelected = index;
		}

		protected virtual void SetListdata(MarketResourceItem item, int index)
		{
		}

		protected virtual void Load()
		{
			// A null result from deserialising becomes an empty list.
			_unLockedItem = SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString(SaveID, string.Empty)) ?? new List<string>();
		}

		protected virtual void Save()
		{
			SecurePlayerPrefs.SetString(SaveID, SerializeToString.XmlSerializeToString(_unLockedItem));
		}
	}
}
