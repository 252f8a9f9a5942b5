/*
 * These tests cover service and UI pieces: settings persistence, tutorials, dialogue, help, info
 * screens, what's new, level up, the rate prompt, local and push notifications, trusted time and
 * remote config. Components are added to inactive objects so their fields are set before they
 * start. Private fields are reached with Field, Set and Get, which search base classes as well.
 * Persistence is checked by pausing or saving, then calling TestHost.Restart and booting again.
 * Logged captures Console.Out to read what platform calls print, such as opened URLs and analytics
 * events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.Audio;
using WelbeVel.Audio.UI;
using WelbeVel.InfoScreens.Impl;
using WelbeVel.Notification;
using WelbeVel.Quests;
using WelbeVel.RemoteConfig;
using WelbeVel.Serialize;
using WelbeVel.Services.Impl;
using WelbeVel.SocialPlatforms.UI;
using WelbeVel.TimeTools;
using WelbeVel.Tutorial;
using WelbeVel.UI;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void SettingsAreKeptAfterARestartAndTheLanguageIsAskedOnce()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account");
        var slider = new GameObject("FX").AddComponent<Slider>();
        var audio = Inactive<AudioSettingsUI>("AudioSettings");
        audio.AudioSliders = new[] { new AudioSettingsUI.AudioSlider { SoundType = SoundType.FX, Slider = slider } };
        audio.gameObject.SetActive(true);
        slider.value = 0.25f;
        // The slider is moved while the settings UI is active, and then the UI is closed.
        audio.gameObject.SetActive(false);

        var controls = Inactive<ControlsUI>("Controls");
        controls.WheelsButton = TestHost.Add<UIButton>("Wheels");
        controls.ArrowsButton = TestHost.Add<UIButton>("Arrows");
        controls.gameObject.SetActive(true);
        // Wheels is the default movement control.
        Assert.True(controls.WheelsButton.Selected);
        TestHost.Tap(controls.ArrowsButton.gameObject);
        Assert.True(controls.ArrowsButton.Selected && !controls.WheelsButton.Selected);
        var picker = Inactive<ControlPicker>("CameraControls");
        picker.buttonText = TestHost.Add<Text>("CameraLabel");
        picker.gameObject.SetActive(true);
        Engine.Step();
        // Camera controls start as Touch. After one SwitchControls, the value read back after
        // restart is Tilt.
        Assert.Equal("Touch", picker.buttonText.text);
        picker.SwitchControls();
        // On a fresh install the language popup opens; after a restart, a second call must not
        // open it.
        Assert.True(LanguageMenuOpens());
        // No explicit Save runs before this restart; the application pause is the step before it.
        Engine.SendApplicationPause(true);

        TestHost.Restart();
        TestHost.Boot("Database", "Account");
        Assert.Equal(0.25f, Singleton<AudioManager>.Instance.GetVolume(SoundType.FX));
        // Both FX and Voice read 0.25 after the restart, though only the FX slider was moved.
        Assert.Equal(0.25f, Singleton<AudioManager>.Instance.GetVolume(SoundType.Voice));
        Assert.Equal(ThrottleType.Arrows, Singleton<Account>.Instance.MovementControls);
        int camera = -1;
        // GetCameraControl gives its answer through a callback.
        EventManager.GetCameraControl(c => camera = c);
        Assert.Equal((int)ControlType.Tilt, camera);
        Assert.False(LanguageMenuOpens());
    }

    // The language popup of the first start: opens a second after start, once per install.
    private static bool LanguageMenuOpens()
    {
        var menus = Inactive<MenuManager>("Menus");
        menus.Menus = new[] { new MenuInfo { Id = "Language", Name = "Language", MenuRect = (RectTransform)new GameObject("Language", typeof(RectTransform)).transform } };
        menus.gameObject.SetActive(true);
        TestHost.Add<ShowLanguagePopup>().MenuName = "Language";
        return Engine.RunUntil(() => menus.CurrentMenuName == "Language", 45);
    }

    [Fact]
    public void TutorialChapterShowsOnePageAtATimeAndTheBackKeySkipsASkippablePage()
    {
        TestHost.NewSave();
        var chapter = Inactive<TutorialChapter>("Chapter");
        var pages = new[] { new GameObject("Page0"), new GameObject("Page1"), new GameObject("Page2") };
        chapter.chapters = new Chapter[3];
        for (int i = 0; i < 3; i++)
        {
            pages[i].SetActive(false);
            // All pages start hidden, and only page 1 is skippable.
            chapter.chapters[i] = new Chapter { ID = "Page" + i, UIHelper = pages[i], Skippable = i == 1, TurnOffByName = new string[0], TurnOnByName = new string[0] };
        }
        bool complete = false;
        chapter.OnComplete = () => complete = true;
        chapter.gameObject.SetActive(true);
        // Enabling the chapter shows page 0.
        Assert.True(pages[0].activeSelf);

        TutorialManager.NextChapter();
        Assert.True(!pages[0].activeSelf && pages[1].activeSelf);
        // Escape skips the skippable page 1 and shows page 2.
        Singleton<EscapeHandler>.Instance.Escape();
        Assert.True(!pages[1].activeSelf && pages[2].activeSelf);
        Assert.False(complete);
        // NextChapter past the last page completes the chapter and runs OnComplete.
        TutorialManager.NextChapter();
        Assert.True(complete);

        // A tutorial panel closed by its button shows again from its show button.
        var tutorials = Inactive<TutorialMenuManager>("Tutorials");
        var fire = new GameObject("Fire", typeof(RectTransform));
        tutorials.Menus = new[] { new TutorialInfo { Id = "Fire", Holder = (RectTransform)fire.transform } };
        tutorials.gameObject.SetActive(true);
        var show = TestHost.Add<TutorialButton>("ShowFire");
        show.TutorialID = "Fire";
        var close = TestHost.Add<TutorialButton>("CloseFire");
        close.TutorialID = "Fire";
        close.eventType = TutorialEvent.EventType.CloseTutorial;
        Engine.Step();
        // Show, then close, hides the panel; show again brings it back.
        TestHost.Tap(show.gameObject);
        TestHost.Tap(close.gameObject);
        Assert.False(fire.activeSelf);
        TestHost.Tap(show.gameObject);
        Assert.True(fire.activeSelf);
        // The close-current button hides whichever panel is up.
        close.eventType = TutorialEvent.EventType.CloseCurrentTutorial;
        // CloseCurrentTutorial hides the panel without naming it.
        TestHost.Tap(close.gameObject);
        Assert.False(fire.activeSelf);
    }

    [Fact]
    public void DialogueTypesOutStepsOnClickAndClosesWithTheBackKey()
    {
        TestHost.NewSave();
        var dialogue = Inactive<DialogueText>("Dialogue");
        var text = TestHost.Add<Text>("Text");
        var panel = new GameObject("Panel");
        // Text and TextboxPanel are filled by reflection before activation.
        Set(dialogue, "Text", text);
        Set(dialogue, "TextboxPanel", panel);
        dialogue.gameObject.SetActive(true);
        bool done = false;
        dialogue.ShowDialogue(new DialogueSequence { Dialogues = new[] { new Dialogue { Text = "Ahoy, captain." }, new Dialogue { Text = "Set sail!" } } });
        // The callback is added after ShowDialogue and still runs when the dialogue completes.
        dialogue.OnDialogueComplete += () => done = true;
        Assert.True(panel.activeSelf);
        // The assertions read how far a line has typed from where the color tag sits in the text.
        Assert.True(Engine.RunUntil(() => text.text.StartsWith("Ahoy, captain.<color"), 90));

        // Once line one is fully shown, a click moves to line two with none of it shown yet. A
        // click while it types shows the whole line within two frames.
        dialogue.OnClick();
        Assert.StartsWith("<color=#0000>Set sail!", text.text);
        dialogue.OnClick();
        Engine.RunFrames(2);
        Assert.StartsWith("Set sail!<color", text.text);
        // Escape ends the finished dialogue, runs the callback and hides the panel.
        Singleton<EscapeHandler>.Instance.Escape();
        Assert.True(done && !panel.activeSelf);

        // A dialogue chained from the completion callback keeps its own callback and back key.
        bool chainedDone = false;
        dialogue.OnDialogueComplete += () =>
        {
            dialogue.ShowDialogue(new DialogueSequence { Dialogues = new[] { new Dialogue { Text = "Aye." } } });
            dialogue.OnDialogueComplete += () => chainedDone = true;
        };
        dialogue.ShowDialogue(new DialogueSequence { Dialogues = new[] { new Dialogue { Text = "First." } } });
        // The first Escape ends "First". Its callback starts "Aye" with a callback of its own, so
        // the panel stays up. The second Escape ends "Aye".
        Singleton<EscapeHandler>.Instance.Escape();
        Assert.True(panel.activeSelf);
        Singleton<EscapeHandler>.Instance.Escape();
        Assert.True(chainedDone && !panel.activeSelf);
    }

    [Fact]
    public void HelpMenuListsTheTopicsAndShowsTheAnswerToTheChosenQuestion()
    {
        TestHost.NewSave();
        var help = Inactive<HelpMenu>("Help");
        help.topicPanel = new GameObject("Topics");
        help.questionPanel = new GameObject("Questions");
        help.awnersPanel = TestHost.Add<Text>("Answer");
        // One Button is the prefab for both topics and questions, with a Text child as its label.
        help.topicButton = help.questionButton = TestHost.Add<Button>("ButtonPrefab");
        TestHost.Add<Text>("Label").transform.SetParent(help.topicButton.transform);
        help.gameObject.SetActive(true);
        Assert.Equal(2, help.topicPanel.transform.childCount);
        // There are two topics, and each label starts with its number.
        Assert.Equal("2. Port", help.topicPanel.transform.GetChild(1).GetComponentInChildren<Text>().text);

        TestHost.Tap(help.topicPanel.transform.GetChild(1).gameObject);
        Assert.Equal(2, help.questionPanel.transform.childCount);
        // The second question of the second topic gives an answer starting "In the warehouse".
        TestHost.Tap(help.questionPanel.transform.GetChild(1).gameObject);
        Assert.StartsWith("In the warehouse", help.awnersPanel.text);

        help.gameObject.SetActive(false); // closed and opened again
        help.gameObject.SetActive(true);
        Engine.Step();
        // After reopening there are still two topics, not four, so the old buttons are not kept
        // beside new ones.
        Assert.Equal(2, help.topicPanel.transform.childCount);
    }

    [Fact]
    public void TheInfoButtonShowsTheOpenMenusInfoScreenEachTimeAndANewMenuFollowsIt()
    {
        TestHost.NewSave();
        var manager = TestHost.Add<InfoScreenManager>("InfoScreens");
        InfoScreen first = Overlay("Port");
        Engine.RunFrames(2);
        // Each pass shows and then hides the Port screen, checking that the toggle works more than
        // once.
        for (int i = 0; i < 2; i++)
        {
            manager.Toggle();
            Assert.True(first.gameObject.activeSelf);
            manager.Toggle();
            Assert.False(first.gameObject.activeSelf);
        }

        // The screen is left shown, and then its overlay is closed. The new Shipyard overlay opens
        // with its screen already shown, because the info view is still on.
        manager.Toggle();
        first.transform.parent.gameObject.SetActive(false);
        Assert.False(first.gameObject.activeSelf);
        InfoScreen second = Overlay("Shipyard");
        Engine.RunFrames(2);
        Assert.True(second.gameObject.activeSelf);
        manager.Toggle();
        Assert.False(second.gameObject.activeSelf);
    }

    // A menu's info overlay with its (hidden) screen, as a menu holds it.
    private static InfoScreen Overlay(string menu)
    {
        var screen = TestHost.Add<InfoScreen>(menu + "Info");
        screen.gameObject.SetActive(false);
        var overlay = Inactive<InfoOverlay>(menu);
        screen.transform.SetParent(overlay.transform);
        overlay.Screen = screen;
        overlay.gameObject.SetActive(true);
        return screen;
    }

    [Fact]
    public void WhatsNewPagesRoundAndOnceSeenTheStartMenuShowsNoBadge()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "CloudDatabase", "Account", "LoadInScenes");
        StartMenu start = NewStartMenu();
        // With the two screens set in NewStartMenu, the badge shows 2.
        Assert.True(start.NewMessageNotification.activeSelf);
        Assert.Equal("2", start.NewMessageAmount.text);
        TestHost.Tap(start.WhatsNewMenuButton.gameObject);
        // Opening what's new hides the badge.
        Assert.False(start.NewMessageNotification.activeSelf);

        WhatsNewMenu news = start.WhatsNewMenu;
        news.gameObject.SetActive(true);
        Assert.True(news.Screens[0].activeSelf && !news.Screens[1].activeSelf);
        // Previous from the first screen wraps to the last, and Next from the last wraps back to
        // the first.
        news.Previous();
        Assert.True(news.Screens[1].activeSelf && !news.Screens[0].activeSelf);
        news.Next();
        Assert.True(news.Screens[0].activeSelf && !news.Screens[1].activeSelf);
        Engine.SendApplicationPause(true);

        TestHost.Restart();
        TestHost.Boot("Database", "CloudDatabase", "Account", "LoadInScenes");
        // The seen state outlives the pause and restart, so a new start menu shows no badge.
        Assert.False(NewStartMenu().NewMessageNotification.activeSelf);
    }

    private static StartMenu NewStartMenu()
    {
        StartMenu start = Inactive<StartMenu>("StartMenu");
        start.Continuebutton = TestHost.Add<Button>("Continue");
        start.NoCloudDataWarning = new GameObject("NoCloudData");
        start.NewMessageNotification = new GameObject("Badge");
        start.NewMessageNotification.SetActive(false);
        start.NewMessageAmount = TestHost.Add<Text>("BadgeAmount");
        start.WhatsNewMenu = Inactive<WhatsNewMenu>("WhatsNew");
        start.WhatsNewMenu.Screens = new[] { new GameObject("News0"), new GameObject("News1") };
        start.WhatsNewMenuButton = TestHost.Add<UIButton>("WhatsNewButton");
        start.gameObject.SetActive(true);
        return start;
    }

    [Fact]
    public void LevelUpShowsTheNewLevelAndTheFifthLevelPaysAGem()
    {
        TestHost.NewSave();
        // Level 3 is stored before Boot so that Account loads it.
        SecurePlayerPrefs.SetInt("Level", 3);
        TestHost.Boot("Database", "Account");
        Account account = Singleton<Account>.Instance;
        int gems = account.IapCurrencyProperty.Property;
        var handler = Inactive<LevelUpHandler>("LevelUp");
        handler.gameObject.AddComponent<AudioSource>();
        var level = TestHost.Add<Text>("Level");
        var frame = new GameObject("Frame");
        Set(handler, "currentExp", TestHost.Add<Image>("Exp"));
        Set(handler, "currentLevel", level);
        Set(handler, "levelImage", TestHost.Add<CanvasGroup>("LevelImage"));
        Set(handler, "frame", frame);
        Set(handler, "Glow", TestHost.Add<Image>("Glow"));
        Set(handler, "UpgradeFX", TestHost.Add<ParticleSystem>("FX"));
        handler.Container = TestHost.Add<CanvasGroup>("Container");
        handler.GemReward = new GameObject("GemReward").transform;
        handler.gameObject.SetActive(true);

        account.GainExperience(260);
        // 260 experience takes the account from level 3 to 4, and the handler's label is expected
        // to reach "5".
        Assert.Equal(4, account.Level);
        Assert.True(Engine.RunUntil(() => level.text == "5", 150));
        handler.Close();
        // Closing the level-up view pays one gem.
        Assert.Equal(gems + 1, account.IapCurrencyProperty.Property);
        Singleton<EscapeHandler>.Instance.Escape();
        // A later Escape hides the frame.
        Assert.False(frame.activeSelf);
        TestHost.Restart();
        // The new level, 4, was saved and survives the restart.
        Assert.Equal(4, SecurePlayerPrefs.GetInt("Level"));
    }

    [Fact]
    public void RatePromptOpensTheStoreASocialLinkPaysOnceAndQuitSaves()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account");
        // AskToRate is written to plain PlayerPrefs before the RateScreen starts; on the first
        // Step, the RateScreen opens the "Rate" menu.
        PlayerPrefs.SetInt("AskToRate", 3);
        MessageMenu message = Inactive<MessageMenu>("RateMessage");
        message.MessageType = MessageType.RateMe;
        message.ConfirmButton = TestHost.Add<UIButton>("Rate");
        message.gameObject.SetActive(true);
        var menus = Inactive<MenuManager>("Menus");
        menus.Menus = new[] { new MenuInfo { Id = "Rate", Name = "Rate", MenuRect = message.gameObject.AddComponent<RectTransform>() } };
        menus.gameObject.SetActive(true);
        var rate = Inactive<RateScreen>("RateScreen");
        rate.RateScreenName = "Rate";
        rate.RateButton = new GameObject("RateButton");
        rate.gameObject.SetActive(true);
        Engine.Step();
        Assert.Equal("Rate", menus.CurrentMenuName);
        string log = Logged(() => TestHost.Tap(message.ConfirmButton.gameObject));
        // Confirming prints an OpenURL call to the store page, closes the menu and stores NoRate =
        // 1.
        Assert.Contains("Application.OpenURL: market://details?id=", log);
        Assert.Null(menus.CurrentMenuName);
        Assert.Equal(1, PlayerPrefs.GetInt("NoRate"));

        int gold = Singleton<Account>.Instance.HardCurrencyProperty.Property;
        var facebook = Inactive<SocialButton>("Facebook");
        facebook.gameObject.AddComponent<UIButton>();
        facebook.socialType = SocialButton.SocalType.Facebook;
        facebook.gameObject.SetActive(true);
        TestHost.Tap(facebook.gameObject);
        TestHost.Tap(facebook.gameObject);
        // Two taps on the social button pay its Reward once.
        Assert.Equal(gold + facebook.Reward, Singleton<Account>.Instance.HardCurrencyProperty.Property);

        var quit = Inactive<QuitGameButton>("Quit");
        quit.gameObject.AddComponent<UIButton>();
        quit.gameObject.SetActive(true);
        TestHost.Tap(quit.gameObject);
        Assert.True(Engine.QuitRequested);
        TestHost.Restart();
        // The quit button requests quit, and the social button's saved flag is there after the
        // restart.
        Assert.Equal(1, SecurePlayerPrefs.GetInt("Facebook"));
    }

    [Fact]
    public void QuotesAreScheduledEveryOtherDayWithoutStackingAndAPushGiftIsClaimedOnce()
    {
        TestHost.NewSave();
        // Earlier notifications are cleared so the scheduled count starts from zero.
        PushNotification.RemoveAllLocalNotifications();
        var daily = Inactive<DailyPushNotification>("DailyPush");
        daily.Quotes = new[] { "Fair winds!", "The sea awaits." };
        daily.gameObject.SetActive(true);
        daily.GenerateQuotes();
        var scheduled = AndroidNotificationManager.Instance.Scheduled;
        // With two quotes, 10 notifications are scheduled, the first one two days out, with times
        // in seconds.
        Assert.Equal(10, scheduled.Count);
        Assert.Equal((int)TimeSpan.FromDays(2).TotalSeconds, scheduled[0].Time);
        // Requests an hour either side of that two-day quote return -1. One at four hours, far
        // from any quote, is accepted.
        Assert.Equal(-1, PushNotification.ScheduleLocalNotification("Too close", TimeSpan.FromDays(2).Add(TimeSpan.FromHours(1))));
        Assert.Equal(-1, PushNotification.ScheduleLocalNotification("Too close before", TimeSpan.FromDays(2).Subtract(TimeSpan.FromHours(1))));
        Assert.NotEqual(-1, PushNotification.ScheduleLocalNotification("Chest opened. Claim Now!", TimeSpan.FromHours(4)));

        TestHost.Boot("Database", "Account");
        int gold = Singleton<Account>.Instance.HardCurrencyProperty.Property;
        var data = ScriptableObject.CreateInstance<PushRewardData>();
        data.Rewards = new QuestReward[] { ScriptableObject.CreateInstance<GemReward>(), ScriptableObject.CreateInstance<MoneyReward>() };
        var ui = Inactive<PushRewardUI>("PushReward");
        Set(ui, "_claimButton", TestHost.Add<UIButton>("Claim"));
        Set(ui, "_amountText", TestHost.Add<Text>("Amount"));
        Set(ui, "PushRewardData", data);
        Set(ui, "_menuName", "PushNotificationReward");
        var menus = Inactive<MenuManager>("Menus");
        menus.Menus = new[] { new MenuInfo { Id = "PushNotificationReward", Name = "PushNotificationReward", MenuRect = ui.gameObject.AddComponent<RectTransform>() } };
        menus.gameObject.SetActive(true);
        Engine.Step();
        var gift = new FirebaseMessage();
        // A Gold entry of 500 in the message data opens the reward menu and shows "X500".
        gift.Data["Gold"] = "500";
        var receiver = Singleton<PushNotificationReward>.Instance;
        receiver.PushRewardData = data;
        receiver.OnMessageReceived(null, new MessageReceivedEventArgs(gift));
        Assert.Equal("PushNotificationReward", menus.CurrentMenuName);
        Assert.Equal("X500", ((Text)Get(ui, "_amountText")).text);

        TestHost.Tap(((UIButton)Get(ui, "_claimButton")).gameObject);
        // Two claim taps pay 500 once, and the menu closes on its own.
        TestHost.Tap(((UIButton)Get(ui, "_claimButton")).gameObject);
        Assert.True(Engine.RunUntil(() => menus.CurrentMenuName == null, 60));
        Assert.Equal(gold + 500, Singleton<Account>.Instance.HardCurrencyProperty.Property);
        // A message with no data leaves no pending reward.
        receiver.OnMessageReceived(null, new MessageReceivedEventArgs(new FirebaseMessage()));
        Assert.Empty(PushNotificationReward.RewardData);
    }

    [Fact]
    public void AGiftThatArrivesBeforeAnyMenuOpensTheRewardMenuInTheNextScene()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "PushNotificationReward");
        var gift = new FirebaseMessage();
        gift.Data["Gem"] = "3";
        // The static MessageReceived delegate of FirebaseMessaging is read by reflection and
        // called directly, before any menu exists.
        var deliver = (EventHandler<MessageReceivedEventArgs>)typeof(FirebaseMessaging)
            .GetField("MessageReceived", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        deliver(null, new MessageReceivedEventArgs(gift));
        int gems = Singleton<Account>.Instance.IapCurrencyProperty.Property;

        MenuManager menus = null;
        PushRewardUI ui = null;
        // The registered callback builds the scene's objects when LoadScene runs, and the pending
        // gift opens its menu on the first Step.
        SceneManager.RegisterScene("PushGiftPort", () =>
        {
            ui = Inactive<PushRewardUI>("PushReward");
            Set(ui, "_claimButton", TestHost.Add<UIButton>("Claim"));
            Set(ui, "_amountText", TestHost.Add<Text>("Amount"));
            Set(ui, "PushRewardData", Resources.Load<PushRewardData>("Data/PushRewardData"));
            Set(ui, "_menuName", "PushNotificationReward");
            menus = Inactive<MenuManager>("Menus");
            menus.Menus = new[] { new MenuInfo { Id = "PushNotificationReward", Name = "PushNotificationReward", MenuRect = ui.gameObject.AddComponent<RectTransform>() } };
            menus.gameObject.SetActive(true);
        });
        SceneManager.LoadScene("PushGiftPort");
        Engine.Step();
        Assert.Equal("PushNotificationReward", menus.CurrentMenuName);
        Assert.Equal("X3", ((Text)Get(ui, "_amountText")).text);
        TestHost.Tap(((UIButton)Get(ui, "_claimButton")).gameObject);
        Assert.True(Engine.RunUntil(() => menus.CurrentMenuName == null, 60));
        // Claiming pays the 3 gems from the message.
        Assert.Equal(gems + 3, Singleton<Account>.Instance.IapCurrencyProperty.Property);
    }

    [Fact]
    public void TrustedTimeFromTheServerOutlivesARestartWhileTheServerIsDown()
    {
        TestHost.NewSave();
        var served = new DateTime(2031, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        TimeServer.Clock = () => served;
        Environment.SetEnvironmentVariable(ServerTimeChecker.Setting, "127.0.0.1:" + TimeServer.Start(0));
        try
        {
            Assert.True(ProtectedTime.IsTimeValid());
            // The trusted time from the successful check is saved, so it is still valid and on the
            // served day after the server stops and the game restarts.
            SecurePlayerPrefs.Save();
            TimeServer.Stop();
            TestHost.Restart();
            Assert.True(ProtectedTime.IsTimeValid());
            Assert.Equal(served.Date, ProtectedTime.GetUTCTime().Date);
        }
        finally
        {
            // Clean-up matches the FoundationTests time test, so later tests are not pointed at
            // this server.
            TimeServer.Stop();
            TimeServer.Clock = () => DateTime.UtcNow;
            Environment.SetEnvironmentVariable(ServerTimeChecker.Setting, null);
        }
    }

    [Fact]
    public void RemoteConfigAnswersEnabledKeysKeepsFetchedValuesAndLevelUpIsReported()
    {
        TestHost.NewSave();
        TestHost.Boot("Database", "Account", "RemoteConfig");
        Engine.Step();
        object adsValue = null;
        bool houseAdsOff = false;
        // interstitial_ads_enabled answers 1 as a long. houseads runs the second callback instead
        // of the first.
        new RemoteConfigObject { Key = "interstitial_ads_enabled" }.OnValidate(v => adsValue = v);
        new RemoteConfigObject { Key = "houseads" }.OnValidate(v => { }, () => houseAdsOff = true);
        Assert.Equal(1L, adsValue);
        Assert.True(houseAdsOff);
        // Fetched values are saved as XML under RemoteConfigSavedData, which is then read back as
        // a dictionary.
        Assert.True(Engine.RunUntil(() => SecurePlayerPrefs.GetString("RemoteConfigSavedData") != string.Empty, 10));
        var saved = SerializeToString.XmlDeserializeFromString<Dictionary<string, object>>(SecurePlayerPrefs.GetString("RemoteConfigSavedData"));
        Assert.Equal(1L, saved["interstitial_ads_enabled"]);
        // The difficulty modifier's fraction reaches the account.
        Singleton<Account>.Instance.DynamicDifficulty = 0;
        // With DynamicDifficulty at 0, the modifier's config value is 0.25.
        Assert.Equal(0.25f, Singleton<Account>.Instance.DynamicDifficultyRCO.ConfigValue);

        SecurePlayerPrefs.SetInt("Level", 2);
        Singleton<Account>.Instance.Load();
        string log = Logged(() => AnalyticsManager.CreateEvent(AnalyticsEventType.LevelUp));
        // After Load picks up level 2, the level-up event is printed with that level.
        Assert.Contains("LogEvent level_up level=2", log);
    }

    // A component on an inactive object, so its inspector fields can be set before Awake/OnEnable.
    private static T Inactive<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    private static FieldInfo Field(object target, string name)
    {
        // The search walks up base classes, because GetField does not return private fields
        // declared on a base class.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                return f;
            }
        }
        // An unknown field name throws, with the name as the message.
        throw new ArgumentException(name);
    }

    private static void Set(object target, string name, object value)
    {
        Field(target, name).SetValue(target, value);
    }

    private static object Get(object target, string name)
    {
        return Field(target, name).GetValue(target);
    }

    private static string Logged(Action action)
    {
        TextWriter old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            // Console.Out is restored in finally, even if the action throws.
            Console.SetOut(old);
        }
        return log.ToString();
    }
}
