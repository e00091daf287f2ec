using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from the host's reset with a fresh PlayerPrefs file; Restart is a new start
/// of the program over the same file.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", PrefsPath);
        Host.Reset();
    }

    protected static void Restart()
    {
        Host.Reset();
    }

    /// <summary>What the run prints to the console.</summary>
    protected static string Output(Action run)
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public void Dispose()
    {
        Host.Reset();
        File.Delete(PrefsPath);
    }
}
