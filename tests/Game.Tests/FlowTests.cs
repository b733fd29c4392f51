// The rest of the game's flow through the player's commands: the game's end and restart, the
// pause menu, saves across runs, the assistant's dialogs, logic events, VR mode and debug keys.
// Until races run end to end, a game ends as MetaGameController finds it after the final race.
using System.IO;
using System.Linq;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using Localization;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class FlowTests
{
    static Model M { get { return GameRun.Model; } }

    static GameRun ToMap(GameRun run = null, string difficulty = "Easy")
    {
        run = run ?? new GameRun();
        Assert.True(run.RunUntil(() => M != null && M.State == ScenarioState.StartMenu));
        run.Do("wait 2", "click Carousel/StartButton", "wait 3", "click DifficultyScreen/" + difficulty + "Button");
        Assert.True(run.RunUntil(() => M.State == ScenarioState.MetaStrategy));
        return run;
    }

    /// <summary>What the save file holds now.</summary>
    static PersistentModel Saved()
    {
        PlayerPrefs.Reload();
        return App.Controllers.ClientDataController.Load();
    }

    /// <summary>Back on the map after the final (Nucleus) race, won with 3 stars, or lost by time:
    /// the map's controller is left for the race (the scene fades) and entered again.</summary>
    static void EndGame(GameRun run, bool won)
    {
        run.Do("wait 12");
        var meta = Object.FindObjectOfType<MetaGameController>();
        meta.Disable();
        Probe.ViewModel.SceneFadeStarted.Invoke();
        Probe.ViewModel.SceneFadeded.Invoke();
        var tree = M.MetaModel.Tree;
        var nucleus = App.Controllers.Logic.GetFinalNode(tree);
        M.GameplaySteps.Push(new GameStep { Node = nucleus, Branch = new Branch(tree.RootNode, nucleus),
            RacingParams = new RacingParams { IsFinal = true }, RacingResult = new RacingResult { WasApplied = true, Score = 3 } });
        if (!won) M.Resources.Time = 0;
        meta.Enable();
    }

    [Fact]
    public void A_won_game_ends_on_the_end_screen_and_restarts_with_the_next_difficulty_unlocked()
    {
        var run = ToMap();
        EndGame(run, true);

        // the win cut scene holds the player for 7 s, then the end screen with 3 stars
        Assert.NotNull(GameObject.Find("win(Clone)"));
        Assert.DoesNotContain("GameEndScreen", run.Do("wait 6", "show"));
        var end = run.Do("wait 2", "show");
        Assert.Contains("GameEndScreen/TitleText: \"Perfect run!\"", end);
        Assert.Contains("GameEndScreen/Button/ButtonText: \"Play again\"", end);
        Assert.Contains("Stars/StarLight3", end);
        Assert.Equal(3, M.PersistentModel.StarsHistory[Complexity.Easy]);
        Assert.Equal(3, Saved().StarsHistory[Complexity.Easy]);
        Assert.Contains("Analytics event GameResult:win:", run.Log);
        Assert.Contains("playing dialogs 'WinTutorial_1'", run.Log);

        // its button starts a new game in the same run: the outro, then the intro, then Normal unlocked
        var instance = M.InstanceModel;
        run.Do("click GameEndScreen/Button");
        Assert.True(run.RunUntil(() => M != null && M.InstanceModel == instance && M.State == ScenarioState.StartMenu));
        Assert.Equal(2, instance.LaunchNumber);
        Assert.True(instance.Results.Single().IsWin);
        Assert.Contains("Carousel/Image1 [image outro1]", run.Do("wait 3", "show"));
        run.Do("click Carousel/StartButton", "wait 8", "click Carousel/StartButton", "wait 3");
        Assert.Contains("DifficultyScreen/NormalButton [button]\n", run.Screen().Replace("\r", ""));
    }

    [Fact]
    public void A_game_lost_by_time_plays_the_defeat_and_ends_without_stars()
    {
        var run = ToMap();
        EndGame(run, false);
        Assert.NotNull(GameObject.Find("defeat(Clone)/TRS/Player"));
        var end = run.Do("wait 8", "show");
        Assert.Contains("GameEndScreen/Button/ButtonText: \"Try again\"", end);
        Assert.DoesNotContain("StarLight", end);
        Assert.Equal(0, M.PersistentModel.StarsHistory[Complexity.Easy]);
        Assert.False(M.InstanceModel.Results.Single().IsWin);
        Assert.Contains("Analytics event GameResult:def:", run.Log);
        Assert.Contains("playing dialogs 'Fail_1'", run.Log);
    }

    [Fact]
    public void The_pause_menu_stops_time_and_its_buttons_resume_switch_VR_and_exit()
    {
        var run = ToMap();
        var menu = run.Do("wait 3", "click ScreenUI/PauseButton", "wait 1", "show");
        Assert.Contains("PauseMenu/ViewControlToggle/ButtonText: \"VR mode Off\"", menu);
        Assert.Contains("PauseButton/Play [image]", menu);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Unity.Components.SoundsManager.Sound.IsPaused);
        Assert.DoesNotContain("PauseMenu", run.Do("click PauseMenu/ResumeButton", "wait 1", "show"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Unity.Components.SoundsManager.Sound.IsPaused);

        // the gamepad's start button; the VR toggle; in VR mode the headset's trigger opens it
        Assert.Contains("PauseMenu/CloseButton", run.Do("key JoystickButton7", "show"));
        Assert.Contains("ButtonText: \"VR mode On\"", run.Do("click PauseMenu/ViewControlToggle", "show"));
        Assert.True(Cardboard.SDK.VRModeEnabled);
        // in VR mode a button is pressed by looking at it
        Assert.DoesNotContain("PauseMenu", run.Do("gaze PauseMenu/CloseButton", "wait 3", "show"));
        Assert.Contains("PauseMenu", run.Do("gaze", "wait 1", "tap", "show"));

        // Exit game restarts, keeping the run's instance; Exit app quits and saves
        var instance = M.InstanceModel;
        run.Do("click PauseMenu/ExitGameButton");
        Assert.True(run.RunUntil(() => M.InstanceModel == instance && M.State == ScenarioState.StartMenu));
        Assert.Equal(new GameResults[] { null }, instance.Results);
        Assert.Equal(2, M.PersistentModel.LaunchNumber);
        Assert.True(OVRSwitcher.IsVRModeEnabled());
        run.Do("wait 3", "key JoystickButton9", "click PauseMenu/ExitAppButton", "wait 2");
        Assert.True(Engine.QuitRequested);
        Assert.Contains("Analytics event Quit:Time", run.Log);
    }

    [Fact]
    public void A_second_run_reads_the_first_runs_save()
    {
        var run = ToMap();
        EndGame(run, true);
        run.Do("wait 8", "quit");

        var second = ToMap(new GameRun(keepSaves: true), "Normal");
        Assert.Equal(2, M.PersistentModel.LaunchNumber);
        Assert.Equal(3, M.PersistentModel.StarsHistory[Complexity.Easy]);
        // heard once per user: kept in the save from now on
        Assert.True(second.RunUntil(() => second.Log.Contains("playing dialogs 'MetagameStart_1'"), 10));
        second.Do("quit");
        Assert.Equal(new[] { AssistantEvent.MetagameStart }, Saved().PlayedAssistantEvents);

        // a save that cannot be read: a first launch again
        File.WriteAllText(PlayerPrefs.FilePath, "{\"NIVALVR_R2_KEY\": \"{broken\"}");
        var third = new GameRun(keepSaves: true);
        Assert.Equal(1, M.PersistentModel.LaunchNumber);
        Assert.Contains("unable to read persistent data", third.Log);
    }

    [Fact]
    public void The_assistant_plays_its_dialogs_with_subtitles_while_transitions_wait()
    {
        var run = ToMap();
        Assert.True(run.RunUntil(() => Subtitles(run, "Introduction_1"), 5));
        Assert.False(Probe.ViewModel.IsTransitionAllowed);
        Assert.True(run.RunUntil(() => Subtitles(run, "Introduction_2"), 5));
        // queued behind it; the gamepad's skip button stops it
        Assert.True(run.RunUntil(() => Subtitles(run, "BeginRacing_1"), 10));
        run.Do("key JoystickButton1", "wait 1");
        Assert.DoesNotContain("Subtitles", run.Screen());
        Assert.True(Probe.ViewModel.IsTransitionAllowed);

        // once per session; a 60 s cooldown; not in the tutorial
        foreach (var e in new[] { AssistantEvent.Introduction, AssistantEvent.BeginRacing, AssistantEvent.MetagameStart })
            Probe.ViewModel.AssistantEvent.Invoke(e);
        Assert.True(Probe.ViewModel.IsTransitionAllowed);
    }

    [Fact]
    public void A_skipped_dialog_ends_its_sequence_and_the_next_line_is_not_shown()
    {
        var run = ToMap();
        Assert.True(run.RunUntil(() => Subtitles(run, "Introduction_1"), 5));
        run.Do("key JoystickButton1");
        Assert.False(run.RunUntil(() => Subtitles(run, "Introduction_2"), 3));
    }

    static bool Subtitles(GameRun run, string dialog)
    {
        return run.Screen().Contains("Subtitles: \"" + TextResources.GetString(dialog) + "\"");
    }

    [Fact]
    public void A_logic_event_in_a_level_plays_its_dialog_when_its_conditions_hold()
    {
        var level = JObject.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Scenes", "boot.json")));
        var objects = (JArray)level["objects"];
        objects.Add(JObject.Parse("{'path': 'Player/__Player__', 'components': [{'type': 'Animator', 'StateLengths': [{'Name': 'main', 'Length': 600}]}]}"));
        objects.Add(JObject.Parse("{'path': 'Player/Hint', 'components': [{'type': 'LogicEvent', 'DisplayName': 'map hint', 'StartDialog': 'ShopHowTo_1', 'EndDialog': ''," +
            "'StateCondition': {'Active': true, 'StateRequired': 'MetaStrategy'}, 'TimeCondition': {'Active': true, 'MainAnimTimeRequired': 4}}]}"));
        objects.Add(JObject.Parse("{'path': 'Player/Scored', 'components': [{'type': 'LogicEvent', 'DisplayName': 'scored', 'StartDialog': 'Finish_1', 'EndDialog': ''," +
            "'LastSegmentScoreCondition': {'Active': true, 'ScoreAtLastSegmentRequired': 2}}]}"));
        objects.Add(JObject.Parse("{'path': 'Player/Stars', 'components': [{'type': 'LogicEvent', 'DisplayName': 'three stars', 'StartDialog': 'Win_1', 'EndDialog': ''," +
            "'StarCondition': {'Active': true, 'MinStarCount': 3, 'MaxStarCount': 3}}]}"));
        var file = Path.Combine(Path.GetTempPath(), "flow-logic-events.json");
        File.WriteAllText(file, level.ToString());

        var run = new GameRun(file);
        // the level's animation (the engine plays an animator's first state): its time is the player time
        GameObject.Find("__Player__").GetComponent<Animator>().Play("main");
        run.Do("wait 5");
        Assert.DoesNotContain("map hint", run.Log);
        ToMap(run);
        Assert.True(run.RunUntil(() => Subtitles(run, "ShopHowTo_1"), 2));
        Assert.Contains("executing logic event 'map hint'", run.Log);

        // the race's score and the game's stars, as the racing and map controllers set them
        Assert.DoesNotContain("'scored'", run.Log);
        M.ScoreValue = 2;
        Assert.Contains("executing logic event 'scored'", run.Log);
        EndGame(run, true);
        Assert.Contains("executing logic event 'three stars'", run.Log);

        // a manager destroyed with its level hears the model no more
        var manager = Object.FindObjectOfType<App.Controllers.LogicEvents.LogicEventsManager>();
        Object.Destroy(manager);
        GameObject.Find("Scored").GetComponent<App.Controllers.LogicEvents.LogicEvent>().enabled = true;
        run.Do("wait 0.1");
        M.ScoreValue = 3;
        Assert.Equal(2, run.Log.Split("executing logic event 'scored'").Length);
    }

    [Fact]
    public void VR_mode_by_a_long_press_on_the_start_menu_and_the_debug_keys()
    {
        var run = new GameRun();
        Assert.True(run.RunUntil(() => M != null && M.State == ScenarioState.StartMenu));
        run.Do("touch 960 540", "wait 1");
        Assert.Contains("VRSwitch [image] fill", run.Screen());
        run.Do("wait 1.5", "touch");
        Assert.True(OVRSwitcher.IsVRModeEnabled());

        var shots = Path.GetFullPath(Path.Combine(Application.dataPath, "..", "screenshots"));
        var before = Directory.Exists(shots) ? Directory.GetFiles(shots).Length : 0;
        run.Do("key F10", "key F5", "key F6", "key M", "key Escape");
        var shot = Directory.GetFiles(shots).OrderBy(File.GetLastWriteTimeUtc).Last();
        Assert.Equal(before + 1, Directory.GetFiles(shots).Length);
        File.Delete(shot);
        Assert.False(GameObject.Find("HelmetUI").GetComponent<Canvas>().enabled);
        Assert.False(GameObject.Find("HelmetGeo").GetComponent<MeshRenderer>().enabled);
        Assert.False(UnityEngine.VR.VRSettings.showDeviceView);
        run.Do("key M");
        GameObject.Find("Head").transform.localRotation = Quaternion.Euler(0, 40, 0);
        run.Do("key Space");
        Assert.Equal(Quaternion.identity, GameObject.Find("Head").transform.localRotation);
        Assert.False(Engine.QuitRequested);
        Assert.DoesNotContain("Exception", run.Log);
    }

    class Probe : ActiveComponent
    {
        public static ViewModel ViewModel { get { return _viewModel; } }
    }
}
