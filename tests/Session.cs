using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A play session through the example's scene and host, with its own save folder.</summary>
public sealed class Session : IDisposable
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly StringWriter Output = new StringWriter();
    readonly Commands commands;

    public Session(string saveJson = null, int seed = 1)
    {
        Directory.CreateDirectory(Folder);
        if (saveJson != null) File.WriteAllText(SavePath, saveJson);
        Application.persistentDataPath = Folder;
        Debug.Output = Output;
        UnityEngine.Random.InitState(seed);
        commands = new Commands(Output);
        Commands.Start();
    }

    public string SavePath => Path.Combine(Folder, "data.json");

    public void Do(params string[] lines)
    {
        foreach (string line in lines) commands.Run(line);
    }

    public static GameObject Find(string name) => Commands.Find(name);
    public static T Get<T>(string name) => Commands.Find(name).GetComponent<T>();
    public static string Text(string name) => Get<UnityEngine.UI.Text>(name).text;
    public static bool Shown(string name) => Commands.Find(name).activeInHierarchy;

    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(Folder, true);
    }
}
