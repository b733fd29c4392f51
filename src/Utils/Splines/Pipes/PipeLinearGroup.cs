/*
 * Places its child PipeObjects in a row along the path and spreads their angles around the tube.
 * The row starts at the group's own T, and children are spaced ChildDistance apart in slider
 * units. Each child's angle offset comes from a curve scaled by AngleRange. UpdateTransform places
 * the group first, then sets each child's T, pipe and angle and updates it at once.
 */
using UnityEngine;

namespace Utils.Splines.Pipes
{
    [ExecuteInEditMode]
    public class PipeLinearGroup : PipeObject
    {
        /// <summary>
        /// The number of degrees. Indicates maximum angle distance between objects.
        /// </summary>
        [Range(0, 360)]
        public float AngleRange = 90;

        [Range(0, T_SCALE)]
        public float ChildDistance;

        /// <summary>
        /// Animation curve for child angle distribution.
        ///
        /// We assign AnimationCurve to value, and distribute 
        /// child objects using Evaluate() method.
        /// </summary>
        /// <remarks>
        /// NOTE: Inheritors should override CopySettings and copy this property
        /// if the array for object is used.
        /// </remarks>
        public AnimationCurve ChildAngleDistributuionCurve;

        public override void CopySettings(PipeObject other)
        {
            if (other != null) {
                base.CopySettings(other);

                // Row settings are copied only from another PipeLinearGroup; the curve is shared
                // by reference.
                var otherPg = other as PipeLinearGroup;
                if (otherPg != null) {
                    AngleRange = otherPg.AngleRange;
                    ChildDistance = otherPg.ChildDistance;
                    ChildAngleDistributuionCurve = otherPg.ChildAngleDistributuionCurve;
                }
            }
        }

        public override void UpdateTransform()
        {
            int childCount = Children.Count;
            int i = 0;

            float childStep = 1f/childCount;

            float t = T;
            // ChildDistance uses the same 0–1000 scale as Time: a distance of 5 with T = 0.2 puts
            // children at 0.2, 0.205, 0.21 and so on, and the T setter clamps children past the
            // end to 1.
            float dt = ChildDistance/T_SCALE;

            base.UpdateTransform();

            foreach (PipeObject childObject in Children) {
                childObject.T = t + i*dt;
                childObject.Pipe = Pipe;
                childObject.Angle = Angle;

                childObject.Pipe = Pipe;

                if (ChildAngleDistributuionCurve != null) {
                    // The curve is sampled at i / childCount, so 4 children use 0, 0.25, 0.5 and
                    // 0.75 and never 1; the value times AngleRange is added to the group's angle.
                    float curveValue = ChildAngleDistributuionCurve.Evaluate(childStep*i);
                    childObject.Angle = Angle + curveValue*AngleRange; 
                } else {
                    childObject.Angle = Angle;
                }

                childObject.UpdateTransform();

                i++;
            }
        }
    }
}
