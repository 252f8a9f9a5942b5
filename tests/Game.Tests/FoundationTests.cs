/*
 * These xUnit checks cover the core services, and each one starts from TestHost.NewSave. They test
 * the SecurePlayerPrefs save store, round trips of polymorphic JSON and XML, the time checker
 * against a local TimeServer, UIButton taps, MenuManager navigation and the priority order of
 * EscapeHandler. TestHost.Restart plays the part of closing and reopening the game, so any value
 * asserted after it must have reached storage first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Achievements;
using WelbeVel.Quests;
using WelbeVel.Serialize;
using WelbeVel.Services.Impl;
using WelbeVel.TimeTools;
using WelbeVel.UI;
using Xunit;

public class FoundationTests
{
    [Fact]
    public void SaveStoreValueSurvivesRestartAndDeleteAllClearsIt()
    {
        TestHost.NewSave();
        SecurePlayerPrefs.SetInt("Gold", 250);
        SecurePlayerPrefs.SetInt("Unsaved", 1);
        // Only values present at Save come back after Restart. "Unsaved" is 1 when Save runs and 2
        // afterwards, and it reads back as 1, so writes made after the last Save are lost.
        SecurePlayerPrefs.Save();
        SecurePlayerPrefs.SetInt("Unsaved", 2);
        TestHost.Restart();
        Assert.Equal(250, SecurePlayerPrefs.GetInt("Gold"));
        Assert.Equal(1, SecurePlayerPrefs.GetInt("Unsaved"));

        bool raised = false;
        Action onDelete = () => raised = true;
        // The handler is taken off again right after DeleteAll, so this static event does not keep
        // this test's closure around for later tests.
        SecurePlayerPrefs.OnDeleteAllSaveData += onDelete;
        SecurePlayerPrefs.DeleteAll();
        SecurePlayerPrefs.OnDeleteAllSaveData -= onDelete;
        TestHost.Restart();
        Assert.True(raised);
        // The default of -1 tells a missing key apart from a stored value; after DeleteAll and a
        // restart, Gold is gone.
        Assert.Equal(-1, SecurePlayerPrefs.GetInt("Gold", -1));
    }

    [Fact]
    public void AchievementsRoundTripAsJsonAndQuestsAsXml()
    {
        TestHost.NewSave();
        var conditions = new List<AchievementCondition>
        {
            new KillCondition { AchievementId = "kills", currentAmount = 7, CurrentStar = 1 },
            new UpgradeBuildingsCondition { AchievementId = "build", IsDaily = true, DailyEndTime = 99 },
        };
        // The list is typed by its base class, so the IsType checks show that each element comes
        // back as its own subclass, with subclass fields such as DailyEndTime intact.
        var back = SerializeToString.JsonDeserializeFromString<List<AchievementCondition>>(SerializeToString.JsonSerializeToString(conditions));
        Assert.IsType<KillCondition>(back[0]);
        Assert.Equal(7, back[0].currentAmount);
        Assert.IsType<UpgradeBuildingsCondition>(back[1]);
        Assert.Equal(99, back[1].DailyEndTime);

        var quests = new List<QuestData> { new SettlementKillQuestData(), new StoryQuestData() };
        // QuestManager.QuestTypes is passed when writing and again when reading, as the extra
        // known types that XML serialization needs to map each subclass element back to its type.
        string xml = SerializeToString.XmlSerializeToString(quests, QuestManager.QuestTypes);
        var loaded = SerializeToString.XmlDeserializeFromString<List<QuestData>>(xml, QuestManager.QuestTypes);
        Assert.IsType<SettlementKillQuestData>(loaded[0]);
        Assert.IsType<StoryQuestData>(loaded[1]);
        // Input that is not XML gives null instead of throwing.
        Assert.Null(SerializeToString.XmlDeserializeFromString<List<QuestData>>("not xml", QuestManager.QuestTypes));
    }

    [Fact]
    public void TrustedTimeComesFromTheTimeServerAndFallsBackWhenItIsDown()
    {
        TestHost.NewSave();
        var served = new DateTime(2031, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        // A fixed clock on the server lets the served time be compared exactly.
        TimeServer.Clock = () => served;
        // The value returned by TimeServer.Start(0) becomes the port in the host:port setting that
        // ServerTimeChecker reads from the environment.
        Environment.SetEnvironmentVariable(ServerTimeChecker.Setting, "127.0.0.1:" + TimeServer.Start(0));
        try
        {
            DateTime got = default(DateTime);
            bool ok = false;
            // The callback receives the time and a success flag, and the test keeps both.
            new ServerTimeChecker().GetServerTime((t, s) => { got = t; ok = s; });
            Assert.True(ok);
            Assert.Equal(served, got);
            Assert.True(ProtectedTime.IsTimeValid());
            Assert.Equal(served.Date, ProtectedTime.GetUTCTime().Date);

            // Once the server is stopped, the check reports failure. After a fresh save, no
            // trusted time is held, so GetUTCTime falls back to a value within a minute of the
            // local clock.
            TimeServer.Stop();
            new ServerTimeChecker().GetServerTime((t, s) => ok = s);
            Assert.False(ok);
            TestHost.NewSave();
            Assert.False(ProtectedTime.IsTimeValid());
            Assert.True((ProtectedTime.GetUTCTime() - DateTime.UtcNow).Duration() < TimeSpan.FromMinutes(1));

            // Play time carries over to the next start (the three-minute time check saves it).
            Engine.RunFrames(5430);
            // Saved explicitly, because only saved values survive the restart below.
            SecurePlayerPrefs.Save();
            TestHost.Restart();
            Assert.InRange(ProtectedTime.GetPlayTime(), 180, 182);
        }
        finally
        {
            // Stopping the server, restoring the clock and clearing the setting keeps later tests
            // that use ProtectedTime from being pointed at this test's server.
            TimeServer.Stop();
            TimeServer.Clock = () => DateTime.UtcNow;
            Environment.SetEnvironmentVariable(ServerTimeChecker.Setting, null);
        }
    }

    [Fact]
    public void TapRunsOnClickOnlyWhileInteractable()
    {
        TestHost.NewSave();
        var button = TestHost.Add<UIButton>();
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        TestHost.Tap(button.gameObject);
        button.Interactable = false;
        TestHost.Tap(button.gameObject);
        // Only the first tap counts: once Interactable is false, the second tap does not invoke
        // onClick.
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void OpeningAMenuHidesTheParentAndClosingReturnsToIt()
    {
        TestHost.NewSave();
        var manager = new GameObject("Menus").AddComponent<MenuManager>();
        // Menus and StartupMenu are set before Engine.Step, which is when the manager opens "A".
        manager.Menus = new[] { Menu("A"), Menu("B") };
        manager.StartupMenu = "A";
        Engine.Step();
        Assert.Equal("A", manager.CurrentMenuName);

        // With both flags true, opening "B" deactivates the rect of "A". Closing "B" then
        // reactivates "A" and makes it current again.
        manager.OpenMenu("B", true, true);
        Assert.False(manager.Menus[0].MenuRect.gameObject.activeSelf);
        Assert.True(manager.Menus[1].MenuRect.gameObject.activeSelf);

        manager.CloseCurrentMenu(false);
        Assert.Equal("A", manager.CurrentMenuName);
        Assert.True(manager.Menus[0].MenuRect.gameObject.activeSelf);
        Assert.False(manager.Menus[1].MenuRect.gameObject.activeSelf);
    }

    [Fact]
    public void BackKeyRunsTheHighestRegisteredAction()
    {
        TestHost.NewSave();
        var ran = new List<string>();
        // Each Escape runs only the top action. Chapter outranks 8 and 5, so the first Escape logs
        // "chapter". Once Chapter is unregistered, 8 beats 5 and "dialog" runs. "level up" never
        // runs.
        Singleton<EscapeHandler>.Instance.Register(5, () => ran.Add("level up"));
        Singleton<EscapeHandler>.Instance.Register(EscapeHandler.Type.Chapter, () => ran.Add("chapter"));
        Singleton<EscapeHandler>.Instance.Register(8, () => ran.Add("dialog"));
        Assert.True(Singleton<EscapeHandler>.Instance.Escape());
        Singleton<EscapeHandler>.Instance.UnRegister(EscapeHandler.Type.Chapter);
        Singleton<EscapeHandler>.Instance.Escape();
        Assert.Equal(new[] { "chapter", "dialog" }, ran);
    }

    private static MenuInfo Menu(string id)
    {
        // Each menu gets its own object with a RectTransform, because the tests read the active
        // state of MenuRect.
        return new MenuInfo { Id = id, Name = id, MenuRect = (RectTransform)new GameObject(id, typeof(RectTransform)).transform };
    }
}
