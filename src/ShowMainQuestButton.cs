/*
 * Shows the main-quest button only while QuestManager.CheckMainQuest reports true, and clicking it
 * opens the quest accept screen.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Quests;

public class ShowMainQuestButton : MonoBehaviour
{
    #region Variables

    public UIButton Button;
    public GameObject ButtonObj;

    public UIAnimationPosition UIAnimationPosition;

    public MainQuestAcceptUI MainQuestAcceptUI;


    #endregion

    #region Unity Methods
    void OnEnable()
    {
        Button.onClick.AddListener(OnClick);
        MainQuestAcceptUI.OnQuestAccept += CheckMainQuest;

        // Syncs the button at once, because the accept event may not fire while the object is
        // enabled.
        CheckMainQuest();
    }

    void OnDisable()
    {
        Button.onClick.RemoveListener(OnClick);
        MainQuestAcceptUI.OnQuestAccept -= CheckMainQuest;
    }
    #endregion

    #region Methods
    private void CheckMainQuest()
    {
        bool buttonAvailable = QuestManager.CheckMainQuest();
        ButtonObj.SetActive(buttonAvailable);

        // The position animation is optional, and it runs only while the button is available.
        if (UIAnimationPosition != null)
            UIAnimationPosition.enabled = buttonAvailable;
    }

    private void OnClick()
    {
        MainQuestAcceptUI.Show();
    }
    #endregion
}
