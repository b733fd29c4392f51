// Scene components placed in the level files of tests/Game.Tests/Scenes, loaded as the player's
// --scene loads them: trigger reactions, hold-to-activate, path search and the spline cache.
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Unity.Components.Transforms;
using UnityEngine;
using Utils.Splines.Pipes;
using Xunit;

public class SceneComponentTests
{
    static GameRun Load(string name, bool editor = false)
    {
        var file = Path.Combine(Application.dataPath, "..", "tests", "Game.Tests", "Scenes", name + ".json");
        return new GameRun(Path.GetFullPath(file), editor);
    }

    static T Find<T>(string path) where T : Component
    {
        return Engine.FindByPath(path, true).GetComponent<T>();
    }

    static void Near(Vector3 expected, Vector3 actual, float eps = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) < eps, expected + " != " + actual);
    }

    /// <summary>Counts pointer enters, as an element's hover highlight would take them.</summary>
    public class Hover : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler
    {
        public int Entered;
        public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) { Entered++; }
    }

    [Fact]
    public void Trigger_enter_and_exit_run_the_reactions_on_it()
    {
        var run = Load("triggers");
        Assert.DoesNotContain("UI/Passed", run.Do("wait 0.5", "show"));

        // the mover is inside the gate: enter reactions have run, the tooltip shows
        var inside = run.Do("wait 0.3", "show");
        Assert.Contains("UI/Passed: \"mover passed the gate\"", inside);
        Assert.Contains("UI/Tooltip: \"Easy\"", inside);
        Assert.Contains("Spawnable(Clone)/Label", inside);
        Assert.Contains("Episode2(Clone)/Label", inside);
        foreach (var line in new[] { "PlaySoundOnTrigger: 'menu'->UI from Gate", "switching environment...done", "changing state to Racing by trigger Gate" })
            Assert.Contains(line, run.Log);
        Assert.Equal(App.Data.ScenarioState.Racing, GameRun.Model.State);

        // it has left: the tooltip hides again; the slow-motion gate then stops time within a second
        var after = run.Do("wait 0.5", "show");
        Assert.DoesNotContain("UI/Tooltip", after);
        Assert.Contains("UI/Passed", after);
        run.Do("wait 2");
        Assert.Equal(0f, Time.timeScale);
        Assert.DoesNotContain("Exception", run.Log);
    }

    [Fact]
    public void Gaze_held_long_enough_activates_a_target_and_looking_away_interrupts_it()
    {
        var run = Load("triggers");
        var hover = Engine.FindByPath("Targets/HoldTarget", false).AddComponent<Hover>();
        run.Do("gaze Targets/HoldTarget", "wait 0.6", "gaze", "wait 0.1", "gaze Targets/HoldTarget", "wait 0.6");
        Assert.Contains("Targets/HoldTarget", run.Screen());
        Assert.Equal(2, hover.Entered); // each activation that starts enters the UI element
        run.Do("wait 0.5");
        Assert.DoesNotContain("Targets/HoldTarget", run.Screen());

        // the other aim reactions: a tooltip while looked at, an egg collected, a camera-rect trigger
        Assert.Contains("UI/AimTip: \"Hard\"", run.Do("gaze Targets/Tip", "show"));
        Assert.DoesNotContain("UI/AimTip", run.Do("gaze Targets/Egg", "wait 0.1", "show"));
        Assert.DoesNotContain("Targets/Egg", run.Screen());
        run.Do("gaze Targets/RectTarget", "wait 0.1");
        Assert.Contains("changing state to MetaStrategy by trigger RectTarget", run.Log);

        // a Target ends Activated, and stays so
        Load("graph");
        var target = Find<Target>("Targets/Target1");
        run.Do("wait 0.1", "gaze Targets/Target1/__collider__", "wait 0.3", "gaze", "wait 0.1");
        Assert.Equal(Target.TargetState.Active, target.State);
        run.Do("gaze Targets/Target1/__collider__", "wait 1.2");
        Assert.True(target.IsActivated);
    }

    [Fact]
    public void GraphTraveller_walks_the_shortest_path_that_GraphController_finds()
    {
        var run = Load("graph");
        // the prototypes on a spline: a level spawns enemies, a wave controller sends creeps
        var screen = run.Do("wait 1.2", "show");
        Assert.Contains("__Enemies__/Enemy(Clone)/Label", screen);
        Assert.Contains("__Creeps__/Creep(Clone)/Label", screen);

        var walker = Find<GraphTraveller>("Walker");
        var d = Find<GraphNode>("Graph/D");
        walker.StartMoving(); // as its driver would
        Assert.Contains("building graph done with 5 nodes", run.Log);
        var path = walker.Graph.GetPath(walker.From, walker.To).Select(n => n.DataNode).ToArray();
        Assert.Equal(new[] { walker.From, d, walker.To }, path);
        Near(walker.From.transform.position, walker.transform.position);

        bool passedD = false;
        for (int i = 0; i < 120 && Vector3.Distance(walker.transform.position, walker.To.transform.position) > 0.01f; i++)
        {
            walker.Move(Time.deltaTime);
            passedD |= Vector3.Distance(walker.transform.position, d.transform.position) < 0.01f;
            Engine.Frame();
        }
        Assert.True(passedD);
        Near(walker.To.transform.position, walker.transform.position);

        // the editor's board: a 3 x 3 grid, corner to corner in five nodes
        var board = new GameObject("board").AddComponent<GraphController>();
        board.TryBuildGraph(); // as its gizmos do in the editor
        board.GenerateSquareBoard(3);
        var nodes = board.GetComponentsInChildren<GraphNode>();
        Assert.Equal(9, nodes.Length);
        Assert.Equal(5, board.GetPath(nodes[0], nodes[8]).Length);
    }

    [Fact]
    public void Spawners_take_their_prefabs_in_turn_and_remove_what_they_leave()
    {
        var run = Load("graph");
        // the level's first enemy splits after five seconds: the new one is of the second prefab
        Assert.Contains("__Enemies__/Enemy2(Clone)/Label", run.Do("wait 6.5", "show"));

        // a container keeps one target, its Default one, and removes the others
        var container = Find<TargetsContainer>("Targets");
        Assert.Equal(new[] { "DefaultTarget" }, container.TryToSpawn().Select(t => t.name));
        run.Do("wait 0.1");
        Assert.Equal(new[] { "DefaultTarget" }, container.GetComponentsInChildren<Target>().Select(t => t.name));
        container.TargetsInitCount = 0;
        Assert.Empty(container.TryToSpawn());

        // bullets drawn at a target circle it for a while, then go
        var view = new GameObject("Shots").AddComponent<BulletsView>();
        run.Do("wait 0.1");
        view.DrawShot(Engine.FindByPath("Ball", false).transform, null); // as a fight's view would
        var bullets = GameObject.Find("__BulletsBase__").transform;
        run.Do("wait 0.5");
        Assert.Equal(5, bullets.childCount);
        run.Do("wait 2");
        Assert.Equal(0, bullets.childCount);
    }

    [Fact]
    public void A_wait_for_a_nod_after_detection_restarts_needs_a_new_nod()
    {
        var run = Load("transforms", editor: true); // the detector's test mode starts detection
        var detector = Find<HeadGesturesDetector>("Player/Head/Detector");
        int nods = 0;
        IEnumerator WaitForNod()
        {
            yield return detector.StartCoroutine(detector.WaitForGesture(HeadGesturesDetector.HeadGesture.Nod, 0));
            nods++;
            detector.StopDetection(); // the waiter has its nod
        }
        detector.StartCoroutine(WaitForNod());
        run.Do("gaze Look/Front", "wait 1", "gaze Look/Down", "wait 0.4", "gaze Look/Front", "wait 0.5");
        Assert.Equal(1, nods);

        detector.StartDetection();
        detector.StartCoroutine(WaitForNod());
        run.Do("wait 0.5");
        Assert.Equal(1, nods);
    }

    [Fact]
    public void A_pipe_level_holds_the_cache_the_editor_bakes_and_racers_keep_their_speed()
    {
        var run = Load("splines");
        var cached = Find<CachedSpline>("Pipe");
        var saved = cached.Points.ToList();
        Assert.Equal(1 + 20 + Mathf.Sqrt(500) + 20, cached.Length, 3);

        cached.CreateCache(cached.SplineWidget); // the editor's bake step
        Assert.Equal(saved.Count, cached.Points.Count);
        for (int i = 0; i < saved.Count; i++)
            Near(saved[i].position, cached.Points[i].position, 0.01f);
        Assert.Equal(saved.Count, cached.Points.Count);
        Assert.Equal(1 + 20 + Mathf.Sqrt(500) + 20, cached.Length, 3);

        // a self-driven racer covers Speed units of the pipe each second
        var racer = Find<App.Controllers.SinglePipeRacer>("Racer");
        float t0 = racer.T;
        run.Do("wait 1");
        Assert.Equal(racer.Speed / cached.Length, racer.T - t0, 2);
        Assert.Contains("UI/BonusPlaced", run.Screen());
        Assert.Contains("UI/RingPlaced", run.Screen());
        Assert.Contains("UI/RowPlaced", run.Screen());
        Assert.Contains("UI/CirclePlaced", run.Screen());

        // the editor's spline tools: a point added past the end, then the gizmo passes
        var widget = cached.SplineWidget;
        widget.Spline.AddPoint();
        Near(new Vector3(10, 0, 80), widget.transform.GetChild(4).position);
        var road = Find<SplineRoad>("Road");
        foreach (var c in new Component[] { widget, road })
            c.GetType().GetMethod("OnDrawGizmos", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, null);
        Assert.Equal(2 * widget.Spline.Cache.Count, road.Cache.Count);
        Assert.Equal(8f, Vector3.Distance(road.Cache[0], road.Cache[1]), 3);
    }

    [Fact]
    public void Transform_helpers_follow_blend_and_switch_placements()
    {
        var run = Load("transforms", editor: true);
        run.Do("wait 1.2");
        Near(new Vector3(30, 10, 0), Engine.FindByPath("Linked", false).transform.position);
        Near(new Vector3(23, 0, 50), Engine.FindByPath("Blended", false).transform.position);
        run.Do("key F9", "key F10"); // F10's list is left unset in the level: the engine loads it empty
        Assert.Null(Engine.FindByPath("UI/ToggledByF9", false));
        Assert.DoesNotContain("Exception", run.Log);

        // the editor's tools: collect the difference of two layouts, then switch between them
        var a = new GameObject("A").transform;
        var b = new GameObject("B").transform;
        new GameObject("Lamp").transform.parent = a;
        new GameObject("Lamp") { transform = { parent = b, localPosition = new Vector3(1, 2, 3) } }.ToString();
        new GameObject("tool").AddComponent<TransformsCollecter>().Difference(a, b);
        var adapter = a.Find("Lamp").GetComponent<TransformsAdapter>();
        adapter.ToPC();
        Near(new Vector3(1, 2, 3), adapter.transform.localPosition);
        adapter.ToOVR();
        Near(Vector3.zero, adapter.transform.localPosition);

        var sync = b.gameObject.AddComponent<Unity.Components.Scene.SyncTransforms>();
        sync.Source = a;
        sync.Sync();
        Near(Vector3.zero, b.Find("Lamp").localPosition);
    }

    [Fact]
    public void MetaTreeViewDebug_builds_its_own_map_in_the_metagame_level_and_removes_itself_elsewhere()
    {
        var run = Load("metagame");
        run.Do("wait 5"); // the flight to the root
        var tree = GameRun.Model.MetaModel.Tree;
        int rows = tree.Rows.Count;
        var next = tree.Rows[tree.RootNodeLineIndex + 1][0];
        var view = Object.FindObjectsOfType<App.Views.Meta.NodeView>().First(v => v.Node == next);
        run.Do("click " + view.name, "wait 5");
        Assert.Same(next, tree.RootNode);
        Assert.Equal(rows + 1, tree.Rows.Count);
        Assert.DoesNotContain("Exception", run.Log);

        var other = Path.Combine(Path.GetTempPath(), "other-level-" + System.Environment.ProcessId + ".json");
        File.Copy(Path.Combine(Application.dataPath, "..", "tests", "Game.Tests", "Scenes", "metagame.json"), other, true);
        run = new GameRun(other);
        run.Do("wait 0.5");
        File.Delete(other);
        Assert.Empty(Object.FindObjectsOfType<App.Views.Meta.MetaTreeViewDebug>());
        Assert.Null(GameRun.Model); // it never started
        Assert.DoesNotContain("Exception", run.Log);
    }
}
