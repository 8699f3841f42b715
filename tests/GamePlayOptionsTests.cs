/*
 * Tests of the gameplay options screen. Each test seeds PlayerPrefs, builds the scene, which opens
 * the screen from those prefs, then drives the controls through Run and reads them with Get. The
 * last test starts the separate Example program twice as child processes that share one
 * PlayerPrefs file, to check a bot skill survives a restart.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class GamePlayOptionsTests : SceneTest
{
    [Fact]
    public void OpeningShowsTheSavedSettingsAndSavesNothing()
    {
        PlayerPrefs.SetString("GameLanguage", "German");
        PlayerPrefs.SetInt("Bot2Skill", 2);
        PlayerPrefs.SetInt("EnableChallengeNotifications", 1);
        PlayerPrefs.SetInt("EnableChallengeNotificationsInGame", 0);
        Scene.Build();

        // Bot2 shows its saved skill 2, while Bot3, which has no saved key, shows
        // GameSetupScript.DefaultBotSkill. The fun names keep their defaults, with "Player" at
        // index 0 and the bots at 1 to 7.
        Assert.Equal("German", Get("Language.GetCurrentValueText"));
        Assert.Equal("Bot 2", Get("Bot2.GetText"));
        Assert.Equal(2, Get("Bot2.GetCurrentValue"));
        Assert.Equal(GameSetupScript.DefaultBotSkill, Get("Bot3.GetCurrentValue"));
        Assert.Equal(true, Get("Notifications.isOn"));
        Assert.Equal(false, Get("NotificationsInGame.isOn"));
        Assert.Equal(new[] { "Player", "Bot 1", "Bot 2", "Bot 3", "Bot 4", "Bot 5", "Bot 6", "Bot 7" }, GameSetupScript.Instance.FunNamesList);
        // Opening writes nothing back: no skill key appears for Bot1, and the in-game setting
        // keeps its saved 0.
        Assert.False(PlayerPrefs.HasKey("Bot1Skill"));
        Assert.Equal(0, PlayerPrefs.GetInt("EnableChallengeNotificationsInGame"));
    }

    [Fact]
    public void ASavedLanguageThatNoOptionHasShowsTheFirstAndStaysSaved()
    {
        // An unknown saved language shows the first option, "English", but the saved "Klingon" is
        // not overwritten.
        PlayerPrefs.SetString("GameLanguage", "Klingon");
        Scene.Build();

        Assert.Equal("English", Get("Language.GetCurrentValueText"));
        Assert.Equal("Klingon", PlayerPrefs.GetString("GameLanguage"));
    }

    [Fact]
    public void ChangingASettingSavesIt()
    {
        Scene.Build();
        // Option index 3 of the language list is "Spanish". Bot4's new name replaces index 4 of
        // FunNamesList, which was "Bot 4" because index 0 is "Player". Turning only the in-game
        // toggle off saves 0 for it and keeps 1 for the main setting.
        Run("Language.value 3", "Bot4.Settext Zorg", "NotificationsInGame.isOn false");

        Assert.Equal("Spanish", PlayerPrefs.GetString("GameLanguage"));
        Assert.Equal("Zorg", GameSetupScript.Instance.FunNamesList[4]);
        Assert.Equal(1, PlayerPrefs.GetInt("EnableChallengeNotifications"));
        Assert.Equal(0, PlayerPrefs.GetInt("EnableChallengeNotificationsInGame"));
        Assert.False(GameSetupScript.Instance.EnableChallengeNotificationsInGame);
    }

    [Fact]
    public void NotificationsOffForceTheInGameToggleOffAndRerouteNavigationOnce()
    {
        Scene.Build();
        // Turning notifications off forces the in-game toggle off and makes it non-interactable.
        // Navigation then skips it, so Notifications and BackButton point straight at each other;
        // turning notifications back on restores both links through NotificationsInGame.
        Run("Notifications.isOn false", "GamePlayOptions.ChangeValue");

        Assert.Equal(false, Get("NotificationsInGame.isOn"));
        Assert.Equal(false, Get("NotificationsInGame.interactable"));
        Assert.Equal(0, PlayerPrefs.GetInt("EnableChallengeNotificationsInGame"));
        Assert.False(GameSetupScript.Instance.EnableChallengeNotifications);
        Assert.Same(Get("BackButton"), Get("Notifications.navigation.selectOnDown.gameObject"));
        Assert.Same(Get("Notifications"), Get("BackButton.navigation.selectOnUp.gameObject"));

        Run("Notifications.isOn true", "GamePlayOptions.ChangeValue");

        Assert.Equal(true, Get("NotificationsInGame.isOn"));
        Assert.Equal(true, Get("NotificationsInGame.interactable"));
        Assert.True(GameSetupScript.Instance.EnableChallengeNotificationsInGame);
        Assert.Same(Get("NotificationsInGame"), Get("Notifications.navigation.selectOnDown.gameObject"));
        Assert.Same(Get("NotificationsInGame"), Get("BackButton.navigation.selectOnUp.gameObject"));
    }

    [Fact]
    public void NotificationsSavedOffReopenWithTheInGameToggleForcedOffUntilTurnedOn()
    {
        // The off state is saved, and the scene is built again to check the screen reopens with
        // the in-game toggle forced off.
        Scene.Build();
        Run("Notifications.isOn false");
        Scene.Build();

        Assert.Equal(false, Get("NotificationsInGame.isOn"));
        Assert.Equal(false, Get("NotificationsInGame.interactable"));
        Assert.Same(Get("BackButton"), Get("Notifications.navigation.selectOnDown.gameObject"));

        // Unlike the test above, no GamePlayOptions.ChangeValue call follows. Setting isOn alone
        // must restore the in-game toggle and its navigation.
        Run("Notifications.isOn true");

        Assert.Equal(true, Get("NotificationsInGame.isOn"));
        Assert.Same(Get("NotificationsInGame"), Get("Notifications.navigation.selectOnDown.gameObject"));
    }

    [Fact]
    public void ABotSkillIsSavedAndShownAtTheNextStart()
    {
        // The prefs file is deleted so the first process starts with no saved skill. Bot6 is
        // BotsStats[5], and the output lines read as "expression = value".
        File.Delete(PrefsPath);
        Assert.Contains("PrefsValue = 2", RunExample("Bot6.SetDefaultOption 2", "GameSetupScript.BotsStats[5].PrefsValue"));
        Assert.Contains("Bot6.GetCurrentValue = 2", RunExample("Bot6.GetCurrentValue"));
    }

    /// <summary>
    /// Starts Example.dll under dotnet, with UNITY_PLAYERPREFS pointing at PrefsPath so every run
    /// uses the same prefs file. The lines are written to standard input, one per line.
    /// </summary>
    private static string RunExample(params string[] lines)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["UNITY_PLAYERPREFS"] = PrefsPath },
        };
        using var process = Process.Start(start);
        process.StandardInput.Write(string.Join("\n", lines));
        // Closing standard input ends the input the program reads.
        process.StandardInput.Close();
        // Standard output is read to its end before WaitForExit, so a full output pipe cannot
        // block the child while the test waits.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }
}
