using System;
using System.IO;
using App.Data;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReachesTheDifficultyScreenWithOnlyEasyUnlocked()
    {
        var run = new GameRun();
        Assert.True(run.RunUntil(() => GameRun.Model != null && GameRun.Model.State == ScenarioState.StartMenu));
        Assert.Contains("loading static data...ok", run.Log);
        run.Do("wait 2", "click Carousel/StartButton", "wait 3");

        var screen = run.Screen();
        Assert.Contains("DifficultyScreen/EasyText: \"Easy\"", screen);
        Assert.Contains("DifficultyScreen/EasyButton [button]" + Environment.NewLine, screen);
        Assert.Contains("DifficultyScreen/NormalButton [button] (disabled)", screen);
        Assert.True(GameObject.Find("DifficultyScreen").activeInHierarchy);
    }

    [Fact]
    public void WithoutTheDataFileTheGameLaunchesOnDefaultData()
    {
        var copy = Path.Combine(Path.GetTempPath(), "game-tests-nodata");
        if (Directory.Exists(copy)) Directory.Delete(copy, true);
        CopyTree(Application.dataPath, copy);
        File.Delete(Path.Combine(copy, "Resources", "data.json"));
        var assets = Application.dataPath;
        Application.dataPath = copy;
        try
        {
            var run = new GameRun();
            Assert.True(run.RunUntil(() => GameRun.Model != null && GameRun.Model.State == ScenarioState.StartMenu));
            Assert.Contains("loading static data...fail", run.Log);
        }
        finally
        {
            Application.dataPath = assets;
        }
    }

    static void CopyTree(string from, string to)
    {
        foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(from, to));
    }
}
