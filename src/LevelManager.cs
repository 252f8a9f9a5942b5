/*
 * Tracks campaign progress in a single persistent instance: two unlocked-level counters, the level
 * the next mission uses, and the highest difficulty cleared for each level. Load reads the
 * counters from SecurePlayerPrefs and the difficulty lists as XML from PlayerPrefs.
 * Mission-complete events then advance the counter, mark the mission and difficulty as completed,
 * and, on a campaign's last level, raise the stored difficulty for every level in that campaign.
 * Campaign 1 holds levels 1–3, and campaigns 2–5 hold five levels each, ending at 23.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WelbeVel;
using WelbeVel.Serialize;

/// <summary>
/// Level manager, keeps track of available levels.
/// This script should always be running.
/// </summary>
public class LevelManager : MonoBehaviour
{
  /// <summary>
  /// Set by the first instance to wake; any later copy destroys its own GameObject in Awake.
  /// </summary>
  public static LevelManager Instance;

  private int unlockedLevels;
  private int unlockedLevelsJapanese;

  /// <summary>
  /// Returns the current level for next mission.
  /// </summary>
  /// <value>The current level.</value>
  public int CurrentLevel
  {
    get { return currentLevel; }
  }

  /// <summary>
  /// Returns the number of unlocked levels.
  /// </summary>
  /// <value>The number of unlocked levels.</value>
  public int UnlockedLevels
  {
    get { return unlockedLevels; }
  }

  /// <summary>
  /// Stays at 1 until a SetMission or SetCampaign event changes it.
  /// </summary>
  private int currentLevel = 1;

  /// <summary>
  /// Indexed directly by level number. Each entry is the highest difficulty cleared plus one, so 0
  /// means none cleared; index 0 is only padding.
  /// </summary>
  protected List<int> _difficultyUnlocked = new List<int>();
  protected List<int> _difficultyUnlockedJapanese = new List<int>();

  void Awake()
  {
    if (Instance != null)
    {
      Destroy(gameObject);
    }
    else
    {
      Instance = this;
      DontDestroyOnLoad(Instance);
    }
  }

  void Start()
  {
    Load();
  }

  void OnEnable()
  {
    EventManager.OnMissionComplete += EventManager_OnMissionComplete;
    EventManager.OnSetMission += EventManager_SetMission;
    EventManager.OnSetCampaign += EventManager_SetCampaign;
  }

  void OnDisable()
  {
    EventManager.OnMissionComplete -= EventManager_OnMissionComplete;
    EventManager.OnSetMission -= EventManager_SetMission;
    EventManager.OnSetCampaign -= EventManager_SetCampaign;
  }

  // sets current level to first level for given campaign
  private void EventManager_SetCampaign(int item)
  {
    // item is zero-based, so adding one gives the campaign number, and each case picks that
    // campaign's first level. For example, item 1 gives campaign 2 and level 4. Any other value
    // leaves currentLevel unchanged.
    switch (item + 1)
    {
      case 1:
        currentLevel = 1;
        break;
      case 2:
        currentLevel = 4;
        break;
      case 3:
        currentLevel = 9;
        break;
      case 4:
        currentLevel = 14;
        break;
      case 5:
        currentLevel = 19;
        break;
      default:
        break;
    }
  }

  public int GetDifficultyUnlocked(int level)
  {
    // Levels past the end of the list read as 0, the same as no difficulty cleared.
    if(level < _difficultyUnlocked.Count)
    {
      return _difficultyUnlocked[level];
    }
      return 0;
  }
   
  protected void Load()
  {
    unlockedLevels = SecurePlayerPrefs.GetInt("completedLevel", 1);
    unlockedLevelsJapanese = SecurePlayerPrefs.GetInt("completedLevelJapanese", 1);

    // Keeps the two counters in step up to level 4 only. Saved values 6 and 1 set the second
    // counter to min(6, 4) = 4, while 1 and 3 raise the first counter to 3. Above 4 the counters
    // stay independent.
    if(unlockedLevelsJapanese < 4 &&  unlockedLevels > unlockedLevelsJapanese )
    {
      unlockedLevelsJapanese = Mathf.Min(unlockedLevels, 4);
    }
    else if( unlockedLevels < 4 && unlockedLevelsJapanese > unlockedLevels)
    {
      unlockedLevels = Mathf.Min(unlockedLevelsJapanese, 4);
    }

    
    // If deserialization returns null, an empty list is used instead.
    _difficultyUnlocked = SerializeToString.XmlDeserializeFromString<List<int>>(PlayerPrefs.GetString("DifficultyUnlocked", string.Empty)) ?? new List<int>();
    _difficultyUnlockedJapanese = SerializeToString.XmlDeserializeFromString<List<int>>(PlayerPrefs.GetString("DifficultyUnlockedJapanese", string.Empty)) ?? new List<int>();
  }

  private void EventManager_SetMission(int item)
  {
    currentLevel = item;
  }

  private int lastNewCompletedLevel = -1;

  private void EventManager_OnMissionComplete()
  {
    // Cleared first, so a repeat completion leaves it at -1 and DidJustComplete returns false.
    lastNewCompletedLevel = -1;

    //Mark last completed level
    if(PlayerPrefs.GetInt("Completed" + LoadInScenes.Instance.CurrentMission + "Difficulty" + LoadInScenes.Instance.Difficulty, 0) == 0)
    {
      // This read must come before the same key is set to 1 further down; otherwise every
      // completion would count as a repeat.
      lastNewCompletedLevel = LoadInScenes.Instance.CurrentMission;
    } 

    // Only finishing the highest unlocked level unlocks the next one, and the count stops at 23,
    // the last level of campaign 5.
    if (LoadInScenes.Instance.CurrentMission == unlockedLevels && unlockedLevels < 23)
    {
      unlockedLevels++;
      SecurePlayerPrefs.SetInt("completedLevel", unlockedLevels);
    }

    // Repeats the sync from Load so the second counter follows the new value.
    if (unlockedLevelsJapanese < 4 && unlockedLevels > unlockedLevelsJapanese)
    {
      unlockedLevelsJapanese = Mathf.Min(unlockedLevels, 4);
    }
    else if (unlockedLevels < 4 && unlockedLevelsJapanese > unlockedLevels)
    {
      unlockedLevels = Mathf.Min(unlockedLevelsJapanese, 4);
    }

    string f = string.Empty;
    PlayerPrefs.SetInt("Completed" + LoadInScenes.Instance.CurrentMission + "Difficulty" + LoadInScenes.Instance.Difficulty + f, 1);
    // UnlockedDifficulty returns early unless the current mission is the last level of its
    // campaign.
    UnlockedDifficulty(LoadInScenes.Instance.CurrentMission, (DifficultyType)LoadInScenes.Instance.Difficulty);

    // check how often we've done this level, and prompt user to rate game to increment counter
    PlayerPrefs.SetInt("AskToRate", PlayerPrefs.GetInt("AskToRate") + 1);
  }

  public void UnlockedDifficulty(int level, DifficultyType difficulty)
  {
    if (IsLastLevelOfCampaign(LoadInScenes.Instance.CurrentMission, LoadInScenes.Instance.CurrentCampaign) == false)
    {
      return;
    }
    
    // Pads the list so that every campaign level is a valid index. For campaign 2 (levels 4–8), an
    // empty list grows to nine entries (indices 0–8), and each of 4–8 is raised to at least
    // difficulty + 1.
    var levels = GetCampaignLevels(LoadInScenes.Instance.CurrentCampaign);

    var lst = _difficultyUnlocked;

    for (int i = 0; i < levels.Length; i++)
    {
      if(levels[i]+1 > lst.Count)
      {
        for(int j = lst.Count; j < levels[i]+1; j++)
        {
          lst.Add(0);
        }
      }

      if(levels[i] < lst.Count)
      {
        // Keeps the stored value when it is higher, so finishing on an easier
        // difficulty never lowers it.
        lst[levels[i]] = Mathf.Max(lst[levels[i]], (int)difficulty + 1);
      }
      else
      {
        Debug.LogError("Something went horribly wrong with saving difficulty");
      }
    }

    PlayerPrefs.SetString ("DifficultyUnlocked", SerializeToString.XmlSerializeToString (_difficultyUnlocked));
    PlayerPrefs.SetString ("DifficultyUnlockedJapanese", SerializeToString.XmlSerializeToString (_difficultyUnlockedJapanese));
  }

  public bool DidJustComplete()
  {
    if (LoadInScenes.Instance.CurrentMission == lastNewCompletedLevel)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Returns whether a level is completed
  /// </summary>
  /// <param name="level"></param>
  /// <returns></returns>
  public static bool IsLevelCompleted(int level = -1, int difficulty = -1)
  {
    // The negative defaults fall back to the loaded mission and difficulty, and the key matches
    // the one written on mission completion.
    if(level < 0)
    {
      level = LoadInScenes.Instance.CurrentMission;
    }
    if(difficulty < 0)
    {
      difficulty = LoadInScenes.Instance.Difficulty;
    }

    string f = string.Empty;
    return PlayerPrefs.GetInt("Completed" + level + "Difficulty" + difficulty + f, 0) == 1;
  }

  /// <summary>
  /// Returns whether the current level is last level of campaign
  /// </summary>
  /// <param name="level"></param>
  /// <param name="campaign"></param>
  /// <returns></returns>
  public static bool IsLastLevelOfCampaign(int level, int campaign)
  {
    // Each pair is the last entry of the matching GetCampaignLevels array.
    if ((campaign == 1 && level == 3) ||
      (campaign == 2 && level == 8) ||
      (campaign == 3 && level == 13) ||
      (campaign == 4 && level == 18) ||
      (campaign == 5 && level == 23))
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Returns levels in a given campaign
  /// </summary>
  /// <param name="campaign"></param>
  /// <returns></returns>
  public static int[] GetCampaignLevels(int campaign)
  {
    if (campaign == 1)
    {
      return new int[]
      {
        1, 2, 3
      };
    }
    if (campaign == 2)
    {
      return new int[]
      {
        4, 5, 6, 7, 8
      };
    }
    if (campaign == 3)
    {
      return new int[]
      {
        9,10,11,12,13
      };
    }
    if (campaign == 4)
    {
      return new int[]
      {
        14,15,16,17,18
      };
    }
    if (campaign == 5)
    {
      return new int[]
      {
        19,20,21,22,23
      };
    }

    // An unknown campaign logs an error and gets an empty array, so loops over the result do
    // nothing.
    Debug.LogError("No campaign levels could be found");
    return new int[0];
  }
}
