/*
 * Races played through the player: ToTheMap starts a fresh GameRun, chooses Easy and lets the map
 * settle. Go then picks a next-row node and presses its Go, which leaves a GameStep on top of the
 * model's GameplaySteps, and MovingRacer waits until a PipeRacer moves. The helpers share nothing
 * but the static GameRun.Model, so tests call them in that order. Each test then drives frames
 * through RunUntil or Engine.Frame and checks the step's RacingResult, the racer's angle and
 * speed, or the model's resources.
 */
using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Controllers.Racing;
using App.Data;
using App.Models;
using App.Views.Meta;
using UnityEngine;
using Xunit;

public class RaceTests
{
    // Easy, then the map; the first race there is the steering tutorial, with no virus.
    static GameRun ToTheMap()
    {
        // A new GameRun deletes the saves file, so Easy has no stars and Normal stays locked; Easy
        // is the button clicked below.
        var run = new GameRun();
        Assert.True(run.RunUntil(() => GameRun.Model != null && GameRun.Model.State == ScenarioState.StartMenu));
        run.Do("wait 2", "click Carousel/StartButton", "wait 3", "click EasyButton");
        Assert.True(run.RunUntil(() => GameRun.Model.State == ScenarioState.MetaStrategy, 20));
        // A fixed span of game time, in place of the ClickableObject.IsActive check MapTests waits
        // on, so the nodes take clicks by the time Go clicks one.
        run.Do("wait 12");
        return run;
    }

    // The player picks a node of the next row and its overtip's Go: the map pushes a GameStep.
    static GameStep Go(GameRun run)
    {
        // A node of the next row, named like Ribosome_row1index0; First throws if no such NodeView
        // is drawn yet.
        var node = Object.FindObjectsOfType<NodeView>().First(n => n.name.Contains("_row1"));
        // The two-second wait lets the overtip appear before its Go button is clicked.
        run.Do("click " + node.name, "wait 2", "click OgranelleOvertip/GoButtonSelect");
        Assert.True(run.RunUntil(() => GameRun.Model.State == ScenarioState.Racing, 10));
        // The map has just pushed this race's step, so it is on top of the stack.
        return GameRun.Model.GameplaySteps.Peek();
    }

    static PipeRacer MovingRacer(GameRun run)
    {
        PipeRacer racer = null;
        // The lambda assigns racer as it tests it, so the racer found on the passing frame is the
        // one returned.
        Assert.True(run.RunUntil(() => (racer = Object.FindObjectOfType<PipeRacer>()) != null && racer.IsMoving, 40));
        return racer;
    }

    static bool EndScreenShown { get { return GameObject.Find("RacingEndScreen") != null; } }

    [Fact]
    public void A_race_to_the_chosen_node_fills_its_result_shows_the_end_screen_and_returns_to_the_next_row()
    {
        var run = ToTheMap();
        var step = Go(run);
        MovingRacer(run);
        // Up to 70 s for the end screen; the race itself is checked below to take 30 to 60 s of
        // real time.
        Assert.True(run.RunUntil(() => EndScreenShown, 70));
        var screen = run.Screen();
        Assert.Contains("RacingEndScreen/OrganelleName: \"" + step.Node.MetaObject.Data.Name + "\"", screen);
        Assert.Contains("RacingEndScreen/RacingStatsText: \"Gates hit:", screen);
        Assert.True(run.RunUntil(() => GameRun.Model.State == ScenarioState.MetaStrategy, 30));

        var r = step.RacingResult;
        var set = GameRun.Model.ComplexitySet;
        Assert.True(r.WasApplied);
        Assert.Same(step.Node.MetaObject, r.MetaObject);
        Assert.InRange(r.Realtime, 30f, 60f);
        Assert.True(r.TotalBonuses > 0);
        Assert.Equal(r.ObstacleHitCount + r.SpeedMissCount, r.FailsCount);
        // The score is computed again from the same counts and the set's racing parameters, so it
        // must match the stored one exactly.
        Assert.Equal(Logic.CalculateRacingScore(r.FailsCount, r.BonusesGathered, r.TotalBonuses, set.RacingParams), r.Score);
        Assert.InRange(r.Score, 1, 3);
        Assert.Equal(r.Score, GameRun.Model.ScoreValue); // the last segment's score, for logic events
        Assert.Equal(GameRun.Model.Resources.Points, r.EndPoints);
        // The points after the return match the model's, and they are at least the session's award
        // above the points the race started with.
        Assert.True(r.EndPoints >= r.StartPoints + set.RacingParams.PointsPerSession);
        Assert.Equal(1, GameRun.Model.FinishedGameplayStepsCount);
        // The chosen node becomes the map's new root.
        Assert.Same(step.Node, GameRun.Model.MetaModel.Tree.RootNode);
    }

