/*
 * Wraps the Facebook Unity SDK to initialize it, log in with read permissions, and fetch the
 * player's profile and friends. If the SDK is not ready, Login initializes it first and runs again
 * from the init callback. A successful login stores the access token, then sends a profile request
 * and a friends request separately. The profile response goes to AuthenticateUser and then to
 * OnLoggedInSuccessfully; the friends response fills FriendList.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Facebook.MiniJSON;
using Facebook.Unity;
using WelbeVel;
using WelbeVel.Analytics;
using UnityEngine;

public class PluginFacebook
{
    /// <summary>
    /// Invoked after the profile response has been parsed and passed to AuthenticateUser, not
    /// directly on login.
    /// </summary>
    public Action OnLoggedInSuccessfully;

    private string _accessToken;
    /// <summary>
    /// Only friends whose entry has an "installed" key are added; entries are appended and never
    /// cleared in this class.
    /// </summary>
    private List<User> _friendList = new List<User>();

    private Action onInitCallBack;

    public List<User> FriendList
    {
        get
        {
            return _friendList;
        }
    }

    public string AccessToken
    {
        get
        {
            return _accessToken;
        }
    }

    public bool IsLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public bool IsInitialized()
    {
        return FB.IsInitialized;
    }

    /// <summary>
    /// A null callBack leaves any earlier stored callback in place. When the SDK is already
    /// initialized, the callback is stored but not called here.
    /// </summary>
    public void Init(Action callBack = null)
    {
        Debug.Log("PluginFacebook.Init");

        if (!FB.IsInitialized)
        {
            // OnHideUnity is called by the SDK when its UI covers or uncovers the game.
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }

        if (callBack != null)
        {
            onInitCallBack = callBack;
        }
    }

    void InitCallback ()
    {
        if (IsInitialized())
        {
            FB.ActivateApp();
            Debug.Log("PluginFacebook: init");
            if (onInitCallBack != null)
            {
                onInitCallBack();
            }
        }
        else
        {
            Debug.Log("PluginFacebook: failed to Initialize the Facebook SDK");
        }
    }

    void OnHideUnity(bool isGameShown)
    {
        // Pauses scaled game time while the game is hidden and restores normal speed when it is
        // shown again.
        Time.timeScale = isGameShown ? 1 : 0;
    }

    public void Login()
    {
        Debug.Log("PluginFacebook.Login");

        if (!IsInitialized())
        {
            Debug.Log("PluginFacebook.Login: not initialized");

            // Passing Login as the init callback retries the login once the SDK reports it is
            // ready; if initialization fails, only a log line is written.
            Init(Login);
            return;
        }

        var perms = new List<string>() { "email", "user_birthday", "user_location" };
        FB.LogInWithReadPermissions(perms, OnLogin);
    }

    void OnLogin(ILoginResult result)
    {
        // Whether the login counts is decided by FB.IsLoggedIn, not by result.Cancelled or
        // result.Error; the error is only logged.
        Debug.Log("PluginFacebook.OnLogin Result: [" + (result.Cancelled ? "cancelled" : "received") + "]");

        if (!FB.IsLoggedIn)
        {
            Debug.Log("PluginFacebook.OnLogin Facebook is not logged in, returning...");
            Logout();
            return;
        }

        if (!String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("PluginFacebook.AuthCallback: " + result.Error);
        }

        if (FB.IsLoggedIn)
        {
            _accessToken = result.AccessToken.TokenString;
            Debug.Log(result.AccessToken.UserId);

            StringBuilder sb = new StringBuilder();

            foreach (string perm in result.AccessToken.Permissions)
            {
                Debug.Log("PluginFacebook: " + perm);
                sb.Append("Permission: " + perm);
            }

            // The profile and friends requests run independently, so their callbacks may arrive in
            // either order.
            FB.API("/me?fields=last_name,first_name,id,picture.width(160).height(160)", HttpMethod.GET, OnFacebookDataReceived);
            RequestFriendsList();
        }
        else
        {
            Debug.Log("PluginFacebook: user canceled login");
            Logout();
        }
    }

    public void Logout()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
    }

    private void OnFacebookDataReceived(IGraphResult result)
    {
        Debug.Log("PluginFacebook.OnFacebookDataReceived: [" + result.RawResult + "]");

        try
        {
            // Missing keys fall back to empty strings, but a present value of the wrong type makes
            // a cast throw. The catch below logs that and skips the authentication call.
            var dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

            if (dict == null)
            {
                Debug.LogError("PluginFacebook.OnFacebookDataReceived: data is null");
                return;
            }

            string id = dict.ContainsKey("id") ? (string)dict["id"] : string.Empty;
            string firstName = dict.ContainsKey("first_name") ? (string)dict["first_name"] : string.Empty;
            string lastName = dict.ContainsKey("last_name") ? (string)dict["last_name"] : string.Empty;

            string url = string.Empty;
            // The avatar address is nested as picture.data.url; if any level is missing, url stays
            // empty.
            var picture = dict.ContainsKey("picture") ? (Dictionary<string, object>)dict["picture"] : null;

            if (picture != null)
            {
                var data = picture.ContainsKey("data") ? (Dictionary<string, object>)picture["data"] : null;

                if (data != null)
                {
                    url = data.ContainsKey("url") ? (string)data["url"] : string.Empty;
                }

            }

            AuthenticateUser.Instance.AuthFacebook(id, firstName, lastName, url);

            if (OnLoggedInSuccessfully != null)
            {
                OnLoggedInSuccessfully();
            }
        }
        catch (Exception e)
        {
            Debug.Log("PluginFacebook: Failed to process facebook response. Error: " + e.Message);
        }
    }

    private void RequestFriendsList()
    {
        Debug.Log("PluginFacebook: Requesting friends...");

        // friend list
        FB.API("/me/friends?fields=id,first_name,name,installed", HttpMethod.GET, delegate (IGraphResult graphResult)
        {
            if (graphResult == null)
            {
                Debug.LogError("PluginFacebook: result in FB.API/me is null, while getting raw result");
                return;
            }

            Debug.Log("PluginFacebook: Friends received:" + graphResult.RawResult);
            var dict = Json.Deserialize(graphResult.RawResult) as Dictionary<string, object>;
            // Expects the response object to hold a "data" list of friend objects.
            var rawContent = (List<object>)dict["data"];

            foreach (Dictionary<string, object> content in rawContent)
            {
                if(content != null)
                {
                    if (content.ContainsKey("installed"))
                    {
                        // Friends get an empty surname and an avatar address built from their id.
                        _friendList.Add(new User((string)content["id"],
                                                (string)content["first_name"],
                                                string.Empty,
                                                "https://graph.facebook.com/" + (string)content["id"] + "/picture?type=large&width=300&height=300"));
                    }
                }
                else
                {
                    Debug.LogError("PluginFacebook: friend in FB.API/me is null, while getting all friends");
                }
            }
        });
    }

    void OnAuthorizeResponse(string error)
    {
        Debug.Log("PluginFacebook: Authorization Error: " + error);
    }
}
