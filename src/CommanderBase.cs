/*
 * Base for commander UI panels. CommanderData reads the entry at index from the Database
 * singleton's Commanders. The virtual SetCommanderUI fills the name, avatar, rank and one text per
 * upgrade slot from a commander's data. UnLocked swaps the avatar between its color and
 * black-and-white sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public abstract class CommanderBase : MonoBehaviour
{
    public int index;
    public CommanderText[] CommandersText;

    [Space]
    public Text Name;
    public Image Avatar;
    public Text Description;
    public Text Rank;

    public CommanderDataObject CommanderData
    {
        get
        {
            return Singleton<Database>.Instance.Commanders[index];
        }
    }


    protected float GetCommanderStats(CommanderDataObject commander, UpgradeSlotType upgradeSlotType)
    {
        // The shown stat is the commander's boost for the slot times the global CommanderBoost for
        // that slot; a boost of 2 with CommanderBoost 5 gives 10.
        return (commander.GetBoost(upgradeSlotType).Value * Singleton<Database>.Instance.GlobalStats.GetShipStats(upgradeSlotType).CommanderBoost);

    }

    protected virtual void SetCommanderUI(CommanderDataObject commanderData)
    {
        foreach (var ct in CommandersText)
        {
            int stat = Mathf.RoundToInt(GetCommanderStats(commanderData, ct.UpgradeSlotType));

            ct.Text.text = stat.ToString();
            // A slot whose rounded stat is 0 has its object hidden, so only non-zero boosts
            // appear.
            ct.Obj.SetActive(stat != 0);
        }

        if (Name != null)
        {
            Name.text = commanderData.Name;
        }

        if (Avatar != null)
        {
            Avatar.sprite = commanderData.Avatar;
        }

        if (Rank != null)
        {
            Rank.text = commanderData.Rank.ToString();
        }
    }

    protected virtual void UnLocked(bool value, CommanderDataObject commanderData)
    {
        if (Avatar != null)
        {
            Avatar.sprite = (value) ? commanderData.Avatar : commanderData.AvatarBW;
        }
    }


    [System.Serializable]
    public class CommanderText
    {
        public UpgradeSlotType UpgradeSlotType;
        public Text Text;
        public GameObject Obj;
    }
}
