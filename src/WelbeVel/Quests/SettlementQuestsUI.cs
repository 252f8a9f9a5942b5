/*
 * Builds the governor quest board for a settlement and handles clicks on it. MenuUpdate reads the
 * settlement addon and the quest tabs from the menu data, hides all pooled rows and calls
 * UpdateQuestsUIList. That method gives each non-null quest of each tier a pooled
 * GovernorQuestItem and sets its state from the player's current settlement quest, affinity rank
 * and quest log. A row click runs OnQuestButtonClick, which picks a dialogue; when the dialogue
 * finishes, the quest is started through AddQuest or claimed through ClaimQuest. While the page is
 * enabled, the board is rebuilt whenever nation data or the quest list changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Hub;
using WelbeVel.UI;
using DG.Tweening;
using I2.Loc;

namespace WelbeVel.Quests
{
    public class SettlementQuestsUI : PageBase
    {
        [Header("Settlement Quest")]
        public GovernorQuestItem GovernorQuestPrefab;

        public Transform Content;

        public GameObject ComingSoonObject;

        [Header("Dialogue")]
        public DialogueData AffinityLow;

        public DialogueData AffinityActive;

        public DialogueData QuestLogFull;

        protected SettlementQuestsTab[] _settlementQuestsTab;

        protected SettlementAddon _settlementAddon;

        protected List<GovernorQuestItem> _governorQuestItems = new List<GovernorQuestItem>();

        protected override void OnEnable()
        {
            base.OnEnable();
            // Both events rebuild the board; they are removed in OnDisable so that a hidden page
            // stops reacting.
            NationsManager.OnDataChanged += MenuUpdate;
            HubEvents.OnQuestListUpdated += MenuUpdate;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            NationsManager.OnDataChanged -= MenuUpdate;
            HubEvents.OnQuestListUpdated -= MenuUpdate;
        }

        /// <summary>
        /// Pools rows by position. An existing slot is reactivated and reused; otherwise a new row
        /// is created under Content and appended, so index must equal Count when it is past the
        /// end. The click listener holds the slot number, not a quest. The handler reads TierLevel
        /// and ItemIndex from the row, so a reused slot resolves to whatever quest it shows now.
        /// </summary>
        protected GovernorQuestItem GetGovernorQuestItem(int index)
        {


            if (index < _governorQuestItems.Count)
            {
                _governorQuestItems[index].gameObject.SetActive(true);
                return _governorQuestItems[index];
            }

            var item = Instantiate(GovernorQuestPrefab.gameObject, Content);
            item.gameObject.SetActive(true);
            item.transform.localScale = Vector3.one;
            item.transform.rotation = Quaternion.identity;
            var quest = item.GetComponent<GovernorQuestItem>();
            int tempIndex = index;

            quest.QuestButton.onClick.AddListener(() => OnQuestButtonClick(tempIndex));

            _governorQuestItems.Add(quest);

            return quest;
        }

        protected void ResetQuestItems()
        {
            foreach (var item in _governorQuestItems)
            {
                item.gameObject.SetActive(false);
            }
        }

        protected virtual void OnQuestButtonClick(int index)
        {
            // Uses the same affinity and rank test as UpdateQuestsUIList, so the click outcome
            // matches the lock shown on the row.
            float affinityValue = NationsManager.GetAffinity(_settlementAddon.Faction, 0.5f);
            SettlementQuestMissionData currentSettlementQuest = GetSettlementQuest();
            GovernorQuestItem item = _governorQuestItems[index];
            SettlementQuestsTab tab = _settlementQuestsTab[item.TierLevel];
            ResourceSettlementQuest itemData = tab.SettlementQuestData[item.ItemIndex];
            bool isAffinityRankLocked = (int)itemData.Value.RankType > NationsManager.GetRank(affinityValue);
            bool isQuestIsComplete = currentSettlementQuest != null ? currentSettlementQuest.IsQuestIsComplete(_settlementAddon.Location) : false;
            int tempIndex = index;

            
            // Checks run in order and the first match wins: another settlement's quest is active;
            // the rank is too low; the log is full with nothing here to claim; no settlement quest
            // exists, so this one can start; or this settlement's quest is complete and can be
            // claimed. An unfinished quest owned by this settlement matches none of these, and the
            // click shows nothing.
            if (_settlementQuestsTab[0] != null)
            {
                if (currentSettlementQuest != null && currentSettlementQuest.QuestOwner != _settlementAddon.Location)       // player already has active quest
                {
                    var word = new DialogueData.WordReplace();
                    word.OldValue = "{#1}";
                    // {#1} in the AffinityActive dialogue is replaced by the active quest's title
                    // in red rich text.
                    word.NewValue = "<color=red>" + currentSettlementQuest.SettlementQuestData.Title + "</color>";
                    DialogueText.ShowDialogue(AffinityActive, new DialogueData.WordReplace[] { word });
                }
                else if (isAffinityRankLocked)
                {
                    var word = new DialogueData.WordReplace();
                    word.OldValue = "{#1}";
                    word.NewValue = "<color=red>" + NationsManager.GetAffinityRankName(itemData.Value.GetRankAffinity()).ToLower() + "</color>";
                    DialogueText.ShowDialogue(AffinityLow, new DialogueData.WordReplace[] { word });
                }
                else if (QuestManager.Quests.Count == 4 && !(isQuestIsComplete && currentSettlementQuest != null))
                {
                    // Shown when 4 quests are logged, unless this settlement's completed quest is
                    // waiting to be claimed.
                    DialogueText.ShowDialogue(QuestLogFull);
                }
                else if (currentSettlementQuest == null)
                {
                    // AddQuest runs only from the dialogue's completion callback, after the start
                    // dialogue has played.
                    DialogueText.ShowDialogue(itemData.Value.StartDialogue, null, () => AddQuest(tempIndex));
                }
                else if (isQuestIsComplete)
                {
                    DialogueText.ShowDialogue(itemData.Value.ClaimDialogue, null, () => ClaimQuest(tempIndex));
                }
            }
        }

        /// <summary>
        /// Creates the quest from the definition behind the row. The mission data comes from the
        /// definition and is tagged with this settlement's faction, and with its location as both
        /// LocationID and QuestOwner. QuestOwner is the field that QuestLocationCheck and the click
        /// checks compare against. Experience is derived from the account level, and the
        /// definition's path is stored with the data.
        /// </summary>
        protected virtual void AddQuest(int index)
        {
            GovernorQuestItem item = _governorQuestItems[index];
            SettlementQuestsTab tab = _settlementQuestsTab[item.TierLevel];
            ResourceSettlementQuest itemData = tab.SettlementQuestData[item.ItemIndex];
            SettlementQuestMissionData settlementQuestData = itemData.Value.CreateNewMissionSaveData();
            settlementQuestData.Description = itemData.Value.ObjectiveDescription;
            settlementQuestData.FactionType = _settlementAddon.Faction;
            settlementQuestData.FactionOwner = _settlementAddon.Faction;
            settlementQuestData.LocationID = _settlementAddon.Location;
            settlementQuestData.QuestOwner = _settlementAddon.Location;
            settlementQuestData.QuestType = QuestType.Custom;
            settlementQuestData.FactionRewards = NationsManager.GetRelationRewards(_settlementAddon.Faction, true);
            settlementQuestData.Experience = (uint)RewardManager.GetExperienceFromQuestLevel(Singleton<Account>.Instance.Level);
            settlementQuestData.SettlementQuestDataPath = itemData.Path;

            itemData.Value.LoadMission(settlementQuestData);

            QuestManager.CreateQuest(new Quest(settlementQuestData));
            // Notifies the account that saved data changed once the quest is registered.
            Singleton<Account>.Instance.OnSavedPropertyChanged();
        }

        protected virtual void ClaimQuest(int index)
        {
            GovernorQuestItem questItems = _governorQuestItems[index];
            SettlementQuestsTab tab = _settlementQuestsTab[questItems.TierLevel];
            questItems.PlayClaimFx(true);

            // Input on the menu canvas is blocked while the claim effect plays and is re-enabled
            // inside the delayed call.
            GraphicRaycaster graphicRaycaster = MenuManager.Instance.GetComponent<GraphicRaycaster>();

            if (graphicRaycaster != null)
            {
                graphicRaycaster.enabled = false;
            }

            // The claim runs one second later. The ignoreTimeScale argument and SetUpdate(true)
            // keep the delay running even when the time scale is zero. The claim uses whatever
            // GetCurrentSettlementQuestData returns at that moment.
            DOVirtual.DelayedCall(1f, () =>
            {
                QuestManager.ClaimQuest(QuestManager.GetCurrentSettlementQuestData(),questItems.TreasureFxLocation, _settlementAddon.Location);
               
                if (graphicRaycaster != null)
                {
                    graphicRaycaster.enabled = true;
                }

            }, true).SetUpdate(true);

            // Unlock and Save run immediately, before the delayed claim fires.
            tab.UnlockQuest(questItems.TierLevel);

            tab.Save();
        }

        protected override void MenuUpdate()
        {
            base.MenuUpdate();
            _settlementAddon = MenuData.GetAddon<SettlementAddon>();

            // Without a SettlementAddon there is no faction or location to work with, so the board
            // is not built.
            if (_settlementAddon == null)
            {
                Debug.LogError("Settlement Addon is missing in the Menu Data");
                return;
            }

            // All rows are hidden first, so slots left over from a longer list stay hidden after
            // the rebuild.
            ResetQuestItems();
            _settlementQuestsTab = MenuData.GetMenuTabs<SettlementQuestsTab>();

            if (_settlementQuestsTab == null)
            {
                if (ComingSoonObject != null)
                {
                    ComingSoonObject.SetActive(true);
                }
                return;
            }

            // An empty tab array shows the coming-soon object and leaves the board empty.
            ComingSoonObject.SetActive(_settlementQuestsTab.Length == 0);
            UpdateQuestsUIList();
        }

        protected SettlementQuestMissionData GetSettlementQuest()
        {
            var quest = QuestManager.GetCurrentSettlementQuestData();
            return quest != null ? (SettlementQuestMissionData)quest.QuestData : null;
        }

        protected virtual bool QuestLocationCheck(SettlementQuestMissionData settlementQuest)
        {
            // True only when a settlement quest exists and this settlement issued it.
            return settlementQuest != null ? settlementQuest.QuestOwner == _settlementAddon.Location : false;
        }

        protected virtual void UpdateQuestsUIList()
        {
            SettlementQuestMissionData currentSettlementQuest = GetSettlementQuest();

            if (currentSettlementQuest != null)
            {
                // Progress for this location is refreshed before the states below are read.
                currentSettlementQuest.UpdateQuest(_settlementAddon.Location);
            }

            float affinityValue = NationsManager.GetAffinity(_settlementAddon.Faction, 0.5f);

            // index runs across all tiers to pick pool slots. Tiers of 3 and 2 quests fill slots 0
            // to 4, with tier 1's first quest at slot 3. A null quest is skipped without using a
            // slot.
            int index = 0;

            for (int i = 0; i < _settlementQuestsTab.Length; i++)
            {
                SettlementQuestsTab tab = _settlementQuestsTab[i];

                if (tab == null)
                {
                    continue;
                }

                for (int j = 0; j < tab.SettlementQuestData.Length; j++)
                {
                    SettlementQuestData questItem = tab.SettlementQuestData[j].Value;

                    if (questItem == null)
                    {
                        Debug.LogError("SettlementQuestData " + j + " is NULL");
                        continue;
                    }


                    GovernorQuestItem item = GetGovernorQuestItem(index);

                    bool isAffinityRankLocked = (int)questItem.RankType > NationsManager.GetRank(affinityValue);
                    // currentQuest is the position of this tier's next quest; earlier positions
                    // are finished, and later ones wait on their predecessor.
                    int currentQuest = tab.GetCurrentQuest(i);
                    bool isQuestLocationOwner = QuestLocationCheck(currentSettlementQuest);
                    bool isQuestIsComplete = currentSettlementQuest != null ? currentSettlementQuest.IsQuestIsComplete(_settlementAddon.Location) : false;

                    // For the quest at currentQuest, states are tested in this order: claimable,
                    // in progress, blocked by another settlement's quest, blocked by a full log,
                    // then available subject to rank.
                    if (currentQuest == j && isQuestLocationOwner && currentSettlementQuest != null && isQuestIsComplete)    // Claim state
                    {
                        item.SetStateText(ScriptLocalization.Get("General/Claim"), false);
                        item.SetState(GovernorQuestItem.GovernorQuestState.Claim);
                        item.SetLocked(isAffinityRankLocked);

                    }
                    else if (currentQuest == j && isQuestLocationOwner && currentSettlementQuest != null && !isQuestIsComplete) // Active state
                    {
                        item.SetStateText(ScriptLocalization.Get("General/Inprogress"), false);
                        item.SetState(GovernorQuestItem.GovernorQuestState.Active);
                        item.SetLocked(isAffinityRankLocked);
                    }
                    else if (currentQuest == j && !isQuestLocationOwner && currentSettlementQuest != null)      // Another quest is Active
                    {
                        item.SetStateText(ScriptLocalization.Get("General/Available"), false);
                        item.SetState(GovernorQuestItem.GovernorQuestState.Available);
                        item.SetLocked(true);
                    }
                    else if(currentQuest == j && QuestManager.Quests.Count == 4)      // Cannot be started because the max quest is 4
                    {
                        item.SetStateText(ScriptLocalization.Get("Quests/QuestLog_full"), true);
                        item.SetState(GovernorQuestItem.GovernorQuestState.Available);
                        item.SetLocked(true);
                    }
                    else if (currentQuest == j)   // Start the quest
                    {
                        item.SetStateText(ScriptLocalization.Get("General/Available"), false);
                        item.SetState(GovernorQuestItem.GovernorQuestState.Available);
                        item.SetLocked(isAffinityRankLocked);
                    }
                    else if (j < currentQuest)    // Finished State
                    {
                        item.SetState(GovernorQuestItem.GovernorQuestState.Finished);
                        item.SetStateText(ScriptLocalization.Get("General/Complete"), false);
                        item.SetLocked(true);
                    }
                    else  // In Active State
                    {
                        // Reached only when j is past currentQuest, so when currentQuest is zero
                        // or more, j - 1 is a valid earlier quest whose title is shown as the
                        // requirement.
                        SettlementQuestData prevQuestData = tab.SettlementQuestData[j - 1].Value;
                        item.SetStateText(ScriptLocalization.Get("General/Complete mission") + " " + prevQuestData.Title, true);
                        item.SetState(GovernorQuestItem.GovernorQuestState.InActive);
                        item.SetLocked(true);
                    }
                    // Tier and position are stored on the row so that OnQuestButtonClick, AddQuest
                    // and ClaimQuest can find the quest again.
                    item.SetRewards(questItem.RewardItems);
                    item.SetTierLevel(i);
                    item.SetIndex(j);
                    item.SetRankText(NationsManager.GetAffinityRankName(questItem.GetRankAffinity()), isAffinityRankLocked);
                    item.SetTitleText(questItem.Title);
                    item.SetObjectiveText(questItem.ObjectiveDescription);
                    item.UpdateText();
                    index++;
                }
            }
        }

        
    }
}
