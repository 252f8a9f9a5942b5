/*
 * Settlement map icon that shows the settlement's name, faction emblem, buy and sell items,
 * difficulty stars and upgrade progress. It also shows an arrow whose sprite and colour follow the
 * faction's affinity. UpdateMapIcon is the entry point: it reads the shop data's market tabs and
 * settlement addon, subscribes to upgrade changes and then refreshes each visual part. While the
 * icon is enabled, localization changes, the global settlement toggle and nation data changes
 * trigger partial refreshes. CameraZoom rescales the text group and the open window by the zoom
 * value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Hub;
using WelbeVel.Quests;
using WelbeVel.Tools;

public class SettlementMapIconUI : MapIconUI
{
    public ArrowInfo[] ArrowIcons;

    public UnityEngine.Gradient Gradient;

    public MinMax WindowScale;

    public MinMax TextGroupScale;

    public Transform TextGroup;

    public Text[] TitleText;

    public Image[] NationImage;

    [Space]
    public GameObject Open;

    public GameObject Close;

    [Header("Arrow")]
    public Image[] Arrows;

    [Header("Shop items")]
    public int MaxItems = 3;

    public Transform BuyItemsParent;

    public Transform SellItemParent;

    /// <summary>
    /// Images created by CreateImage for the buy and sell rows; each rebuild destroys the ones
    /// already listed.
    /// </summary>
    protected List<Image> _buyItems = new List<Image>();

    protected List<Image> _sellItems = new List<Image>();

    [Header("Stars")]
    public GameObject[] StarsPrefab;

    /// <summary>
    /// The current stars instance; UpdateStars destroys it before creating a new one, so only one
    /// is present.
    /// </summary>
    protected GameObject _star;

    [Header("Upgrade")]
    public Image UpgradeFillImage;

    protected MarketBuyTab _marketBuyTab;

    protected MarketSellTab _marketSellTab;

    protected SettlementAddon _settlementAddon;

    /// <summary>
    /// Event_Toggle is called once here so Open and Close match the current toggle state at once,
    /// not only after the next toggle.
    /// </summary>
    protected virtual void OnEnable()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent += SetLocalizationText;
        SettlementToggle.OnToggle += Event_Toggle;
        NationsManager.OnDataChanged += UpdateArrow;
        
        Event_Toggle();
    }

    protected virtual void OnDisable()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
        SettlementToggle.OnToggle -= Event_Toggle;
        NationsManager.OnDataChanged -= UpdateArrow;
    }

    protected virtual void Event_Toggle()
    {
        if(Open != null)
        {
            Open.SetActive(SettlementToggle.Active);
        }

        if(Close != null)
        {
            Close.SetActive(!SettlementToggle.Active);
        }
    }

    /// <summary>
    /// Removes the upgrade handler added in UpdateMapIcon, so the shop data stops calling into a
    /// destroyed icon.
    /// </summary>
    protected void OnDestroy()
    {
        if(ShopData != null)
        {
            ShopData.OnUpgrade -= UpdateFillUpgrade;
        }
    }

    public override void CameraZoom(float value)
    {
        base.CameraZoom(value);

        if(TextGroup != null)
        {
            TextGroup.localScale = Vector3.one * TextGroupScale.Lerp(value);
        }

        if(Open != null)
        {
            Open.transform.localScale = Vector3.one * WindowScale.Lerp(value);
        }
    }

    public override void UpdateMapIcon()
    {
        if (ShopData == null)
        {
            return;
        }

        ShopData.OnUpgrade += UpdateFillUpgrade;

        _marketBuyTab = ShopData.GetMenuTab<MarketBuyTab>();

        if (_marketBuyTab != null)
        {
            CreateImage(_buyItems, _marketBuyTab, BuyItemsParent);
        }

        _marketSellTab = ShopData.GetMenuTab<MarketSellTab>();

        if(_marketSellTab != null)
        {
            CreateImage(_sellItems, _marketSellTab, SellItemParent);
        }

        _settlementAddon = ShopData.GetAddon<SettlementAddon>();

        // A faction value of 0 is skipped and leaves NationImage as it was.
        if(_settlementAddon.Faction != 0)
        {
            var faction = WelbeVel.Singleton<Database>.Instance.GetFaction(_settlementAddon.Faction);

            if(faction != null)
            {
                SetImage(NationImage, faction.Icon.Property, UnityEngine.Color.white);
            }
        }

        // These refreshes come after _settlementAddon is assigned, because UpdateArrow and
        // UpdateStars read it.
        SetLocalizationText();
        UpdateArrow();
        UpdateStars();
        UpdateFillUpgrade();
    }

    protected void UpdateStars()
    {
        if(_star != null)
        {
            Destroy(_star);
        }

        if (ShopData != null && StarsPrefab.Length > 0)
        {
            // Difficulty counts from one and the prefab array from zero: difficulty 1 picks
            // StarsPrefab[0]. Values outside the array create no stars.
            var starIndex = ((int)_settlementAddon.Difficulty) - 1;

            if(starIndex < StarsPrefab.Length && starIndex >= 0)
            {
                _star = Instantiate(StarsPrefab[starIndex], transform);
                _star.transform.localPosition = Vector3.zero;
                _star.SetActive(true);
            }
        }
    }

    protected void UpdateArrow()
    {
        if(Arrows != null && ShopData != null && ArrowIcons.Length > 0)
        {
            // Affinity is read with a fallback of 0.5 and spread across the RelationType names.
            // With five names, an affinity of 0.8 gives RoundToInt(0.8 * 4) = 3, so ArrowIcons[3]
            // is used and the arrows are tinted with the gradient colour at 0.8. ArrowIcons needs
            // one entry per RelationType name for an affinity of 1 to resolve.
            var affinity = NationsManager.GetAffinity(_settlementAddon.Faction, 0.5f);

            int relationTypes = System.Enum.GetNames(typeof(RelationType)).Length;

            int attitudeIndex = Mathf.RoundToInt(affinity * (relationTypes - 1));

            SetImage(Arrows, ArrowIcons[attitudeIndex].Sprite, Gradient.Evaluate(affinity), ArrowIcons[attitudeIndex].Rotation);
        }
    }

    protected virtual void SetLocalizationText()
    {
        if (ShopData == null)
        {
            return;
        }

        SetText(TitleText, I2.Loc.ScriptLocalization.Get(ShopData.Name));
    }

    /// <summary>
    /// Destroys the images already in list, then creates one 50×50 image object under parent for
    /// each of the tab's ItemMultipliere entries, capped at MaxItems. The sell tab is passed in
    /// through the MarketBuyTab parameter as well.
    /// </summary>
    protected void CreateImage(List<Image> list, MarketBuyTab tab, Transform parent)
    {
        foreach (var image in list)
        {
            if (image != null)
            {
                Destroy(image.gameObject);
            }
        }

        // Example: with four item entries and MaxItems 3, three image objects are created; with
        // two entries, two.
        for (int i = 0; i < Mathf.Min(tab.ItemMultipliere.Length, MaxItems); i++)
        {
            var newItem = new GameObject("Item", typeof(RectTransform), typeof(Image));
            newItem.transform.SetParent(parent);
            newItem.transform.localScale = Vector3.one;
            newItem.transform.rotation = Quaternion.identity;
            newItem.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
            var image = newItem.GetComponent<Image>();

            var item = WelbeVel.Singleton<Database>.Instance.GetItem(tab.ItemMultipliere[i].ItemType);

            if (item != null)
            {
                image.sprite = item.Icon;
                list.Add(image);
            }
        }
    }

    protected virtual void SetText(Text[] array, string text)
    {
        foreach (var item in array)
        {
            if(item != null)
            {
                item.text = text;
            }
        }
    }

    /// <summary>
    /// The shop level from GetLevel01 is used as Image.fillAmount, which Unity clamps to 0–1.
    /// </summary>
    protected virtual void UpdateFillUpgrade()
    {
        if(ShopData == null)
        {
            return;
        }

        if (UpgradeFillImage != null)
        {
            UpgradeFillImage.fillAmount = ShopData.GetLevel01();
        }
    }

    /// <summary>
    /// Applies the same sprite, colour and z rotation to every non-null image. Because rotation
    /// defaults to 0, callers that omit it also reset any earlier rotation.
    /// </summary>
    protected virtual void SetImage(Image[] image, Sprite sprite, UnityEngine.Color color, float rotation = 0)
    {
        foreach (var item in image)
        {
            if(item != null)
            {
                item.sprite = sprite;
                item.color = color;
                item.transform.localEulerAngles = new Vector3(0, 0, rotation);
            }
        }
    }

    /// <summary>
    /// Inspector pairing of an arrow sprite with the z rotation applied to it; UpdateArrow picks
    /// one entry by relation level.
    /// </summary>
    [System.Serializable]
    public class ArrowInfo
    {
        public Sprite Sprite;

        public float Rotation;
    }

}
