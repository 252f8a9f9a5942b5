/*
 * Enumerations for quests: difficulty tiers, main and story quest identifiers, quest objective
 * kinds, rank levels and relations between factions.
 */
using System;

namespace WelbeVel.Quests
{
    public enum Difficulty
    {
        None,
        Easy,
        Medium,
        Hard
    }

    [Serializable]
    public enum MainQuestID
    {
        /// <summary>
        /// None is 0 and LevelUp is 1, so MainQuest1 has the value 2 and MainQuest10 has the value
        /// 11.
        /// </summary>
        None,
        LevelUp,
        MainQuest1,
        MainQuest2,
        MainQuest3,
        MainQuest4,
        MainQuest5,
        MainQuest6,
        MainQuest7,
        MainQuest8,
        MainQuest9,
        MainQuest10
    }

    [Serializable]
    public enum QuestType
    {
        /// <summary>
        /// Kill is 0, so an unset QuestType reads as Kill.
        /// </summary>
        Kill,
        Collect,
        Deliver,
        ReachLocation,
        ReachLevel,
        Custom
    }

    public enum RankType
    {
        War,
        Hostile,
        Neutral,
        Buccaneer,
        Privateer
    }

    public enum RelationType
    {
        AtWarWith,
        HostileTo,
        NeutralWith,
        CollaberatingWith,
        FriendsWith
    }

    [Serializable]
    public enum StoryQuestID
    {
        /// <summary>
        /// Same layout as MainQuestID: StoryQuest1 is 2 and StoryQuest10 is 11.
        /// </summary>
        None,
        LevelUp,
        StoryQuest1,
        StoryQuest2,
        StoryQuest3,
        StoryQuest4,
        StoryQuest5,
        StoryQuest6,
        StoryQuest7,
        StoryQuest8,
        StoryQuest9,
        StoryQuest10
    }
}
