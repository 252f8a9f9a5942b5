/*
 * Drives the game's social and network code through a test host that starts managers on a new
 * save, taps UI objects and steps engine frames. The network test writes values with
 * NetworkWriter, reads them back with NetworkReader, and routes a message to one synced value.
 * Other tests check saved achievement progress, Google Play and Facebook sign-in when the login is
 * refused or cancelled, and the lobby, matchmaking, friends, chat and clan panels of the match
 * maker scene. Most tests start with Boot. The match maker tests first open the scene through its
 * button and wait for the server sign-in to succeed.
 */
using System;
using System.IO;
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.Serialize;
using WelbeVel.SocialPlatforms;
using WelbeVel.SocialPlatforms.UI;
using WelbeVel.UI;
using Xunit;

public class SocialTests
{
    // A new launch on a new save, with the boot scene's managers named.
    private static void Boot(params string[] managers)
    {
        // NewSave runs before Boot, so the managers booted next start with no saved stats; the
        // first achievement test checks this.
        TestHost.NewSave();
        TestHost.Boot(managers);
    }

    private static Achievement Saved(string name)
    {
        // Array.Find returns null when no achievement has that name, so callers reading Completed
        // or Progress would then throw.
        var all = SerializeToString.XmlDeserializeFromString<Achievement[]>(SecurePlayerPrefs.GetString("AchievementStats"));
        return Array.Find(all, a => a.Name == name);
    }

    [Fact]
    public void NetworkMessageReadsBackFieldByField()
    {
        // The reader is given the writer's bytes and must read fields in the same order and types
        // as they were written.
        var w = new NetworkWriter(8);
        w.Write((byte)OperationCode.PlayerFire);
        // Non-ASCII letters check that the string encoding round-trips more than plain ASCII.
        w.Write("Kapitän Ærø");
        w.Write(-42);
        w.Write(2.5f);
        w.Write(new Vector3(1f, -2f, 3.5f));
        // The array mixes six element types, and Assert.Equal compares each element with its type,
        // so a 7 read back as a long would fail.
        w.WriteArray(new object[] { "id", 7, 1.25f, 9L, (byte)3, Vector3.up });
        var r = new NetworkReader(w.ToArray());
        Assert.Equal(OperationCode.PlayerFire, r.ReadByte());
        Assert.Equal("Kapitän Ærø", r.ReadString());
        Assert.Equal(-42, r.ReadInt());
        Assert.Equal(2.5f, r.ReadFloat());
        Assert.Equal(new Vector3(1f, -2f, 3.5f), r.ReadVector3());
        Assert.Equal(new object[] { "id", 7, 1.25f, 9L, (byte)3, Vector3.up }, r.ReadArray());

        // Two synced values of one player: a message for the second reaches it past the first.
        TestHost.Restart();
        // Both values belong to player "p2" with ids 10 and 11. In the message, the leading byte
        // 11 selects heading and 90f becomes its value, so speed keeps 0.
        var speed = new SyncFloat(10, "p2", false);
        var heading = new SyncFloat(11, "p2", false);
        var m = new NetworkWriter(8);
        m.Write((byte)11);
        m.Write(90f);
        NetworkGameHandler.OnMessageReceived("p2", new NetworkReader(m.ToArray()));
        Assert.Equal(90f, heading.Value);
        Assert.Equal(0f, speed.Value);
    }

    [Fact]
    public void NewPlayersKillCompletesAchievementAndIsSaved()
    {
        Boot("SocialManager");
        Assert.Equal("", SecurePlayerPrefs.GetString("AchievementStats"));
        var enemy = new GameObject("Enemy");
        // One kill updates two achievements: first_blood reaches ratio 1 with stored Progress 100,
        // and sea_wolf is saved with Progress 2.
        EventManager.EnemyKilled(enemy.transform);

        Assert.Equal(1f, SocialStatsManager.Instance.GetProgressRatio("first_blood"));
        Assert.True(Saved("first_blood").Completed);
        Assert.Equal(100, Saved("first_blood").Progress);
        Assert.Equal(2, Saved("sea_wolf").Progress);
        // UnlockAchievement brings sea_wolf to ratio 1 even though only one kill was counted.
        SocialStatsManager.Instance.UnlockAchievement("sea_wolf");
        Assert.Equal(1f, SocialStatsManager.Instance.GetProgressRatio("sea_wolf"));
    }

    private static SocialButton Button(SocialButton.SocalType type)
    {
        // in a menu that opens with it: a button may hide itself as it is enabled
        var menu = new GameObject("Menu");
        menu.SetActive(false);
        var go = new GameObject(type.ToString());
        go.transform.SetParent(menu.transform);
        go.AddComponent<UIButton>();
        go.AddComponent<SocialButton>().socialType = type;
        menu.SetActive(true);
        // The menu is active again at this point, so any hiding the button did while it was being
        // enabled has already happened.
        return go.GetComponent<SocialButton>();
    }

