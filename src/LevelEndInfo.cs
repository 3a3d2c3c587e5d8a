/// <summary>
/// Carries whether a finished level was passed, for game-over listeners.
/// </summary>
public class LevelEndInfo
{
    public LevelEndInfo(bool passed)
    {
        Passed = passed;
    }

    public bool Passed { get; private set; }
}
