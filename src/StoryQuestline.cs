/*
 * A ScriptableObject asset holds an ordered array of story quest entries, each giving a quest's
 * scene names, scene paths, required level and reward. Titles and descriptions are looked up by
 * building localization keys from the quest ID, for example "Story Descriptions/{ID}_Title".
 * GetEnemyName returns an empty string for every ID.
 */
using UnityEngine;
using WelbeVel.Quests;
using WelbeVel.Serialize;
using I2.Loc;

[System.Serializable]
public class StoryQuestProperties
{
  public StoryQuestID ID;
  public int LevelRequired;
  public string MissionSceneName;
  public string EnvironmentSceneName;
  public string MissionMapSceneName;
  public string HubSceneName;
  public string MissionScenePath;
  public string EnvironmentScenePath;
  public string MissionMapScenePath;
  public string HubScenePath;
  public int Reward;
}

[System.Serializable]
[CreateAssetMenu(fileName = "StoryQuestline", menuName = "Warships/StoryQuestline", order = 1)]
public class StoryQuestline: ScriptableObject
{
  public StoryQuestProperties[] StoryQuestLineProperties;

  public string GetQuestTitle(StoryQuestID ID)
  {
    return ScriptLocalization.Get("Story Descriptions/" + ID.ToString() + "_Title");
  }

  public string GetQuestDescription(StoryQuestID ID)
  {
    return ScriptLocalization.Get("Story Descriptions/" + ID.ToString() + "_Description");
  }

  public string GetEnemyName(StoryQuestID ID)
  {
    return string.Empty;
  }
}
