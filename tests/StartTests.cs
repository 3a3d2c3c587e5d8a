/*
 * Checks the main menu, the level start and the level pass by typing Session commands, then
 * reading the screen text from "show" and the grid from Session.Tower. Each test begins with
 * Session.Start, which deletes the save, so level 1, best 0 and an empty tower are its starting
 * point. The pass test also reads the binary save file directly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start: main menu, start a level, pass a level.</summary>
public class StartTests
{
    [Fact]
    public void MainMenuShowsLevelBestAndButtonsOverAnEmptyTower()
    {
        Session session = Session.Start();

        string screen = session.Type("show");

        Assert.Contains("Theme: Standard", screen);
        Assert.Contains("LevelText: Level 1", screen);
        Assert.Contains("HighscoreText: Best : 0", screen);
        Assert.Contains("[StartGameButton]", screen);
        Assert.Contains("[SettingsButton]", screen);
        // Tower keeps only lines as wide as a floor (eight parts) made of '#', '@' or '.'; sixteen
        // all-dot rows mean nothing is placed yet.
        Assert.All(session.Tower(), floor => Assert.Equal("........", floor));
        Assert.Equal(16, session.Tower().Length);
    }

    [Fact]
    public void StartingALevelShowsTheHudAndDropsBlocks()
    {
        Session session = Session.Start();

        string screen = session.Type("click StartGameButton", "wait 3", "show");
        string[] tower = session.Tower();
        session.Type("wait 0.7");
        string[] later = session.Tower();

        Assert.DoesNotContain("[StartGameButton]", screen);
        Assert.DoesNotContain("LevelText", screen);
        Assert.Contains("ProgressText: 0/40", screen);
        Assert.Contains("ScoreText: 0", screen);
        // Gives the first row holding the moving block's '@'. Rows run top floor first, so a
        // larger index means lower down.
        int Top(string[] floors) => System.Array.FindIndex(floors, floor => floor.Contains('@'));
        Assert.True(Top(tower) >= 0);
        // After 0.7 s the falling block has moved down.
        Assert.True(Top(later) > Top(tower));
    }

    [Fact]
    public void PassingALevelSavesTheNextOneAndTheNextStartsInTheNextTheme()
    {
        Session session = Session.Start();
        session.StartLevel();

        session.Play(() => session.Game.GameArea.IsOver);
        string screen = session.Type("wait 1", "show");

        int score = session.Game.CurrentScore;
        Assert.True(session.Game.GameArea.CurrentProgress >= 40);
        Assert.Contains("InfoText: LEVEL PASSED", screen);
        Assert.Contains("[StartGameButton]", screen);
        Assert.True(session.Game.LevelEndParticle.isPlaying);
        // The save is read field by field: a ushort expected to be 100, then the next level (2),
        // then the score as a uint.
        using (var reader = new BinaryReader(File.OpenRead(TestSetup.SavePath)))
            Assert.Equal((100, 2, (uint)score), (reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt32()));
        Assert.Equal("Level 2", session.Find<Text>("LevelText").text);
        Assert.Equal("Best : " + score, session.Find<Text>("HighscoreText").text);

        // One second after the click the theme is already Ice, but the state stays LevelEnd during
        // the two-second swap.
        session.Type("click StartGameButton", "wait 1");
        // The tower swap and the background fade take two seconds before level 2 begins.
        Assert.Equal("Ice", ThemeManager.Instance.CurrentTheme.ID);
        Assert.Equal(GameState.LevelEnd, session.Game.CurrentGameState);
        Assert.True(session.Find<Tower>("Tower").IsThemeChangeActive());
        // With 1 + 1.2 = 2.2 s gone, the swap is over and level 2 is being played.
        session.Type("wait 1.2");
        Assert.Equal(GameState.InGame, session.Game.CurrentGameState);
        Assert.Equal(2, session.Game.GameArea.LevelNo);
        // After the fade, the camera shows the new theme's top background colour.
        Assert.Equal(ThemeManager.Instance.GetBackgroundColorSet().TopColor, session.Find<Camera>("GameCamera").backgroundColor);
    }
}
