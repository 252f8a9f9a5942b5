/*
 * Sends an analytics event when a UI button on the same GameObject is clicked. The event is chosen
 * by the Type and IntValue fields set in the Inspector. OnEnable hooks LogEvent to the button, and
 * LogEvent forwards to the string-based CreateEvent overload of AnalyticsManager.
 */
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.UI;

public class AnalyticsEventButton : MonoBehaviour
{
    public AnalyticsEventType Type;
    public int IntValue;

    void OnEnable()
    {
        // With no UIButton on this GameObject nothing is hooked up, though LogEvent can still be
        // called directly.
        UIButton button = GetComponent<UIButton>();
        if (button != null)
        {
            button.onClick.AddListener(LogEvent);
        }
    }

    public void LogEvent()
    {
        switch (Type)
        {
            case AnalyticsEventType.None:
                break;
            case AnalyticsEventType.LevelUp:
                break;
            case AnalyticsEventType.EarnCurrency:
                break;
            case AnalyticsEventType.SpendCurrency:
                break;
            case AnalyticsEventType.RewardVideo:
                break;
            case AnalyticsEventType.TutorialBegin:
                break;
            case AnalyticsEventType.TutorialComplete:
                break;
            case AnalyticsEventType.DailySpin:
                break;
            case AnalyticsEventType.NewGame:
                break;
            case AnalyticsEventType.ContinueGame:
                break;
            case AnalyticsEventType.PresentOffer:
                break;
            case AnalyticsEventType.TutorialSkip:
                // Only TutorialSkip sends anything here: IntValue 0 logs "tutorial_skip_1", 1 logs
                // "tutorial_skip_2", and any other value logs nothing. The empty second argument
                // takes the empty-Name branch of CreateEvent.
                if (IntValue == 0)
                {
                    AnalyticsManager.CreateEvent("tutorial_skip_1", string.Empty);
                }
                else if (IntValue == 1)
                {
                    AnalyticsManager.CreateEvent("tutorial_skip_2", string.Empty);
                }
                break;
            default:
                break;
        }
    }
}
