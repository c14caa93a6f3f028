using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scenes on a fresh engine, with an Assets folder of the test's own.</summary>
static class Host
{
    public static string Repo
    {
        get
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "src"))) dir = dir.Parent;
            return dir.FullName;
        }
    }

    /// <summary>A fresh engine whose Assets folder is a copy of the repo's iniData in a new folder.</summary>
    public static string Fresh(bool participant = false)
    {
        Engine.Clear();
        Engine.PrintLog = false;
        Application.dataPath = Path.Combine(Path.GetTempPath(), "herding-" + Guid.NewGuid().ToString("N"), "Assets");
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "iniData"));
        foreach (string file in Directory.GetFiles(Path.Combine(Repo, "Assets", "iniData")))
            File.Copy(file, Path.Combine(Application.dataPath, "iniData", Path.GetFileName(file)));
        Scenes.Register(participant);
        return Application.dataPath;
    }

    public static void Start(string scene, bool participant = false)
    {
        Fresh(participant);
        Engine.LoadScene(scene);
    }

    /// <summary>The Menu: after the commands given, logs in with that name and room by that button.</summary>
    public static void Login(string name, string room, string button, bool participant = false, params string[] before)
    {
        Start("Menu", participant);
        Run(before);
        Run("wait 0.1", "type NameInput " + name, "type RoomInput " + room, "click " + button, "wait 0.1");
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands) Assert.True(Commands.Run(command));
    }

    /// <summary>Runs the loop a step at a time until done holds, for at most that many seconds.</summary>
    public static void RunUntil(Func<bool> done, float seconds, float step = 0.1f)
    {
        for (float t = 0; t < seconds && !done(); t += step) Run("wait " + step.ToString(CultureInfo.InvariantCulture));
        Assert.True(done());
    }

    public static string Text(string name) => Commands.Show().FirstOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);

    public static bool Logged(string text) => Engine.Log.Any(l => l.Contains(text));
}

/// <summary>While it lives, the culture is one that writes a decimal comma (de-DE), as on such a machine.</summary>
sealed class DecimalComma : IDisposable
{
    readonly CultureInfo before = CultureInfo.CurrentCulture;

    public DecimalComma() => CultureInfo.CurrentCulture = new CultureInfo("de-DE");

    public void Dispose() => CultureInfo.CurrentCulture = before;
}
