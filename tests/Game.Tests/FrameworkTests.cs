// The project's own framework as the game uses it: scene binding, state controllers, weak events,
// the A* path over a GraphController's children and the editor's TransformsCollecter.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using App.Controllers;
using App.Data;
using App.Models;
using Unity.Components.Scene;
using Unity.Components.Transforms;
using UnityEngine;
using UnityEngine.UI;
using Unity.Utils;
using Text = UnityEngine.UI.Text;
using Xunit;

/// <summary>
/// Tests that build their own scene call Engine.Reset first, so objects from other tests don't
/// answer a search.
/// </summary>
public class FrameworkTests
{
#pragma warning disable CS0649 // the binding fixtures are filled by reflection
    /// <summary>
    /// Fields BindObjects fills by path or, without one, by type; with the true flag on Effect the
    /// component is expected to be added to the found object.
    /// </summary>
    class ViewBindings
    {
        [SceneBind("Head/Main Camera")] public Camera Camera;
        [SceneBind("Head/Main Camera", true)] public ScreenEffect Effect;
        [SceneBind("CameraUI")] public Canvas InactiveCanvas;
        /// <summary>
        /// No path: found by type anywhere in the scene.
        /// </summary>
        [SceneBind] public GraphController ByType;
        /// <summary>
        /// No SplineNode exists, so the test expects one created on Scene.DefaultComponentsBase.
        /// </summary>
        [SceneBind] public SplineNode Created;
        /// <summary>
        /// A path that matches nothing leaves the field null and out of the returned list.
        /// </summary>
        [SceneBind("Nowhere")] public Canvas Missing;
    }

    /// <summary>
    /// Bound under a base transform: Score's path is read inside it, GlobalScore's third argument
    /// true sends its path to the whole scene, and Icon, with no path, is found by type inside the
    /// base.
    /// </summary>
    class ScreenBindings
    {
        [SceneBind("Panel/Score")] public Text Score;
        [SceneBind("HUD/Score", false, true)] public Text GlobalScore;
        [SceneBind(false)] public Image Icon;
    }

#pragma warning restore CS0649

    /// <summary>
    /// Counts each override's calls; Finish exposes the protected FireStateDone to the test.
    /// </summary>
    class State : StateController
    {
        public int Inits, Enables, Disables;
        protected override void OnInit() { Inits++; }
        protected override void OnACEnabled() { Enables++; }
        protected override void OnACDisabled() { Disables++; }
        public void Finish() { FireStateDone(); }
    }

    /// <summary>
    /// Handlers that record what each event passed; the static counters are reset by the tests that
    /// read them.
    /// </summary>
    class Listener
    {
        public static int DeadCalls, StaticCalls;
        public int Changes;
        public Listener Next;
        public ScenarioState State;
        public Item Item;
        public StateController Done;
        public void OnChanged() { Changes++; }
        public void OnState(ScenarioState o, ScenarioState n) { State = n; }
        public void OnItem(Item i) { Item = i; }
        public void OnDone(StateController s) { Done = s; }
        public void OnDead() { DeadCalls++; }
        public static void OnStatic() { StaticCalls++; }
        public void OnDropNext() { Next = null; GC.Collect(); } // the collection comes while it runs
    }

    [Fact]
    public void SceneBind_finds_nested_paths_inactive_objects_and_types_and_creates_what_is_missing()
    {
        Engine.Reset();
        var head = new GameObject("Head");
        head.transform.parent = new GameObject("Player").transform;
        var cameraObject = new GameObject("Main Camera");
        cameraObject.transform.parent = head.transform;
        var camera = cameraObject.AddComponent<Camera>();
        var ui = new GameObject("CameraUI");
        var canvas = ui.AddComponent<Canvas>();
        // The canvas's object is inactive before binding; the test expects it found anyway.
        ui.SetActive(false);
        var graph = new GameObject("graph").AddComponent<GraphController>();

        var b = new ViewBindings();
        var bound = SceneBindContainer.BindObjects(b);

        Assert.Same(camera, b.Camera);
        Assert.Same(cameraObject, b.Effect.gameObject);
        Assert.Same(canvas, b.InactiveCanvas);
        Assert.Same(graph, b.ByType);
        Assert.Same(Scene.DefaultComponentsBase, b.Created.gameObject);
        Assert.Null(b.Missing);
        // Five of the six fields are bound; Missing is the one left out.
        Assert.Equal(5, bound.Count);
    }

