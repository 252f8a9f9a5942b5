/*
 * Drives the ship equipment screen on top of ItemManager. On enable it rebuilds the inventory from
 * the account's owned equipment strings and the equipped slots from the current ship's save data;
 * on disable it writes both back and saves. Base damage, health and speed come from the ship's
 * upgrade minimums. Every equip, unequip, slot shrink and merge pushes a stat difference into
 * EquipmentStats, while selections only preview a difference. Cannon and sail slot counts follow a
 * value taken from the ship, and shrinking them returns displaced items to the inventory.
 * _equipmentSaveData holds the decoded equipped items between InitEquipment and OnDisable, which
 * clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.Equipment;
using WelbeVel.UI;

public class EquipmentManager : ItemManager
{
	/// <summary>
	/// Shared tint colors, each at 0.7 alpha.
	/// </summary>
	public static Color CommonColor = new Color(1f, 1f, 1f, 0.7f);

	public static Color RareColor = new Color(0f, 1f, 0f, 0.7f);

	public static Color EpicColor = new Color(0f, 0.76f, 1f, 0.7f);

	public static Color LegendaryColor = new Color(1f, 0.5f, 0f, 0.7f);

	[SerializeField]
	public EquipmentStats Stats;

	[SerializeField]
	public GameObject NotEnoughCrewWarning;

	private CanvasGroup _crewWarning;

	public const float BASE_RELOAD = 2.5f;

	public const int BASE_SPEED = 150;

	/// <summary>
	/// Added to the ship's crew stat in EquipmentStats.SetStats to form the crew base.
	/// </summary>
	public const int BASE_CREW = 15;

	/// <summary>
	/// Stays -1 until OnEnable first builds the lists. After that it holds the owned-equipment
	/// count seen at the last build, so a change in that count triggers a rebuild.
	/// </summary>
	private int lastCount = -1;

	/// <summary>
	/// Slot count for the cannon and sail categories, set in OnEnable from upgrade index 4 and kept
	/// at 1 or more.
	/// </summary>
	private int baseSlots = 1;

	private EquipmentData curInventory;

	private EquipmentData curEquipment;

	[SerializeField]
	public GameObject ItemMenu;

	[Header("Tutorial")]
	[MenuName]
	public string TutorialMenu;

	private string lastShip;

	private PlayerShipData curShipData;

	private ShipStats curSaveData;

	/// <summary>
	/// The cannon and sail categories, whose slot count SetSlotAmounts changes; filled by whichever
	/// of Start or SetSlotAmounts runs first.
	/// </summary>
	private Category[] adjustableSlotCategories;

	[Header("Audio")]
	[SerializeField]
	public AudioClip EquipCannon;

	[SerializeField]
	public AudioClip EquipHull;

	[SerializeField]
	public AudioClip EquipSail;

	[SerializeField]
	public AudioClip Merge;

	[SerializeField]
	public AudioClip SelectInventory;

	[SerializeField]
	public AudioClip SelectSlot;

	[SerializeField]
	public AudioClip Switch;

	[SerializeField]
	public AudioClip UnequipDeselectSlot;

	[SerializeField]
	public AudioClip DeselectInventory;

	protected bool initialized;

	/// <summary>
	/// Equipped items decoded from the ship save, in save order; null means InitEquipment must run
	/// before they are used.
	/// </summary>
	protected ItemData[] _equipmentSaveData;

	/// <summary>
	/// When a subclass returns false, OnEnable skips the rebuild and the tutorial registration.
	/// </summary>
	protected virtual bool InitOnEnable => true;

	protected override void OnEnable()
	{
		if (!InitOnEnable)
		{
			base.OnEnable();
			return;
		}
		curShipData = Singleton<Account>.Instance.CurrentPlayerShipData;
		// Rebuilds on the first enable, when the owned count has changed, or when another ship is
		// selected.
		if (lastCount == -1 || Singleton<Account>.Instance.OwnedEquipment.Property.Count != lastCount || lastShip != curShipData.UIFriendlyName)
		{
			lastShip = curShipData.UIFriendlyName;
			curSaveData = Singleton<Account>.Instance.CurrentShipSaveData;
			var property = Singleton<Account>.Instance.OwnedEquipment.Property;
			data.Clear();
			int num = curShipData.ShipMaxUpgrade.Length;
			GlobalStats globalStats = Singleton<Database>.Instance.GlobalStats;
			int[] baseStats = new int[6];
			for (int i = 0; i < num; i++)
			{
				ShipUpgrade shipUpgrade = curShipData.ShipMaxUpgrade[i];
				// Upgrade index 4 sets the slot count instead of a stat: a Min of 0.5 gives
				// round(3) = 3 slots, and a Min of 0.05 rounds to 0 and is lifted to 1. Other
				// indices scale Min by the global stat value over 10, so Min 2 with a value of 50
				// gives 10.
				if (i == 4)
				{
					baseSlots = Mathf.Max(Mathf.RoundToInt(shipUpgrade.Min * 6f), 1);
				}
				else
				{
					baseStats[i] = Mathf.RoundToInt(shipUpgrade.Min * ((float)globalStats.ShipStats[i].Value / 10f));
				}
			}
			// Indices 0, 1 and 2 are damage, health and speed, the order EquipmentStats.SetStats
			// takes.
			Stats.SetStats(baseStats[0], baseStats[1], baseStats[2]);
			num = property.Count;
			for (int i = 0; i < num; i++)
			{
				string text = property[i];
				if (!string.IsNullOrEmpty(text))
				{
					data.Add(new EquipmentData(property[i], true));
				}
			}
			// With nothing owned, a starter cannon, sail and hull are added so a fresh account has
			// one item of each.
			if (num == 0)
			{
				data.Add(new EquipmentData(EquipmentData.Generate(0, 0, EquipmentType.Cannon), true));
				data.Add(new EquipmentData(EquipmentData.Generate(0, 0, EquipmentType.Sail), true));
				data.Add(new EquipmentData(EquipmentData.Generate(0, 0, EquipmentType.Hull), true));
			}
			if (_equipmentSaveData == null)
			{
				InitEquipment();
			}
			num = _equipmentSaveData.Length;
			for (int i = 0; i < num; i++)
			{
				EquipmentData equipmentData = _equipmentSaveData[i] as EquipmentData;
				if (equipmentData == null || equipmentData.IsEmpty)
				{
					continue;
				}
				// OnDisable saves equipped items into the owned list as well, so the matching
				// inventory copy is found here by ID. Its experience and level are carried over,
				// and it is removed so the item does not appear twice. The equipped item's stat is
				// then added to the base.
				ItemData itemData = data.Find((ItemData x) => x.ID == equipmentData.ID);
				if (itemData != null)
				{
					EquipmentData equipmentData2 = (EquipmentData)itemData;
					equipmentData.Experience = equipmentData2.Experience;
					equipmentData.Level = equipmentData2.Level;
					data.Remove(equipmentData2);
					AddDeltaToStats(null, equipmentData);
				}
				else
				{
					// An equipped item that is no longer owned becomes an empty slot of the same
					// type.
					_equipmentSaveData[i] = NullableItemData(new ItemData(), equipmentData.Type);
				}
			}
			// On the first build, Start handles the slot counts. Later rebuilds redraw the
			// inventory, reset to the first category and, once Start has run, reapply the slot
			// counts.
			if (lastCount != -1)
			{
				UpdateInventory();
				CategoryIndexChanged(0);
				if (initialized)
				{
					SetSlotAmounts();
				}
			}
			lastCount = property.Count;
		}
		RegisterTutorial();
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		ShowTutorialButton.CustomTutorialOverride(null, false);
		// Nothing is saved before Start has run, and base.OnDisable is skipped as well in that
		// case.
		if (!initialized)
		{
			return;
		}
		base.OnDisable();
		int num = Categories.Length;
		Category category;
		// equipped keeps one entry per slot, with empty strings holding the place of empty slots,
		// so InitEquipment can map entries back to slots by index. owned receives every equipped
		// and inventory item.
		List<string> equipped = new List<string>();
		List<string> owned = new List<string>();
		for (int i = 0; i < num; i++)
		{
			category = Categories[i];
			int j = 0;
			for (int num2 = category.Equipped.Length; j < num2; j++)
			{
				ItemData itemData = category.Equipped[j];
				if (itemData != null && !itemData.IsEmpty)
				{
					string item = itemData.Save();
					equipped.Add(item);
					owned.Add(item);
				}
				else
				{
					equipped.Add(string.Empty);
				}
			}
			int k = 0;
			for (int num3 = category.Inventory.Count; k < num3; k++)
			{
				ItemData itemData = category.Inventory[k];
				if (itemData != null && !itemData.IsEmpty)
				{
					string item2 = itemData.Save();
					owned.Add(item2);
				}
			}
		}
		curSaveData.Equipment = equipped.ToArray();
		ShipStats.SaveStats(curShipData.name, curSaveData);
		Singleton<Account>.Instance.OwnedEquipment.Property = owned;
		Singleton<Account>.Instance.Save();
		// Forces InitEquipment to decode the freshly saved layout on the next use.
		_equipmentSaveData = null;
	}

	protected virtual void RegisterTutorial()
	{
		ShowTutorialButton.CustomTutorialOverride(delegate
		{
			MenuManager.Instance.OpenMenu(TutorialMenu, true, true);
		}, true);
	}

	protected override void Start()
	{
		base.Start();
		if (adjustableSlotCategories == null)
		{
			SetAdjustableSlotCategories();
		}
		SetSlotAmounts();
		initialized = true;
		// The PlayerPrefs flag opens the tutorial menu on the first visit only.
		if (PlayerPrefs.GetInt("ShipyardTutorial", 0) == 0)
		{
			MenuManager.Instance.OpenMenu(TutorialMenu, true, true);
			PlayerPrefs.SetInt("ShipyardTutorial", 1);
		}
	}

	private void SetAdjustableSlotCategories()
	{
		adjustableSlotCategories = new Category[2]
		{
			Array.Find(Categories, (Category x) => x.Type == EquipmentType.Cannon),
			Array.Find(Categories, (Category x) => x.Type == EquipmentType.Sail)
		};
	}

	/// <summary>
	/// Builds an array sized to the type's slot count and fills it, in order, with the saved items
	/// of that type; slots past the saved ones stay null.
	/// </summary>
	protected override ItemData[] GetEquippedItems(EquipmentType type)
	{
		int slotCount = slotAmounts[type];
		if (_equipmentSaveData == null)
		{
			InitEquipment();
		}
		ItemData[] equipped = new ItemData[slotCount];
		ItemData[] savedOfType = Array.FindAll(_equipmentSaveData, (ItemData x) => x.Type == type);
		int savedCount = savedOfType.Length;
		for (int i = 0; i < savedCount; i++)
		{
			equipped[i] = savedOfType[i];
		}
		return equipped;
	}

	/// <summary>
	/// Decodes the flat equipment list by walking through slot ranges. It starts at Cannon and
	/// moves to the next EquipmentType value when the index reaches the end of the current range.
	/// With 2 cannon slots, entries 0 and 1 are cannons and entry 2 starts the next type, whose
	/// range length comes from slotAmounts (0 if missing). Empty strings become empty items of the
	/// current type.
	/// </summary>
	protected virtual void InitEquipment()
	{
		string[] equipment = curSaveData.Equipment;
		List<ItemData> list = new List<ItemData>();
		int entryCount = equipment.Length;
		EquipmentType equipmentType = EquipmentType.Cannon;
		int cannonSlots = slotAmounts[equipmentType];
		int typeStart = 0;
		int typeSlots = cannonSlots;
		for (int i = 0; i < entryCount; i++)
		{
			string value = equipment[i];
			if (i == typeStart + typeSlots)
			{
				equipmentType++;
				typeStart += cannonSlots;
				slotAmounts.TryGetValue(equipmentType, out typeSlots);
			}
			ItemData item = (string.IsNullOrEmpty(value) ? NullableItemData(new ItemData(), equipmentType) : new EquipmentData(value, true));
			list.Add(item);
		}
		_equipmentSaveData = list.ToArray();
	}

	public virtual ItemData[] GetEquipment(ShipStats saveData)
	{
		// Decodes again when nothing is cached or when a different save object is passed.
		if (_equipmentSaveData == null || (curSaveData != null && curSaveData != saveData))
		{
			curSaveData = saveData;
			InitEquipment();
		}
		return _equipmentSaveData;
	}

	/// <summary>
	/// Sets the cannon and sail categories to baseSlots. Each item pushed out by a shrink has its
	/// equipped entry cleared by ID, goes back to the inventory, and has its stats subtracted. The
	/// view refreshes only if something moved.
	/// </summary>
	private void SetSlotAmounts()
	{
		int num = Array.Find(Categories, (Category x) => x.Type == EquipmentType.Hull).Equipped.Length;
		int num2 = baseSlots;
		if (adjustableSlotCategories == null)
		{
			SetAdjustableSlotCategories();
		}
		num = adjustableSlotCategories.Length;
		bool flag = false;
		for (int i = 0; i < num; i++)
		{
			Category category = adjustableSlotCategories[i];
			List<ItemData> list = category.Slots.SetSlotAmount(num2);
			int num3 = category.Equipped.Length;
			int count = list.Count;
			if (!flag)
			{
				flag = count > 0;
			}
			for (int j = 0; j < count; j++)
			{
				ItemData removedSlot = list[j];
				for (int k = 0; k < num3; k++)
				{
					ItemData itemData2 = category.Equipped[k];
					if (itemData2 != null && itemData2.ID == removedSlot.ID)
					{
						category.Equipped[k] = null;
					}
				}
				category.Inventory.Add(removedSlot);
				AddDeltaToStats(removedSlot, null);
			}
		}
		if (flag)
		{
			Refresh();
		}
	}

	protected override void OnInventorySelected(ItemData item)
	{
		if (item != null)
		{
			curInventory = (EquipmentData)item;
		}
		else
		{
			curInventory = null;
			Stats.ResetPreview();
		}
		// A preview appears only when both sides share a type: an equipped cannon with damage 10
		// against an inventory cannon with damage 14 previews +4 damage.
		if (curEquipment != null && curInventory != null && curEquipment.Type == curInventory.Type)
		{
			int[] deltaStats = GetDeltaStats(curEquipment, curInventory);
			Stats.SetPreview(deltaStats[0], deltaStats[1], deltaStats[2]);
		}
		else
		{
			Stats.ResetPreview();
		}
		Singleton<AudioManager>.Instance.PlayOneShot(SelectInventory, 2f, SoundType.FX, 1f);
	}

	protected override void OnInventoryDeselected()
	{
		curInventory = null;
		Stats.ResetPreview();
		Singleton<AudioManager>.Instance.PlayOneShot(DeselectInventory, 1f, SoundType.FX, 1f);
	}

	protected override void OnEquipmentSelected(ItemData item)
	{
		// NullableItemData turns a null or base-class item into an empty EquipmentData of the
		// current category's type, so curEquipment is not null after this line.
		curEquipment = (EquipmentData)NullableItemData(item);
		if (curInventory != null && curInventory.Type == curEquipment.Type)
		{
			int[] deltaStats = GetDeltaStats(curEquipment, curInventory);
			Stats.SetPreview(deltaStats[0], deltaStats[1], deltaStats[2]);
		}
		else
		{
			Stats.ResetPreview();
		}
		Singleton<AudioManager>.Instance.PlayOneShot(SelectSlot, 1f, SoundType.FX, 1f);
	}

	protected override void OnEquipmentDeselected()
	{
		curEquipment = null;
		Stats.ResetPreview();
		Singleton<AudioManager>.Instance.PlayOneShot(UnequipDeselectSlot, 1f, SoundType.FX, 1f);
	}

	protected override void OnCombine(ItemData source, ItemData target)
	{
		// A merge into a hull reapplies the cannon and sail slot counts.
		if (target.Type == EquipmentType.Hull)
		{
			SetSlotAmounts();
		}
		Singleton<AudioManager>.Instance.PlayOneShot(Merge, 1f, SoundType.FX, 1f);
		// Keeps lastCount in step with the owned count that the merge lowers, so the next OnEnable
		// does not rebuild because of it.
		lastCount--;
	}

	protected override void Equip()
	{
		base.Equip();
	}

	protected override void Unequip()
	{
		base.Unequip();
	}

	protected override void Combine()
	{
		if (curEquipment.Type != EquipmentType.Hull)
		{
			int a;
			int b;
			curEquipment.PreviewUpgrade(curInventory.GetValue(), out a, out b);
		}
		// The merge goes ahead only if the account pays the inventory item's price in hard
		// currency.
		if (PurchaseItem(curInventoryItem))
		{
			base.Combine();
		}
	}

	protected virtual bool PurchaseItem(ItemData item)
	{
		int price = item.GetPrice();
		return Singleton<Account>.Instance.PurchaseItem(price, CurrencyType.HardCurrency);
	}

	protected override void OnEquip(ItemData previous, ItemData current)
	{
		AddDeltaToStats(previous, current);
		curEquipment = (EquipmentData)current;
		// Replacing an occupied slot plays the switch sound; filling an empty slot plays a sound
		// for the item's type.
		if (previous != null && !previous.IsEmpty)
		{
			Singleton<AudioManager>.Instance.PlayOneShot(Switch, 2f, SoundType.FX, 1f);
		}
		else
		{
			switch (current.Type)
			{
			case EquipmentType.Cannon:
				Singleton<AudioManager>.Instance.PlayOneShot(EquipCannon, 1f, SoundType.FX, 1f);
				break;
			case EquipmentType.Sail:
				Singleton<AudioManager>.Instance.PlayOneShot(EquipSail, 2f, SoundType.FX, 1f);
				break;
			case EquipmentType.Hull:
				Singleton<AudioManager>.Instance.PlayOneShot(EquipHull, 1f, SoundType.FX, 1f);
				break;
			}
		}
		if (current.Type == EquipmentType.Hull)
		{
			SetSlotAmounts();
		}
		Stats.ResetPreview();
	}

	protected override void OnUnequip(ItemData item)
	{
		AddDeltaToStats(item, null);
		if (item.Type == EquipmentType.Hull)
		{
			SetSlotAmounts();
		}
		Singleton<AudioManager>.Instance.PlayOneShot(UnequipDeselectSlot, 1f, SoundType.FX, 1f);
	}

	protected override void InventorySelected(ItemData item)
	{
		base.InventorySelected(item);
		// When no equipment slot is chosen, the first slot of the item's category is selected so a
		// comparison preview can appear.
		if (InitOnEnable && curEquipmentIndex == -1 && curEquipmentItem == null)
		{
			EquipmentSelected(0, curInventoryCategory, -1);
			curInventoryCategory.Slots.SelectSlot(0);
		}
	}

	protected override void OnInspectorReset()
	{
		base.OnInspectorReset();
		Stats.ResetPreview();
	}

	protected override void EquipmentDragStarted(int index, Category category, int categoryIndex = -1)
	{
		EquipmentData equipmentData = (EquipmentData)category.Equipped[index];
		base.EquipmentDragStarted(index, category, categoryIndex);
	}

	/// <summary>
	/// If the previous item is occupied, the difference from previous to current is applied;
	/// otherwise current's own stat is added. Replacing a speed 5 sail with a speed 8 sail adds 3
	/// to speed. modifier scales all three values, so -1 reverses the change.
	/// </summary>
	private void AddDeltaToStats(ItemData previous, ItemData current, int modifier = 1)
	{
		EquipmentData equipmentData = (EquipmentData)current;
		int[] array = new int[6];
		bool flag = previous != null && !previous.IsEmpty;
		EquipmentData source = null;
		if (flag)
		{
			source = (EquipmentData)previous;
			array = GetDeltaStats(source, equipmentData);
		}
		else
		{
			switch (current.Type)
			{
			case EquipmentType.Cannon:
				array[0] = equipmentData.Damage;
				break;
			case EquipmentType.Sail:
				array[2] = equipmentData.Speed;
				break;
			case EquipmentType.Hull:
				array[1] = equipmentData.Health;
				break;
			}
		}
		Stats.SetStatsDelta(array[0] * modifier, array[1] * modifier, array[2] * modifier);
	}

	/// <summary>
	/// Returns a six-entry array in the damage 0, health 1, speed 2 layout, with only the entry for
	/// the item's type set. A null target gives the negated source stat, as for an unequip.
	/// </summary>
	private int[] GetDeltaStats(EquipmentData source, EquipmentData target)
	{
		int[] array = new int[6];
		EquipmentType equipmentType2;
		if (target != null)
		{
			EquipmentType type = target.Type;
			equipmentType2 = type;
		}
		else
		{
			EquipmentType type = source.Type;
			equipmentType2 = type;
		}
		EquipmentType equipmentType = equipmentType2;
		switch (equipmentType)
		{
		case EquipmentType.Cannon:
			if (target == null)
			{
				array[0] = source.Damage * -1;
			}
			else
			{
				array[0] = target.Damage - source.Damage;
			}
			break;
		case EquipmentType.Sail:
			if (target == null)
			{
				array[2] = source.Speed * -1;
			}
			else
			{
				array[2] = target.Speed - source.Speed;
			}
			break;
		case EquipmentType.Hull:
			if (target == null)
			{
				array[1] = source.Health * -1;
			}
			else
			{
				array[1] = target.Health - source.Health;
			}
			break;
		}
		return array;
	}

	protected override void InventoryDragEnded()
	{
		base.InventoryDragEnded();
	}

	protected override ItemData NullableItemData(ItemData _item, EquipmentType type = EquipmentType.NotAnEquip)
	{
		if (_item != null && !_item.IsBaseClass())
		{
			return _item;
		}
		// A type of 0 falls back to the current equipment category's type.
		return new EquipmentData
		{
			Type = ((type != 0) ? type : curEquipmentCategory.Type)
		};
	}
}
