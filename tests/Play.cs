using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The example's scene and command loop, with saved preferences of its own and what was printed.</summary>
public sealed class Play : IDisposable
{
    public readonly Scene scene;
    public readonly Shell shell;
    public readonly string dataPath;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Play(int seed = 1, string dataPath = null)
    {
        this.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = this.dataPath;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Console.SetOut(output);
        scene = Scene.Build(seed);
        shell = new Shell(scene);
    }

    public Play Do(params string[] commands)
    {
        foreach (var c in commands) shell.Execute(c);
        return this;
    }

    /// <summary>Logo, title, then the play button.</summary>
    public Play ToGame() { return Do("wait 3.1", "tap PlayGame"); }

    public string Output { get { return output.ToString(); } }
    public string State() { return shell.State(); }
    public GameState game { get { return scene.game; } }
    public RecordManager record { get { return RecordManager.instance; } }

    /// <summary>Game code threw nothing while the test ran.</summary>
    public void Dispose()
    {
        Console.SetOut(console);
        Assert.Empty(EngineHost.errors);
    }
}
