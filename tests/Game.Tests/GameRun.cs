using System;
using System.IO;
using System.Linq;
using App.Data;
using App.Models;
using UnityEngine;

/// <summary>The game started as the player starts it: a fresh engine, saves in a file of the
/// test's own, then the player's commands.</summary>
public sealed class GameRun
{
    public readonly StringWriter Output = new StringWriter();
    readonly StringWriter _log = new StringWriter();

    public GameRun(string scene = null, bool editor = false, bool keepSaves = false)
    {
        var prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".json");
        Environment.SetEnvironmentVariable("GAME_PREFS_FILE", prefs);
        if (!keepSaves && File.Exists(prefs)) File.Delete(prefs);
        PlayerPrefs.Reload();
        Engine.Reset();
        // what a fresh process of the player starts with
        ActiveComponent.ResetGeneralComponents();
        OVRSwitcher.LastSwitchedState = OVRSwitcher.VRSwitchState.NotSwitched;
        Application.isEditor = editor;
        Debug.Sink = (t, m) => _log.WriteLine(m);
        PlayerHost.Player.Start(scene);
    }

    public string Log { get { return _log.ToString(); } }
    public static Model Model { get { return ActiveComponent.Model; } }

    /// <summary>Runs player commands; returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        var before = Output.ToString().Length;
        foreach (var c in commands) PlayerHost.Player.Execute(c, Output);
        return Output.ToString().Substring(before);
    }

    /// <summary>Runs frames until the condition holds, for at most that much game time.</summary>
    public bool RunUntil(Func<bool> condition, float seconds = 60f)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Engine.Frame();
        return condition();
    }

    public string Screen() { return Do("show"); }

    /// <summary>Points the game at a copy of the Assets folder of this process's own, for a test
    /// that changes what the game reads or writes there; Dispose points it back.</summary>
    public sealed class AssetsCopy : IDisposable
    {
        readonly string _original = Application.dataPath;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-assets-" + Environment.ProcessId);

        public AssetsCopy()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            foreach (var dir in Directory.GetDirectories(_original, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(_original, Folder));
            foreach (var file in Directory.GetFiles(_original, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(_original, Folder));
            Application.dataPath = Folder;
        }

        public void Dispose() { Application.dataPath = _original; Directory.Delete(Folder, true); }
    }
}
