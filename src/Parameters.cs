/*
 * Exposes the game's tuning values as static read-only properties, all read from one ParameterData
 * object stored by Initialize. Every getter reads that object, so Initialize must run before any
 * property or GetLevelMaxProgress is used; Initialized lets callers check this. Besides the
 * pass-through values, it maps floors to heights and works out each level's progress goal.
 */
using UnityEngine;

public static class Parameters
{
    /// <summary>
    /// Becomes true once Initialize stores data; nothing here sets it back to false.
    /// </summary>
    public static bool Initialized { get; private set; }

    /// <summary>
    /// Null until Initialize runs; a later Initialize call replaces it.
    /// </summary>
    private static ParameterData _parameterData;

    public static float DoubleTouchTime
    {
        get { return _parameterData.DoubleTouchTime; }
    }

    /// <summary>
    /// Ring size of each floor; GameArea wraps indexes by it, and PrefabManager uses it to pick a
    /// projection prefab.
    /// </summary>
    public static int BlockPartCountInFloor
    {
        get { return _parameterData.BlockPartCountInFloor; }
    }

    /// <summary>
    /// Number of floors in the stack; block rows above the top floor are not stored.
    /// </summary>
    public static int MaxFloorCount
    {
        get { return _parameterData.MaxFloorCount; }
    }

    /// <summary>
    /// A stack whose highest filled floor exceeds this after a lock loses, unless the progress goal
    /// is met.
    /// </summary>
    public static int FloorToEndGame
    {
        get { return _parameterData.FloorToEndGame; }
    }

    public static float RotationTimeScale
    {
        get { return _parameterData.RotationTimeScale; }
    }

    public static float FastenTimeScale
    {
        get { return _parameterData.FastenTimeScale; }
    }

    public static float GameFrameTime
    {
        get { return _parameterData.GameFrameTime; }
    }

    public static float GameFrameDestrcutionAnimationTime
    {
        get { return _parameterData.GameFrameDestrcutionAnimationTime; }
    }

    public static float GameFrameDestrcutionAnimationInverseTime
    {
        get { return _parameterData.GameFrameDestrcutionAnimationInverseTime; }
    }   

    public static int FloorToShowIndicator
    {
        get { return _parameterData.FloorToShowIndicator; }
    }

    /// <summary>
    /// Upper limit of any level's progress goal.
    /// </summary>
    public static int MaxProgressCount
    {
        get { return _parameterData.MaxProgressCount; }
    }

    /// <summary>
    /// Points for each destroyed floor; DestoryFloorExtraScore is added once for each floor beyond
    /// the first in one pass.
    /// </summary>
    public static int DestoryFloorScore
    {
        get { return _parameterData.DestoryFloorScore; }
    }

    public static int DestoryFloorExtraScore
    {
        get { return _parameterData.DestoryFloorExtraScore; }
    }

    public static bool AllowBackgroundChangeOnSameTheme
    {
        get { return _parameterData.AllowBackgroundChangeOnSameTheme; }
    }

    public static int LevelToChangeTheme
    {
        get { return _parameterData.LevelToChangeTheme; }
    }

    public static int LevelToChangeThemeColor
    {
        get { return _parameterData.LevelToChangeThemeColor; }
    }

    public static bool ThemeDesertEnabled
    {
        get { return _parameterData.ThemeDesertEnabled; }
    }

    public static bool ThemeStandardEnabled
    {
        get { return _parameterData.ThemeStandardEnabled; }
    }

    public static bool ThemeCityEnabled
    {
        get { return _parameterData.ThemeCityEnabled; }
    }

    public static bool ThemeLegoEnabled
    {
        get { return _parameterData.ThemeLegoEnabled; }
    }

    public static bool ThemeIceEnabled
    {
        get { return _parameterData.ThemeIceEnabled; }
    }

    /// <summary>
    /// RetryAvailable is true while RetryCount is below this.
    /// </summary>
    public static int MaxRetryCount
    {
        get { return _parameterData.MaxRetryCount; }
    }

    public static bool SettingsButtonAvailable
    {
        get { return _parameterData.SettingsButtonAvailable; }
    }

    public static int SuccessfulLevelAdShowCycle
    {
        get { return _parameterData.SuccessfulLevelAdShowCycle; }
    }

    public static int InterstitialCooldownInSeconds
    {
        get { return _parameterData.InterstitialCooldownInSeconds; }
    }

    public static int NormalBlockFirstEncounterLevel
    {
        get { return _parameterData.NormalBlockFirstEncounterLevel; }
    }

    public static int BadBlockFirstEncounterLevel
    {
        get { return _parameterData.BadBlockFirstEncounterLevel; }
    }

    /// <summary>
    /// Each floor is one world unit high: floor 3 sits at height 3.
    /// </summary>
    public static float FloorToPosition(int floor)
    {
        return floor;
    }

    public static void Initialize(ParameterData parameterData)
    {
        _parameterData = parameterData;
        Initialized = true;
    }

    /// <summary>
    /// The goal grows by 40 per level up to MaxProgressCount. Example with a cap of 200: level 3
    /// gives 120, and level 6 gives 200. Level 0 gives 0, which DoNextStep counts as a win on its
    /// first step.
    /// </summary>
    public static int GetLevelMaxProgress(int levelNo)
    {
        return levelNo * 40 < MaxProgressCount ? levelNo * 40 : MaxProgressCount;
    }
}
