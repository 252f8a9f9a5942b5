/*
 * Runs the popup for the current main quest. Show toggles the window header tween and, only when
 * it opens, fills the title, description and reward from the Database entry at the account's
 * current main quest index. It also registers Close with EscapeHandler so the escape layer can
 * shut it. Accept stores an accepted flag, raises OnQuestAccept, checks the story quest and closes
 * the popup; LanguageChanged refills the same texts.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class MainQuestAcceptUI : MonoBehaviour
{
    public TweenHeader windowTween;

    public Text Title;
    public Text DescriptionText;
    public Text Reward;
    public GameObject ClosePanel;

    public static System.Action OnQuestAccept;

    private void Awake()
    {
        EventManager.OnLanguageChanged += LanguageChanged;
    }

    private void OnDestroy()
    {
        EventManager.OnLanguageChanged -= LanguageChanged;
    }

    private void OnEnable()
    {
        // Falls back to the first TweenHeader in the children when none is assigned.
        if (!windowTween)
            windowTween = GetComponentInChildren<TweenHeader>();

        ClosePanel.SetActive(false);
    }

    public void Show()
    {
        // ToggleHeader's return value decides the path: true fills the texts and registers Close,
        // false unregisters it.
        bool state = windowTween.ToggleHeader();

        if (state)
        {
            MainQuestProperties currentMainQuest = Database.Instance.MainQuestline.MainQuestLineProperties[Account.Instance.CurrentMainQuestIndex];

            Title.text = Database.Instance.MainQuestline.GetQuestTitle(currentMainQuest.ID);
            DescriptionText.text = Database.Instance.MainQuestline.GetQuestDescription(currentMainQuest.ID);
            Reward.text = RewardManager.GetMainQuestReward(currentMainQuest.LevelRequired).ToString();

            WelbeVel.Singleton<EscapeHandler>.Instance.Register(EscapeLayers.MainQuest, Close);
        }
        else
        {
            WelbeVel.Singleton<EscapeHandler>.Instance.UnRegister(EscapeLayers.MainQuest, false);
        }

        // The close panel follows the window state.
        ClosePanel.SetActive(state);
    }

    public void Close()
    {
        WelbeVel.Singleton<EscapeHandler>.Instance.UnRegister(EscapeLayers.MainQuest, false);

        ClosePanel.SetActive(false);
        windowTween.ToggleHeader();
    }

    public void LanguageChanged()
    {
        MainQuestProperties currentMainQuest = Database.Instance.MainQuestline.MainQuestLineProperties[Account.Instance.CurrentMainQuestIndex];

        Title.text = Database.Instance.MainQuestline.GetQuestTitle(currentMainQuest.ID);
        DescriptionText.text = Database.Instance.MainQuestline.GetQuestDescription(currentMainQuest.ID);
        Reward.text = RewardManager.GetMainQuestReward(currentMainQuest.LevelRequired).ToString();
    }

    public void Accept()
    {
        // Stored as 1, so the acceptance lasts between sessions.
        SecurePlayerPrefs.SetInt("AcceptedMainQuest", 1);
        
        // Set quest button
        if (OnQuestAccept != null)
            OnQuestAccept.Invoke();

        WelbeVel.Quests.QuestManager.CheckStoryQuest();

        WelbeVel.Singleton<EscapeHandler>.Instance.UnRegister(EscapeLayers.MainQuest, false);

        windowTween.ToggleHeader();
        ClosePanel.SetActive(false);
    }
}
