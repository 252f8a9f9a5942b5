/*
 * Counts a time limit down by the frame's Time.deltaTime on each UpdateCondition call and, when it
 * runs out, raises success or failure depending on successOnZero. Begin resets the remaining time
 * to the full limit, so a restarted condition counts again from the start. Every update calls
 * ConditionChanged, and GetSuffix formats the remaining time as minutes and seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeLimitCondition : ObjectiveCondition
{
    protected readonly float timeLimit;
    protected readonly bool successOnZero;
    protected float remainingTime;
    /// <summary>
    /// Guards the outcome events so they fire only on the first update that reaches zero; Begin
    /// clears it.
    /// </summary>
    private bool timeUp;

    public TimeLimitCondition(float _timeLimit, bool _successOnZero)
    {
        timeLimit = _timeLimit;
        successOnZero = _successOnZero;
    }

    public float RemainingTime { get { return remainingTime; } }

    public override void Begin()
    {
        remainingTime = timeLimit;
        timeUp = false;
        base.Begin();
    }

    public override void Stop()
    {
        base.Stop();
    }

    public override void UpdateCondition()
    {
        base.UpdateCondition();
        
        remainingTime -= Time.deltaTime;

        // The outcome events fire once when the time first reaches zero; the time is then
        // clamped to zero.
        if (remainingTime <= 0f)
        {
            // Each branch picks success or failure depending on successOnZero.
            if (!timeUp)
            {
                timeUp = true;

                if (successOnZero)
                {
                    if (GlobalConditionSuccess != null)
                    {
                        GlobalConditionSuccess();
                    }
                }
                else if (GlobalConditionFail != null)
                {
                    GlobalConditionFail();
                }

                if (successOnZero)
                {
                    if (ConditionSuccess != null)
                    {
                        ConditionSuccess();
                    }
                }
                else if (ConditionFail != null)
                {
                    ConditionFail();
                }
            }

            remainingTime = 0f;
        }

        // Called on every update, including after time is up, so callbacks keep getting progress
        // updates.
        ConditionChanged();
    }

    public override List<string> GetPrefixes()
    {
        return new List<string> { I2.Loc.ScriptLocalization.Get("Objectives/Time Limit Objective") };
    }

    public override List<string> GetSuffix()
    {
        List<string> messages = new List<string>();

        string timeLeft;

        System.DateTime dateTime = new System.DateTime();
        // Whole seconds are added to an empty DateTime to split them into minutes and seconds;
        // e.g. 75.8 s becomes 75 s and is shown as 01:15.
        dateTime = dateTime.AddSeconds((int)RemainingTime);
        // Under 15 seconds the time is shown in red, otherwise in orange; the leading space is
        // part of the string.
        if (RemainingTime < 15f)
        {
            timeLeft = " <color=red>" + string.Format("{0:D2}:{1:D2}", dateTime.Minute, dateTime.Second) + "</color>";
        }
        else
        {
            timeLeft = " <color=orange>" + string.Format("{0:D2}:{1:D2}", dateTime.Minute, dateTime.Second) + "</color>";
        }

        messages.Add(timeLeft);

        return messages;
    }
}
