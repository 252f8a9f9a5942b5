/*
 * Shows a logged-in or logged-out panel by the social login state, loads the player's world and
 * social rank on the Google Play Games leaderboard, and posts the endless mode kill count as the
 * score. When the player is not logged in, the best kill count is kept in SecurePlayerPrefs under
 * "EndlessKills"; the world rank fetch later reports that saved count if it beats the score on the
 * leaderboard.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class LeaderboardHighscore : MonoBehaviour
{
    public string LeaderboardID;

    public GameObject NotLoggedInState;
    public GameObject LoggedInState;

    public Text WorldRank;
    public Text SocialRank;

    public bool PostScoreOnStart;

    private void Awake()
    {
        bool authenticated = Social.localUser.authenticated;

        NotLoggedInState.SetActive(!authenticated);
        LoggedInState.SetActive(authenticated);

        // Ranks can only be loaded for an authenticated user, so the fetch waits for LogIn
        // otherwise.
        if (authenticated)
            FetchScore();
    }

    private void Start()
    {
        if (PostScoreOnStart)
            PostScore();
    }

    public void LogIn()
    {
        Social.localUser.Authenticate(LoggedIn);
    }

    /// <summary>
    /// A failed or cancelled login leaves the logged-out panel showing.
    /// </summary>
    private void LoggedIn(bool state)
    {
        if (state)
        {
            NotLoggedInState.SetActive(false);
            LoggedInState.SetActive(true);

            FetchScore();
        }
    }

    public void ShowLeaderboard()
    {
        Debug.Log("SHOW");

        Social.ShowLeaderboardUI();
    }

    private void PostScore()
    {
        if (!Social.localUser.authenticated)
        {
            // Save score for later
            if (EndlessManager.Instance.TotalWaveStats.Kills > SecurePlayerPrefs.GetInt("EndlessKills", 0))
                SecurePlayerPrefs.SetInt("EndlessKills", EndlessManager.Instance.TotalWaveStats.Kills);
        }

        if (string.IsNullOrEmpty(LeaderboardID))
        {
            Debug.LogError("Leaderboard ID is empty!");
        }

        Social.ReportScore(EndlessManager.Instance.TotalWaveStats.Kills, LeaderboardID, delegate (bool success)
        {
            Debug.Log("Post score success: " + success);
        });
    }

    private void FetchScore()
    {
        PlayGamesPlatform.Instance.LoadScores(LeaderboardID, LeaderboardStart.PlayerCentered, 100, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, delegate (LeaderboardScoreData data)
        {
            // A rank of 0 is shown as "-".
            WorldRank.text = data.PlayerScore.rank == 0 ? "-" : data.PlayerScore.rank.ToString();

            Debug.Log("Load global rank success");

            // Post the score if the saved score is higher
            int score = SecurePlayerPrefs.GetInt("EndlessKills", 0);

            // Catches up scores earned while logged out, reporting the saved count only when it is
            // higher than the leaderboard value.
            if (score > data.PlayerScore.value)
            {
                Social.ReportScore(score, LeaderboardID, delegate (bool success)
                {
                    Debug.Log("Post score success: " + success);
                });
            }
        });

        PlayGamesPlatform.Instance.LoadScores(LeaderboardID, LeaderboardStart.PlayerCentered, 100, LeaderboardCollection.Social, LeaderboardTimeSpan.AllTime, delegate (LeaderboardScoreData data)
        {
            SocialRank.text = data.PlayerScore.rank == 0 ? "-" : data.PlayerScore.rank.ToString();

            Debug.Log("Load social rank success");
        });
    }
}
