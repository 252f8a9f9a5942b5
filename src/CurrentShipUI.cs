/*
 * Shows the garage's currently selected ship as its display name, flag sprite and class text, and
 * refreshes whenever the garage menu reports an item change. Each UI field is optional and is
 * skipped when it is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;

public class CurrentShipUI : MonoBehaviour
{
    public Text NameText;
    public Text ClassText;
    public GarageMenu GarageMenu;
    public Image Flag;

    public void Start()
    {
        GarageMenu.OnItemChanged += OnItemChanged;
        // Runs once at start so the current selection shows before any change event arrives.
        OnItemChanged();
    }

    protected void OnItemChanged()
    {
        if (GarageMenu.CurrentItem != null)
        {
            SetItem(GarageMenu.CurrentItem.Data);
        }
    }

    void SetItem(ShipDataObject data)
    {
        if (NameText != null)
        {
            NameText.text = data.UIFriendlyName;
        }
        if (Flag != null)
        {
            Flag.sprite = data.UIFlag;
        }

        

        if (ClassText != null)
            ClassText.text = data.ShipClass.ToString();
    }
}
