/*
 * Spreads its child PipeObjects evenly around the tube at the group's T, and turns the whole ring
 * over time when RotationSpeed is not zero.
 */
using UnityEngine;

namespace Utils.Splines.Pipes
{
    [ExecuteInEditMode]
    public class PipeRadialGroup : PipeObject
    {
        // Use this for initialization
        void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        void Update()
        {
            if (RotationSpeed != 0) {
                // Angle grows by RotationSpeed degrees per second of frame time; a speed of zero
                // skips updating entirely.
                Angle += UnityEngine.Time.deltaTime*RotationSpeed;
                UpdateTransform();
            }
        }

        public override void UpdateTransform()
        {
            int childCount = Children.Count;
            int i = 0;

            // Children get equal shares of a full turn: 4 children sit at Angle, +90, +180 and
            // +270.
            float childAngleStep = 360f/childCount;

            float t = T;

            base.UpdateTransform();

            foreach (PipeObject childObject in Children) {
                childObject.T = t;
                childObject.Pipe = Pipe;
                childObject.Angle = Angle + childAngleStep*i;
                // The ring's speed is passed on to each child.
                childObject.RotationSpeed = RotationSpeed;

                childObject.UpdateTransform();

                i++;
            }
        }
    }
}
