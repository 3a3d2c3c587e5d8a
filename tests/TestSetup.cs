using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The game's statics (Parameters, GameSave, Config, the singletons) are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup
{
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    // The save and config files, inside the data folder.
    public static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "UserSaves", "UserGameSave.dat"); }
    }

    public static string ConfigPath
    {
        get { return Path.Combine(Application.persistentDataPath, "UserConfig.ini"); }
    }

    [ModuleInitializer]
    internal static void Initialize()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Folder, "data"));
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
        Environment.SetEnvironmentVariable("FACEBOOK_DEEP_LINK", null);
        // GameSave.DeleteGameSave needs the save folder to be there.
        Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
        DefaultParameters();
        // BlockPrefab builds its quality table once, from the parameters of its first use.
        RuntimeHelpers.RunClassConstructor(typeof(BlockPrefab).TypeHandle);
    }

    public static void DefaultParameters()
    {
        var defaults = new ParameterData();
        defaults.FillWithDefaults();
        Parameters.Initialize(defaults);
    }
}

/// <summary>
/// A run of the game from example/'s scenes, as the start command makes it, with commands typed
/// into it.
/// </summary>
internal sealed class Session
{
    private Session()
    {
    }

    /// <summary>A fresh run whose save holds the level given, waiting on the main menu.</summary>
    public static Session Start(int level = 1)
    {
        Engine.Reset();
        GameSave.DeleteGameSave();
        if (level > 1)
            GameSave.UserData = new UserGameSave { Version = UserGameSave.CurrentVersion, CurrentLevel = (ushort)level };
        Scenes.Start();
        return new Session();
    }

    public Game Game
    {
        get { return Game.Instance; }
    }

    public string Type(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands)
            Commands.Execute(command, output);
        return output.ToString();
    }

    public T Find<T>(string name)
    {
        return Engine.Live.First(go => go.name == name).GetComponent<T>();
    }

    /// <summary>The tower part of show: one line a floor, top floor first.</summary>
    public string[] Tower()
    {
        return Type("show").Split('\n').Select(line => line.TrimEnd('\r')).Where(line => line.Length == Parameters.BlockPartCountInFloor && line.All(c => "#@.".Contains(c))).ToArray();
    }

    /// <summary>Every fixed part that show prints stands where the board holds a part, and only there.</summary>
    public void AssertTowerMatchesBoard()
    {
        string[] tower = Tower();
        for (int floor = 0; floor < tower.Length; floor++)
        {
            string row = tower[tower.Length - 1 - floor];
            for (int index = 0; index < row.Length; index++)
            {
                if (row[index] != '@')
                    Assert.Equal(!Game.GameArea.IsEmpty(floor, index), row[index] == '#');
            }
        }
    }

    public void StartLevel()
    {
        Type("click StartGameButton");
        WaitUntil(() => Game.GameArea != null && Game.CurrentGameState == GameState.InGame);
    }

    public void WaitUntil(Func<bool> done, float seconds = 120f)
    {
        for (float waited = 0f; !done(); waited += 0.1f)
        {
            Assert.True(waited < seconds, "timed out");
            Type("wait 0.1");
        }
    }

    /// <summary>Drops each new block fast where it spawns, so the stack grows, until done.</summary>
    public void Stack(Func<bool> done)
    {
        WaitUntil(() =>
        {
            if (Game.CurrentBlock != null)
                Type("key Space");
            return done();
        });
    }

    /// <summary>Plays as a careful player: turns each block over the lowest columns and drops it, fast unless told.</summary>
    public void Play(Func<bool> done, bool fast = true)
    {
        WaitUntil(() =>
        {
            BlockObject current = Game.CurrentBlock;
            if (current != null)
            {
                Block block = current.Block;
                int slots = Parameters.BlockPartCountInFloor;
                int target = Enumerable.Range(0, slots).OrderBy(i => Game.GameArea.GetAvailableFloorNo(i, block.Width)).First();
                int right = (target - block.Index + slots) % slots;
                for (int i = 0; i < (right <= slots / 2 ? right : slots - right); i++)
                    Type(right <= slots / 2 ? "key RightArrow" : "key LeftArrow");
                if (fast)
                    Type("key Space");
                WaitUntil(() => Game.CurrentBlock != current || Game.GameArea.IsOver || done());
            }
            return done();
        });
    }
}
