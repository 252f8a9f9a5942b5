/*
 * Shows the local player's league name and score value, read from the local user's entry in a
 * leaderboard created through Social. While the component is enabled, the texts refresh after
 * every authentication attempt, successful or not, and whenever a player leaves the match.
 */
using UnityEngine;
using UnityEngine.UI;
using DaldeRio.Networking;
using UnityEngine.SocialPlatforms;

public class LeaguePanel : MonoBehaviour
{
    [SerializeField]
    private Text _leagueText = null;
    [SerializeField]
    private Text _skillText = null;

    private void Awake()
    {
        if (null == _leagueText)
        {
            Debug.LogError("LeaguePanel: Component [LeagueText] not set !");
        }
        if (null == _skillText)
        {
            Debug.LogError("LeaguePanel: Component [SkillText] not set !");
        }
    }

    private void OnAuthorized(AuthType type, bool isSuccessful)
    {
        UpdateSkillAndLeagueText();
    }

    private void OnPlayerLeftTheMatch()
    {
        UpdateSkillAndLeagueText();
    }

    private void UpdateSkillAndLeagueText()
    {
        // localUserScore is cast to GameSparksScore to reach leagueName; the "Rank" label shows
        // that score's value.
        ILeaderboard data = Social.CreateLeaderboard();
        GameSparksScore gsData = data.localUserScore as GameSparksScore;
        _leagueText.text = "League: " + gsData.leagueName;
        _skillText.text = "Rank: " + gsData.value;
    }

    private void OnEnable()
    {
        NetworkEvents.OnAuthenticated += OnAuthorized;
        NetworkEvents.OnPlayerLeftTheMatch += OnPlayerLeftTheMatch;
    }

    private void OnDisable()
    {
        NetworkEvents.OnAuthenticated -= OnAuthorized;
        NetworkEvents.OnPlayerLeftTheMatch -= OnPlayerLeftTheMatch;
    }
}
