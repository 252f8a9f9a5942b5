/*
 * Shows the remaining match time on a Text on the same object, formatted as MMSS by
 * UtilityFunctions; it listens from Awake until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Utility;

public class GameTimeDisplay : MonoBehaviour
{
    private Text text = null;

    void Awake()
    {
        text = GetComponent<Text>();
        EventManager.NetworkMatchOnTimeLeftUpdated += NetworkEvents_OnTimeLeftUpdated;
    }
    void OnDestroy()
    {
        EventManager.NetworkMatchOnTimeLeftUpdated-= NetworkEvents_OnTimeLeftUpdated;
    }

    private void NetworkEvents_OnTimeLeftUpdated(int time)
    {
        text.text = UtilityFunctions.FormatToTime(time, TimeFormat.MMSS);
    }
}
