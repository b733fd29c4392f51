/*
 * Plays the game from launch to the difficulty screen and checks which buttons are enabled. It
 * also checks that the game still reaches the start menu when data.json is removed from a scratch
 * copy of the assets.
 */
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
        // The scripted steps wait, press the carousel's start button and wait again before the
        // screen is dumped as text.
        run.Do("wait 2", "click Carousel/StartButton", "wait 3");

        var screen = run.Screen();
        Assert.Contains("DifficultyScreen/EasyText: \"Easy\"", screen);
        // The newline straight after the button tag means Easy carries no disabled mark.
        Assert.Contains("DifficultyScreen/EasyButton [button]" + Environment.NewLine, screen);
        Assert.Contains("DifficultyScreen/NormalButton [button] (disabled)", screen);
        Assert.True(GameObject.Find("DifficultyScreen").activeInHierarchy);
    }

    [Fact]
    public void WithoutTheDataFileTheGameLaunchesOnDefaultData()
    {
        using (var assets = new GameRun.AssetsCopy())
        {
            // Only the copy is changed, so the real assets stay intact.
            File.Delete(Path.Combine(assets.Folder, "Resources", "data.json"));
            var run = new GameRun();
            Assert.True(run.RunUntil(() => GameRun.Model != null && GameRun.Model.State == ScenarioState.StartMenu));
            Assert.Contains("loading static data...fail", run.Log);
        }
    }
}
