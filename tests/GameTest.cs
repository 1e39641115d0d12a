using System;
using System.IO;
using UnityEngine;
using Xunit;

// Engine state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh Application.persistentDataPath in a temp folder and reads what the
/// game printed.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath;
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Host.Reset();
        Host.SetPersistentDataPath(dataPath);
        Commands.output = output;
        Host.log = output.WriteLine;
    }

    /// <summary>Starts the example as its start command does.</summary>
    protected void Start()
    {
        Program.Start(dataPath);
    }

    protected void Run(params string[] lines)
    {
        foreach (string line in lines) Commands.Execute(line);
    }

    /// <summary>What the screen command prints now.</summary>
    protected string Screen()
    {
        var before = output.ToString().Length;
        Commands.Execute("screen");
        return output.ToString().Substring(before);
    }

    protected static T Find<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, "no active object named " + name);
        return go.GetComponent<T>();
    }

    public void Dispose()
    {
        string thrown = string.Join("\n", Host.exceptions);
        Host.Reset();
        Commands.output = Console.Out;
        Host.log = Console.WriteLine;
        // The player logs what the game throws and goes on; a test must not pass over it.
        Assert.True(thrown.Length == 0, "The game threw: " + thrown);
    }
}
