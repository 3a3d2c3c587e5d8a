/*
 * Checks the game's rules directly on its own classes, without a play session. GameAreaTests
 * builds a GameArea and plants chosen blocks in its private _currentBlock field through
 * reflection. It calls DoNextStep until each one lands, while a Listener records game-over results
 * and score changes. BlockPrefabTests reads the private static quality table, ParameterDataTests
 * feeds key and value strings to ParameterData, and ThemeManagerTests walks levels through given
 * theme settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on, through src/'s own classes.</summary>
public class GameAreaTests
{
    /// <summary>
    /// Keeps only the pass flag of each game over and the change and importance of each score
    /// change; the other events are ignored.
    /// </summary>
    private sealed class Listener : IGameAreaListener
    {
        public readonly List<bool> GameOvers = new List<bool>();
        public readonly List<(int change, int importance)> Scores = new List<(int, int)>();

        public void OnBlockCreated(Block block) { }
        public void OnGameOver(LevelEndInfo levelEndInfo) { GameOvers.Add(levelEndInfo.Passed); }
        public void OnBlockDestroyed(Block block) { }
        public void OnFloorsDestroyed(FloorDestructionData floorDestructionData) { }
        public void OnScoreChanged(int totalScore, int change, int importanceLevel) { Scores.Add((change, importanceLevel)); }
    }

    private readonly Listener listener = new Listener();

    /// <summary>
    /// xUnit makes a new instance for every test, so this runs before each one, and a test that
    /// changes Parameters, as the no-landing test does, leaves the next one on the defaults again.
    /// </summary>
    public GameAreaTests()
    {
        TestSetup.DefaultParameters();
        // Blocks take their materials from the current theme.
        Engine.Reset();
        Scenes.Start("SampleScene");
    }

    private GameArea NewArea(int level)
    {
        var area = new GameArea(level, 0);
        area.AddListener(listener);
        return area;
    }

    // Hands the area a chosen block in place of a random one and steps until it lands.
    private static void Drop(GameArea area, int index, int width, int height)
    {
        // Reads and writes the private _currentBlock field; a null value is taken as the block
        // having landed.
        FieldInfo current = typeof(GameArea).GetField("_currentBlock", BindingFlags.Instance | BindingFlags.NonPublic);
        current.SetValue(area, new Block(index, width, height, 0));
        // Steps until the block is gone or the level ends; going past 100 steps fails the test
        // instead of looping forever.
        for (int step = 0; current.GetValue(area) != null && !area.IsOver; step++)
        {
            Assert.True(step < 100);
            area.DoNextStep();
        }
    }

    [Fact]
    public void BlockLandsOnTheHighestColumnUnderIt()
    {
        GameArea area = NewArea(10);
        Drop(area, 2, 1, 3);
        // Column 2 holds floors 0 to 2, so this two-wide block at index 1 covers indexes 1 and 2
        // and rests on floor 3, leaving index 1 empty beneath it.
        Drop(area, 1, 2, 1);

        Assert.False(area.IsEmpty(3, 1));
        Assert.False(area.IsEmpty(3, 2));
        Assert.True(area.IsEmpty(0, 1));
        // One point per part: 3 for the first block and 2 for the second.
        Assert.Equal(3 + 2, area.CurrentScore);
    }

    [Theory]
    [InlineData(1, 40)]
    [InlineData(2, 100)]
    [InlineData(3, 160)]
    public void FullFloorsClearScoreAndLetTheFloorsAboveDown(int floors, int clearScore)
    {
        GameArea area = NewArea(10);
        // Column 1 stands one floor higher than the floors that will clear.
        Drop(area, 1, 1, floors + 1);
        for (int index = 2; index < Parameters.BlockPartCountInFloor; index++)
            Drop(area, index, 1, floors);
        int before = area.CurrentScore;

        // Index 0 completes the bottom floors, adding one point per part plus the clear score. The
        // extra part of column 1 then falls to floor 0, while index 0 is left empty there.
        Drop(area, 0, 1, floors);

        Assert.Equal(floors + clearScore, area.CurrentScore - before);
        Assert.Equal(area.CurrentScore, area.CurrentProgress);
        // The last score event carries the clear score, with the number of cleared floors as its
        // importance.
        Assert.Equal((clearScore, floors), listener.Scores.Last());
        Assert.Equal(floors, area.DestructionCount);
        Assert.False(area.IsEmpty(0, 1));
        Assert.True(area.IsEmpty(0, 0));
        Assert.Equal(0, area.CurrentHighestFloor);
    }

    [Fact]
    public void LevelIsLostOnceTheStackPassesFloorToEndGame()
    {
        GameArea area = NewArea(10);
        // Eleven parts in column 0 fill floors 0 to 10, which the assert ties to FloorToEndGame;
        // one more part ends the level as lost.
        Drop(area, 0, 1, 3);
        Drop(area, 0, 1, 3);
        Drop(area, 0, 1, 3);
        Drop(area, 0, 1, 2);
        Assert.Equal(Parameters.FloorToEndGame, area.CurrentHighestFloor);
        Assert.False(area.IsOver);

        Drop(area, 0, 1, 1);

        Assert.True(area.IsOver);
        Assert.Equal(new[] { false }, listener.GameOvers);
    }

    [Fact]
    public void LevelIsLostWhenNoBlockCanLand()
    {
        var data = new ParameterData();
        data.FillWithDefaults();
        // Raising FloorToEndGame to 20 keeps the height rule out of the way, so only the top of
        // the board can end this game.
        typeof(ParameterData).GetProperty("FloorToEndGame").SetValue(data, 20);
        Parameters.Initialize(data);
        GameArea area = NewArea(10);
        for (int i = 0; i < 5; i++)
            Drop(area, 0, 1, 3);
        // Only the lower row finds a floor; the upper one hangs above the tower.
        Drop(area, 0, 1, 2);
        Assert.False(area.IsOver);
        // Fifteen parts fill floors 0 to 14 and the lower row takes floor 15, the top floor,
        // MaxFloorCount - 1.
        Assert.False(area.IsEmpty(Parameters.MaxFloorCount - 1, 0));

        // A block that finds no free floor ends the level as lost.
        Drop(area, 0, 1, 1);

        Assert.True(area.IsOver);
        Assert.Equal(new[] { false }, listener.GameOvers);
    }

    [Fact]
    public void LevelIsWonWhenProgressReachesTheGoal()
    {
        GameArea area = NewArea(1);
        // Thirteen three-part columns give 39 progress without filling any floor, since no floor
        // gets more than 7 parts; the next part reaches the goal of 40.
        Assert.Equal(40, area.MaxProgress);
        for (int index = 0; index < 7; index++)
            Drop(area, index, 1, 3);
        for (int index = 0; index < 6; index++)
            Drop(area, index, 1, 3);
        Assert.Equal(39, area.CurrentProgress);
        Assert.Empty(listener.GameOvers);

        Drop(area, 0, 1, 1);

        Assert.True(area.IsOver);
        Assert.Equal(new[] { true }, listener.GameOvers);

        // The lock that reaches the goal wins, though it raises the stack past FloorToEndGame.
        listener.GameOvers.Clear();
        area = NewArea(1);
        // Columns 0 to 2 take 11 parts each and column 3 takes 6, giving 33 + 6 = 39 with the top
        // at FloorToEndGame; the next part both reaches 40 and raises column 0 above that floor.
        for (int index = 0; index < 3; index++)
            foreach (int height in new[] { 3, 3, 3, 2 })
                Drop(area, index, 1, height);
        Drop(area, 3, 1, 3);
        Drop(area, 3, 1, 3);
        Assert.Equal((39, Parameters.FloorToEndGame), (area.CurrentProgress, area.CurrentHighestFloor));

        Drop(area, 0, 1, 1);

        Assert.Equal(new[] { true }, listener.GameOvers);
    }

    [Fact]
    public void ContinueCountsARetryAndClearsTheFiveBottomFloors()
    {
        GameArea area = NewArea(10);
        for (int i = 0; i < 4; i++)
            Drop(area, 0, 1, 3);
        Assert.True(area.IsOver);
        int score = area.CurrentScore;

        area.ContinueGame();

        Assert.False(area.IsOver);
        Assert.Equal(1, area.RetryCount);
        // Continue takes five floors off, so 11 - 5 = 6, and the score stays as it was.
        Assert.Equal(11 - 5, area.CurrentHighestFloor);
        Assert.Equal(score, area.CurrentScore);
        Assert.True(area.RetryAvailable);
        // ContinueGame counts a retry even while the area is not over, so three calls reach
        // MaxRetryCount.
        area.ContinueGame();
        area.ContinueGame();
        Assert.Equal(Parameters.MaxRetryCount, area.RetryCount);
        Assert.False(area.RetryAvailable);
    }
}

public class BlockPrefabTests
{
    [Fact]
    public void QualityTableHoldsGoodBlocksFirstAndBadOnesOnlyPastTheirLevel()
    {
        var table = (Dictionary<int, List<BlockQuality>>)typeof(BlockPrefab)
            .GetField("_qualityPerLevels", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        int normalFrom = Parameters.NormalBlockFirstEncounterLevel, badFrom = Parameters.BadBlockFirstEncounterLevel;

        Assert.Equal(Enumerable.Range(1, 1000), table.Keys.OrderBy(level => level));
        Assert.All(table.Values, slots => Assert.Equal(100, slots.Count));
        // Every level up to and including NormalBlockFirstEncounterLevel holds only good blocks;
        // normal blocks appear the level after, and bad blocks only after
        // BadBlockFirstEncounterLevel.
        Assert.All(Enumerable.Range(1, normalFrom), level => Assert.All(table[level], quality => Assert.Equal(BlockQuality.Good, quality)));
        Assert.Contains(BlockQuality.Normal, table[normalFrom + 1]);
        Assert.DoesNotContain(BlockQuality.Bad, table[badFrom]);
        Assert.Contains(BlockQuality.Bad, table[badFrom + 1]);
        // Level 100 weighs good 1, normal 4.75 and bad 4: 10, 48 and the 42 left over.
        Assert.Equal(new[] { 10, 48, 42 }, new[] { BlockQuality.Good, BlockQuality.Normal, BlockQuality.Bad }.Select(q => table[100].Count(s => s == q)));
    }
}

public class ParameterDataTests
{
    private static ParameterData From(params (string key, string value)[] values)
    {
        var data = new ParameterData();
        data.FillWithDefaults();
        // The given pairs are applied over the defaults, so any key not given keeps its default.
        data.UpdateFrom(values.ToDictionary(pair => pair.key, pair => pair.value));
        return data;
    }

    [Fact]
    public void EachKeySetsItsValue()
    {
        // unknown_key is accepted and ignored, and use_eight_instead_of_ten of false gives 10
        // parts per floor and 16 floors.
        ParameterData data = From(("allow_background_change_on_same_theme", "true"), ("use_eight_instead_of_ten", "false"),
            ("theme_desert_enabled", "false"), ("theme_standard_enabled", "false"), ("theme_city_enabled", "false"),
            ("theme_lego_enabled", "false"), ("theme_ice_enabled", "false"), ("level_to_change_theme", "4"),
            ("level_to_change_theme_color", "2"), ("max_retry_count", "1"), ("settings_button_available", "false"),
            ("successful_level_ad_show_cycle", "5"), ("interstitial_cooldown_in_seconds", "60"),
            ("normal_block_first_encounter_level", "7"), ("bad_block_first_encounter_level", "9"), ("unknown_key", "1"));

        Assert.True(data.AllowBackgroundChangeOnSameTheme);
        Assert.Equal(10, data.BlockPartCountInFloor);
        Assert.False(data.ThemeDesertEnabled || data.ThemeStandardEnabled || data.ThemeCityEnabled || data.ThemeLegoEnabled || data.ThemeIceEnabled);
        Assert.Equal((4, 2, 1), (data.LevelToChangeTheme, data.LevelToChangeThemeColor, data.MaxRetryCount));
        Assert.False(data.SettingsButtonAvailable);
        Assert.Equal((5, 60), (data.SuccessfulLevelAdShowCycle, data.InterstitialCooldownInSeconds));
        Assert.Equal((7, 9), (data.NormalBlockFirstEncounterLevel, data.BadBlockFirstEncounterLevel));
        Assert.Equal(16, data.MaxFloorCount);
    }

    [Fact]
    public void MalformedAndNegativeNumbersFallBack()
    {
        string[] keys = { "level_to_change_theme", "level_to_change_theme_color", "max_retry_count", "successful_level_ad_show_cycle",
                          "interstitial_cooldown_in_seconds", "normal_block_first_encounter_level", "bad_block_first_encounter_level" };
        // Text that is not a number and negative numbers fall back to the same values, except
        // max_retry_count, which a negative value sets to 0.
        ParameterData malformed = From(keys.Select(key => (key, "abc")).Append(("theme_ice_enabled", "True")).ToArray());
        ParameterData negative = From(keys.Select(key => (key, "-2")).Append(("use_eight_instead_of_ten", "1")).ToArray());

        int[] Values(ParameterData d) => new[] { d.LevelToChangeTheme, d.LevelToChangeThemeColor, d.MaxRetryCount, d.SuccessfulLevelAdShowCycle,
                                                 d.InterstitialCooldownInSeconds, d.NormalBlockFirstEncounterLevel, d.BadBlockFirstEncounterLevel };
        Assert.Equal(new[] { 1, 0, 3, 3, 30, 5, 20 }, Values(malformed));
        // A theme_ice_enabled of True, with a capital, leaves ThemeIceEnabled false.
        Assert.False(malformed.ThemeIceEnabled);
        Assert.Equal(new[] { 1, 0, 0, 3, 30, 5, 20 }, Values(negative));
        // A use_eight_instead_of_ten of 1 is not read as true: a floor keeps 10 parts.
        Assert.Equal(10, negative.BlockPartCountInFloor);
    }
}

public class ThemeManagerTests
{
    [Fact]
    public void ThemeAndBackgroundFollowTheLevelOverTheEnabledThemes()
    {
        TestSetup.DefaultParameters();
        Engine.Reset();
        Scenes.Start("SampleScene");
        ThemeManager themes = ThemeManager.Instance;
        // Ice and City are off; a new theme every level, a new background on each visit.
        themes.SetThemeSettings(true, true, 1, 1, true, false, true, false, true);

        var seen = new List<string>();
        foreach (int level in Enumerable.Range(1, 7))
        {
            themes.TryChangeTheme(level);
            // Finds the current background set by its position in the theme's BackgroundColors;
            // IndexOf gives -1 when the set is not there.
            int background = System.Array.IndexOf(themes.CurrentTheme.BackgroundColors, themes.GetBackgroundColorSet());
            seen.Add(themes.CurrentTheme.ID + background);
        }

        // Themes cycle Standard, Desert, Lego; each theme's background index moves on at every
        // return and is back at 0 on Standard's third visit.
        Assert.Equal(new[] { "Standard0", "Desert0", "Lego0", "Standard1", "Desert1", "Lego1", "Standard0" }, seen);

        themes.SetThemeSettings(true, false, 2, 1, true, true, true, true, true);
        // Under these other settings, level 4 lands on Ice with its first background set.
        themes.TryChangeTheme(4);
        Assert.Equal("Ice", themes.CurrentTheme.ID);
        Assert.Same(themes.CurrentTheme.BackgroundColors[0], themes.GetBackgroundColorSet());
    }
}
