/*
 * Shows a narrative chapter when the objective begins, then, when the chapter reports completion,
 * raises global then local success and hides the chapter.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Tutorial;

public class WatchNarrativeCondition : ObjectiveCondition
{
    private TutorialChapter narrative;
    
    public WatchNarrativeCondition(TutorialChapter _narrative)
    {
        narrative = _narrative;
    }
    
    public override void Begin()
    {
        narrative.OnComplete = Stop;

        narrative.gameObject.SetActive(true);
        // This assignment replaces the one above, so NarrativeComplete is the handler left on the
        // chapter.
        narrative.OnComplete = NarrativeComplete;

        base.Begin();
    }

    public override void Stop()
    {
        // Restores the normal time scale before marking the condition complete.
        Time.timeScale = 1f;
        base.Stop();
    }

    private void NarrativeComplete()
    {
        if (GlobalConditionSuccess != null)
        {
            GlobalConditionSuccess();
        }

        if (ConditionSuccess != null)
        {
            ConditionSuccess();
        }

        narrative.gameObject.SetActive(false);
    }
    
    public override List<string> GetPrefixes()
    {
        return new List<string> { I2.Loc.ScriptLocalization.Get("Objectives/Reach Destination Objective") };
    }

    public override List<string> GetSuffix()
    {
        return new List<string> { string.Empty };
    }
}
