using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PlayerHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A test class whose save folders are removed when each of its tests ends.</summary>
public abstract class PlayTest : IDisposable
{
    public void Dispose() { Play.Clean(); }
}

/// <summary>Runs the game through the player's own scene building, on a fresh save folder.</summary>
static class Play
{
    public static string Save;

    static readonly List<string> s_saves = new List<string>();

    /// <summary>A new save folder path under the temp folder, removed by Clean when the test ends.</summary>
    public static string NewSave()
    {
        string save = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        s_saves.Add(save);
        return save;
    }

    public static void Clean()
    {
        foreach (string save in s_saves)
        {
            if (Directory.Exists(save)) Directory.Delete(save, true);
        }
        s_saves.Clear();
    }

    public static void Start(int scene)
    {
        Save = NewSave();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Save);
        Engine.Reset();
        Scenes.Register();
        Engine.Start(scene);
    }

    public static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

    public static bool Logged(string text) { return Engine.log.Exists(l => l.Contains(text)); }

    /// <summary>Runs frames until the condition holds, at most max.</summary>
    public static bool Until(Func<bool> condition, int max = 600)
    {
        for (int i = 0; i < max && !condition(); i++) Engine.Frame();
        return condition();
    }

    public static T Find<T>() where T : class
    {
        foreach (GameObject root in Engine.roots)
        {
            T found = Find<T>(root);
            if (found != null) return found;
        }
        return null;
    }

    static T Find<T>(GameObject go) where T : class
    {
        T c = go.GetComponent<T>();
        if (c != null) return c;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            c = Find<T>(go.transform.GetChild(i).gameObject);
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>Taps the screen point of a world position seen by the camera.</summary>
    public static void TapAt(Camera cam, Vector3 world)
    {
        Vector3 s = cam.WorldToScreenPoint(world);
        Scenes.Tap(s.x, s.y);
    }

    /// <summary>The player as its own process, fed the typed commands; gives what it printed.</summary>
    public static string RunPlayer(string input, string save, params string[] args)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        foreach (string a in args) start.ArgumentList.Add(a);
        start.Environment["PERSISTENT_DATA_PATH"] = save;
        using Process p = Process.Start(start);
        p.StandardInput.Write(input);
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }
}
