/*
 * Base page for quest lists. It keeps six quest slot objects, created when first needed under
 * questHolder at the matching Containers positions, and records the quest ID of every slot the
 * player accepts. MenuUpdate fetches the settlement addon and creates slots only when the addon is
 * present. GetQuests returns a full six-entry snapshot of the slots.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Quests;
using WelbeVel.Hub;

public class QuestPage : WelbeVel.Hub.PageBase
{
    /// <summary>
    /// Holds whichever quest page was enabled most recently.
    /// </summary>
    public static QuestPage instance;

    [SpaceAttribute]
    public GameObject questObject;
    public GameObject questHolder;

    [SerializeField]
    protected RectTransform[] Containers = new RectTransform[6];

    protected QuestObjectiveUI[] QuestSlots = new QuestObjectiveUI[6];
    protected SettlementAddon _settlementAddon;

    /// <summary>
    /// This is a List, so accepting the same quest ID twice stores it twice.
    /// </summary>
    protected List<int> acceptedQuests = new List<int>();

    protected override void OnEnable()
    {
        instance = this;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void MenuUpdate()
    {
        _settlementAddon = MenuData.GetAddon<WelbeVel.Hub.SettlementAddon>();

        if (_settlementAddon != null)
        {
            RefreshQuestSlots();
        }
        else
        {
            Debug.LogError("Settlement Addon is missing in the Menu Data");
        }
    }

    protected void RefreshQuestSlots()
    {
        for (int i = 0; i < 6; i++)
        {
            // Slots that already exist are kept, so OnQuestAccepted is subscribed only once per
            // slot however often this runs. Without a questHolder the slot stays null.
            if (QuestSlots[i] == null)
            {
                if (questHolder != null)
                {
                    Transform tr = Instantiate(questObject).transform;
                    tr.SetParent(questHolder.transform);
                    tr.localPosition = Containers[i].localPosition;
                    tr.localScale = Vector3.one;

                    QuestObjectiveUI tempObj = tr.GetComponent<QuestObjectiveUI>();
                    QuestSlots[i] = tempObj;
                    QuestSlots[i].OnAccept += OnQuestAccepted;
                }
            }
        }
    }

    private void OnQuestAccepted(QuestObjectiveUI questObjective)
    {
        acceptedQuests.Add(questObjective.OldQuest.QuestID);
    }

    public Quest[] GetQuests()
    {
        // The result always has six non-null entries. For example, if only slot 0 holds a quest,
        // entries 1 to 5 are placeholder Quests built from null data.
        Quest[] quests = new Quest[6];

        for (int i = 0; i < quests.Length; i++)
        {
            // A slot that was never created yields an empty quest, like a slot without one.
            if (QuestSlots != null && QuestSlots[i] != null && QuestSlots[i].OldQuest != null)
            {
                quests[i] = QuestSlots[i].OldQuest;
            }
            else
            {
                quests[i] = new Quest((QuestData)null);
            }
        }

        return quests;
    }
    
}
