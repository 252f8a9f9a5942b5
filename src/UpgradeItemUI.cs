/*
 * Shows one upgrade slot of the ship currently viewed in the garage. It draws the level as bars,
 * shows the price or a "full" label on its button, and buys the next level. OnItemChanged runs
 * whenever the garage item, the toggle group selection or the ship's stats change. It rebinds to
 * the current ship and redraws. While this slot's toggle is selected, it previews Level + 1 on the
 * ship through CreateNewSet and ShipStatsUI. When the slot is deselected or disabled, the preview
 * is restored to the saved level.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Garage;
using WelbeVel.Hub;
using WelbeVel.Analytics;

public class UpgradeItemUI : MonoBehaviour 
{
	[Header("Upgrade UI")]
	public Image[] UpgradeBarImages;
	public Text[] UpgradeText;
	public Color LockedColor;
	public Color UnlockedColor;

	[Header("Button")]
	public UIButton UpradeButton;
	public GameObject GoldIcon;
	public GameObject MoneyIcon;

	[Header("Settings")]
	public UpgradeSlotType SlotType;
	public GarageMenu GarageMenu;

	[Header("ToggleGroup Settings")]
	public UIToggleGroup UIToggleGroup;
	public int ToggleGroupIndex;

	/// <summary>
	/// True while this slot is previewing the next level. Deselection and OnDisable use it to put
	/// the saved level back exactly once.
	/// </summary>
	protected bool _wasSelected;

	[Space]
	public ShipStatsUI ShipStatsUI;

	protected  UpgradeSlotInfo _shipStats;
	protected  PlayerShipData _playerShipData;
	protected ShipyardStats _shipyardStats;
	protected  GlobalStats _globalStats;
	protected  GaragePlayer _garagePlayer;

	private bool canUpgrade = true;

	protected void Awake()
	{
		if (UpradeButton != null)
		{
			UpradeButton.onClick.AddListener(OnClick);
		}

		_globalStats = Singleton<Database>.Instance.GlobalStats;
	}

	protected void Start()
	{
		if (GarageMenu != null)
		{
			OnItemChanged();
		}
	}

	protected void OnEnable()
	{
		if (GarageMenu != null)
		{
			// The shipyard upgrade data is cached here only. When it is missing, GetUpgradePrice
			// returns 0.
			GarageMenu.OnItemChanged += OnItemChanged;

			if (GarageMenu.ShipyardData != null)
			{
				_shipyardStats = GarageMenu.ShipyardData.GetUpgrade(SlotType);
			}
		}

		if (UIToggleGroup != null)
		{
			UIToggleGroup.OnSelected += OnItemChanged;
		}

		OnItemChanged();

		EventManager.OnLanguageChanged += SetButtonInfomation;
	}

	protected void OnDisable()
	{
		if (_garagePlayer != null)
		{
			_garagePlayer.OnShipStatsChanged -= OnItemChanged;
		}

		if (GarageMenu != null)
		{
			GarageMenu.OnItemChanged -= OnItemChanged;
		}

		if (UIToggleGroup != null)
		{
			UIToggleGroup.OnSelected -= OnItemChanged;
		}

		if (_wasSelected && _shipStats != null)
		{
			GarageMenu.CurrentItem.CreateNewSet(SlotType, _shipStats.Level, false);
			ShipStatsUI.SetUpgradeLevel(0);
			_wasSelected = false;
		}

		EventManager.OnLanguageChanged -= SetButtonInfomation;
	}

	protected void OnDestroy()
	{
		if (GarageMenu != null)
		{
			GarageMenu.OnItemChanged -= OnItemChanged;
		}
	}

	protected void OnItemChanged(int index)
	{
		OnItemChanged();
	}

	/// <summary>
	/// Moves the OnShipStatsChanged subscription from the previous ship to the current one, so only
	/// one ship can trigger a redraw. A slot whose ship stats have equal Min and Max is marked as
	/// not upgradable.
	/// </summary>
	protected void OnItemChanged()
	{
		 if (GarageMenu == null || GarageMenu.CurrentItem == null)
		{
			return;
		}

		if (_garagePlayer != null)
		{
			_garagePlayer.OnShipStatsChanged -= OnItemChanged;
		}

		_garagePlayer = GarageMenu.CurrentItem;
		_garagePlayer.OnShipStatsChanged += OnItemChanged;

		_shipStats = GarageMenu.CurrentItem.ShipSaveStats.GetUpgrade(SlotType);
		_playerShipData = GarageMenu.CurrentItem.PlayerShipData;

        ShipUpgrade shipUpgrade = _playerShipData.GetShipStats(SlotType);

        if (shipUpgrade.Min == shipUpgrade.Max)
        {
            canUpgrade = false;
        }
        else 
        {
            canUpgrade = true;
        }

		SetUILevel(_shipStats.Level, UIToggleGroup.SelectedIndex == ToggleGroupIndex);
		SetButtonInfomation();

		if (UIToggleGroup.SelectedIndex == ToggleGroupIndex)
		{
			Debug.Log("Set upgrade level for " + SlotType + " to level: " + (_shipStats.Level));
			// The preview shows the level that buying would reach, one above the saved level.
			ShipStatsUI.SetUpgradeLevel(_shipStats.Level + 1);
			GarageMenu.CurrentItem.CreateNewSet(SlotType, _shipStats.Level + 1, true);
			_wasSelected = true;
		}
		else if (_wasSelected)
		{
			Debug.Log("Was selected is true and setting empty data for " + SlotType);
			GarageMenu.CurrentItem.CreateNewSet(SlotType, _shipStats.Level, false);
			ShipStatsUI.SetUpgradeLevel(0);
			_wasSelected = false;
		}
	}

	protected void OnClick()
	{
		// Currency is charged before anything changes. If PurchaseItem fails or the slot cannot be
		// upgraded, nothing is saved.
		if (canUpgrade &&  Account.Instance.HardCurrencyProperty.PurchaseItem(GetUpgradePrice(), transform.position, SlotType.ToString()))
		{
			_shipStats.Level += 1;

			GarageMenu.CurrentItem.Save();

			if (ShipStatsUI != null && GarageMenu.CurrentItem != null)
			{

				ShipStatsUI.UpdateSlider(GarageMenu.CurrentItem);

			}

			// Redraws with the new level, which also moves the preview to the next level when this
			// slot is selected.
			OnItemChanged();

			AnalyticsManager.CreateEvent("Shipyard", "Upgrade " + SlotType + " on " + _playerShipData.UIFriendlyName);
		}
	}

	protected int GetUpgradePrice()
	{	
		if (_shipyardStats == null)
		{
			return 0;
		}

		// Product of the global purchase cost, the ship's upgrade cost, the global factor for the
		// current level, the shipyard price and 3, rounded. For example, 1 × 2 × 1.5 × 10 × 3 =
		// 90.
		return Mathf.RoundToInt(_globalStats.CombinedPurchaseCost * _playerShipData.UpgradeCost * _globalStats.GetGlobalUpgradeValues(_shipStats.Level) * _shipyardStats.Price * 3);
	}

	protected void SetButtonInfomation()
	{
		// Level 4 is treated as full: the button shows the localized full label and both currency
		// icons are hidden.
		if (!canUpgrade || _shipStats.Level ==4)
		{
			if (UpradeButton != null)
			{
				UpradeButton.Text.text = I2.Loc.ScriptLocalization.Get("Upgrade Menu/Full Label");
			}

			if (GoldIcon != null)
			{
				GoldIcon.SetActive(false);
			}

			if (MoneyIcon != null)
			{
				MoneyIcon.SetActive(false);
			}

		}
		else
		{
			if (UpradeButton != null)
			{
				UpradeButton.Text.text = GetUpgradePrice().ToString();
			}

			if (MoneyIcon != null)
			{
				MoneyIcon.SetActive(true);
			}

			if (GoldIcon != null)
			{
				GoldIcon.SetActive(true);
			}
		}
		
	}

	/// <summary>
	/// When active, bars 0 to level are shown and the bar at index level uses LockedColor to mark
	/// the pending upgrade. For example, level 2 shows bars 0, 1 and 2, with bar 2 locked. When
	/// inactive, only the bars below level are shown. The button stops being interactable when
	/// level equals the bar count.
	/// </summary>
	public void SetUILevel(int level, bool active)
	{
		for (int i = 0; i < UpgradeBarImages.Length; i++)
		{
			if (active)
			{
				UpgradeBarImages[i].gameObject.SetActive(i <= level);
				UpgradeBarImages[i].color = i == level ? LockedColor : UnlockedColor;
			}
			else
			{
				UpgradeBarImages[i].gameObject.SetActive(i < level);
				UpgradeBarImages[i].color = UnlockedColor;
			}
		}

		for (int i = 0; i < UpgradeText.Length; i++)
		{
			if (UpgradeText[i] == null)
			{
				continue;
			}

			if (active)
			{
				UpgradeText[i].gameObject.SetActive(i == level);
			}
			else
			{
				UpgradeText[i].gameObject.SetActive(false);
			}
		}

		if (UpradeButton != null)
		{
			UpradeButton.Interactable = level != UpgradeBarImages.Length;
		}
	}
}
