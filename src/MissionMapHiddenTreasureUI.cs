/*
 * Drives a treasure encounter popup on the mission map. ShowMainMission saves the current time
 * scale into MenuManager, pauses time, records the panel in menu history as "EngageCombatUI" and
 * shows the treasure view with a localised quest description built from the current treasure's
 * name. Battle raises OnAcceptMission; Escape closes the menu under the same name, hides the panel
 * and raises OnDeclineMission.
 */
using WelbeVel;
using UnityEngine;
using WelbeVel.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using UnityEngine.Events;

public class MissionMapHiddenTreasureUI : MonoBehaviour
{
    [SerializeField]
    private UIButton EscapeButton;
    [SerializeField]
    private UIButton BattleButton;

    [SerializeField]
    private GameObject TreasurePanel;
    [SerializeField]
    private GameObject TreasureInfo;
    [SerializeField]
    private GameObject CombatInfo;

    [SerializeField]
    private Text TreasureDescription;

    public EventManager.Event OnAcceptMission;
    public EventManager.Event OnDeclineMission;

    private void Awake()
    {
        BattleButton.onClick.AddListener(OnBattleClick);
        EscapeButton.onClick.AddListener(OnEscapeClick);
        // Subscribed in Awake and removed in OnDestroy, so the description follows language
        // changes even while the object is disabled.
        EventManager.OnLanguageChanged += EventManager_OnLanguageChanged;
    }

    private void OnDestroy()
    {
        EventManager.OnLanguageChanged -= EventManager_OnLanguageChanged;
    }


    private void OnDisable()
    {
        // Returns to the combat view on every disable; ShowMainMission switches back to the
        // treasure view.
        TreasureInfo.SetActive(false);
        CombatInfo.SetActive(true);
    }

    public void ShowMainMission()
    {
        MenuManager.Instance.AddMenusToHistory(TreasurePanel.transform, "EngageCombatUI");
        MenuManager.Instance.DefaultTimeScale = Time.timeScale;

        Time.timeScale = 0f;
        TreasurePanel.SetActive(true);

        TreasureInfo.SetActive(true);
        CombatInfo.SetActive(false);

        TreasureDescription.text = ScriptLocalization.Get("Treasure/" + Singleton<Database>.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID).TreasureData.TreasureName + " Quest Description");
    }

    private void EventManager_OnLanguageChanged()
    {
        // Skips the lookup when no treasure is current, since the key needs a treasure name.
        if (TreasureDescription != null && PlayerData.CurrentTreasureID != TreasureID.None)
        {
            TreasureDescription.text = ScriptLocalization.Get("Treasure/" + Singleton<Database>.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID).TreasureData.TreasureName + " Quest Description");
        }
    }

    void OnBattleClick()
    {
        if (OnAcceptMission != null) OnAcceptMission();
    }

    void OnEscapeClick()
    {
        MenuManager.Instance.CloseMenu("EngageCombatUI");
        TreasurePanel.SetActive(false);
        TreasureInfo.SetActive(false);
        if (OnDeclineMission != null) OnDeclineMission();
    }
}
