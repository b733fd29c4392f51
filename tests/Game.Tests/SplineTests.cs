// The path maths a race rests on: the Hermite spline through a widget's children, the cache of
// evenly spaced points that CachedSpline bakes from it, and PipeObjects placed on the tube wall.
using UnityEngine;
using Utils.Splines;
using Utils.Splines.Pipes;
using Xunit;

public class SplineTests
{
    /// <summary>
    /// Four nodes make three open segments or four closed ones. Open node k therefore sits at t =
    /// k/3, and closed node k at t = k/4.
    /// </summary>
    static readonly Vector3[] Bend = { new Vector3(0, 0, 0), new Vector3(40, 0, 0), new Vector3(80, 0, 40), new Vector3(80, 0, 80) };

    /// <summary>
    /// Each node becomes a child GameObject of the widget, and the nodes are placed in the order
    /// given.
    /// </summary>
    static SplineWidget Widget(params Vector3[] nodes)
    {
        var w = new GameObject("spline").AddComponent<SplineWidget>();
        foreach (var p in nodes)
            new GameObject("n") { transform = { parent = w.transform } }.transform.position = p;
        return w;
    }

    static Pipe BentPipe(float radius)
    {
        var w = Widget(Bend);
        var cached = w.gameObject.AddComponent<CachedSpline>();
        // A segment length of 2 asks the cache for points spaced about 2 units apart along the
        // curve.
        cached.SegmentLength = 2;
        cached.CreateCache(w);
        var pipe = w.gameObject.AddComponent<Pipe>();
        pipe.Radius = radius;
        pipe.Spline = cached;
        return pipe;
    }