    [Fact]
    public void SceneBind_under_a_base_looks_inside_it_unless_told_to_search_globally()
    {
        Engine.Reset();
        var screen = new GameObject("RacingEndScreen");
        var panel = new GameObject("Panel");
        panel.transform.parent = screen.transform;
        var score = new GameObject("Score");
        score.transform.parent = panel.transform;
        var inner = score.AddComponent<Text>();
        var icon = panel.AddComponent<Image>();
        // The base itself is inactive; binding inside it is still expected to work.
        screen.SetActive(false);
        var hudScore = new GameObject("Score");
        hudScore.transform.parent = new GameObject("HUD").transform;
        var outer = hudScore.AddComponent<Text>();

        var b = new ScreenBindings();
        SceneBindContainer.BindObjects(b, screen.transform);

        Assert.Same(inner, b.Score);
        // Panel/Score under the base and HUD/Score outside it share the name Score; each field
        // gets its own.
        Assert.Same(outer, b.GlobalScore);
        Assert.Same(icon, b.Icon);
    }

    [Fact]
    public void StateController_inits_once_and_finishes_only_while_enabled()
    {
        Engine.Reset();
        var s = new GameObject("state").AddComponent<State>();
        var l = new Listener();

        s.Init(); // as Controller.OnInit: Init, Disable, then listen for StateDone
        Assert.True(s.IsEnabled);
        s.Disable();
        s.StateDone.AddListener(l.OnDone);
        // A second Init runs OnInit no more and doesn't enable the state again.
        s.Init();
        Assert.Equal(1, s.Inits);
        Assert.Equal(1, s.Disables);
        Assert.False(s.IsEnabled);

        // While disabled, finishing fires nothing.
        s.Finish();
        Assert.Null(l.Done);

        // Enabling calls OnACEnabled once and asks for a visual update; a finish now reaches the
        // listener with the state itself.
        s.Enable();
        Assert.True(s.IsEnabled);
        Assert.True(s.IsVisualUpdateRequired);
        Assert.Equal(1, s.Enables);
        s.Finish();
        Assert.Same(s, l.Done);
    }

    // Subscribes from another frame, as the game's OnInit methods do, so no delegate is left on
    // the test's stack; the listener nobody keeps is collectable.
    [MethodImpl(MethodImplOptions.NoInlining)]
    static void Listen(Model m, Listener l)
    {
        m.Changed.AddListener(l.OnChanged);
        m.StateChanged.AddListener(l.OnState);
        m.ItemAddedEvent.AddListener(l.OnItem);
        // Only the event refers to this listener, so a collection can take it.
        m.Changed.AddListener(new Listener().OnDead);
    }

    [Fact]
    public void WeakEvent_calls_live_listeners_after_a_collection_and_skips_collected_ones()
    {
        var m = new Model();
        var l = new Listener();
        Listen(m, l);
        Listener.DeadCalls = 0;

        // Collect, wait for finalizers, collect again: the usual way to reclaim what is
        // unreachable before the events fire.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();

        // One state change reaches both StateChanged and Changed, as l.Changes of 1 shows.
        m.UpdateState(ScenarioState.Racing);
        var item = new Item();
        m.ItemAddedEvent.Invoke(item);

        Assert.Equal(ScenarioState.Racing, l.State);
        Assert.Equal(1, l.Changes);
        Assert.Same(item, l.Item);
        // The collected listener is not called, so the event does not keep its listeners alive.
        Assert.Equal(0, Listener.DeadCalls);
        // Keeps l reachable up to here, so only the unnamed listener can be collected.
        GC.KeepAlive(l);
    }

