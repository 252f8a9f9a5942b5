// Stand-in for the Facebook SDK (Facebook.Unity): a sign-in service — it initialises, but login comes back cancelled and nobody is logged in. Answers arrive at the next frame, as the SDK's do.
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public class AccessToken
    {
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    internal class FacebookResult : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken
        {
            get { return null; }
        }
    }

    public static class FB
    {
        private static bool initialized;

        static FB()
        {
            Engine.OnReset += () => initialized = false;
        }

        public static bool IsInitialized
        {
            get { return initialized; }
        }

        public static bool IsLoggedIn
        {
            // Always false here, because the login below never succeeds. The SDK reports whether a
            // valid user access token is present.
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            ServiceQueue.Post(() =>
            {
                initialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        public static void ActivateApp()
        {
        }

        /// <summary>
        /// The permissions are ignored and the callback always gets a cancelled result. The SDK
        /// would instead show a sign-in dialog.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Debug.Log("FB: login cancelled (no Facebook sign-in here)");
            var result = new FacebookResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
            ServiceQueue.Post(() =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = new FacebookResult { Error = "Not logged in", RawResult = "{\"error\":{\"message\":\"Not logged in\"}}" };
            ServiceQueue.Post(() =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }
    }
}