    /// <summary>
    /// Compares positions by distance rather than by exact equality, since spline evaluation gives
    /// float results.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float eps = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) < eps, expected + " != " + actual);
    }

    [Fact]
    public void Spline_runs_through_its_nodes_open_and_closed()
    {
        Engine.Reset();
        var w = Widget(Bend);
        var open = w.Spline;
        for (int k = 0; k < Bend.Length; k++)
            Near(Bend[k], open.GetPositionAt(k / 3f));
        // Catmull-Rom halfway between nodes 1 and 2: (-p0 + 9 p1 + 9 p2 - p3) / 16.
        Near(new Vector3(62.5f, 0, 17.5f), open.GetPositionAt(0.5f));

        // The closed spline is built on the same node transforms as the open one.
        var closed = new Spline(w.transform) { Closed = true };
        for (int k = 0; k < Bend.Length; k++)
            Near(Bend[k], closed.GetPositionAt(k / 4f));
        // The closing segment, from the last node back to the first.
        Near(new Vector3(37.5f, 0, 42.5f), closed.GetPositionAt(0.875f));
    }

    [Fact]
    public void Uniform_resamples_the_nodes_and_samples_the_new_curve_afresh()
    {
        Engine.Reset();
        foreach (var closed in new[] { false, true })
        {
            var w = Widget(Bend);
            var s = new Spline(w.transform) { Closed = closed };
            s.RebuildCurve();
            s.Uniform(0.001f, 10);
            // open: one segment per pair of nodes, ending at the last node; closed: one per node, back to the first
            int segments = closed ? s.Nodes.Count : s.Nodes.Count - 1;
            // Each segment contributes Division + 1 cache points. For example, the open case has 3
            // segments, so it holds 3(Division + 1) points.
            Assert.Equal(segments * (s.Division + 1), s.Cache.Count);
            Near(s.Nodes[0].position, s.Cache[0].position);
            Near(s.Nodes[closed ? 0 : s.Nodes.Count - 1].position, s.Cache[s.Cache.Count - 1].position);
            Assert.NotEqual(s.Nodes[0].position, s.Nodes[s.Nodes.Count - 1].position); // a closed curve's end is its start, not one more node
        }
    }

    [Fact]
    public void Spline_normal_is_a_unit_side_vector_also_where_the_path_climbs_straight_up()
    {
        Engine.Reset();
        var bend = Widget(Bend).Spline;
        // This path runs straight up, parallel to the reference up vector passed to GetNormalAt.
        // That is the degenerate case for a side vector.
        var climb = Widget(new Vector3(0, 0, 0), new Vector3(0, 10, 0), new Vector3(0, 20, 0)).Spline;
        foreach (var s in new[] { bend, climb })
            foreach (var t in new[] { 0f, 0.3f, 0.7f, 1f })
            {
                var n = s.GetNormalAt(t, Vector3.up);
                // The third argument is a precision in decimal places, so the magnitude must round
                // to 1.000.
                Assert.Equal(1f, n.magnitude, 3);
                Assert.Equal(0f, Vector3.Dot(n, s.GetTangentAt(t)), 3);
            }
    }

    [Fact]
    public void CachedSpline_spaces_points_a_segment_apart_and_blends_between_them()
    {
        Engine.Reset();
        var cached = BentPipe(3).Spline;
        var pts = cached.Points;
        int n = pts.Count;

        Near(Bend[0], pts[0].position);
        // The last cached point gets a looser tolerance than the first.
        Near(Bend[3], pts[n - 1].position, 0.1f);
        for (int i = 1; i < n - 1; i++)
        {
            Assert.InRange(Vector3.Distance(pts[i - 1].position, pts[i].position), 1.95f, 2.05f);
            // Point i carries T = i/n, where n is the point count. The loop covers only the
            // interior points.
            Assert.Equal(i / (float)n, pts[i].T, 5);
        }

        for (float t = 0; t <= 1f; t += 0.1f)
        {
            var p = cached.GetPointFromCache(t);
            Assert.Equal(0f, Vector3.Dot(p.normal.normalized, p.tangent.normalized), 2);
        }
        // Sampling halfway between two cached parameters must return a blended point. With the
        // 2-unit spacing, that point lies about 1 unit from each neighbour rather than snapping
        // onto either.
        int mid = n / 2;
        var between = cached.GetPointFromCache((mid + 0.5f) / n).position;
        Assert.InRange(Vector3.Distance(between, pts[mid].position), 0.9f, 1.1f);
        Assert.InRange(Vector3.Distance(between, pts[mid + 1].position), 0.9f, 1.1f);
    }

    [Fact]
    public void PipeObject_sits_on_the_tube_wall_facing_along_the_path()
    {
        Engine.Reset();
        var pipe = BentPipe(3);
        var obj = new GameObject("bonus").AddComponent<PipeObject>();
        obj.T = 0.5f;
        Engine.Frame(); // Start finds the pipe in the scene and places the object

        Assert.True(obj.Started);
        var centre = pipe.Spline.GetPointFromCache(0.5f);
        var offset = obj.transform.position - centre.position;
        // The offset from the centre line equals the pipe radius of 3 and lies across the tangent,
        // so the object sits on the wall.
        Assert.Equal(3f, offset.magnitude, 2);
        Assert.Equal(0f, Vector3.Dot(offset, centre.tangent.normalized), 2);
        Near(centre.tangent.normalized, obj.transform.forward, 0.01f);

        // A half turn mirrors the object through the centre, which puts it at centre minus the old
        // offset.
        obj.Angle = 180;
        obj.UpdateTransform();
        Near(centre.position - offset, obj.transform.position);
    }

    [Fact]
    public void Pipe_groups_ring_and_row_their_children()
    {
        Engine.Reset();
        var pipe = BentPipe(3);
        var ring = new GameObject("ring").AddComponent<PipeRadialGroup>();
        ring.T = 0.3f;
        // Four ring children are expected to be spread 90 degrees apart, starting from the ring's
        // own angle.
        var ringKids = new PipeObject[4];
        for (int i = 0; i < 4; i++)
            (ringKids[i] = new GameObject("r" + i).AddComponent<PipeObject>()).transform.parent = ring.transform;

        var row = new GameObject("row").AddComponent<PipeLinearGroup>();
        row.T = 0.2f;
        // The test expects a ChildDistance of 50 to step each row child's T by 0.05, starting at
        // the group's T of 0.2.
        row.ChildDistance = 50;
        row.AngleRange = 90;
        // Both keys have slope 1 from (0,0) to (1,1), which makes the curve linear. Child i then
        // gets angle row.Angle + (i/3)·90, which is 0, 30 and 60 degrees past the group angle.
        row.ChildAngleDistributuionCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        var rowKids = new PipeObject[3];
        for (int i = 0; i < 3; i++)
            (rowKids[i] = new GameObject("l" + i).AddComponent<PipeObject>()).transform.parent = row.transform;

        Engine.Frame();

        var centre = pipe.Spline.GetPointFromCache(0.3f).position;
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(ring.Angle + 90 * i, ringKids[i].Angle, 3);
            Assert.Equal(3f, Vector3.Distance(ringKids[i].transform.position, centre), 2);
        }
        // Children 0 and 2 sit 180 degrees apart, so their positions sum to twice the centre.
        Near(2 * centre, ringKids[0].transform.position + ringKids[2].transform.position);

        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(0.2f + 0.05f * i, rowKids[i].T, 4);
            float angle = row.Angle + row.ChildAngleDistributuionCurve.Evaluate(i / 3f) * 90;
            Vector3 pos; Quaternion rot;
            // The expected pose is recomputed through the same static placement call, using each
            // child's own T and angle.
            PipeObject.CalculateTransform(pipe.Spline, rowKids[i].T, angle, 3, out pos, out rot);
            Near(pos, rowKids[i].transform.position);
        }

        // A turning ring moves its children round: a quarter turn puts child 0 where child 1 was.
        var quarter = ringKids[1].transform.position;
        // A speed of 90 over a run of 1 turns the ring by 90 degrees. The 0.2 tolerance allows for
        // stepping in frames.
        ring.RotationSpeed = 90;
        Engine.Run(1f);
        Near(quarter, ringKids[0].transform.position, 0.2f);
    }
}
