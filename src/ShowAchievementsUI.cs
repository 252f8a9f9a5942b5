/*
 * On click, shows the platform achievements screen if the local user is signed in. Otherwise it
 * activates the Google Play Games platform and starts sign-in through SocialManager, so a later
 * click can show the achievements.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using WelbeVel;
using WelbeVel.SocialPlatforms;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class ShowAchievementsUI : MonoBehaviour {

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
            Social.ShowAchievementsUI();
        }
        else
        {
            ILeaderboard board = Social.CreateLeaderboard();
            GooglePlayGames.PlayGamesPlatform.Activate();
            SocialManager.SignIn(false, null);
        }
    }
    void Callback(bool success)
    {

    }
}
