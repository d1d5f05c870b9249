using System;
using System.IO;
using System.Linq;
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

    /// <summary>Quits and starts the game again on the same save folder.</summary>
    public void Restart()
    {
        var errors = Host.Errors.ToArray();
        Host.Reset();
        Assert.Empty(errors);
        Commands.Start();
    }

    /// <summary>A save at the given level and mission; fields not named keep the scene's defaults.</summary>
    public static string Save(int level = 1, int mission = 0, int money = 0) =>
        $"{{\"LEVEL\":{level},\"MISSION\":{mission},\"MONEY\":{money}}}";

    /// <summary>A round under way: played, and run past the first pass that brings the bots.</summary>
    public static Session Round(string save = null)
    {
        var game = new Session(save);
        game.Play();
        game.Do("wait 2.1");
        return game;
    }

    /// <summary>Taps Play and taps through the tutorial when it shows.</summary>
    public void Play()
    {
        Do("click PlayButton");
        while (Shown("TutorialPanel")) Do("click TutorialPanel");
    }

    public static Invector.CharacterController.vThirdPersonController Player => Invector.CharacterController.vThirdPersonController.instance;

    /// <summary>Walks the player with the joystick until it stands at the point (on the ground plane).</summary>
    public void WalkTo(Vector3 point)
    {
        for (int frame = 0; frame < 3000; frame++)
        {
            Vector3 to = point - Player.transform.position;
            to.y = 0;
            if (to.magnitude < 0.3f) break;
            Vector3 push = to.normalized * 100f;
            Do($"joystick {push.x.ToString(System.Globalization.CultureInfo.InvariantCulture)} {push.z.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
        }
        Do("joystick 0 0");
    }

    /// <summary>Puts an enemy a few steps in front of the player, where a shot or a swing reaches it.</summary>
    public static void PlaceInFront(Component enemy, float distance = 4f) =>
        enemy.transform.position = Player.transform.position + Player.transform.forward * distance;

    public void Do(params string[] lines)
    {
        foreach (string line in lines) commands.Run(line);
    }

    public static GameObject Find(string name) => Commands.Find(name);
    public static T Get<T>(string name) => Commands.Find(name).GetComponent<T>();
    public static string Text(string name) => Get<UnityEngine.UI.Text>(name).text;
    public static bool Shown(string name) => Commands.Find(name).activeInHierarchy;

    /// <summary>Ends the session; an exception the game threw on the way fails the test.</summary>
    public void Dispose()
    {
        var errors = Host.Errors.ToArray();
        Host.Reset();
        Directory.Delete(Folder, true);
        Assert.Empty(errors);
    }
}
