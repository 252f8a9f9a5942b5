/*
 * Treasure screen that shows each treasure button as collected, map held or locked, based on the
 * account's CollectedTreasures and ActiveTreasureMaps lists. It also shows a detail page for the
 * selected treasure. Enabling it opens the map menu, subscribes to every button's clicks,
 * refreshes all buttons and selects the first one. Disabling removes those subscriptions and
 * closes the menu. A language change runs the selection again for the last selected button, so its
 * localized texts are fetched again.
 */
using UnityEngine;
using WelbeVel;
using MissionMap;
using UnityEngine.UI;

public class TreasureInfoUI : MonoBehaviour
{
    [SerializeField]
    private Image mapImage;

    [SerializeField]
    private Text treasureTitle;

    [SerializeField]
    private Text treasureDescription;

    [SerializeField]
    private Text treasureRewardDescription;

    [SerializeField]
    private GameObject TreasurePage;

    [SerializeField]
    private GameObject MapPage;

    [SerializeField]
    private GameObject LockedPage;

    [SerializeField]
    private TreasureButton[] treasureButtons;

    [SerializeField]
    private TreasureSpin treasureSpin;

    /// <summary>
    /// Kept so a language change can rebuild the detail page for the same treasure; it is not
    /// cleared on disable.
    /// </summary>
    private TreasureButton lastTreasureButton;

    /// <summary>
    /// The language handler is hooked for the object's whole lifetime, not only while it is
    /// enabled.
    /// </summary>
    private void Awake()
    {
        EventManager.OnLanguageChanged += EventManager_OnLanguageChanged;
    }

    private void OnDestroy()
    {
        EventManager.OnLanguageChanged -= EventManager_OnLanguageChanged;
    }

    private void OnEnable()
    {
        MissionMapEvents.OpenMenu();

        for (int i = 0; i < treasureButtons.Length; i++)
        {
            // Both kinds of click lead to the same selection method, which decides by account
            // state which page to show.
            treasureButtons[i].OnLockedClick += SetSelectedTreasure;
            treasureButtons[i].OnTreasureClick += SetSelectedTreasure;
        }

        SetTreasureButtons();

        if (treasureButtons.Length > 0 && treasureButtons[0] != null)
        {
            SetSelectedTreasure(treasureButtons[0]);
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < treasureButtons.Length; i++)
        {
            treasureButtons[i].OnLockedClick -= SetSelectedTreasure;
            treasureButtons[i].OnTreasureClick -= SetSelectedTreasure;
        }

        MissionMapEvents.CloseMenu();
    }

    private void SetTreasureButtons()
    {
        for (int i = 0; i < treasureButtons.Length; i++)
        {
            treasureButtons[i].SelectedImage.SetActive(false);

            // Collected takes precedence: a treasure that is in both lists shows its reward sprite
            // and the found icon.
            if(WelbeVel.Singleton<Account>.Instance.CollectedTreasures.Property.FindIndex(x => x == treasureButtons[i].TreasureID) != -1)
            {
                Database.TreasureQuest treasureQuest = WelbeVel.Singleton<Database>.Instance.GetTreasureQuest(treasureButtons[i].TreasureID);

                treasureButtons[i].TreasureImage.sprite = treasureQuest.TreasureData.RewardSprite;
                treasureButtons[i].MapButton.gameObject.SetActive(true);
                treasureButtons[i].LockedButton.gameObject.SetActive(false);
                treasureButtons[i].TreasureFoundIcon.SetActive(true);
            }
            else if (WelbeVel.Singleton<Account>.Instance.ActiveTreasureMaps.Property.FindIndex(x => x == treasureButtons[i].TreasureID) != -1)
            {
                Database.TreasureQuest treasureQuest = WelbeVel.Singleton<Database>.Instance.GetTreasureQuest(treasureButtons[i].TreasureID);

                treasureButtons[i].TreasureImage.sprite = treasureQuest.TreasureData.MapSprite;
                treasureButtons[i].MapButton.gameObject.SetActive(true);
                treasureButtons[i].LockedButton.gameObject.SetActive(false);
                treasureButtons[i].TreasureFoundIcon.SetActive(false);
            }
            else
            {
                // Locked buttons keep whatever TreasureImage sprite they already had.
                treasureButtons[i].MapButton.gameObject.SetActive(false);
                treasureButtons[i].LockedButton.gameObject.SetActive(true);
                treasureButtons[i].TreasureFoundIcon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clears every selection marker before marking the given button, so only that button shows as
    /// selected.
    /// </summary>
    private void SetSelectedTreasure(TreasureButton treasureButton)
    {
        lastTreasureButton = treasureButton;

        for (int i = 0; i < treasureButtons.Length; i++)
        {
            treasureButtons[i].SelectedImage.SetActive(false);
        }

        treasureButton.SelectedImage.SetActive(true);

        if (WelbeVel.Singleton<Account>.Instance.CollectedTreasures.Property.FindIndex(x => x == treasureButton.TreasureID) != -1)
        {
            Database.TreasureQuest treasureQuest = WelbeVel.Singleton<Database>.Instance.GetTreasureQuest(treasureButton.TreasureID);

            // Localization keys are built from the treasure name. For a name X, the keys are
            // "Treasure/X", "Treasure/X Description" and "Treasure/X Reward Description".
            treasureTitle.text = I2.Loc.ScriptLocalization.Get("Treasure/" + treasureQuest.TreasureData.TreasureName);
            treasureDescription.text = I2.Loc.ScriptLocalization.Get("Treasure/" + treasureQuest.TreasureData.TreasureName + " Description");
            treasureRewardDescription.text = I2.Loc.ScriptLocalization.Get("Treasure/" + treasureQuest.TreasureData.TreasureName + " Reward Description");
            treasureSpin.SetTreasure(treasureButton.TreasureID);
            treasureSpin.gameObject.SetActive(true);
            treasureButton.TreasureFoundIcon.SetActive(true);

            TreasurePage.SetActive(true);
            MapPage.SetActive(false);
            LockedPage.SetActive(false);
        }
        else if (WelbeVel.Singleton<Account>.Instance.ActiveTreasureMaps.Property.FindIndex(x => x == treasureButton.TreasureID) != -1)
        {
            Database.TreasureQuest treasureQuest = WelbeVel.Singleton<Database>.Instance.GetTreasureQuest(treasureButton.TreasureID);

            this.mapImage.sprite = treasureQuest.TreasureData.MapSprite;
            treasureButton.TreasureFoundIcon.SetActive(false);
            // The spin object is shown only for a collected treasure and is hidden on the map and
            // locked pages.
            treasureSpin.gameObject.SetActive(false);

            TreasurePage.SetActive(false);
            MapPage.SetActive(true);
            LockedPage.SetActive(false);
        }
        else
        {
            treasureButton.TreasureFoundIcon.SetActive(false);
            treasureSpin.gameObject.SetActive(false);

            TreasurePage.SetActive(false);
            MapPage.SetActive(false);
            LockedPage.SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing until a treasure has been selected at least once.
    /// </summary>
    private void EventManager_OnLanguageChanged()
    {
        if (lastTreasureButton != null)
        {
            SetSelectedTreasure(lastTreasureButton);
        }
    }
}
