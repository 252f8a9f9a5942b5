/*
 * Shows one player's name, kill count and death count from a NetworkScores record.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreEntry : MonoBehaviour {

    public Text DisplayName;
    public Text Kills;
    public Text Deaths;

    public void SetValues(NetworkScores score)
    {
        DisplayName.text = score.DisplayName;
        Kills.text = score.Kills.ToString();
        Deaths.text = score.Deaths.ToString();
    }
}
