/*
 * Shows the account's active treasure map count on a badge, hiding the notification object when it
 * is zero; the count is read only once, in Awake.
 */
using UnityEngine;

public class ActiveTreasureQuestsCount : MonoBehaviour {

    [SerializeField]
    private UnityEngine.UI.Text TreasureQuestsText;
    [SerializeField]
    private GameObject NotificationObject;

    private void Awake()
    {
        int count = WelbeVel.Singleton<Account>.Instance.ActiveTreasureMaps.Property.Count;
        if(count == 0)
        {
            NotificationObject.SetActive(false);
        }
        else
        {
            TreasureQuestsText.text = count.ToString();
        }
    }
}
