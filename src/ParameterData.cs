/*
 * Holds gameplay, theming and monetization settings whose setters are private, so only this class
 * can change them. FillWithDefaults gives every property a baseline value. UpdateFrom then
 * overwrites only the properties whose string keys appear in the given map, and properties without
 * a key keep their earlier value. Callers should therefore run FillWithDefaults before UpdateFrom.
 * A fresh instance that skips the defaults holds zeros and false.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.RemoteConfig;
using System;
using Firebase.Analytics;

public class ParameterData {

    #region User Input
    /// <summary>
    /// Has no key in UpdateFrom, so only FillWithDefaults sets it.
    /// </summary>
    public float DoubleTouchTime { get; private set; }

    #endregion

    #region Computed
    public int BlockPartCountInFloor { get; private set; }
    public int MaxFloorCount { get; private set; }
    public int FloorToEndGame { get; private set; }

    public float RotationTimeScale { get; private set; }
    public float FastenTimeScale { get; private set; }
    public float GameFrameTime { get; private set; }
    public float GameFrameDestrcutionAnimationTime { get; private set; }
    /// <summary>
    /// Recomputed on every read. With the 0.15 default it returns about 6.67. Before
    /// FillWithDefaults the time is 0, and float division by zero gives positive infinity rather
    /// than an exception.
    /// </summary>
    public float GameFrameDestrcutionAnimationInverseTime { get { return 1.0f / GameFrameDestrcutionAnimationTime; } }
    public int FloorToShowIndicator { get; private set; }
    public int MaxProgressCount { get; private set; }
    public int DestoryFloorScore { get; private set; }
    public int DestoryFloorExtraScore { get; private set; }
    #endregion


    #region Theming
    public bool AllowBackgroundChangeOnSameTheme { get; private set; }
    public int LevelToChangeTheme { get; private set; }
    public int LevelToChangeThemeColor { get; private set; }

    public bool ThemeDesertEnabled { get; private set; }
    public bool ThemeStandardEnabled { get; private set; }
    public bool ThemeCityEnabled { get; private set; }
    public bool ThemeLegoEnabled { get; private set; }
    public bool ThemeIceEnabled { get; private set; }

    #endregion
    #region Monetization
    public int MaxRetryCount { get; private set; }
    public bool SettingsButtonAvailable { get; private set; }
    public int SuccessfulLevelAdShowCycle { get; private set; }
    public int InterstitialCooldownInSeconds { get; private set; }
    public int NormalBlockFirstEncounterLevel { get; private set; }
    public int BadBlockFirstEncounterLevel { get; private set; }

    #endregion




    /// <summary>
    /// Leaves every property at its type default (0 or false) until FillWithDefaults runs.
    /// </summary>
    public ParameterData()
    {
        
    }

    /// <summary>
    /// Assigns every settable property, including the ones UpdateFrom handles. Calling it after
    /// UpdateFrom discards the applied overrides.
    /// </summary>
    public void FillWithDefaults()
    {
        DoubleTouchTime = 0.75f;
        BlockPartCountInFloor = 8;
        MaxFloorCount = 16;
        FloorToEndGame = 10;
        FloorToShowIndicator = 7;
        RotationTimeScale = 1f;
        FastenTimeScale = 0.25f;
        GameFrameTime = 0.3f;
        GameFrameDestrcutionAnimationTime = 0.15f;
        MaxProgressCount = 300;
        DestoryFloorScore = 40;
        DestoryFloorExtraScore = 20;

        AllowBackgroundChangeOnSameTheme = false;
        LevelToChangeTheme = 1;
        LevelToChangeThemeColor = 1;

        ThemeDesertEnabled = true;
        ThemeStandardEnabled = true;
        ThemeCityEnabled = true;
        ThemeLegoEnabled = true;
        ThemeIceEnabled = true;

        MaxRetryCount = 3;
        SettingsButtonAvailable = true;
        SuccessfulLevelAdShowCycle = 3;
        InterstitialCooldownInSeconds = 30;

        NormalBlockFirstEncounterLevel = 5;
        BadBlockFirstEncounterLevel = 20;
    }


    /// <summary>
    /// Keys must match exactly and case-sensitively, and unrecognized keys are skipped. Boolean
    /// keys become true only for the exact lowercase string "true", so "True" or "1" gives false.
    /// Integer keys go through Convert.ToInt32, which throws on non-numeric or out-of-range text.
    /// The catch blocks turn that into a per-key fallback. A null string converts to 0 and then
    /// goes through the key's range check.
    /// </summary>
    public void UpdateFrom(Dictionary<string, string> parameters)
    {
        foreach (var pair in parameters)
        {
            string key = pair.Key;
            string value = pair.Value;

            if (key == "allow_background_change_on_same_theme")
            {
                AllowBackgroundChangeOnSameTheme = value == "true";
            }
            else if (key == "use_eight_instead_of_ten")
            {
                // Only "true" gives 8. Any other value gives 10, including "false", an empty
                // string or garbage, so the mere presence of this key can replace the default of
                // 8.
                if (value == "true")
                {
                    BlockPartCountInFloor = 8;
                }
                else
                {
                    BlockPartCountInFloor = 10;
                }
            }
            else if (key == "theme_desert_enabled")
            {
                ThemeDesertEnabled = value == "true";
            }
            else if (key == "theme_standard_enabled")
            {
                ThemeStandardEnabled = value == "true";
            }
            else if (key == "theme_city_enabled")
            {
                ThemeCityEnabled = value == "true";
            }
            else if (key == "theme_lego_enabled")
            {
                ThemeLegoEnabled = value == "true";
            }
            else if (key == "theme_ice_enabled")
            {
                ThemeIceEnabled = value == "true";
            }
            else if (key == "level_to_change_theme")
            {
                // Theme level is kept at 1 or above. For example, "4" gives 4, while "0", "-3" and
                // "abc" all give 1.
                int level = 1;
                try
                {
                    level = Convert.ToInt32(value);
                    if (level <= 0)
                    {
                        level = 1;
                    }
                }
                catch
                {
                    level = 1;
                }
                LevelToChangeTheme = level;
            }
            else if (key == "level_to_change_theme_color")
            {
                // Unlike the theme level, zero is allowed here. Negative or unparsable values give
                // 0, so "-2" gives 0 and "7" gives 7.
                int level = 0;
                try
                {
                    level = Convert.ToInt32(value);
                    if (level < 0)
                    {
                        level = 0;
                    }
                }
                catch
                {
                    level = 0;
                }
                LevelToChangeThemeColor = level;
            }
            else if (key == "max_retry_count")
            {
                // Negative values clamp to 0, but unparsable text falls back to 3. For example,
                // "-2" gives 0, while "x" gives 3.
                int retryCount = 3;
                try
                {
                    retryCount = Convert.ToInt32(value);
                    if (retryCount < 0)
                    {
                        retryCount = 0;
                    }
                }
                catch
                {
                    retryCount = 3;
                }
                MaxRetryCount = retryCount;
            }
            else if (key == "settings_button_available")
            {
                SettingsButtonAvailable = value == "true";
            }
            else if (key == "successful_level_ad_show_cycle")
            {
                // Negative values fall back to 3 rather than 0, and zero is kept as given. For
                // example, "-1" gives 3 and "0" gives 0.
                int successCycle = 3;
                try
                {
                    successCycle = Convert.ToInt32(value);
                    if (successCycle < 0)
                    {
                        successCycle = 3;
                    }
                }
                catch
                {
                    successCycle = 3;
                }
                SuccessfulLevelAdShowCycle = successCycle;
            }
            else if (key == "interstitial_cooldown_in_seconds")
            {
                // Follows the same rule as the ad cycle: negative or unparsable values become 30,
                // and "0" is kept as zero seconds.
                int interstitalCooldown = 30;
                try
                {
                    interstitalCooldown = Convert.ToInt32(value);
                    if (interstitalCooldown < 0)
                    {
                        interstitalCooldown = 30;
                    }
                }
                catch
                {
                    interstitalCooldown = 30;
                }
                InterstitialCooldownInSeconds = interstitalCooldown;
            }
            else if (key == "normal_block_first_encounter_level")
            {
                // Negative or unparsable values give 5, and zero is accepted. No check ties this
                // level to the bad-block level below.
                int level = 5;
                try
                {
                    level = Convert.ToInt32(value);
                    if (level < 0)
                    {
                        level = 5;
                    }
                }
                catch
                {
                    level = 5;
                }
                NormalBlockFirstEncounterLevel = level;
            }
            else if (key == "bad_block_first_encounter_level")
            {
                // Negative or unparsable values give 20. The value is not compared with
                // NormalBlockFirstEncounterLevel, so it may end up lower than that level.
                int level = 20;
                try
                {
                    level = Convert.ToInt32(value);
                    if (level < 0)
                    {
                        level = 20;
                    }
                }
                catch
                {
                    level = 20;
                }
                BadBlockFirstEncounterLevel = level;
            }
        }
    }
}
