// Test helper: one run of the player on a fresh data folder, with its printed output captured.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Session : IDisposable
{
    public readonly string DataPath;
    public readonly int Seed;
    public Player Player;
    private StringWriter m_output;

    public Session(int a_seed = 1, string a_dataPath = null, int a_width = 480, int a_height = 800)
    {
        Seed = a_seed;
        DataPath = a_dataPath ?? Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
        Start(a_width, a_height);
    }

    public void Start(int a_width = 480, int a_height = 800)
    {
        m_output = new StringWriter();
        Player = new Player(m_output, DataPath, a_width, a_height, Seed);
    }

    // Runs the commands; returns what they printed.
    public string Run(params string[] a_commands)
    {
        int start = m_output.GetStringBuilder().Length;
        foreach (string command in a_commands)
        {
            Player.Execute(command);
        }
        return m_output.ToString().Substring(start);
    }

    public string Output()
    {
        return m_output.ToString();
    }

    public List<string> Screen(string a_filter = null)
    {
        return Player.Screen(a_filter);
    }

    public bool Shows(string a_text)
    {
        return Player.Screen(a_text).Count > 0;
    }

    // Quits the running player and starts a new one on the same data, as a second launch.
    public void Restart()
    {
        Player.Quit();
        Start();
    }

    public void Dispose()
    {
        Player.Quit();
        EngineHost.Output = Console.Out;
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
