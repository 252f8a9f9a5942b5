/*
 * Moves one story-quest map marker to the location of the current story quest. Placement runs once
 * in Awake and again whenever the hub reports a story quest update. The marker is hidden when
 * there is no current story quest, or when that quest's ID has no entry in StoryQuests.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Quests;

namespace MissionMap
{
    public class StoryQuestLocations : MonoBehaviour
    {
        public MapLocation StoryQuestMapLocation;

        public StoryQuest[] StoryQuests;

        private void OnEnable()
        {
            HubEvents.OnStoryQuestUpdated += PlaceStoryQuest;
        }

        private void OnDisable()
        {
            HubEvents.OnStoryQuestUpdated -= PlaceStoryQuest;
        }

        private void Awake()
        {
            PlaceStoryQuest();
        }

        private void PlaceStoryQuest()
        {
            if(WelbeVel.Quests.QuestManager.StoryQuest == null)
            {
                StoryQuestMapLocation.gameObject.SetActive(false);
                return;
            }

            var storyId = WelbeVel.Quests.QuestManager.StoryQuest.StoryQuestID;

            // If the same QuestID is listed twice, only the first entry's location is used.
            var index = System.Array.FindIndex(StoryQuests, x => x.QuestID == storyId);

            if(index == -1)
            {
                StoryQuestMapLocation.gameObject.SetActive(false);
                return;
            }

            StoryQuestMapLocation.transform.position = StoryQuests[index].QuestLocation.position;
            StoryQuestMapLocation.gameObject.SetActive(true);
        }

        /// <summary>
        /// Inspector pairing of a story quest ID with the transform its marker is moved to.
        /// </summary>
        [System.Serializable]
        public class StoryQuest
        {
            public StoryQuestID QuestID;

            public Transform QuestLocation;
        }
    }
}
