/*
 * Shows the account's stored count for one SpecialType and recolors the text when the count is
 * zero. It refreshes on every Account change event and once when enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialPowerNotification : MonoBehaviour
{
    public Text NotificationText;
    public SpecialType SpecialType;
	public Color NormalColor = Color.white;
	public Color EmptyColor = Color.red;

	void OnEnable()
    {
        Account.Instance.OnChanged += OnChanged;
        // Draws the current count at once rather than waiting for the next account change.
        OnChanged();
    }

    void OnDisable()
    {
        Account.Instance.OnChanged -= OnChanged;
    }

    private void OnChanged()
    {
        if(NotificationText != null )
        {
            // A type with no entry in the dictionary is shown as "0" in the empty color.
            if (Account.Instance.SpecialPowerAmounts.Property.ContainsKey(SpecialType))
            {
                int amount = Account.Instance.SpecialPowerAmounts.Property[SpecialType];
                NotificationText.text = amount.ToString();
                NotificationText.color = amount > 0 ? NormalColor : EmptyColor;
            }
            else
            {
                NotificationText.text = "0";
                NotificationText.color = EmptyColor;
            }
        }
    }
}
