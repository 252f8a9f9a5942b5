/*
 * Wraps Unity's Social API behind a singleton, using Google Play Games directly for sign-out and
 * the avatar URL, and serves platform-specific IDs and store links from a SocialInfo asset. Every
 * sign-in or sign-out result passes through InitializeAuthenticated, which either starts the
 * avatar download or clears the cached image, and then raises OnAuthenticated. Avatar listeners
 * join through GetAvatarImage and are answered from the cached texture, a running download or an
 * immediate fallback. loadingAvatarImage keeps that method from starting a second download.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SocialPlatforms;

namespace WelbeVel.SocialPlatforms {
    [DisallowMultipleComponent()]
    public class SocialManager : Singleton<SocialManager> {
        // User Information
        public SocialInfo socialInfo { get; private set; }
        public static bool Authenticated { get { return Social.localUser.authenticated; } }
        public static string UserName { get { return Social.localUser.userName; } }

        /// <summary>
        /// Editor-side location; LoadSocialInfo reads it at runtime as the resource
        /// "WelbeVel/Social".
        /// </summary>
        public const string SavePath = "Assets/Resources/WelbeVel/";
        public const string FileName = "Social";

        /// <summary>
        /// Cached avatar; stays null until a download succeeds and is cleared on a failed sign-in
        /// or on sign-out.
        /// </summary>
        protected Texture2D AvatarImage;
        protected Action<Texture2D> OnAvatarImageLoaded;
        /// <summary>
        /// Set by GetAvatarImage before it starts a download, and cleared when DownloadAvatarImage
        /// finishes or when no download can start.
        /// </summary>
        protected bool loadingAvatarImage;

        public static Action<bool> OnAuthenticated;

        // Social Links
        #region
        public string WebsiteURL { get { return socialInfo.WebsiteURL; } }
        public string FacebookURL { get { return socialInfo.FacebookURL; } }
        public string FacebookAppURL { get { return socialInfo.FacebookAppURL; } }
        public string TwitterURL { get { return socialInfo.TwitterURL; } }
        public string InstagramURL { get { return socialInfo.InstagramURL; } }

        public string RateMeURL {
            get {
                // Both are null-checked and return an empty string when there is no entry.
                SocialLinkID more = socialInfo.GetRateMe(Application.platform);
                if (more == null)
                    return string.Empty;

                // Android gets a Play Store details link built from GameID, iOS an itms link
                // joining PublisherID and GameID, and any other platform gets GameID unchanged.
                switch (Application.platform) {
                    case RuntimePlatform.Android:
                        return "https://play.google.com/store/apps/details?id=" + more.GameID;
                    case RuntimePlatform.IPhonePlayer:
                        return "itms://itunes.apple.com/us/developer/" + more.PublisherID + "/id" + more.GameID;
                    default:
                        return more.GameID;
                }
            }
        }

        public string MoreGamesURL {
            get {
                SocialLinkID rateMe = socialInfo.GetMoreGames(Application.platform);
                if (rateMe == null)
                    return string.Empty;

                switch (Application.platform) {
                    // Unlike the rate link, the Android case searches the store by PublisherID and
                    // ignores GameID.
                    case RuntimePlatform.Android:
                        return "market://search?q=pub:" + rateMe.PublisherID;
                    case RuntimePlatform.IPhonePlayer:
                        return "itms://itunes.apple.com/us/developer/" + rateMe.PublisherID + "/id" + rateMe.GameID;
                    default:
                        return rateMe.GameID;
                }
            }
        }
        #endregion

        protected override void Ini() {
            socialInfo = LoadSocialInfo();
            SocialStatsManager.Register();
        }

        public static SocialInfo LoadSocialInfo() {
            // When the resource is missing a blank SocialInfo is created, so after Ini the URL
            // properties and ID lookups never work on a null socialInfo.
            return (SocialInfo)Resources.Load("WelbeVel/Social") ?? ScriptableObject.CreateInstance<SocialInfo>();
        }

        // Public Methods
        #region

        public virtual string GetID(string globalID) {
            if (socialInfo == null)
                return string.Empty;

            return socialInfo.GetID(globalID, Application.platform);
        }
        public virtual string GetGlobalID(string id) {
            if (socialInfo == null)
                return string.Empty;

            return socialInfo.GetGlobalID(id, Application.platform);
        }

        public static void SignIn(bool automatic = false, Action<bool> callback = null) {
            // The flag defaults to 1 and drops to 0 after a sign-in fails while the network is
            // reachable. With it at 0, an automatic call skips Authenticate and only reports the
            // current state, while a manual call sets it back to 1 and tries again.
            bool prompt = PlayerPrefs.GetInt("PromptGoogleLogin", 1) == 1;

            if (automatic && !prompt) {
                if (callback != null)
                    callback(Social.localUser.authenticated);
                return;
            }

            if (!automatic && !prompt){
                PlayerPrefs.SetInt("PromptGoogleLogin", 1);
            }

            // InitializeAuthenticated runs first, so the avatar download has started or the cached
            // image has been cleared before the caller's callback sees the result.
            Social.localUser.Authenticate((bool Succeeded) => {
                Instance.InitializeAuthenticated(Succeeded);
                if (callback != null)
                    callback(Succeeded);
                if (Succeeded && OnAuthenticated != null)
                    OnAuthenticated(Succeeded);

                Debug.Log("Authenticated succesful: " + Succeeded);

                // A failure while offline leaves the flag alone, so a later automatic sign-in
                // still prompts.
                if (!Succeeded && Application.internetReachability != NetworkReachability.NotReachable){
                    PlayerPrefs.SetInt("PromptGoogleLogin", 0);
                }
            });
        }

        public static void SignOut(Action<bool> callback = null) {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();

            // Clears the cached avatar and notifies listeners, then reports whatever
            // Social.localUser.authenticated now says.
            Instance.InitializeAuthenticated(false);
            if (callback != null)
                callback(Social.localUser.authenticated);
        }

        public void InitializeAuthenticated(bool succeeded) {
            if (succeeded) {
                // StartCoroutine with a string finds the method by name, so renaming
                // DownloadAvatarImage stops this call from starting it.
                SocialManager.Instance.StartCoroutine("DownloadAvatarImage");
            }
            else {
                AvatarImage = null;
                if (OnAvatarImageLoaded != null)
                    OnAvatarImageLoaded(null);
            }
            if(OnAuthenticated != null)
                OnAuthenticated(succeeded);
        }

        /// <summary>
        /// The callback stays subscribed for every later load; calling this again with the same
        /// handler keeps a single subscription for it.
        /// </summary>
        public static void GetAvatarImage(Action<Texture2D> loaded, bool refresh = false) {
            Instance.OnAvatarImageLoaded -= loaded;
            Instance.OnAvatarImageLoaded += loaded;
            // A cached texture is handed over at once unless refresh is set; the handler stays
            // subscribed for later loads.
            if (Instance.AvatarImage != null && !refresh) {
                loaded(Instance.AvatarImage);
                return;
            }
            // A download is already running, and the handler just subscribed will get its result.
            if (Instance.loadingAvatarImage) {
                return;
            }

            Instance.loadingAvatarImage = true;
            // Without an image URL or a signed-in user no download starts: the handler gets null
            // on refresh, and otherwise the cached texture, which may itself be null.
            if (!string.IsNullOrEmpty(GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl()) && Social.localUser.authenticated) {
                SocialManager.Instance.StartCoroutine("DownloadAvatarImage");
            }
            else {
                if (loaded != null) {
                    if (refresh)
                        loaded(null);
                    else
                        loaded(Instance.AvatarImage);
                }
                Instance.loadingAvatarImage = false;
            }
        }

        /// <summary>
        /// Drops a handler added through GetAvatarImage; its owner calls this when destroyed.
        /// </summary>
        public static void RemoveAvatarImageListener(Action<Texture2D> loaded) {
            // Looks for an existing SocialManager in the scene instead of going through Instance,
            // and does nothing when none is found.
            SocialManager manager = FindObjectOfType<SocialManager>();
            if (manager != null)
                manager.OnAvatarImageLoaded -= loaded;
        }

        IEnumerator DownloadAvatarImage() {
            WWW www = new WWW(GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl());
            while (!www.isDone) {
                yield return null;
            }
            // On error the previous AvatarImage is kept, but listeners receive null.
            if (www.error == null) {
                AvatarImage = www.texture;
                if (OnAvatarImageLoaded != null)
                    OnAvatarImageLoaded(AvatarImage);
            }
            else {
                if (OnAvatarImageLoaded != null)
                    OnAvatarImageLoaded(null);
            }
            Instance.loadingAvatarImage = false;
        }
		
        #endregion
    }
}
