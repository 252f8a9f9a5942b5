/*
 * Moves a single map marker to the location set up for the current main quest. It places the
 * marker at Awake and again on each main quest update event, which it listens for while enabled.
 */
using UnityEngine;
using WelbeVel.Quests;

namespace MissionMap
{
    public class MainQuestLocations : MonoBehaviour
    {
        [System.Serializable]
        public class MainQuest
        {
            public MainQuestID QuestID;
            public Transform QuestLocation;
        }

        public MapLocation MainQuestMapLocation;
        public MainQuestLocations.MainQuest[] MainQuests;

        void OnEnable()
        {
            HubEvents.OnMainQuestUpdated += PlaceMainQuest;
        }

        void OnDisable()
        {
            HubEvents.OnMainQuestUpdated -= PlaceMainQuest;
        }

        void Awake()
        {
            PlaceMainQuest();
        }

        void PlaceMainQuest()
        {
            // With no current main quest, or with no entry for its ID, the marker is hidden
            // instead of left at a stale spot.
            if (QuestManager.MainQuest == null)
            {
                MainQuestMapLocation.gameObject.SetActive(false);
                return;
            }

            MainQuestID mainQuestID = QuestManager.MainQuest.MainQuestID;

            // Only the first entry with a matching ID is used if duplicates exist.
            int index = System.Array.FindIndex(this.MainQuests, new System.Predicate<MainQuestLocations.MainQuest>(x => x.QuestID == mainQuestID));

            if (index == -1)
            {
                MainQuestMapLocation.gameObject.SetActive(false);
                return;
            }

            // The marker takes the entry transform's world position at this moment and does not
            // follow that transform later.
            MainQuestMapLocation.transform.position = MainQuests[index].QuestLocation.position;
            MainQuestMapLocation.gameObject.SetActive(true);
        }
    }
}
