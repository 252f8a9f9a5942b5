/*
 * Builds and updates a grid of achievement boxes. While the panel is enabled it listens for
 * network events. A successful authentication reloads all achievement descriptions through Unity's
 * Social API; it creates a box from the prefab for each ID not yet shown and refreshes the ones
 * already shown. An unlock event marks the matching box. Both paths search the same list of boxes
 * by ID.
 */
using DaldeRio.Networking;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class AchievementsPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _achievementPrefab;

    [SerializeField]
    private GridLayoutGroup _achievementSpawnPlace;

    private List<AchievementInfoBox> _achievementInfos = new List<AchievementInfoBox>();


    void Awake()
    {
        if (_achievementPrefab == null)
        {
            Debug.LogError("AchievementsPanel: Missing achievement prefab !");
        }

        if (_achievementSpawnPlace == null)
        {
            Debug.LogError("AchievementsPanel: Missing achievement spawn place !");
        }
    }

    void OnEnable()
    {
        NetworkEvents.OnAuthenticated += NetworkEvents_OnAuthenticated;

        NetworkEvents.OnAchievementUnlocked += NetworkEvents_OnAchievementUnlocked;
    }

    /// <summary>
    /// Unsubscribing mirrors OnEnable, so a disabled or destroyed panel no longer receives network
    /// events.
    /// </summary>
    void OnDisable()
    {
        NetworkEvents.OnAuthenticated -= NetworkEvents_OnAuthenticated;

        NetworkEvents.OnAchievementUnlocked -= NetworkEvents_OnAchievementUnlocked;
    }

    void NetworkEvents_OnAuthenticated(AuthType type, bool isSuccessful)
    {
        if (isSuccessful)
        {
            ReloadAchievementInformation();
        }
    }

    void NetworkEvents_OnAchievementUnlocked(string id, string title, string message)
    {
        AchievementInfoBox answer = _achievementInfos.Find((it) => 
        {
            return (it.AchievementId == id);
        });

        // An unlock for an ID that has no box yet, such as one arriving before the descriptions
        // loaded, changes nothing here and is only logged.
        if (answer != null)
        {
            answer.Unlock();
        }

        Debug.Log("AchievementPanel: Awesome ! You just unlocked " + title);
        Debug.Log("AchievementPanel: " + message);
    }


    void ReloadAchievementInformation()
    {
        // The work runs in the callback of LoadAchievementDescriptions, so boxes appear only after
        // the descriptions arrive. A second reload updates the existing boxes instead of
        // duplicating them.
        Social.LoadAchievementDescriptions((achievements) =>
        {
            foreach (IAchievementDescription achievement in achievements)
            {
                AchievementInfoBox anotherAnswer = _achievementInfos.Find((it) =>
                {
                    return (it.AchievementId == achievement.id);
                });

                if (anotherAnswer != null)
                {
                    anotherAnswer.SetInfo(achievement.id, achievement.title, achievement.achievedDescription, achievement.hidden);
                }
                else
                {
                    GameObject newAnswerGameObject = Instantiate(_achievementPrefab, _achievementSpawnPlace.transform);
                    newAnswerGameObject.transform.localPosition = Vector3.zero;

                    // The prefab must carry an AchievementInfoBox component, because the result is
                    // used without a null check.
                    AchievementInfoBox newAnswer = newAnswerGameObject.GetComponent<AchievementInfoBox>();
                    newAnswer.SetInfo(achievement.id, achievement.title, achievement.achievedDescription, achievement.hidden);

                    _achievementInfos.Add(newAnswer);
                }
            }
        });
    }
}
