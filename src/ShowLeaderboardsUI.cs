/*
 * On click, shows the platform leaderboard screen for a signed-in local user; otherwise it starts
 * authentication.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.SocialPlatforms;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class ShowLeaderboardsUI : MonoBehaviour {

    protected UIButton UIButton;


    protected virtual void Awake()
    {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);
    }

    protected virtual void OnClick()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Debug.Log("Trying to activate");

            if (Social.localUser != null)
            {
                Debug.Log("Trying to authenticate");
                // Callback ignores the result, so the leaderboard opens only on a later click,
                // once authentication has succeeded.
                Social.localUser.Authenticate(Callback);
            }
        }
    }

    void Callback(bool success)
    {

    }
}
