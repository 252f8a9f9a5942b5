/*
 * Holds the settings for a convoy quest asset: an ally ship must reach DeliveryLocation while
 * attackers spawn. LoadMission starts a fresh run. It sets convoy health to 1, remaining spawns to
 * MaxSpawns and completion to false, in both PlayerData and SecurePlayerPrefs. EnterMissionMap
 * restores the run from those saved values. It stops if the convoy is already complete and
 * abandons the quest if stored health is zero or below. Otherwise it rebuilds a missing ally and
 * spawns attackers again. EnterBattleMap attaches a QuestConvoyTracker to a new GameObject.
 */
using UnityEngine;

namespace WelbeVel.Quests
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Settlement Convoy Quest Data", menuName = "Warships/Settlement Convoy Quest Data", order = 1)]
    public class SettlementConvoyQuest : SettlementQuestData
    {
        [Header("Convoy Quest Data"), Space]
        public LocationID DeliveryLocation;
        public FactionType AllyFaction;
        public FactionType EnemyFaction;
        public DialogueData ConvoyCompleteDialogue;

        /// <summary>
        /// The number of attacker spawns written at the start of each new run.
        /// </summary>
        public const int MaxSpawns = 4;

        [Header("Custom ship type"), Space]
        public bool UseCustomShipType = false;
        public ShipType ShipType;

        [Header("Localised name"), Space]
        public bool UseLocalisedName = true;
        public string NameKey = "General/Cargo Ship";

        public override void LoadMission(SettlementQuestMissionData data)
        {
            // data must be a SettlementConvoyQuestData, as returned by CreateNewMissionSaveData.
            // For any other type, the as-cast yields null.
            SettlementConvoyQuestData convoyData = data as SettlementConvoyQuestData;
            // The mission data marks this dialogue NonSerialized, so it is assigned here and again
            // in EnterMissionMap.
            convoyData.ConvoyCompleteDialogue = ConvoyCompleteDialogue;
            // While the convoy is under way, this is the destination;
            // SettlementConvoyQuestData.GetRequiredLocations reports it until completion.
            data.LocationID = DeliveryLocation;   

            if (UseCustomShipType)
            {
                PlayerData.CurrentAlly = new MissionMap.EnemyShipData(Account.Instance.Level, AllyFaction, NameKey, ShipType, UseLocalisedName, true);
            }
            else
            {
                PlayerData.CurrentAlly = new MissionMap.EnemyShipData(Account.Instance.Level, AllyFaction, NameKey, UseLocalisedName, true);
            }

            // The saved prefs let EnterMissionMap restore the run after the map is reloaded.
            SecurePlayerPrefs.SetFloat("SettlementConvoyHealth", 1);
            PlayerData.ConvoyHealthModifier = 1;

            PlayerData.RemainingConvoySpawns = MaxSpawns;
            SecurePlayerPrefs.SetInt("SettlementConvoyRemainingSpawns", MaxSpawns);

            PlayerData.ConvoyQuestComplete = false;
            SecurePlayerPrefs.SetInt("SettlementConvoyComplete", 0);
            MissionMap.MissionMapEvents.SpawnConvoyAttackers(this);
        }


        public override void EnterMissionMap(SettlementQuestMissionData data)
        {
            SettlementConvoyQuestData convoyData = data as SettlementConvoyQuestData;
            convoyData.ConvoyCompleteDialogue = ConvoyCompleteDialogue;

            // A stored 1 means the convoy arrived, so nothing is respawned.
            PlayerData.ConvoyQuestComplete = SecurePlayerPrefs.GetInt("SettlementConvoyComplete", 0) == 1 ? true : false;
            if (PlayerData.ConvoyQuestComplete)
            {
                return;
            }

            // If the key is missing, the default 0 counts as a destroyed convoy and the quest is
            // abandoned below.
            PlayerData.ConvoyHealthModifier = SecurePlayerPrefs.GetFloat("SettlementConvoyHealth", 0);

            if (PlayerData.ConvoyHealthModifier <= 0)
            {
                QuestManager.AbandonQuest(QuestManager.GetCurrentSettlementQuestData());
                return;
            }

            // An existing ally is kept; a new ally is built only when none is set.
            if (PlayerData.CurrentAlly == null)
            {
                if (UseCustomShipType)
                {
                    PlayerData.CurrentAlly = new MissionMap.EnemyShipData(Account.Instance.Level, AllyFaction, NameKey, ShipType, UseLocalisedName, true);
                }
                else
                {
                    PlayerData.CurrentAlly = new MissionMap.EnemyShipData(Account.Instance.Level, AllyFaction, NameKey, UseLocalisedName, true);
                }
            }

            // A missing key yields 0 remaining spawns.
            PlayerData.RemainingConvoySpawns = SecurePlayerPrefs.GetInt("SettlementConvoyRemainingSpawns", 0);
            MissionMap.MissionMapEvents.SpawnConvoyAttackers(this);       
        }

        public override void EnterBattleMap(SettlementQuestMissionData data)
        {            
            // Passing the component type to the GameObject constructor adds a QuestConvoyTracker,
            // which is then fetched and given the mission data.
            GameObject obj = new GameObject(GetType().Name, typeof(QuestConvoyTracker));
            QuestConvoyTracker questTracker = obj.GetComponent<QuestConvoyTracker>();
            questTracker.SetQuestMissionData(data);
        }

        public override SettlementQuestMissionData CreateNewMissionSaveData()
        {
            return new SettlementConvoyQuestData();
        }
    }
}
