/*
 * Declares shared enums for block quality and game state, along with the interfaces through which
 * game-area events, state controller activation and theme changes are delivered.
 */
using UnityEngine;

public enum BlockQuality
{
    Good,
    Normal,
    Bad
}

public enum GameState
{
    MainMenu,
    InGame,
    LevelEnd
}

public interface IGameAreaListener
{
    void OnBlockCreated(Block block);
    void OnGameOver(LevelEndInfo levelEndInfo);
    void OnBlockDestroyed(Block block);
    void OnFloorsDestroyed(FloorDestructionData floorDestructionData);
    void OnScoreChanged(int totalScore, int change, int importanceLevel);
}

public interface IStateController
{
    void Init(UIManager uiManager, bool startActive);
    void OnActivate();
    void OnDeactivate();
}

public interface IThemeListener
{
    void ApplyThemeChange(ThemeSet themeSet, bool onlyBackground);
    bool IsThemeChangeActive();
}
