using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from empty PlayerPrefs of its own and the example's scene.</summary>
public abstract class SceneTest : IDisposable
{
    public static readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.json");

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PrefsPath);
        PlayerPrefs.DeleteAll();
    }

    protected static void Run(params string[] lines) => Array.ForEach(lines, Scene.Execute);

    protected static object Get(string path) => Scene.Resolve(path);

    public void Dispose() => Scene.Destroy();
}
