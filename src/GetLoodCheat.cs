/*
 * Button handler that grants a large amount of hard currency and 200 of every ItemType to the hub
 * inventory, except None and COUNT.
 */
using UnityEngine;
using static Database;
using WelbeVel;

public class GetLoodCheat : MonoBehaviour
{
    private const int amountInventoryItem = 200;
    public void OnClick()
    {
        Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(10000000);

        string[] names = System.Enum.GetNames(typeof(ItemType));
        // The index is cast to ItemType, so each enum value must equal its position in the name
        // list.
        for (int j = 0; j < names.Length; j++)
        {

            InventoryItem item = new InventoryItem((ItemType)j, amountInventoryItem);
            if (names[j] != ItemType.None.ToString())
            {
                if (names[j] != ItemType.COUNT.ToString())
                {
                    InventoryBehaviour.AddInventoryItem(Singleton<Account>.Instance.HubInventory.Property, (ItemType)j, amountInventoryItem, amountInventoryItem, false, 100);
                }
            }


        }
    }
}
