/*
 * Base classes for a shop page that lists items with buy, select and level-required buttons.
 * BuySelectListPage<T>.UpdateList walks the abstract ShopList and skips entries that a subclass
 * rejects in IgnoreCondition. For each kept entry it gets a pooled or new BuySelectListItem row
 * and hands it to SetListdata. Row clicks route back to the page's OnClickSelect, OnClickBuy and
 * OnLevelRequired overrides. Unlocked item IDs are kept as an XML string list in SecurePlayerPrefs
 * under the subclass's SaveID.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.Analytics;
using WelbeVel.UI;

namespace WelbeVel.Hub
{
    public abstract class BuySelectListItem : MonoBehaviour
    {

        protected bool _select;

        public Image SelectImage;

        [Header("Buttons")]
        public UIButton BuyButton;

        public UIButton SelectButton;

        public UIButton LevelRequiredButton;

        protected int _index;

        protected MenuBaseData _menuData;

        protected object _item;

        /// <summary>
        /// -1 means no tier has been set yet, so OnLanguageChanged only redraws the tier label
        /// after SetLevel has run.
        /// </summary>
        protected int level = -1;

        public bool Select
        {
            get
            {
                return _select;
            }
            set
            {
                if (SelectImage != null)
                {
                    SelectImage.gameObject.SetActive(value);
                }

                _select = value;
            }
        }

        public int price { get; protected set; }

        protected virtual void Awake()
        {
            // This is a static event, so the handler is removed in OnDestroy to stop calls
            // reaching a destroyed item.
            EventManager.OnLanguageChanged += OnLanguageChanged;
        }

        protected virtual void OnDestroy()
        {
            EventManager.OnLanguageChanged -= OnLanguageChanged;
        }

        public virtual void SetItemInfo(int index, MenuBaseData menuData, object item)
        {
            _index = index;
            _menuData = menuData;
            _item = item;
           
        }

        public virtual void SetLevel(int _level)
        {
            level = _level;

            if (LevelRequiredButton != null && LevelRequiredButton.Text != null)
            {
                LevelRequiredButton.Text.text = I2.Loc.ScriptLocalization.Get("General/Tier") + " " + _level.ToString();
            }
        }

        public virtual void SetPrice(int value)
        {
            price = value;

            if (BuyButton != null && BuyButton.Text != null)
            {
                BuyButton.Text.text = value.ToString();
            }
        }

        /// <summary>
        /// Shows only the button that matches value; a value matching none of the three hides all
        /// of them.
        /// </summary>
        public virtual void SetButtonState(ActiveType value)
        {
            if (BuyButton != null)
            {
                BuyButton.gameObject.SetActive(value == ActiveType.Buy);
            }

            if (SelectButton != null)
            {
                SelectButton.gameObject.SetActive(value == ActiveType.Select);
            }

            if (LevelRequiredButton != null)
            {
                LevelRequiredButton.gameObject.SetActive(value == ActiveType.LevelRequired);
            }
        }

        protected virtual void OnLanguageChanged()
        {
            if (level != -1)
            {
                SetLevel(level);
            }
        }
    }

    public abstract class BuySelectListPage<T> : PageBase where T : class
    {
        public Transform Content;

        protected abstract List<T> ShopList { get; }

        protected abstract BuySelectListItem ListItemPrefab { get; }

        public abstract string SaveID { get; }

        protected List<BuySelectListItem> _listItem = new List<BuySelectListItem>();

        protected List<string> _unLockedItem = new List<string>();

        protected override void MenuUpdate()
        {
           
            UpdateList();
        }

        /// <summary>
        /// index is the row position and shopListindex is the ShopList position. Existing rows are
        /// returned unchanged, so their click handlers keep the shopListindex captured when the row
        /// was created, and they look up _listItem[index] at click time.
        /// </summary>
        protected virtual BuySelectListItem GetListItem(int index, int shopListindex)
        {
            if (index < _listItem.Count)
            {
                return _listItem[index];
            }

            BuySelectListItem item = Instantiate(ListItemPrefab, Content);
            RectTransform itemRectTransform = (RectTransform)item.transform;
            Utility.UtilityFunctions.ResetLocalRectTransform(itemRectTransform);
            item.gameObject.SetActive(true);
            item.SetItemInfo(index, MenuData, ShopList[index]);

            if (item.SelectButton != null)
            {
                item.SelectButton.onClick.AddListener(() => OnClickSelect(shopListindex, _listItem[index]));
            }

            if (item.BuyButton != null)
            {
                item.BuyButton.onClick.AddListener(() => OnClickBuy(shopListindex, _listItem[index]));
            }

            if (item.LevelRequiredButton != null)
            {
                item.LevelRequiredButton.Interactable = true;
                item.LevelRequiredButton.onClick.AddListener(() => OnLevelRequired(shopListindex, _listItem[index]));
            }

            _listItem.Add(item);
            return item;
        }

        /// <summary>
        /// Returns true when the page has nothing to build from, which makes UpdateList do nothing.
        /// </summary>
        protected virtual bool NullCheck()
        {
            if (ShopList == null || ListItemPrefab == null)
            {
                return true;
            }

            return false;
        }

        protected virtual void UpdateList()
        {
            if (NullCheck())
            {
                return;
            }

            // index counts rows filled and i counts ShopList entries. With five entries and entry
            // 1 ignored, rows 0 to 3 show entries 0, 2, 3 and 4. Rows beyond the new count are
            // left as they were.
            int index = 0;
            int shopCount = ShopList.Count;

            for (int i = 0; i < shopCount; i++)
            {
                if (IgnoreCondition(ShopList[i], i))
                {
                    continue;
                }

                SetListdata(GetListItem(index, i), ShopList[i], i);
                index++;
            }
        }

        protected virtual bool IgnoreCondition(T ShopItem, int index)
        {
            return false;
        }

        protected virtual void SetListdata(BuySelectListItem ListItem, T ShopItem, int index)
        {
        }

        protected virtual void OnClickSelect(int index, BuySelectListItem listItem)
        {
        }

        protected virtual void OnClickBuy(int index, BuySelectListItem listItem)
        {
        }

        protected virtual void OnLevelRequired(int index, BuySelectListItem listItem)
        {
        }

        protected virtual void Load()
        {
            string str = SecurePlayerPrefs.GetString(SaveID, string.Empty);
            // A null result is replaced by an empty list, so later Contains and Add calls always
            // have a list to work on.
            _unLockedItem = Serialize.SerializeToString.XmlDeserializeFromString<List<string>>(str) ?? new List<string>();
        }

        protected virtual void Save()
        {
            // Writes the whole unlocked list back, overwriting the previous value stored under
            // SaveID.
            SecurePlayerPrefs.SetString(SaveID, WelbeVel.Serialize.SerializeToString.XmlSerializeToString(_unLockedItem));
        }
    }
}