    [Fact]
    public void On_a_pipe_that_turns_up_to_its_end_the_generator_places_no_slot_past_the_end_zone()
    {
        var run = ToTheMap();
        Go(run);
        MovingRacer(run);
        var pipe = Object.FindObjectOfType<Utils.Splines.Pipes.Pipe>();
        var set = GameRun.Model.ComplexitySet;
        pipe.Spline.AngleThreshold = 0; // no flat part: every slot is nudged on to the end
        // Generate runs on a worker task, so a generator that keeps nudging slots fails the test
        // when Wait times out after 10 s instead of hanging it.
        var generating = System.Threading.Tasks.Task.Run(() =>
            Object.FindObjectOfType<RacingGenerator>().Generate(set.RacingParams, null, set.RacingObjectDistribution, pipe));
        Assert.True(generating.Wait(10000));
        Assert.Empty(generating.Result.LogicItems);
    }

    [Fact]
    public void The_racer_steers_by_the_axis_by_touch_and_by_head_roll_while_view_control_is_on()
    {
        var run = ToTheMap();
        Go(run);
        var racer = MovingRacer(run);
        var head = GameObject.Find("Head").transform;
        try
        {
            float a = racer.Angle;
            run.Do("axis Horizontal 1", "wait 1", "axis Horizontal 0");
            // 0.25 x 1.25 = 0.3125 degrees a frame, times 60 frames in a second, gives 18.75.
            Assert.Equal(a + 18.75f, racer.Angle, 1); // sense 0.25 x rotation speed 1.25 a frame
            a = racer.Angle;
            run.Do("touch 480 540", "wait 1", "touch");
            Assert.Equal(a - 9.375f, racer.Angle, 1); // a touch on the left half steers left, by half
            a = racer.Angle;
            // Roll 41 is (41 - 12) / (70 - 12) = 29 / 58, half of the range, so it steers by half
            // as the touch did.
            head.localRotation = Quaternion.Euler(0, 0, 41); // half way from the 12 to the 70 degree bound
            run.Do("wait 1");
            Assert.Equal(a - 9.375f, racer.Angle, 1);
            a = racer.Angle;
            GameRun.Model.PersistentModel.IsViewControlEnabled = false;
            run.Do("wait 1");
            // The head still rolls 41 degrees, but with view control off the angle must not move.
            Assert.Equal(a, racer.Angle);
        }
        finally
        {
            // Releases the axis and the touch even when an assert above fails.
            run.Do("axis Horizontal 0", "touch");
        }
    }

    public static IEnumerable<object[]> Shields()
    {
        // Each row holds the item given, whether the race is final, the expected speed drop, the
        // fails added and the points taken; with FinalShield there is no drop and no fail, but 5
        // points are paid.
        yield return new object[] { ItemType.None, false, 12f, 1, 0f };
        yield return new object[] { ItemType.Shield, false, 6f, 1, 0f };         // 6 off the slow-down
        yield return new object[] { ItemType.FinalShield, true, 0f, 0, 5f };     // paid in protein instead
    }

