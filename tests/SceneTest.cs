using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the program afresh in its own save folder: the game's static state as a new process has it,
// the example's scene built, and its first frames run.
public abstract class SceneTest : IDisposable
{
    protected readonly string dataPath;

    protected SceneTest()
    {
        dataPath = Directory.CreateTempSubdirectory("game-test-").FullName;
        Environment.SetEnvironmentVariable("GAME_DATA", dataPath);
        // As the start does: the game's web server stand-in on loopback, GAME_SERVER pointing at it.
        GameServer.Start();
        Launch();
    }

    // The game's static state as a new process has it, taken before any test runs.
    static readonly Type[] staticHolders = { typeof(GameController), typeof(NetworkManager), typeof(ServerCheck), typeof(PPPP), typeof(MyAnalytics), typeof(ValController), typeof(AdManager), typeof(DropManager) };
    static readonly Dictionary<FieldInfo, object> freshStatics = staticHolders
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .ToDictionary(f => f, f => f.GetValue(null));

    // A new launch on the same saves: the scene torn down, the game's statics fresh, the scene built again.
    protected void Launch()
    {
        Host.Clear();
        foreach (KeyValuePair<FieldInfo, object> field in freshStatics)
        {
            field.Key.SetValue(null, field.Value);
        }
        Host.SceneLoader = index => Scene.Build();
        Scene.Build();
        Host.Run(1f);
    }

    protected static GameController Game
    {
        get { return GameController.instance; }
    }

    // Delivers an input line as the start does; fails the test when it cannot be delivered.
    protected static void Input(string line)
    {
        Assert.Null(Program.Execute(line));
        Host.Run(0.1f);
    }

    // Creates a hero in the slot through the menu (race 0 is the first, free one).
    protected static void CreateCharacter(int slot, string nickname)
    {
        Input("HUD/Menu/Main/Slot" + slot + " Click");
        Input("type HUD/CharacterCreate/Nickname " + nickname);
        Input("HUD/CharacterCreate/Create Click");
    }

    // A new hero in slot 0, playing alone in town.
    protected static void StartSinglePlayer()
    {
        CreateCharacter(0, "Alice");
        Input("HUD/Menu/Ready/Singleplayer Click");
        Host.Run(1f);
    }

    public void Dispose()
    {
        Host.Clear();
        Environment.SetEnvironmentVariable("GAME_DATA", null);
        try
        {
            Directory.Delete(dataPath, true);
        }
        catch (IOException)
        {
        }
    }
}