    [Fact]
    public void WeakEvent_calls_a_static_listener_until_it_is_removed()
    {
        var m = new Model();
        Listener.StaticCalls = 0;
        // A static method has no target object; it is still called until removed, giving one call
        // across the two updates.
        m.Changed.AddListener(Listener.OnStatic);
        m.Update();
        m.Changed.RemoveListener(Listener.OnStatic);
        m.Update();

        Assert.Equal(1, Listener.StaticCalls);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static void ListenInTurn(Model m, Listener first, Listener last)
    {
        // Listeners in order: first drops Next and collects, then Next's handler, then last.
        first.Next = new Listener();
        m.Changed.AddListener(first.OnDropNext);
        m.Changed.AddListener(first.Next.OnDead);
        m.Changed.AddListener(last.OnChanged);
    }

    [Fact]
    public void WeakEvent_skips_a_listener_collected_while_an_earlier_one_runs_and_calls_the_rest()
    {
        var m = new Model();
        var first = new Listener();
        var last = new Listener();
        ListenInTurn(m, first, last);
        Listener.DeadCalls = 0;

        // During this call Next is collected; the event skips it and still calls last.
        m.Update();

        Assert.Equal(0, Listener.DeadCalls);
        Assert.Equal(1, last.Changes);
        GC.KeepAlive(first);
    }

    [Fact]
    public void AStar_through_GraphController_takes_the_shortest_way_not_the_fewest_hops()
    {
        Engine.Reset();
        var graph = new GameObject("graph").AddComponent<GraphController>();
        Func<float, float, GraphNode> add = (x, y) =>
        {
            var go = new GameObject("p");
            go.transform.parent = graph.transform;
            go.transform.position = new Vector3(x, y, 0);
            return go.AddComponent<GraphNode>();
        };
        // a to high to d is two legs of √50 ≈ 7.07 each; a to c to e to d is √10 + 4 + √10 ≈ 10.3.
        var a = add(0, 0); var high = add(5, 5); var c = add(3, -1); var e = add(7, -1); var d = add(10, 0);
        var lone = add(0, 20);
        a.OutLinks.Add(high); high.OutLinks.Add(d);        // two hops, 14.1 long
        a.OutLinks.Add(c); c.OutLinks.Add(e); e.OutLinks.Add(d); // three hops, 10.3 long
        graph.TryBuildGraph(); // as the editor's gizmo pass does; GetPath(GraphNode, GraphNode) reads Node before building

        Assert.Equal(new[] { a, c, e, d }, graph.GetPath(a, d).Select(n => n.DataNode));
        // Links are only added as OutLinks, yet the path back from d to a is expected to be the
        // same route reversed.
        Assert.Equal(new[] { d, e, c, a }, graph.GetPath(d, a).Select(n => n.DataNode));
        // lone has no links, so no path exists and the result is null.
        Assert.Null(graph.GetPath(a, lone));
    }

    [Fact]
    public void TransformsCollecter_pairs_same_named_siblings_in_order()
    {
        Engine.Reset();
        var a = new GameObject("SetVR").transform;
        var b = new GameObject("SetPC").transform;
        foreach (var root in new[] { a, b })
            for (int i = 0; i < 2; i++)
                new GameObject("Lamp").transform.parent = root;
        // Only the second lamp under SetPC differs from its SetVR partner.
        b.GetChild(1).localPosition = new Vector3(1, 2, 3);

        new GameObject("tool").AddComponent<TransformsCollecter>().Difference(a, b);

        // Pairs that match get no adapter; the second pair gets one that records the PC lamp's
        // position (1, 2, 3).
        Assert.Null(a.GetChild(0).GetComponent<TransformsAdapter>());
        Assert.Equal(new Vector3(1, 2, 3), a.GetChild(1).GetComponent<TransformsAdapter>().PC.Position);
    }
}