    [Theory]
    [MemberData(nameof(Shields))]
    public void A_gate_hit_slows_the_racer_and_counts_as_a_fail_unless_a_shield_takes_it(ItemType item, bool final, float slowDown, int fails, float cost)
    {
        var run = ToTheMap();
        if (item != ItemType.None)
            Logic.AddItem(GameRun.Model, new Item { Data = Program.LoadStaticData().Items.First(i => i.Type == item) });
        var step = Go(run);
        var racer = MovingRacer(run);
        var gate = Object.FindObjectOfType<RacingContainer>().Items.First(o => o.RacingObject.Type == RacingObjectType.VirusGates);
        float length = racer.CachedSpline.Length;
        // T is a fraction of the spline, so 4 / length stops 4 units short of the gate.
        Assert.True(run.RunUntil(() => racer.T >= gate.RacingObject.T - 4f / length, 40));
        step.RacingParams.IsFinal = final; // as on the road to the nucleus
        var r = step.RacingResult;
        int failsBefore = r.FailsCount, hitsBefore = r.ObstacleHitCount;
        float points = GameRun.Model.Resources.Points;

        var part = gate.GetComponentsInChildren<Utils.Splines.Pipes.PipeObject>()[1];
        float speedBefore = 0, speed = 0;
        // At most 60 frames; speed is the T step times length times 60 frames a second, and
        // speedBefore keeps the frame before the hit, so their difference is the drop.
        for (int i = 0; i < 60 && gate.Active; i++)
        {
            racer.Angle = part.Angle; // steered onto a part of the turning gate
            float t = racer.T;
            Engine.Frame();
            speedBefore = speed;
            speed = (racer.T - t) * length * 60f;
        }
        Assert.False(gate.Active);
        Assert.InRange(speedBefore - speed, slowDown - 0.1f, slowDown + 0.1f); // less what easing back to the average speed takes in a frame
        Assert.Equal(failsBefore + fails, r.FailsCount);
        Assert.Equal(hitsBefore + fails, r.ObstacleHitCount);
        Assert.Equal(points - cost, GameRun.Model.Resources.Points);
    }

    [Fact]
    public void The_virus_waits_in_the_critical_zone_until_the_safe_fails_are_spent_then_catches_and_the_race_is_lost()
    {
        var run = ToTheMap();
        var medium = Program.LoadStaticData().ComplexitySets.First(s => s.Complexity == Complexity.Medium);
        // The Medium set replaces the Easy one before Go, so the race is built with its
        // parameters.
        GameRun.Model.ComplexitySet = medium; // past the tutorial race: the virus chases
        // One second of lead leaves the virus close from the start.
        GameRun.Model.Resources.Time = 1;
        var step = Go(run);
        var racer = MovingRacer(run);
        var items = Object.FindObjectOfType<RacingContainer>().Items;
        // Objects up to 5 units behind the racer still count as next, so it stays on their far
        // side while passing them.
        float behind = 5f / racer.CachedSpline.Length;
        var r = step.RacingResult;
        float closest = float.MaxValue;
        bool endScreen = false;
        Assert.True(run.RunUntil(() =>
        {
            // the player keeps to the far side of whatever comes next, so every speed pad is missed
            var next = items.Where(o => o.RacingObject.T > racer.T - behind).OrderBy(o => o.RacingObject.T).FirstOrDefault();
            if (next != null && racer.IsMoving)
                racer.Angle = next.PipeObject.Angle + 180;
            // Once the fail-object offset has passed and safe fails remain, the lowest lead is
            // recorded; the virus should hold it at SafeDistance.
            if (r.Realtime > medium.RacingParams.FailObjectOffsetTime + 1 && r.FailsCount < medium.RacingParams.SafeFailuresCount)
                closest = Mathf.Min(closest, GameRun.Model.Resources.Time);
            endScreen |= EndScreenShown;
            return GameRun.Model.State == ScenarioState.MetaStrategy;
        }, 90));

        Assert.True(r.CriticalZoneTouched);
        Assert.InRange(closest, medium.RacingParams.SafeDistance - 0.1f, medium.RacingParams.SafeDistance);
        Assert.True(r.FailsCount >= medium.RacingParams.SafeFailuresCount);
        Assert.Equal(r.FailsCount, r.SpeedMissCount);
        Assert.Equal(0, GameRun.Model.Resources.Time);
        Assert.Equal(0, r.Score);
        // A lost race skips the racing end screen and goes to the game's end screen instead.
        Assert.False(endScreen);
        Assert.True(run.RunUntil(() => run.Screen().Contains("GameEndScreen/TitleText"), 30));
    }
}
