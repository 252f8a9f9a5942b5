using UnityEngine;
using UnityEngine.SocialPlatforms;

//MONOGAME CODE!!! DO NOT CHANGE!

//This enum is used by Map_Data to define icons
public enum LocationType
{
    /// <summary>
    /// Hub is 0 here but 1 in LocationID, so values don't match by number.
    /// </summary>
    Hub,
    Settlement,
    DroppedLoot,

    MainQuest,

    Island,
    Treasure,

    TutorialShip,

    StoryQuest
}
