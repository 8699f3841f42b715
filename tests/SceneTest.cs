using System;
using System.IO;
using GameSparks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from empty PlayerPrefs of its own, a reset server stand-in and, once built,
/// the example's scene.
/// </summary>
public abstract class SceneTest : IDisposable
{
    public static readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.json");

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PrefsPath);
        PlayerPrefs.DeleteAll();
        GameSparksServer.Reset();
    }

    protected static GamesparksManager Manager => GamesparksManager.Instance;

    protected static void Run(params string[] lines) => Array.ForEach(lines, Scene.Execute);

    protected static object Get(string path) => Scene.Resolve(path);

    /// <summary>What running the lines printed: the server stand-in logs each request and answer.</summary>
    protected static string Output(params string[] lines) => Output(() => Run(lines));

    protected static string Output(Action action)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public void Dispose() => Scene.Destroy();
}
