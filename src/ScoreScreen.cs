/*
 * NetworkScores holds one player's score. ScoreScreen keeps one ScoreEntry row per PlayerID under
 * Container and reconciles the rows with each list it receives: it adds rows for new players,
 * reorders rows to match the list, updates their values and destroys rows for players no longer
 * listed. It subscribes in Awake, requests the current scores at once, and unsubscribes in
 * OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NetworkScores
{
    public string PlayerID;
    public string DisplayName;
    public int Kills;
    public int Deaths;

    /// <summary>
    /// Starts a player with zero kills and deaths.
    /// </summary>
    public NetworkScores(string _playerID, string _displayName)
    {
        PlayerID = _playerID;
        DisplayName = _displayName;
        Kills = 0;
        Deaths = 0;
    }

    public NetworkScores(string _playerID, string _displayName, int _kills, int _deaths)
    {
        PlayerID = _playerID;
        DisplayName = _displayName;
        Kills = _kills;
        Deaths = _deaths;
    }
}

public class ScoreScreen : MonoBehaviour {

    public ScoreEntry Prefab;
    public RectTransform Container;
    /// <summary>
    /// Rows keyed by PlayerID. The same keys are used for reconciling.
    /// </summary>
    Dictionary<string, ScoreEntry> scoreObjects;

    void Awake()
    {
        scoreObjects = new Dictionary<string, ScoreEntry>();

        EventManager.NetworkOnScoresUpdated += NetworkEvents_OnScoresUpdated;
        EventManager.NetworkRequestScores(NetworkEvents_OnScoresUpdated);
    }

    void OnDestroy()
    {
        EventManager.NetworkOnScoresUpdated -= NetworkEvents_OnScoresUpdated;
    }

    void NetworkEvents_OnScoresUpdated(List<NetworkScores> scores)
    {
        ScoreEntry entry;
        int count = scores.Count;
        // Copy of the current rows. Each player matched below is struck from it, so only rows of
        // absent players remain.
        Dictionary<string, ScoreEntry> removeDuplicates = new Dictionary<string, ScoreEntry>(scoreObjects);

        // foreach existing in recieved
        for (int i = 0; i < count; i++)
        {
            var score = scores[i];

            // If a PlayerID appears twice in one list, the second occurrence finds the row made by
            // the first and overwrites its values.
            if (!scoreObjects.TryGetValue(score.PlayerID, out entry))
            {
                // Didn't exist, make a new one
                entry = Instantiate(Prefab, Container);
                scoreObjects.Add(score.PlayerID, entry);
            }
            else
            {
                // Remove this existing one from the removal list
                removeDuplicates.Remove(score.PlayerID);
            }

            // Update priority
            if(entry.transform.GetSiblingIndex() != i)
            {
                entry.transform.SetSiblingIndex(i + 1);
            }

            // Update values
            entry.SetValues(score); 
            // + First sibling index is the titles, so start updating later than 0.
        }
        
        // Remove the remaining duplicates
        foreach (var score in removeDuplicates)
        {
            // Unity's null check is also true for an object already destroyed, so such rows skip
            // Destroy but are still removed from the dictionary.
            if (score.Value != null)
            {
                Destroy(score.Value.gameObject);
            }
            scoreObjects.Remove(score.Key);
        }
    }

    public void Respawn()
    {
        EventManager.NetworkRequestPlayerRespawn();
    }
}
