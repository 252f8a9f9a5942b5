/*
 * When enabled, shows and pays the reward for the treasure in PlayerData.CurrentTreasureID. It
 * fills the localized requirement text with the name tied to that treasure, adds the gold reward
 * to HardCurrency, and sets up a slot for each item reward. It then clears the current treasure ID
 * and adds the items to the ship inventory, passing any overflow to DropInventoryOnDeath. A
 * coroutine then reveals the slots one at a time after a delay, with slot 0 always holding the
 * gold.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Audio;

public class TreasureFinishUI : MonoBehaviour
{
    #region Variables
    public Text ItemRequirementText;
    public InventorySlot[] Items;

    private int rewardCount;

    public AudioClip GoldCardSound;
    public AudioClip ProduceCardSound;
    #endregion

    #region Unity Methods
    void OnEnable()
    {
        string text = ScriptLocalization.Get("Treasure/Requirement");
        string shopname = string.Empty;
        // An ID not listed leaves shopname empty, so the token is simply removed from the text.
        switch (PlayerData.CurrentTreasureID)
        {
            case TreasureID.Treasure_1:
                shopname = ScriptLocalization.Get("General/Blacksmith");
                break;

            case TreasureID.Treasure_2:
                shopname = ScriptLocalization.Get("General/Atelier");
                break;

            case TreasureID.Treasure_3:
                shopname = ScriptLocalization.Get("General/Market");
                break;

            case TreasureID.Treasure_4:
                shopname = ScriptLocalization.Get("General/Headquarters");
                break;

            case TreasureID.Treasure_5:
                shopname = ScriptLocalization.Get("General/Warehouse");
                break;

            case TreasureID.Treasure_6:
                shopname = ScriptLocalization.Get("General/Tavern");
                break;

            case TreasureID.Treasure_7:
                shopname = ScriptLocalization.Get("General/Shipyard");
                break;

            case TreasureID.Treasure_8:
                shopname = ScriptLocalization.Get("Treasure/SailUpgrade");
                break;

            case TreasureID.Treasure_9:
                shopname = ScriptLocalization.Get("Treasure/CannonUpgrade");
                break;

            case TreasureID.Treasure_10:
                shopname = ScriptLocalization.Get("Treasure/Hangman");
                break;

            default:
                break;
        }

        text = text.Replace("[SHOPNAME]", shopname);
        ItemRequirementText.text = text;

        // The enum's integer value indexes TreasureQuests. This read must come before
        // CurrentTreasureID is reset further down.
        var data = Database.Instance.TreasureQuests[(int)PlayerData.CurrentTreasureID].TreasureData;

        // Only the first reward whose Type is None counts as gold, and its Amount is truncated to
        // int.
        var gold = Array.Find(data.Rewards, x => x.Type == ItemType.None);
        var goldAmount = (gold != null) ? (int)gold.Amount : 0;
        Account.Instance.HardCurrency += goldAmount;
        Items[0].SetGoldReward(goldAmount);

        var rewardsLength = data.Rewards.Length;

        // Slot i mirrors Rewards[i] and only item rewards are initialized here, so the layout
        // lines up with gold in Items[0] only when the gold entry is Rewards[0].
        for (int i = 0; i < rewardsLength; ++i)
        {
            var item = data.Rewards[i];
            if (item.Type == ItemType.None) continue;
            // Stops at the first reward with no matching slot and logs an error.
            if (i >= Items.Length)
            {
                Debug.LogError("Not enough slots to show all rewards!");
                break;
            }
            Items[i].Initialize(item);
        }

        // Includes the gold entry, because ShowRewards reveals slots from index 0 with slot 0 as
        // gold.
        rewardCount = rewardsLength;

        StartCoroutine("ShowRewards");

        PlayerData.CurrentTreasureID = TreasureID.None;

        List<InventoryItem> itemOverflow = new List<InventoryItem>();
        for (int i = 0; i < rewardsLength; ++i)
        {
            var item = data.Rewards[i];
            if (item.Type == ItemType.None) continue;

            // Each item is added in full. When remainder is below the amount, the difference goes
            // into the overflow list. For example, Amount 10 with remainder 4 adds an overflow
            // copy of 6.
            Account.Instance.InventoryHasSpace(InventoryType.ShipInventory, item.Type, (int)item.Amount, out int remainder);
            Account.Instance.AddInventoryItem(InventoryType.ShipInventory, item);
            if (remainder < item.Amount)
            {
                // The JSON round trip creates a separate InventoryItem, so changing its Amount
                // leaves the database reward as it is.
                var overflow = JsonUtility.FromJson<InventoryItem>(JsonUtility.ToJson(item));
                overflow.Amount -= remainder;
                itemOverflow.Add(overflow);
            }
        }

        // Called even when nothing overflowed, with an empty list.
        Account.Instance.DropInventoryOnDeath(itemOverflow);
    }

    IEnumerator ShowRewards()
    {
        WaitForSeconds wfs = new WaitForSeconds(3.5f); // wait for intro anim
        yield return wfs;

        // Each further card appears 0.3 seconds after the one before.
        wfs = new WaitForSeconds(.3f);
        for (int i = 0; i < rewardCount; ++i)
        {
            Items[i].gameObject.SetActive(true);
            // The first card plays the gold sound and the rest play the produce sound, each with a
            // random value from 0.8 to 1.2 as the last argument.
            AudioManager.Instance.PlayOneShot(i == 0 ? GoldCardSound : ProduceCardSound, 1f, SoundType.UI, UnityEngine.Random.Range(0.8f, 1.2f));
            yield return wfs;
        }
    }

    #endregion
}