    private static string Logged(Action act)
    {
        // Console.Out is restored in finally, so an action that throws still leaves the console as
        // it was.
        TextWriter was = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { act(); } finally { Console.SetOut(was); }
        return log.ToString();
    }

    [Fact]
    public void RefusedGooglePlaySignInKeepsSignInButtonAndRateMeOpensTheGamesPage()
    {
        Boot("SocialManager");
        // Activating the Google Play platform routes the Social calls made by the buttons to it.
        GooglePlayGames.PlayGamesPlatform.Activate();
        var signIn = Button(SocialButton.SocalType.SignIn);
        var signOut = Button(SocialButton.SocalType.SignOut);
        var achievements = TestHost.Add<ShowAchievementsUI>();
        // Before any sign-in, only the sign-in button is shown.
        Assert.True(signIn.gameObject.activeSelf);
        Assert.False(signOut.gameObject.activeSelf);

        bool? answer = null;
        SocialManager.OnAuthenticated += ok => answer = ok;
        TestHost.Tap(signIn.gameObject);
        // RunUntil steps the engine until the callback has answered, within the given limit, and
        // reports whether it did.
        Assert.True(Engine.RunUntil(() => answer != null, 30));
        Assert.False(answer.Value);
        Assert.False(SocialManager.Authenticated);
        Assert.True(signIn.gameObject.activeSelf);
        Assert.False(signOut.gameObject.activeSelf);
        // GetInt uses 1 as its default, so this passes only if the refused sign-in wrote 0 under
        // PromptGoogleLogin.
        Assert.Equal(0, PlayerPrefs.GetInt("PromptGoogleLogin", 1));

        answer = null;
        // Opening achievements while signed out starts another sign-in, which is again reported as
        // false.
        TestHost.Tap(achievements.gameObject);
        Assert.True(Engine.RunUntil(() => answer != null, 30));
        Assert.False(answer.Value);

        // The RateMe button is built and tapped inside Logged, so the OpenURL line printed to the
        // console is captured.
        string log = Logged(() => TestHost.Tap(Button(SocialButton.SocalType.RateMe).gameObject));
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.DefaultCompany.NavalBattle", log);
    }

    [Fact]
    public void CancelledFacebookLoginLeavesNoUserAndPaysTheButtonRewardOnce()
    {
        Boot("Database", "Account");
        var account = Singleton<Account>.Instance;
        // The gold balance before any tap is the baseline for the reward checks.
        int gold = account.HardCurrencyProperty.Property;
        bool loggedIn = false;
        AuthenticateUser.Instance.Facebook.OnLoggedInSuccessfully += () => loggedIn = true;
        var fb = Button(SocialButton.SocalType.FacebookAuth);

        // The first tap initializes Facebook. The login is cancelled, so no user and no FB_id are
        // stored, yet AuthReward is still added.
        TestHost.Tap(fb.gameObject);
        Engine.RunFrames(10);
        Assert.True(AuthenticateUser.Instance.Facebook.IsInitialized());
        Assert.False(AuthenticateUser.Instance.Facebook.IsLoggedIn());
        Assert.False(loggedIn);
        Assert.Null(AuthenticateUser.Instance.user);
        Assert.Equal("", SecurePlayerPrefs.GetString("FB_id"));
        Assert.Equal(gold + fb.AuthReward, account.HardCurrencyProperty.Property);

        // A second tap leaves gold unchanged, so the reward is paid only once.
        TestHost.Tap(fb.gameObject);
        Engine.RunFrames(10);
        Assert.Equal(gold + fb.AuthReward, account.HardCurrencyProperty.Property);
    }

    // The match maker scene (Scenes/MatchMaker: the network handler and the match maker menus), opened from its button as in the game.
    private static MatchMakerUI OpenMatchMaker()
    {
        // Loading "MatchMaker" runs this builder, which spawns the network handler and match maker
        // prefabs from Resources.
        SceneManager.RegisterScene("MatchMaker", () =>
        {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Network/NetworkGameHandler"));
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Network/MatchMaker"));
        });
        bool signedIn = false;
        // The scene counts as ready only once the network sign-in reports success, which is waited
        // for up to 120.
        NetworkEvents.OnAuthenticated += (type, ok) => signedIn = ok;
        var button = new GameObject("MultiplayerButton");
        button.AddComponent<UIButton>();
        button.AddComponent<LoadMatchMaker>();
        TestHost.Tap(button);
        Assert.True(Engine.RunUntil(() => signedIn, 120));
        return UnityEngine.Object.FindObjectOfType<MatchMakerUI>();
    }

    private static T Part<T>(string path) where T : Component
    {
        // Transform.Find returns null for an unknown path, so a wrong path throws here. Every path
        // is taken under "Lobby/".
        return UnityEngine.Object.FindObjectOfType<MatchMakerUI>().transform.Find("Lobby/" + path).GetComponent<T>();
    }

