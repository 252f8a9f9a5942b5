using UnityEngine;
using WelbeVel;
using WelbeVel.Quests;
using WelbeVel.Tutorial;

/// <summary>
/// Toggles on certain chatper gameobjects.
/// Use this so that we can have story narratives that show up for certain levels
/// that has dependencies on different tutorial sequences
/// </summary>
public class StoryNarrativeSelector : MonoBehaviour 
{ 
  [System.Serializable]
  public class Narrative
  {
    public StoryQuestID ID;
    public TutorialChapter Chapter;
    /// <summary>
    /// Has this specific narrative been shown? So this is once per save game
    /// </summary>
    public bool OnlyOnce;
  }

  //Make sure the items are ordered correctly
  public Narrative[] Narratives;

  /// <summary>
  /// Check to see if the chapter associated with the narrative is active
  /// Can be used to check other things if so
  /// </summary>
  public bool IsTutorialIsActive()
  {
    for(int i=0; i < Narratives.Length;i++)
    {
      // Narratives without a chapter are skipped rather than dereferenced.
      if(Narratives[i].Chapter != null)
      {
        var tutChapter = Narratives[i].Chapter;
        if(tutChapter.TutorialIsActive == true)
        {
          return true;
        }
      }
    }

    return false;
  }

  void OnEnable()
  {
    var currentStoryQuestIndex = Account.Instance.CurrentStoryQuestIndex;
    // An index past the end of the questline means no story quest remains, so no narrative is
    // shown.
    if(currentStoryQuestIndex >= Database.Instance.StoryQuestline.StoryQuestLineProperties.Length)
    {
      return;
    }
    StoryQuestProperties curStoryQuest = Database.Instance.StoryQuestline.StoryQuestLineProperties[Account.Instance.CurrentStoryQuestIndex];

    // The first narrative whose ID matches the current story quest wins; any others with the same
    // ID are ignored.
    var narrative = System.Array.Find(Narratives, x => x.ID == curStoryQuest.ID);
    if(narrative != null)
    {
      //Show only once
      if(narrative.OnlyOnce)
      {
        // The quest ID's integer value indexes the saved shown-flags list, one entry per ID value.
        int questStoryIndex = (int)narrative.ID;
        //Need to add to the list first
        if(Account.Instance.ShownStoryLineReachedLevelNarrative.Property.Count <= questStoryIndex)
        {
          // Pads the list so index questStoryIndex exists; for example a Count of 2 and an index
          // of 4 gives difference 2 and three Adds, reaching Count 5.
          int difference = questStoryIndex - Account.Instance.ShownStoryLineReachedLevelNarrative.Property.Count;
          for(int i=0; i <= difference; i++)
          {
            // Padding entries are stored as 1, so skipped IDs count as already shown and never
            // display later.
            Account.Instance.ShownStoryLineReachedLevelNarrative.Property.Add(1);
          }

          narrative.Chapter.gameObject.SetActive(true);
        }
        //Adding is ok
        else
        {
          // A 0 entry means not yet shown; it is flipped to 1 before the chapter activates so it
          // shows only once per save.
          if(Account.Instance.ShownStoryLineReachedLevelNarrative.Property[questStoryIndex] == 0)
          {
            Account.Instance.ShownStoryLineReachedLevelNarrative.Property[questStoryIndex] = 1;
            narrative.Chapter.gameObject.SetActive(true);
          }
        }
      }
      //Show always
      else
      {
        narrative.Chapter.gameObject.SetActive(true);
      }
    }
  }
}
