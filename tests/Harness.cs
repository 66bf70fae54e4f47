using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example host as a player would and types its commands.
/// </summary>
static class Host
{
    /// <summary>
    /// Starts the game on the given persistent folder (a fresh, empty one by default) and returns it.
    /// </summary>
    public static string Start(string folder = null)
    {
        folder = folder ?? Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", folder);
        EngineHost.Reset();
        EngineHost.Online = false;
        // The stand-ins' own memory lasts the whole process: a new install starts without it.
        OnePF.OpenIAB.TestClearOwned();
        GooglePlayGames.PlayGamesPlatform.Instance.Scores.Clear();
        GooglePlayGames.PlayGamesPlatform.Instance.UnlockedAchievements.Clear();
        GooglePlayGames.PlayGamesPlatform.Instance.AchievementSteps.Clear();
        AndroidJavaObject.Calls.Clear();
        foreach (string control in new[] { "Cancel", "LeftBrake", "RightBrake" })
            ControlFreak2.CF2Input.SetButton(control, false);
        ControlFreak2.CF2Input.SetAxis("Horizontal", 0f);
        ControlFreak2.CF2Input.SetAxis("Vertical", 0f);
        Program.Start();
        return folder;
    }

    /// <summary>
    /// Types the command lines and returns what they printed.
    /// </summary>
    public static string Type(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string line in lines)
                Program.Command(line);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
