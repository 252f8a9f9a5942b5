/*
 * Builds the loot screen from the current enemy's cargo plus any bonus loot passed in through
 * PlayerData, sometimes opening a treasure chest menu first, and freezes time while the loot
 * window is open. On close it records what is still left in the enemy inventory, restores time and
 * raises mission complete a second later; that event drops the leftover items. GetObtainedLoot
 * answers requests for what the player took by deducting the leftovers from the full cargo and
 * bonus list. ShowLoot runs either straight from the show event or after the treasure menu raises
 * OnHideTreasure.
 */
using UnityEngine;
using WelbeVel;
using System.Linq;
using System.Collections.Generic;
using WelbeVel.Quests;
using WelbeVel.UI;
using DG.Tweening;

public class Looting : MonoBehaviour
{
    public Inventory ShipInventory;
    public Inventory EnemyInventory;
    public GameObject Window;

    [MenuName]
    [Header("TreasureMenu")]
    public string OpenTreasureMenu;

    /// <summary>
    /// Items left in the enemy inventory; refreshed on close and dropped when the mission
    /// completes.
    /// </summary>
    private InventoryItem[] remainingItems;
    private InventoryItem bonusLoot;
    private int enemyAmount;

    private bool treasureHandled
    {
		get
		{
			bool temp = th;
			th = true;
			return temp;
		}
    }
    private bool th = false;

    private bool inventoryInitialized = false;

    #region Event methods
    private void OnEnable()
    {
        EventManager.OnShowLoot += EventManager_OnShowLoot;
        EventManager.OnHideTreasure += EventManager_OnHideTreasure;

        MissionEvents.OnMissionComplete += MissionEvents_OnMissionComplete;
    }

    private void OnDisable()
    {
        EventManager.OnShowLoot -= EventManager_OnShowLoot;
        EventManager.OnHideTreasure -= EventManager_OnHideTreasure;

        MissionEvents.OnMissionComplete -= MissionEvents_OnMissionComplete;
    }
    #endregion

    private void Awake()
    {
        if (PlayerData.BonusLoot != null)
        {
            bonusLoot = PlayerData.BonusLoot;
        }

        // Cleared after reading so the bonus is taken by this scene only once.
        PlayerData.BonusLoot = null;

        // PowerUps
        EventManager.OnRequestObtainedLoot += GetObtainedLoot;
    }

    private void OnDestroy()
    {
        EventManager.OnRequestObtainedLoot -= GetObtainedLoot;
    }

    private void SetLoot()
    {
        // One slot more than the cargo when a bonus exists; that last slot holds the bonus on every
        // rebuild, since the loot screen may be built from a later call (after a treasure chest).
        remainingItems = new InventoryItem[PlayerData.CurrentEnemy.Cargo.Length + (bonusLoot == null ? 0 : 1)];

        System.Array.Copy(PlayerData.CurrentEnemy.Cargo, remainingItems, PlayerData.CurrentEnemy.Cargo.Length);

        if (bonusLoot != null)
        {
            remainingItems[remainingItems.Length - 1] = bonusLoot;
        }
    }

    private void EventManager_OnShowLoot()
    {
        SetLoot();

        // Show treasure
        if (!GameManager.Instance.TreasureHandled)
        {
            bool isNeptuneClass = GameManager.Instance.Player.GetComponent<Player>().PlayerShipData.ShipClass == ShipClass.Neptune;

            bool pickChest =
                isNeptuneClass ? Random.Range(0, 2) == 0 || SecurePlayerPrefs.GetInt("ChestCounter", 0) == 1 : Random.Range(0, 3) == 0 || SecurePlayerPrefs.GetInt("ChestCounter", 0) == 2;

            if (pickChest)
            {
                MenuManager.Instance.OpenMenu(OpenTreasureMenu, false, true);

                // Picking a chest resets the counter and returns; the loot window then waits for
                // OnHideTreasure.
                SecurePlayerPrefs.SetInt("ChestCounter", 0);
                return;
            }
        }

        // Marks the treasure as handled, so a later show event goes straight to the loot.
        GameManager.Instance.TreasureHandled = true;
        ShowLoot();
    }

    private void ShowLoot()
    {
        // Both inventories are filled only the first time, so reopening keeps whatever the player
        // has already moved.
        if(!inventoryInitialized)
        {
            ShipInventory.Initialize(Account.Instance.ShipInventory.Property.ConvertAll(x => new InventoryItem(x)).ToArray());
            EnemyInventory.Initialize(remainingItems);

            inventoryInitialized = true;
        }
            

        // Show loot
        Window.SetActive(true);

        // Freeze
        Time.timeScale = 0;
    }

    public void CloseLoot()
    {
        // Closes a menu stacked above the loot menu first, then the loot menu itself.
        if(MenuManager.Instance.CurrentMenu != null)
        {
            // Try close menu
            if (MenuManager.Instance.CurrentMenu.Name != "Loot")
            {
                MenuManager.Instance.CloseCurrentMenu(false);
            }

            // Close
            if (MenuManager.Instance.CurrentMenu.Name == "Loot")
            {
                MenuManager.Instance.CloseCurrentMenu(false);
            }
        }

        Close();
    }

    private void EventManager_OnHideTreasure()
    {
        ShowLoot();
    }

    private InventoryItem[] GetObtainedLoot()
    {
        int amount = remainingItems != null ? remainingItems.Length : 0;

        // Starts from the full cargo plus the bonus, then deducts each leftover by type and
        // amount, so what is returned is what the player took.
        var lootLeft = new List<InventoryItem>(PlayerData.CurrentEnemy.Cargo);

        if (bonusLoot != null)
        {
            lootLeft.Add(bonusLoot);
        }

        for (int i = 0; i < amount; i++)
        {
            var lootItem = remainingItems[i];

            InventoryBehaviour.DeductInventoryItem(lootLeft, lootItem.Type, (int)lootItem.Amount, true);
        }

        return lootLeft.ToArray();
    }

    public void Close()
    {
        // Takes the enemy inventory's current contents as the leftovers before the window hides.
        if (EnemyInventory != null && EnemyInventory.GetItems != null)
            remainingItems = EnemyInventory.GetItems.ToArray();

        if (Window != null)
            Window.SetActive(false);

        Time.timeScale = 1;

        // Call complete
        DOVirtual.DelayedCall(1, delegate ()
        {
            MissionEvents.MissionComplete();
        });
    }

    private void MissionEvents_OnMissionComplete()
    {
        Debug.Log("Drop pile");

        // Drop loot
        if (remainingItems != null && remainingItems.Length > 0)
        {
            Account.Instance.DropInventoryOnDeath(remainingItems.ToList(), false);
        }
    }
}
