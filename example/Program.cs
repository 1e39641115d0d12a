using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part: starts the player with the three scenes and feeds it the commands read from
/// standard input. The first argument is the folder where saves go.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string dataPath = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "saves");
        Start(dataPath);
        Commands.Run(Console.In);
    }

    /// <summary>A fresh start of the player: its assets, the scenes in build order, then the title scene.</summary>
    public static void Start(string dataPath)
    {
        Host.Reset();
        Host.SetPersistentDataPath(dataPath);
        Assets.Create();
        Host.RegisterScene("Title", TitleScene.Build);
        Host.RegisterScene("Tutorial", TutorialScene.Build);
        Host.RegisterScene("Main", MainScene.Build);
        Host.LoadSceneNow(0);
        Host.Frame();
    }
}