    [Fact]
    public void GameServerSignInMakesAGameSparksPlayerAndTheLeaguePanelShowsTheLeague()
    {
        Boot("Database", "Account", "LoadingScreen", "LoadInScenes");
        OpenMatchMaker();
        Assert.True(NetworkGameHandler.IsAuthorized());
        // After server sign-in, Social.localUser is the GameSparks user type, and its display name
        // gets a "Player#" prefix.
        Assert.Equal("GameSparksLocalUser", Social.localUser.GetType().Name);
        Assert.StartsWith("Player#", PlayerPrefs.GetString("GameSparks_PayerDisplayName"));
        // With no league assigned, the labels show only their prefixes and a rank of 0.
        Assert.Equal("League: ", Part<UnityEngine.UI.Text>("League/League").text);
        Assert.Equal("Rank: 0", Part<UnityEngine.UI.Text>("League/Rank").text);
    }

    [Fact]
    public void MatchMakingCancelledGoesBackAndWithNoOpponentShowsSetupFailedWithAWayBack()
    {
        Boot("Database", "Account", "LoadingScreen", "LoadInScenes");
        var ui = OpenMatchMaker();
        var menus = MenuManager.Instance;
        Assert.Equal("Lobby", menus.CurrentMenuName);

        TestHost.Tap(ui.transform.Find("Lobby/Play").gameObject);
        // Play switches state and menu within the tap itself, before any frame runs, and Cancel
        // moves back to Aborted and Lobby the same way.
        Assert.Equal(NetworkGameHandler.GameState.SettingUp, NetworkGameHandler.Instance.gameState);
        Assert.Equal("Searching", menus.CurrentMenuName);
        TestHost.Tap(ui.transform.Find("Searching/Cancel").gameObject);
        Assert.Equal(NetworkGameHandler.GameState.Aborted, NetworkGameHandler.Instance.gameState);
        Assert.Equal("Lobby", menus.CurrentMenuName);

        TestHost.Tap(ui.transform.Find("Lobby/Play").gameObject);
        // After five frames with no opponent, setup fails and no connection is open.
        Engine.RunFrames(5);
        Assert.Equal(NetworkGameHandler.GameState.SetupFailed, NetworkGameHandler.Instance.gameState);
        Assert.Equal("SetupFailed", menus.CurrentMenuName);
        Assert.False(NetworkGameHandler.IsConnected);

        // Back returns to the lobby in the Aborted state, and Play can be started again from
        // there.
        TestHost.Tap(ui.transform.Find("SetupFailed/Back").gameObject);
        Assert.Equal(NetworkGameHandler.GameState.Aborted, NetworkGameHandler.Instance.gameState);
        Assert.Equal("Lobby", menus.CurrentMenuName);
        TestHost.Tap(ui.transform.Find("Lobby/Play").gameObject);
        Assert.Equal("Searching", menus.CurrentMenuName);
    }

    [Fact]
    public void WithNoFriendsOnlineNoFriendCanBeChallenged()
    {
        Boot("Database", "Account", "LoadingScreen", "LoadInScenes");
        OpenMatchMaker();
        // Sixty frames give the friends list time to load; with no friends, no button is made and
        // Challenge stays hidden.
        Engine.RunFrames(60);
        Assert.Empty(Social.localUser.friends);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<FriendButton>());
        Assert.False(Part<UnityEngine.UI.Button>("Friends/Challenge").gameObject.activeSelf);
    }

    [Fact]
    public void GlobalChatMessageTheServerRefusesIsNotShown()
    {
        Boot("Database", "Account", "LoadingScreen", "LoadInScenes");
        OpenMatchMaker();
        var lines = Part<UnityEngine.UI.Text>("Chat/Lines");
        var input = Part<UnityEngine.UI.InputField>("Chat/Input");
        input.text = "Ahoy!";
        TestHost.Tap(Part<UnityEngine.UI.Button>("Chat/Send").gameObject);
        // The input is cleared when sending, while a refused message adds nothing to the chat
        // lines.
        Engine.RunFrames(5);
        Assert.Equal("", input.text);
        Assert.Equal("", lines.text);
    }

    [Fact]
    public void ClansStayClosedWhenTheServerHasNoClanService()
    {
        Boot("Database", "Account", "LoadingScreen", "LoadInScenes");
        OpenMatchMaker();
        var search = Part<UnityEngine.UI.InputField>("ClanSearch/Input");
        search.text = "Sea Dogs";
        // The search finds no clans, and Create stays disabled until Clear is tapped.
        Engine.RunFrames(60);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<SearchClansPanelItem>());
        var create = Part<UnityEngine.UI.Button>("Clan/Create");
        Assert.False(create.interactable);

        TestHost.Tap(Part<UnityEngine.UI.Button>("Clan/Clear").gameObject);
        Assert.True(create.interactable);
        Part<UnityEngine.UI.InputField>("Clan/Name").text = "Sea Dogs";
        TestHost.Tap(create.gameObject);
        // Creating the clan fails, so no role is shown and Create stays enabled for another try.
        Engine.RunFrames(5);
        Assert.Equal("", Part<UnityEngine.UI.Text>("Clan/Role").text);
        Assert.True(create.interactable);
    }
}
