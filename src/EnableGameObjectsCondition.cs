/*
 * Activates a set of GameObjects when the objective begins, optionally sending each one a named
 * message, and succeeds when the mission-wide clear event fires.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnableGameObjectsCondition : ObjectiveCondition
{
    private GameObject[] enableGameObjects;
    public readonly string ObjectiveDescriptionKey;
    public readonly string SendMessage;

    public EnableGameObjectsCondition(GameObject[] _enableGameObjects, string objectiveDescriptionKey, string sendMessage)
    {
        enableGameObjects = _enableGameObjects;
        ObjectiveDescriptionKey = objectiveDescriptionKey;
        SendMessage = sendMessage;
    }

    public override void Begin()
    {
        base.Begin();
        // A null or empty SendMessage skips messaging, but the objects are still activated; each
        // one is activated before its message is sent.
        bool messagesToSend = !string.IsNullOrEmpty(SendMessage);

        for (int i = 0; i < enableGameObjects.Length; i++)
        {
            enableGameObjects[i].SetActive(true);

            if (messagesToSend)
            {
                enableGameObjects[i].SendMessage(SendMessage);
            }
        }

        MissionEvents.OnClearEnableGameObjectsCondition += OnClearEnableGameObjectsCondition;
    }

    public override void Stop()
    {
        base.Stop();

        MissionEvents.OnClearEnableGameObjectsCondition -= OnClearEnableGameObjectsCondition;
    }

    /// <summary>
    /// ConditionSuccess must be assigned before the clear event fires, since it is invoked
    /// directly; GlobalConditionSuccess is not raised here.
    /// </summary>
    private void OnClearEnableGameObjectsCondition()
    {
        ConditionSuccess();
    }

    public override List<string> GetPrefixes()
    {
        // The key is returned as is and is not passed through localisation.
        return new List<string> { ObjectiveDescriptionKey };
    }

    public override List<string> GetSuffix()
    {
        return new List<string> { string.Empty };
    }
}
