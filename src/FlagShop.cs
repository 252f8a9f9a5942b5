/*
 * Shows flags of one category a page at a time in the fixed Icons slots, marks each as owned or
 * for sale, and lets the player buy or equip one. Start loads the default flag, shows the equipped
 * flag, reads the owned set, then opens the National category. SetNewFlags rebuilds CurrentFlags
 * and MaxPages and redraws through TurnPage, which Next, Previous and Purchase reuse. A slot maps
 * to the flat index currentPageIndex * Icons.Length + slot. Buying or equipping writes FlagId into
 * the current ship's save data and refreshes the shown flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Analytics;
using WelbeVel.Utility;

/// <summary>
/// Paged flag shop; each flag costs 20 hard currency. Owned IDs are the XML list under
/// "FlagUnlocks" and the chosen flag is the current ship's FlagId, as on the other flag pages.
/// </summary>
public class FlagShop : MonoBehaviour
{
    /// <summary>
    /// Zero-based page, kept within 0 to MaxPages - 1 by ValidatePageIndex.
    /// </summary>
    private int currentPageIndex;
    private int MaxPages;

    private List<Database.Flag> flags;
    /// <summary>
    /// The chosen category's flags with defaultFlag appended last.
    /// </summary>
    private List<Database.Flag> CurrentFlags;
    private Database.Flag defaultFlag;
    /// <summary>
    /// Being a set, re-adding an owned ID leaves the saved list unchanged.
    /// </summary>
    private HashSet<string> unlocked = new HashSet<string>();

    public Image CurrentFlagImage;
    public Image[] Icons;
    public Text TextPageCount;
    public WelbeVel.UI.UIButton NextButton;
    public WelbeVel.UI.UIButton PreviousButton;

    void Start()
    {
        // defaultFlag must exist before SetNewFlags appends it to the category list.
        GetDefault();
        GetCurrentFlag();
        DeSerializeLocks();

        if (Icons == null)
        {
            Debug.LogWarning("Shit Dawg, your flag icon list is empty!");
        }

        CurrentFlags = new List<Database.Flag>();
        flags = Database.Instance.Flags;
        SetNewFlags(FlagCategory.National);
    }

    private void GetCurrentFlag()
    {
        // A missing or empty FlagId falls back to the "Default" entry.
        string Key = string.IsNullOrEmpty(Account.Instance.CurrentShipSaveData.FlagId) ? "Default" : Account.Instance.CurrentShipSaveData.FlagId;
        CurrentFlagImage.sprite = Database.Instance.GetFlag(Key).Icon;
        // Lets a Flag component in the scene, if there is one, pick up the newly chosen flag.
        Flag flag = FindObjectOfType<Flag>();
        if (flag != null)
        {
            flag.SetFlag();
        }
    }

    private void GetDefault()
    {
        // SingleOrDefault gives null when no flag has ID "Default" and throws if more than one
        // does.
        defaultFlag = Database.Instance.Flags.SingleOrDefault(x => x.ID == "Default"); ;
    }

    private void DeSerializeLocks()
    {
        // The XML list the flag pages share; none stored gives one empty entry, which marks a first
        // run; Default is then granted and saved.
        string[] Keys = (WelbeVel.Serialize.SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString("FlagUnlocks", string.Empty)) ?? new List<string> { string.Empty }).DefaultIfEmpty(string.Empty).ToArray();
        // DefaultIfEmpty also turns a stored but empty list into one empty entry, so Keys[0]
        // always exists.
        if (!string.IsNullOrEmpty(Keys[0]))
        {
            for (int i = 0; i < Keys.Length; i++)
            {
                unlocked.Add(Keys[i]);
            }
        }
        else
        {
            unlocked.Add("Default");
            Serialize();
        }
    }

    private void Serialize()
    {
        // The whole set is written each time, so the stored list mirrors unlocked.
        SecurePlayerPrefs.SetString("FlagUnlocks", WelbeVel.Serialize.SerializeToString.XmlSerializeToString(unlocked.ToList()));
    }

    public void Purchase(int Index)
    {
        Debug.Log(Index);
        // Index is the slot on the current page; with 8 slots, page 1 slot 2 maps to flag 10.
        string flag = CurrentFlags[(currentPageIndex * Icons.Length) + Index].ID;
        if (!unlocked.Contains(CurrentFlags[(currentPageIndex * Icons.Length) + Index].ID))
        {
            // When PurchaseItem returns false, nothing changes and the flag stays locked.
            if (Account.Instance.PurchaseItem(20, CurrencyType.HardCurrency))
            {
                var CurrentFlag = CurrentFlags[(currentPageIndex * Icons.Length) + Index];
                unlocked.Add(CurrentFlag.ID);
                Serialize();
                // Redrawing the current page switches the bought slot from Purchase to Owned.
                TurnPage(0);
                // Buying also equips the flag and saves the ship stats under the player ship
                // data's name.
                Account.Instance.CurrentShipSaveData.FlagId = flag; ShipStats.SaveStats(Account.Instance.CurrentPlayerShipData.name, Account.Instance.CurrentShipSaveData);
                GetCurrentFlag();
                AnalyticsManager.CreateEvent("Flags", "Purchased " + flag);
            }
        }
        else
        {
            // An owned flag is equipped at no charge.
            Account.Instance.CurrentShipSaveData.FlagId = flag; ShipStats.SaveStats(Account.Instance.CurrentPlayerShipData.name, Account.Instance.CurrentShipSaveData);
            GetCurrentFlag();
        }
    }

    private void TurnPage(int direction)
    {
        currentPageIndex = ValidatePageIndex(currentPageIndex + direction);
        int iconsAvail = Icons.Length;
        int numIconsNeeded = iconsAvail;
        // The last page shows only the remainder: 8 slots and 19 flags give 3 pages, with 19 % 8 =
        // 3 icons on the last; 16 flags give a remainder of 0, which means a full page.
        if (currentPageIndex == MaxPages - 1)
        {
            // Fewer flags than slots means a single page showing Count icons.
            if (CurrentFlags.Count < iconsAvail)
            {
                numIconsNeeded = CurrentFlags.Count;
            }
            else
            {
                numIconsNeeded = CurrentFlags.Count % iconsAvail;
                if (numIconsNeeded == 0)
                {
                    numIconsNeeded = iconsAvail;
                }
            }
        }
        int drawableIconCount = CurrentFlags.Count < Icons.Length ? CurrentFlags.Count : Icons.Length;
        for (int i = 0; i < Icons.Length; i++)
        {
            if (i < numIconsNeeded && i < drawableIconCount)
            {
                bool unlock = unlocked.Contains(CurrentFlags[(currentPageIndex * Icons.Length) + i].ID);
                string path = CurrentFlags[(currentPageIndex * Icons.Length) + i].Path;
                Icons[i].sprite = UtilityFunctions.GetAsset<Sprite>(path, path);
                // Each icon's parent needs children named Purchase and Owned; exactly one of them
                // is shown.
                Icons[i].transform.parent.Find("Purchase").gameObject.SetActive(!unlock);
                Icons[i].transform.parent.Find("Owned").gameObject.SetActive(unlock);
            }
            // Slots past the needed count are hidden, not cleared, so they keep their old sprites.
            Icons[i].transform.parent.gameObject.SetActive(i < numIconsNeeded);
        }
        SetUIText();
        HandleButtons(currentPageIndex);
    }

    public void Next()
    {
        TurnPage(1);
    }

    public void Previous()
    {
        TurnPage(-1);
    }

    private int ValidatePageIndex(int num)
    {
        if (num < 0)
        {
            return 0;
        }
        else
        {
            // Out-of-range moves clamp, so Next on the last page just redraws it.
            return (num > (MaxPages - 1)) ? (MaxPages - 1) : num;
        }
    }

    private void SetUIText()
    {
        if (TextPageCount != null)
        {
            // Shown 1-based, for example "2 / 3".
            TextPageCount.text = (currentPageIndex + 1) + " / " + MaxPages;
        }
    }

    public void ShowSpecial()
    {
        SetNewFlags(FlagCategory.Special);
    }

    public void ShowNational()
    {
        SetNewFlags(FlagCategory.National);
    }

    private void SetNewFlags(FlagCategory cat)
    {
        CurrentFlags.Clear();
        // FindAll returns a new list, so the Clear above empties only the previous one.
        CurrentFlags = flags.FindAll(x => x.FlagCat == cat);
        CurrentFlags.Add(defaultFlag);
        // For example, 17 flags including the default and 8 slots give ceil(2.125) = 3 pages.
        MaxPages = Mathf.CeilToInt((float)CurrentFlags.Count / Icons.Length);
        // Switching category always returns to the first page.
        currentPageIndex = 0;
        TurnPage(0);
    }

    private void HandleButtons(int num)
    {
        // With a single page, both buttons are disabled.
        NextButton.Interactable = MaxPages > 1 ? num < (MaxPages - 1) : false;
        PreviousButton.Interactable = MaxPages > 1 ? num > 0 : false;
    }
}
