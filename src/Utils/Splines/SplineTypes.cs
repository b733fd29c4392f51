/*
 * A spline exposes cached point data and can rebuild its curve; segments are first, last or
 * middle.
 */
using System.Collections.Generic;

namespace Utils.Splines
{
    public interface ISpline
    {
        List<SplinePointData> Cache { get; }
        void RebuildCurve();
    }

    public enum SplineSegmentType
    {
        First,
        Last,
        Middle
    }
}
