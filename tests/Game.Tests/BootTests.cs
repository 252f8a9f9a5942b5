/*
 * Runs the full Play.Boot three times on one save folder. A boot from an empty save must reach the
 * first story battle and write the save flag and starting ship id. A second boot counts a second
 * startup. After the story quest index is set to 1 and saved, a third boot opens only the map.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The boot as Play runs it, on a fresh save folder, then again on the same folder.
public class BootTests
{
    [Fact]
    public void NewPlayerBootsIntoFirstStoryBattleAndASecondBootContinues()
    {
        TestHost.NewSave();
        // A new GUID folder under the temp path means the first run finds no earlier save.
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        Play.BootResult first = Play.Boot.Run(dir, Play.Boot.DefaultMaxFrames);
        Assert.True(first.Reached, first.ToString());
        Assert.Equal(0, first.Exceptions);
        Assert.Contains("Initialization", first.ScenesLoaded);
        Assert.Contains("MissionStory1", first.OpenScenes);
        Assert.Equal(1, SecurePlayerPrefs.GetInt("SaveGameExists", 0));
        Assert.Equal("El_Gigante", SecurePlayerPrefs.GetString("CurrentShipId", ""));

        Play.BootResult second = Play.Boot.Run(dir, Play.Boot.DefaultMaxFrames);
        Assert.True(second.Reached, second.ToString());
        Assert.Equal(2, PlayerPrefs.GetInt("StartUpCounter", 0));

        Account.Instance.CurrentStoryQuestIndex = 1;
        Account.Instance.Save();
        Play.BootResult third = Play.Boot.Run(dir, Play.Boot.DefaultMaxFrames);
        Assert.True(third.Reached, third.ToString());
        Assert.Equal(new[] { "MissionMap" }, third.OpenScenes);
    }
}
