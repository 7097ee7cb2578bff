using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is global state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the README's start command does, in a fresh data folder, and drives it with
/// the host's commands.
/// </summary>
static class Play
{
    public const string SwipeRow = "swipe 50 860 1030 860";
    static StringWriter output;

    public static string Output { get { return output.ToString(); } }

    public static void Start(string prefs = "", string language = null, string network = null, string device = null)
    {
        string dir = Path.Combine(Path.GetTempPath(), "farmtest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "prefs.txt"), prefs.Replace(' ', '\n'));
        Environment.SetEnvironmentVariable("FARM_DATA", dir);
        Environment.SetEnvironmentVariable("FARM_LANGUAGE", language);
        Environment.SetEnvironmentVariable("FARM_NETWORK", network);
        Environment.SetEnvironmentVariable("FARM_DEVICE", device);
        output = new StringWriter();
        Console.SetOut(output);
        Scenes.Start();
        // The loading scene opens the farm at the end of the first frame; the farm starts in the second.
        Engine.Frame();
        Engine.Frame();
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Host.Execute(c);
    }

    public static string Text(string path) { return Host.Find(path).GetComponent<Text>().text; }
    public static bool Active(string path) { return Host.Find(path) != null; }
    public static GameManager Game { get { return GameManager.Instance; } }

    public static string Stamp(double secondsAgo)
    {
        return new GameManager().ConvertDateTimeToInt(DateTime.Now.AddSeconds(-secondsAgo)).ToString();
    }

    /// <summary>Swipes the row of plots until the challenge's time is over or the bar is full.</summary>
    public static void SwipeFor(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end)
        {
            Do(SwipeRow, "wait 1");
        }
    }
}
