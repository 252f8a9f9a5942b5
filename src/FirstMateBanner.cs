/*
 * Shows the current commander's avatar in the banner image and hides the image when there is no
 * commander, refreshing whenever the commander index changes while the banner is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class FirstMateBanner : MonoBehaviour
{
    public Image FirstMate;

    private void OnEnable()
    {
        Account.Instance.CurrentCommandorIndex.OnChanged += OnFirstMateChanged;

        // Refreshes once on enable so the banner is correct before any change event fires.
        OnFirstMateChanged();
    }

    private void OnDisable()
    {
        Account.Instance.CurrentCommandorIndex.OnChanged -= OnFirstMateChanged;
    }

    private void OnFirstMateChanged()
    {
        if (Account.Instance.CurrentCommander != null)
        {
            FirstMate.sprite = Account.Instance.CurrentCommander.Avatar;
            FirstMate.enabled = true;
        }
        else
        {
            FirstMate.enabled = false;
        }
    }
}
