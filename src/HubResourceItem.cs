/*
 * Displays one resource or treasure requirement in the hub, showing an amount as "current/total"
 * with a red current value when short. The icon comes from the Database singleton, either for an
 * item type or for a treasure quest, where the treasure overload picks a revealed or hidden
 * sprite. SetActive switches between an interactable, framed state and a checkmark state.
 */
using UnityEngine;
using UnityEngine.UI;

public class HubResourceItem : MonoBehaviour
{
    public GameObject      Checkmark;
    public Text            AmountText;
    public Image           ItemIcon;
    public WelbeVel.UI.UIButton Button;
    public GameObject      Frame;
    public bool            IsTreasure;

    /// <summary>
    /// true makes the button interactable and shows the frame. false hides the frame and shows the
    /// checkmark instead. Each missing reference is skipped.
    /// </summary>
    public void SetActive(bool value)
    {
        if (Checkmark != null)
        {
            Checkmark.SetActive(!value);
        }

        if (Button != null)
        {
            Button.Interactable = value;
        }

        if (Frame != null)
        {
            Frame.SetActive(value);
        }
    }

    /// <summary>
    /// Example: current 3, total 5 gives "&lt;color=red&gt;3&lt;/color&gt;/5". Current 5 or more
    /// gives plain "5/5".
    /// </summary>
    public void SetAmount(int current, int total)
    {
        string text = current.ToString();
        if (current < total)
        {
            text = "<color=red>" + text + "</color>";
        }

        if (AmountText != null)
        {
            AmountText.text = text + "/" + total;
        }
    }

    public void SetGoodsIcon(ItemType itemType)
    {
        IsTreasure = false;
        if (WelbeVel.Singleton<Database>.Instance != null)
        {
            // Icon lookup is skipped when no Database instance exists, leaving the previous
            // sprite.
            ItemIcon.sprite = WelbeVel.Singleton<Database>.Instance.GetItem(itemType).Icon;
        }
    }

    /// <summary>
    /// The sprite is left unchanged if the Database or the quest's TreasureData is missing.
    /// collected picks RewardSprite over HiddenSprite.
    /// </summary>
    public void SetGoodsIcon(TreasureID treasureID, bool collected = false)
    {
        IsTreasure = true;
        TreasureData treasureData = null;
        if (WelbeVel.Singleton<Database>.Instance != null)
        {
            treasureData = WelbeVel.Singleton<Database>.Instance.GetTreasureQuest(treasureID).TreasureData;
        }

        if (treasureData != null)
        {
            if (collected)
            {
                ItemIcon.sprite = treasureData.RewardSprite;
            }
            else
            {
                ItemIcon.sprite = treasureData.HiddenSprite;
            }
        }
    }
}
