/*
 * Drives the settings menu, the reset popups and the inline Settings2 panel through Session
 * commands. It checks the screen text, GameSave.UserData and the text written to the config file.
 * Tests that depend on the config delete its file first and call NewProcessConfig, so they begin
 * from the defaults.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Settings, the reset of progress, and the inline settings panel.</summary>
public class SettingsTests
{
    // As at a new start of the game: the config is read from its file again on first use.
    private static void NewProcessConfig()
    {
        // The field is static, so SetValue takes null as its target.
        typeof(Config).GetField("IsInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
    }

    [Fact]
    public void SettingsPanelSavesTheTogglesOnClose()
    {
        File.Delete(TestSetup.ConfigPath);
        NewProcessConfig();
        // With no file, music and sound start on, and the first read writes the file.
        Assert.Equal((true, true), (Config.UserData.IsMusicOn, Config.UserData.IsSoundOn));
        Assert.Contains("IsMusicOn = True", File.ReadAllText(TestSetup.ConfigPath));
        Session session = Session.Start();

        string panel = session.Type("click SettingsButton", "show");
        Assert.Contains("[CloseButton]", panel);
        Assert.Contains("[ResetGameButton]", panel);
        // A toggle changes the screen at once but reaches the file only when CloseButton closes
        // the panel.
        Assert.Contains("MusicToggle off", session.Type("toggle MusicToggle"));
        Assert.Contains("IsMusicOn = True", File.ReadAllText(TestSetup.ConfigPath));
        session.Type("click CloseButton");

        Assert.Contains("IsMusicOn = False", File.ReadAllText(TestSetup.ConfigPath));
        Assert.DoesNotContain("[CloseButton]", session.Type("show"));
        // The next start reads it back, and the panel shows it.
        NewProcessConfig();
        session = Session.Start();
        Assert.Equal((false, true), (Config.UserData.IsMusicOn, Config.UserData.IsSoundOn));
        // The back key on the main menu leaves the hidden panel's toggles unsaved.
        session.Type("key Escape");
        Assert.Contains("IsMusicOn = False", File.ReadAllText(TestSetup.ConfigPath));

        // With the panel open, Escape closes it and saves its toggles.
        session.Type("click SettingsButton", "toggle SoundToggle", "key Escape");
        Assert.Contains("IsSoundOn = False", File.ReadAllText(TestSetup.ConfigPath));
        Assert.Contains("IsMusicOn = False", File.ReadAllText(TestSetup.ConfigPath));
        Assert.DoesNotContain("[CloseButton]", session.Type("show"));
    }

    [Fact]
    public void ResetAsksFirstAndOkResetsLevelAndBest()
    {
        Session session = Session.Start(5);
        // The save is set in memory so that the reset has values to clear.
        GameSave.UserData = new UserGameSave { CurrentLevel = 5, BestScore = 120 };

        string popup = session.Type("click SettingsButton", "click ResetGameButton", "show");
        Assert.Contains("titleText: Reset Game Progress", popup);
        Assert.Contains("button0Text: OK", popup);
        Assert.Contains("button1Text: Cancel", popup);
        // button1 is Cancel: the level stays at 5 and the popup closes.
        session.Type("click button1");
        Assert.Equal(5, GameSave.UserData.CurrentLevel);
        Assert.DoesNotContain("titleText", session.Type("show"));

        // button0 is OK: level and best go back to 1 and 0, and the menu shows them once the panel
        // closes.
        string menu = session.Type("click ResetGameButton", "click button0", "click CloseButton", "show");
        Assert.Equal((1, 0u), (GameSave.UserData.CurrentLevel, GameSave.UserData.BestScore));
        Assert.Contains("LevelText: Level 1", menu);
        Assert.Contains("HighscoreText: Best : 0", menu);

        // A result callback may open the next popup.
        PopupPanel.Show("First", "", PopupPanel.PopupMode.Ok, result => PopupPanel.Show("Second", "", PopupPanel.PopupMode.Ok, null));
        Assert.Contains("titleText: Second", session.Type("click button0", "show"));

        // A save of another version keeps the defaults, and so does what a cut-short save lacks.
        GameSave.DeleteGameSave();
        File.WriteAllBytes(TestSetup.SavePath, new byte[] { 99, 0, 7, 0, 200, 0, 0, 0 });
        Assert.Equal((99, 1, 0u), (GameSave.UserData.Version, GameSave.UserData.CurrentLevel, GameSave.UserData.BestScore));
        GameSave.DeleteGameSave();
        File.WriteAllBytes(TestSetup.SavePath, new byte[] { 100, 0, 7, 0, 200 });
        Assert.Equal((100, 7, 0u), (GameSave.UserData.Version, GameSave.UserData.CurrentLevel, GameSave.UserData.BestScore));
    }

    [Fact]
    public void InlineSettingsOpenSaveAtOnceConfirmResetAndBackOut()
    {
        File.Delete(TestSetup.ConfigPath);
        NewProcessConfig();
        Session session = Session.Start(3);
        Transform icon = session.Find<Transform>("SettingsIcon");
        // The icon is mirrored, with an x scale of -1, while the inline panel is shut and 1 while
        // it is open.
        Assert.Equal(-1f, icon.localScale.x);

        string open = session.Type("click Settings2SettingsButton", "show");
        Assert.Contains("[Settings2ResetGameButton]", open);
        Assert.Equal(1f, icon.localScale.x);
        session.Type("toggle Settings2MusicToggle");
        // Inline toggles are written to the file at once, unlike the menu panel's.
        Assert.Contains("IsMusicOn = False", File.ReadAllText(TestSetup.ConfigPath));

        // Reset replaces the settings list with a confirmation page, and clicking the settings
        // button then leaves that page up.
        string page = session.Type("click Settings2ResetGameButton", "click Settings2SettingsButton", "show");
        Assert.Contains("[PopupYesButton]", page);
        Assert.DoesNotContain("[Settings2ResetGameButton]", page);
        // Escape steps back from the confirmation page to the settings, and a second Escape closes
        // the panel.
        string back = session.Type("key Escape", "show");
        Assert.Contains("[Settings2ResetGameButton]", back);
        Assert.DoesNotContain("[PopupYesButton]", back);
        session.Type("key Escape");
        Assert.DoesNotContain("[Settings2ResetGameButton]", session.Type("show"));
        Assert.Equal(-1f, icon.localScale.x);
        Assert.Contains("IsMusicOn = False", File.ReadAllText(TestSetup.ConfigPath));

        // A new start's panel shows the saved toggles.
        NewProcessConfig();
        session = Session.Start(3);
        Assert.Contains("Settings2MusicToggle: off", session.Type("click Settings2SettingsButton", "show"));
        // No keeps level 3; Yes resets to level 1 and keeps the panel open, with the menu showing
        // Level 1.
        session.Type("click Settings2ResetGameButton", "click PopupNoButton");
        Assert.Equal(3, GameSave.UserData.CurrentLevel);
        string reset = session.Type("click Settings2ResetGameButton", "click PopupYesButton", "show");
        Assert.Equal(1, GameSave.UserData.CurrentLevel);
        Assert.Contains("[Settings2ResetGameButton]", reset);
        Assert.Contains("LevelText: Level 1", reset);
    }
}
