/*
 * Shows a pausing dialog that describes the current main or story quest, with Battle and Escape
 * buttons. Each Show method records the dialog in the menu history, stores the current time scale
 * in MenuManager and sets the time scale to 0, fills the quest texts, raises the canvas sorting
 * order and registers Escape with the escape handler. The Battle listener is replaced on every
 * show so it matches the quest type. Battle builds the enemy for the quest and raises
 * OnEngageCombat. Escape closes the dialog and raises OnEscapeCombat. Both paths unregister the
 * escape handler entry.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using Quests = WelbeVel.Quests;

public class StartMainQuestUI : MonoBehaviour
{
    [SerializeField]
    private UIButton EscapeButton;
    [SerializeField]
    private UIButton BattleButton;
    [SerializeField]
    private Text QuestNameText;
    [SerializeField]
    private Text QuestDescriptionText;
    [SerializeField]
    private GameObject MainQuestPanel;

    [SerializeField]
    private GameObject QuestInfo;
    [SerializeField]
    private GameObject CombatInfo;

    public EventManager.Event OnEngageCombat;
    public EventManager.Event OnEscapeCombat;

    private Canvas canvas;

    /// <summary>
    /// The Escape listener is added once for the component's lifetime, while the Battle listener is
    /// swapped in each Show method.
    /// </summary>
    private void Awake()
    {
        EscapeButton.onClick.AddListener(OnEscapeClick);
        EventManager.OnLanguageChanged += LanguageChanged;

        canvas = GetComponentInParent<Canvas>();
    }

    private void OnDestroy()
    {
        EventManager.OnLanguageChanged -= LanguageChanged;
    }

    /// <summary>
    /// Resets panels and drops the battle listener (each Show also replaces it).
    /// </summary>
    private void OnDisable()
    {
        QuestInfo.SetActive(false);
        CombatInfo.SetActive(true);

        BattleButton.onClick.RemoveAllListeners();
    }

    public void ShowMainMission()
    {
        MenuManager.Instance.AddMenusToHistory(MainQuestPanel.transform, "EngageCombatUI");

        // The time scale is saved before it is set to 0, so MenuManager holds the value that was
        // active before the dialog opened.
        MenuManager.Instance.DefaultTimeScale = Time.timeScale;
        Time.timeScale = 0;

        //null means that the main quest is completed
        if (Quests.QuestManager.MainQuest == null)
        {
            // Runs the whole escape path, so listeners of OnEscapeCombat are still notified even
            // when no dialog is shown.
            OnEscapeClick();
            return;
        }

        Quests.Quest quest = Quests.QuestManager.MainQuest;
        MainQuestline mainQuetline = Singleton<Database>.Instance.MainQuestline;

        // A trailing space is appended here and removed one frame later by ScaleNameBorder.
        QuestNameText.text = mainQuetline.GetQuestTitle(quest.MainQuestID) + " ";
        StartCoroutine(ScaleNameBorder());

        QuestDescriptionText.text = mainQuetline.GetQuestDescription(quest.MainQuestID);

        MainQuestPanel.SetActive(true);
        QuestInfo.SetActive(true);
        CombatInfo.SetActive(false);

        SetCanvasOrder(true);

        BattleButton.onClick.RemoveAllListeners();
        BattleButton.onClick.AddListener(OnMainQuestBattleClick);
        // Lets the escape handler close the dialog at dialog priority. This entry is removed on
        // both the battle and escape paths.
        Singleton<EscapeHandler>.Instance.Register((int)EscapeHandler.Priority.Dialogs, OnEscapeClick);
    }
    /// <summary>
    /// Same flow as ShowMainMission, but it reads from the story questline and wires Battle to
    /// OnStoryBattleClick.
    /// </summary>
    public void ShowStoryMission()
    {
        MenuManager.Instance.AddMenusToHistory(MainQuestPanel.transform, "EngageCombatUI");

        MenuManager.Instance.DefaultTimeScale = Time.timeScale;
        Time.timeScale = 0;

        //null means that the story quest is completed
        if (Quests.QuestManager.StoryQuest == null)
        {
            OnEscapeClick();
            return;
        }

        Quests.Quest quest = Quests.QuestManager.StoryQuest;
        StoryQuestline storyQuetline = Singleton<Database>.Instance.StoryQuestline;

        QuestNameText.text = storyQuetline.GetQuestTitle(quest.StoryQuestID) + " ";
        StartCoroutine(ScaleNameBorder());

        QuestDescriptionText.text = storyQuetline.GetQuestDescription(quest.StoryQuestID);

        MainQuestPanel.SetActive(true);
        QuestInfo.SetActive(true);
        CombatInfo.SetActive(false);

        SetCanvasOrder(true);

        BattleButton.onClick.RemoveAllListeners();
        BattleButton.onClick.AddListener(OnStoryBattleClick);
        Singleton<EscapeHandler>.Instance.Register((int)EscapeHandler.Priority.Dialogs, OnEscapeClick);
    }

    /// <summary>
    /// Re-reads only the main quest's title and description, and does nothing when there is no main
    /// quest.
    /// </summary>
    private void LanguageChanged()
    {
        if (Quests.QuestManager.MainQuest == null)
            return;

        Quests.Quest quest = Quests.QuestManager.MainQuest;
        MainQuestline mainQuetline = Singleton<Database>.Instance.MainQuestline;

        QuestNameText.text = mainQuetline.GetQuestTitle(quest.MainQuestID) + " ";
        QuestDescriptionText.text = mainQuetline.GetQuestDescription(quest.MainQuestID);
    }

    /// <summary>
    /// Waits one frame, then drops the last character, which is the space added when the title was
    /// set. The title text must not be empty at that point.
    /// </summary>
    private IEnumerator ScaleNameBorder()
    {
        yield return null;
        QuestNameText.text = QuestNameText.text.Remove(QuestNameText.text.Length - 1);

    }

    private void OnMainQuestBattleClick()
    {
        // Reads the quest properties at the account's current main quest index and builds the
        // enemy from them. The enemy is stored in PlayerData before OnEngageCombat is raised, so
        // listeners already see it.
        MainQuestProperties mainQuestOutline = Singleton<Database>.Instance.MainQuestline.MainQuestLineProperties[Singleton<Account>.Instance.CurrentMainQuestIndex];
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(mainQuestOutline);
        PlayerData.CurrentEnemy.MainQuestEnemy = true;

        if (OnEngageCombat != null)
        {
            OnEngageCombat();
        }

        // Escape is unregistered here and on the escape path.
        Singleton<EscapeHandler>.Instance.UnRegister((int)EscapeHandler.Priority.Dialogs);
    }
    private void OnStoryBattleClick()
    {
        StoryQuestProperties storyQuestOutline = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex];
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(storyQuestOutline);
        PlayerData.CurrentEnemy.StoryQuestEnemy = true;

        if (OnEngageCombat != null)
        {
            OnEngageCombat();
        }

        Singleton<EscapeHandler>.Instance.UnRegister((int)EscapeHandler.Priority.Dialogs);
    }

    /// <summary>
    /// Closes the menu history entry that the Show methods added, hides the quest panels, raises
    /// OnEscapeCombat and restores the sorting order.
    /// </summary>
    private void OnEscapeClick()
    {
        MenuManager.Instance.CloseMenu("EngageCombatUI");
        MainQuestPanel.SetActive(false);
        QuestInfo.SetActive(false);

        if (OnEscapeCombat != null)
        {
            OnEscapeCombat();
        }

        SetCanvasOrder(false);
        Singleton<EscapeHandler>.Instance.UnRegister((int)EscapeHandler.Priority.Dialogs);
    }

    /// <summary>
    /// Sorting is overridden on the parent canvas: order 5 while the dialog is shown and 0 after it
    /// closes. Nothing happens when there is no parent canvas.
    /// </summary>
    private void SetCanvasOrder(bool active)
    {
        if (canvas != null)
        {
            canvas.overrideSorting = true;
            canvas.sortingOrder = active ? 5 : 0;
        }
    }
}
