/*
 * Static event hub for the hub scene. Each static event has a matching static method that raises
 * it only when a handler is attached, so senders and listeners never reference each other.
 * Handlers run synchronously, in subscription order, inside the raising call. Because the events
 * are static, a subscriber stays referenced until it unsubscribes, which is why menus remove their
 * handlers when disabled or destroyed.
 */
using UnityEngine;
using WelbeVel.Hub;

public class HubEvents
{
	public static event EventManager.GenericDelegate<string> OnMenuOpened;
	public static event EventManager.GenericDelegate<string> OnMenuClosed;
	public static event EventManager.GenericTripleDelegate<string, string, string> OnFeedbackSend;

	/// <summary>
	/// Arguments are passed on unchanged in message, sender, topic order.
	/// </summary>
	public static void FeedbackSend(string message, string sender, string topic)
	{
		// Raising an event with no subscribers would throw a NullReferenceException, so every
		// raiser checks for null first.
		if (OnFeedbackSend != null)
			OnFeedbackSend(message, sender, topic);
	}

	public static event EventManager.Event OnMainQuestUpdated;
	public static event EventManager.Event OnStoryQuestUpdated;
	public static event EventManager.Event OnQuestListUpdated;
	public static event EventManager.Event OnQuestCompleted;

	public static event EventManager.Event OnOpenUpgradePage;
	public static event EventManager.Event OnMarketScrollLockActive;
	public static event EventManager.Event OnMarketScrollLockUnactive;
	public static event EventManager.Event OnSailsSelected;
	public static event EventManager.GenericDelegate<string> OnUnlockShip;
	public static event EventManager.GenericDoubleDelegate<InventoryType, ItemType> OnItemAmountChanged;
	public static event EventManager.GenericDoubleDelegate<InventoryType, InventoryItem> OnAddInventoryItem;
	public static event EventManager.Event OnInventoryUpated;
	public static event EventManager.GenericDoubleDelegate<BuildingType, int> OnBuildingUpdated;
	public static event EventManager.GenericDoubleDelegate<BuildingType, int> OnBuildingUpgraded;

	public static void MenuOpened(string ID)
	{
		if (OnMenuOpened != null)
			OnMenuOpened(ID);
	}

	public static void MenuClosed(string ID)
	{
		if (OnMenuClosed != null)
			OnMenuClosed(ID);
	}

	public static void MainQuestUpdated()
	{
		if (OnMainQuestUpdated != null)
			OnMainQuestUpdated();
	}

	public static void StoryQuestUpdated()
	{
		if (OnStoryQuestUpdated != null)
			OnStoryQuestUpdated();
	}

	public static void QuestListUpdated()
	{
		if (OnQuestListUpdated != null)
			OnQuestListUpdated();
	}

	public static void QuestCompleted()
	{
		if (OnQuestCompleted != null)
			OnQuestCompleted();
	}

	public static void OpenUpgradePage()
	{
		if (OnOpenUpgradePage != null)
			OnOpenUpgradePage();
	}

	public static void MarketScrollLockActive()
	{
		if (OnMarketScrollLockActive != null)
			OnMarketScrollLockActive();
	}

	public static void MarketScrollLockUnactive()
	{
		if (OnMarketScrollLockUnactive != null)
			OnMarketScrollLockUnactive();
	}

	public static void SailsSelected()
	{
		if (OnSailsSelected != null)
			OnSailsSelected();
	}

	/// <summary>
	/// Raises OnItemAmountChanged with only the item type; the raiser that passes a whole
	/// InventoryItem is ItemAmountChanged below.
	/// </summary>
	public static void ItemChanged(InventoryType type, ItemType item)
	{
		if (OnItemAmountChanged != null)
			OnItemAmountChanged(type, item);
	}

	/// <summary>
	/// Raises OnAddInventoryItem, not OnItemAmountChanged, with the full InventoryItem.
	/// </summary>
	public static void ItemAmountChanged(InventoryType type, InventoryItem item)
	{
		if (OnAddInventoryItem != null)
			OnAddInventoryItem(type, item);
	}

	public static void InventoryUpdated()
	{
		if (OnInventoryUpated != null)
			OnInventoryUpated();
	}

	/// <summary>
	/// Reports a building's current level; BuildingManager raises it for every building at scene
	/// start. Real upgrades go through BuildingUpgraded instead.
	/// </summary>
	public static void BuildingUpdated(BuildingType building, int toLevel)
	{
		if (OnBuildingUpdated != null)
			OnBuildingUpdated(building, toLevel);
	}

	public static void BuildingUpgraded(BuildingType building, int toLevel)
	{
		if (OnBuildingUpgraded != null)
			OnBuildingUpgraded(building, toLevel);
	}

	public static void UnlockShip(string shipName)
	{
		if (OnUnlockShip != null) { OnUnlockShip(shipName); }
	}
}
