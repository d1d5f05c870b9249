using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: a Unity game has no main of its own, so this host does the engine's part. It loads
/// scene 0 and reads commands, one a line, from standard input or from the file it is given.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        bool echo = args.Length > 0 || Console.IsInputRedirected;
        Console.WriteLine("save folder: " + Application.persistentDataPath + " (set GAME_DATA_PATH to change it)");
        var commands = new Commands(Console.Out);
        Commands.Start();
        Console.WriteLine(Commands.Help);
        commands.Run("show");
        while (true)
        {
            if (!echo) Console.Write("> ");
            string line = input.ReadLine();
            if (line == null) break;
            if (echo) Console.WriteLine("> " + line);
            if (!commands.Run(line)) break;
        }
        return 0;
    }
}
