/*
 * Shows up to six quests offered at the current settlement, building on QuestPage's slots and
 * deciding which are filled, hidden or covered by a locked overlay. On each MenuUpdate the base
 * first creates the slots and fetches the settlement addon. SetLocation then picks a tier, asks
 * QuestGenerator for quests and wires each filled slot to AcceptQuest. In the hub, slots above the
 * count allowed by the player's level are hidden behind LockedItem overlays labelled with their
 * tier. OnLanguageChanged relabels those overlays when the language changes.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Quests;
using static LockedItem;

public class QuestGiver : QuestPage
{
    public QuestCategoryType QuestCategory;
    public LocationID LocationID;
    public GameObject LockedQuestObject;

    protected WelbeVel.Hub.QuestTab _questTab;
    /// <summary>
    /// SetLocation creates these overlays the first time a slot needs locking and reuses them after
    /// that; until then an entry stays null.
    /// </summary>
    protected LockedItem[] LockedQuests = new LockedItem[6];

    /// <summary>
    /// Subclasses override this to ask QuestGenerator for daily quests in SetLocation.
    /// </summary>
    protected virtual bool isDaily => false;

    protected override void Awake()
    {
        base.Awake();
        // Quest data is refreshed before any menu update can ask QuestGenerator for quests.
        QuestGenerator.UpdateQuests();
        // OnDestroy removes this handler, so it stays attached for the object's whole life, not
        // just while it is enabled.
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    protected virtual void SetActiveQuests()
    {
        int maxActiveQuest = QuestSlots.Length;
        int numActiveQuest = QuestManager.Quests.Count;
        List<int> acceptedList = new List<int>();
        foreach (var item in QuestManager.Quests)
        {
            acceptedList.Add(item.QuestID);
        }


        // Each slot starts shown. It is hidden again if its OldQuest ID is in acceptedQuests,
        // which the base fills on every accept, or if it holds no Quest.
        for (int i = 0; i < maxActiveQuest; i++)
        {
           QuestSlots[i].gameObject.SetActive(true);
            for (int j = 0; j < acceptedQuests.Count; j++)
            {
                if (QuestSlots[i].OldQuest.QuestID == acceptedQuests[j])
                {
                    QuestSlots[i].gameObject.SetActive(false);
                }
            }
            if (QuestSlots[i].Quest == null)
            {
                QuestSlots[i].gameObject.SetActive(false);
            }
        }
    }

    protected virtual void OnDestroy()
    {
        for (int i = 0, n = QuestSlots.Length; i < n; i++)
        {
            if (QuestSlots[i] != null)
            {
                QuestSlots[i].OnAccept -= AcceptQuest;
            }
        }

        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }

    protected virtual void AcceptQuest(QuestObjectiveUI quest)
    {
        // QuestPage.OnQuestAccepted also handles OnAccept for the same slot and records the quest
        // ID there.
        QuestGenerator.OnAcceptQuest(quest.OldQuest, _settlementAddon.Location);
        quest.gameObject.SetActive(false);
        WelbeVel.Analytics.AnalyticsManager.CreateEvent("Quests", "Accepted at " + LocationID);
    }

    public void SetLocation()
    {
        LocationID = _settlementAddon.Location;
        int tier = 0;

        // In the hub the tier is 2 plus the player level, so level 1 gives tier 3. Elsewhere
        // faction affinity is mapped onto 0 to 6: 0.6 gives a Lerp of 3.6, which rounds to 4.
        if (LocationID == LocationID.Hub)
        {
            tier = 2 + MenuData.GetLevel();
        }
        else
        {
            tier = Mathf.RoundToInt(Mathf.Lerp(0, 6, NationsManager.GetAffinity(_settlementAddon.Faction, 0.5f)));
        }

        Quest[] quests = QuestGenerator.GetQuests(tier, true, isDaily, _settlementAddon.Faction, _settlementAddon.Location);

        if (quests != null)
        {
            // The handler is removed before it is added again, so repeated SetLocation calls don't
            // stack AcceptQuest subscriptions on one slot.
            for (int i = 0; i < QuestSlots.Length; i++)
            {
                if (QuestSlots[i] != null)
                {
                    QuestSlots[i].OnAccept -= AcceptQuest;
                }

                if (QuestSlots[i] != null && i < quests.Length && quests[i] != null)
                {
                    QuestSlots[i].gameObject.SetActive(true);
                    QuestSlots[i].SetReceivableQuest(quests[i], true, false);
                    QuestSlots[i].OnAccept += AcceptQuest;
                }
                else if (QuestSlots[i] != null)
                {
                    // Null slots are skipped here as well, so the remaining slots are still set up.
                    QuestSlots[i].gameObject.SetActive(false);
                }
            }
        }

        if (LocationID == LocationID.Hub)
        {
            // This is the number of slots to lock, counted down from the top. Level 1 gives extra
            // 3, so slots 5, 4 and 3 get overlays while slots 2, 1 and 0 have theirs hidden. At
            // level 4 or above, extra is zero or less and no overlay shows.
            int extra = 6 - (2 + MenuData.GetLevel());

            for (int i = 5; i >= 0; i--)
            {
                if (extra > 0)
                {
                    // A null slot is skipped without using up extra, so the lock passes to the
                    // next lower slot.
                    if (QuestSlots[i] == null)
                    {
                        continue;
                    }

                    QuestSlots[i].gameObject.SetActive(false);

                    if (LockedQuests[i] == null)
                    {
                        // A new overlay is placed under questHolder at the slot container's
                        // position, so it covers that slot.
                        Transform tr = Instantiate(LockedQuestObject).transform;
                        tr.SetParent(questHolder.transform);
                        tr.localPosition = Containers[i].localPosition;
                        tr.localScale = Vector3.one;
                        LockedQuests[i] = tr.GetComponent<LockedItem>();
                    }

                    LockedQuests[i].Level.text = I2.Loc.ScriptLocalization.Get("General/Tier") + " " + i;
                    LockedQuests[i].gameObject.SetActive(true);
                    extra--;
                }
                else if (LockedQuests[i] != null)
                {
                    LockedQuests[i].gameObject.SetActive(false);
                }
            }

        }
    }

    protected override void MenuUpdate()
    {
        base.MenuUpdate();

        _questTab = MenuData.GetMenuTab<WelbeVel.Hub.QuestTab>();
        // This must follow base.MenuUpdate, which sets _settlementAddon and creates the slots that
        // SetLocation reads.
        SetLocation();
    }

    private void OnLanguageChanged()
    {
        // This writes the same text as SetLocation, so after a language switch each overlay still
        // shows its slot index as the tier number.
        for (int i = 0; i < LockedQuests.Length; i++)
        {
            if (LockedQuests[i] != null)
            {
                LockedQuests[i].Level.text = I2.Loc.ScriptLocalization.Get("General/Tier") + " " + i;
            }
        }
    }
}
