/*
 * Handles a click on a social or platform button according to its socialType. Depending on the
 * type, it opens a page, starts a login, shows achievements or leaderboards, or signs in or out.
 * Some types pay a one-time hard-currency reward, recorded in SecurePlayerPrefs under the type's
 * name so the button stays disabled afterwards. Sign-in and sign-out buttons show or hide
 * themselves as authentication changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.UI;

using UnityEngine.EventSystems;

namespace WelbeVel.SocialPlatforms.UI
{
    [RequireComponent(typeof(UIButton))]
    [DisallowMultipleComponent]
    public class SocialButton : MonoBehaviour,IPointerClickHandler
    {
        public enum SocalType
        {
            Facebook,
            FacebookAuth,
            Instagram,
            Twitter,
            Website,
            RateMe,
            Achievements,
            LeaderBoard,
            SignIn,
            SignOut,
            Help
        }

        public SocalType socialType;
        /// <summary>
        /// Default reward for Facebook, Instagram and Twitter; FacebookAuth uses AuthReward
        /// instead.
        /// </summary>
        public int Reward = 150;
        public int AuthReward = 2000;

        protected bool interactable;
        bool leftApp; //used for leaving the game and go to facebook app. this will prevent opening official url if it's already opened in app

        protected void OnEnable()
        {
            // The enum name is the saved key; a stored 1 means the reward was already claimed.
            interactable = SecurePlayerPrefs.GetInt(socialType.ToString(), 0) == 0;
            GetComponent<UIButton>().Interactable = interactable;

            if (socialType == SocalType.SignOut || socialType == SocalType.SignIn)
            {
                ToggleSignButton(Social.localUser.authenticated);
            }
        }

        protected void Awake()
        {
            if (socialType == SocalType.SignIn || socialType == SocalType.SignOut)
            {
                // Subscribed in Awake and removed in OnDestroy, so an inactive button still tracks
                // sign-in changes while it exists.
                SocialManager.OnAuthenticated += ToggleSignButton;
            }
        }

        protected void OnDestroy()
        {
            if (socialType == SocalType.SignIn || socialType == SocalType.SignOut)
            {
                SocialManager.OnAuthenticated -= ToggleSignButton;
            }
        }

        protected void GiveReward(int customReward = 0)
        {
            // A customReward of 0 selects Reward, so GiveReward() pays 150 by default and
            // GiveReward(AuthReward) pays 2000.
            Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(customReward == 0 ? Reward : customReward, transform.position);
            SecurePlayerPrefs.SetInt(socialType.ToString(), 1);
            GetComponent<UIButton>().Interactable = false;
            interactable = false;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Types that never call GiveReward stay clickable, because only GiveReward clears
            // interactable.
            if (!interactable) return;

            switch (socialType)
            {
                case SocalType.FacebookAuth:
                    AuthenticateUser.Instance.Facebook.Login();
                    // Login continues asynchronously, so the reward is paid at click time, not
                    // after the login result.
                    GiveReward(AuthReward);
                    break;
                case SocalType.Facebook:
                    Application.OpenURL(SocialManager.Instance.FacebookURL);
                    GiveReward();
                    break;
                case SocalType.Instagram:
                    Application.OpenURL(SocialManager.Instance.InstagramURL);
                    GiveReward();
                    break;
                case SocalType.Twitter:
                    Application.OpenURL(SocialManager.Instance.TwitterURL);
                    GiveReward();
                    break;
                case SocalType.Website:
                    Application.OpenURL(SocialManager.Instance.WebsiteURL);
                    break;

                case SocalType.RateMe:
                    Application.OpenURL(SocialManager.Instance.RateMeURL);
                    break;

                case SocalType.Achievements:
                    Social.ShowAchievementsUI();
                    break;

                case SocalType.LeaderBoard:
                    Social.ShowLeaderboardUI();
                    break;

                case SocalType.SignIn:
                    // The callback reloads preferences whatever sign-in result it receives.
                    SocialManager.SignIn(false, value => {
                        SecurePlayerPrefs.Load(false);
                    });
                    break;

                case SocalType.SignOut:
                    SocialManager.SignOut();
                    break;
                
                case SocalType.Help:
                    Application.OpenURL("http://www.game-site.example/how-to-play/");
                    break;
            }

            // Logged for every accepted click, whatever the type.
            AnalyticsManager.CreateEvent("Social", socialType.ToString());
        }

        void ToggleSignButton(bool state)
        {
            // Shows the sign-out button only when authenticated and the sign-in button only when
            // not; for example, authenticated true with SignIn gives false, which hides it.
            gameObject.SetActive(state == (socialType == SocalType.SignOut));
        }

        IEnumerator OpenFacebookPage()
        {
            // Tries the app first. If the game was paused during the next second, the app is taken
            // to have opened; otherwise the web page opens.
            Application.OpenURL(SocialManager.Instance.FacebookAppURL);

            yield return new WaitForSeconds(1f);

            if (leftApp)
            {
                leftApp = false; // if this is the case means that the game is openning facebook app
            }
            else
            {
                Application.OpenURL(SocialManager.Instance.FacebookURL);
            }
        }

        protected void OnApplicationPause()
        {
           leftApp = true;
        }
    }
}
