/*
 * Launches the game against a local HTTP server that serves the stub sheet files, passing its
 * address through the GOOGLE_SHEETS_URL environment variable. The tests cover three cases: an
 * editor launch that loads the served sheets, a launch where no server is listening, and a
 * download whose cached file a later plain run reads back.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using App.Data;
using GoogleSheets;
using Localization;
using UnityEngine;
using Xunit;

public class SheetsTests
{
    /// <summary>
    /// Binding to port 0 lets the OS choose an unused loopback port. The listener is stopped at
    /// once so that the port is free for the test to reuse.
    /// </summary>
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static readonly string SheetsFolder = Path.Combine(Application.dataPath, "..", "stubs", "GoogleSheets", "sheets");

    [Fact]
    public void InTheEditorTheGameStartsOnTheSheetsServedOnLoopback()
    {
        string url = "http://127.0.0.1:" + FreePort() + "/";
        Environment.SetEnvironmentVariable("GOOGLE_SHEETS_URL", url);
        using (new SheetsServer(SheetsFolder, url))
        {
            var run = new GameRun(editor: true);
            Assert.True(run.RunUntil(() => GameRun.Model != null && GameRun.Model.State == ScenarioState.StartMenu));
            Assert.Contains("google sheets: 13 sheets loaded", run.Log);
            Assert.Contains("loading static data...ok", run.Log);
            // The localized string shows that text resources were filled from the loaded sheets.
            Assert.Equal("Expert", TextResources.GetString("Extreme_complexity"));
            Assert.DoesNotContain("Exception", run.Log); // nothing ran ahead of the launch while the sheets loaded
        }
    }

    [Fact]
    public void WithTheServerDownTheEditorTakesTheFailurePath()
    {
        // No server is started on the freed port, so the download cannot connect.
        Environment.SetEnvironmentVariable("GOOGLE_SHEETS_URL", "http://127.0.0.1:" + FreePort() + "/");
        var run = new GameRun(editor: true);
        Assert.True(run.RunUntil(() => GameRun.Model != null, 10f));
        Assert.Contains("loading static data...fail", run.Log);
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void DownloadedSheetsAreCachedAndReadByALaterPlainRun()
    {
        string url = "http://127.0.0.1:" + FreePort() + "/";
        Environment.SetEnvironmentVariable("GOOGLE_SHEETS_URL", url);
        using (new GameRun.AssetsCopy())
        {
            var cache = ResourcesManager.Resources.GetNotBakedPath("data", "json");
            using (new SheetsServer(SheetsFolder, url))
            {
                Engine.Reset();
                Program.DownloadStaticData();
                // Up to 600 frames are stepped while the server is still up, and the loop stops as
                // soon as the cache file appears.
                for (int i = 0; i < 600 && !File.Exists(cache); i++) Engine.Frame();
            }
            Assert.True(File.Exists(cache));
            // After this edit, the lookup below can only return the changed text if the plain run
            // read this cache file.
            File.WriteAllText(cache, File.ReadAllText(cache).Replace("\"Expert\"", "\"Cached expert\""));

            new GameRun();
            Assert.Equal("Cached expert", TextResources.GetString("Extreme_complexity"));
        }
    }
}
