/*
 * Keeps this object on the path's centre line at its PipeObject's T, turned the same way as that
 * PipeObject. In the editor it follows on every update. In play mode it is placed at Start and
 * once more after the PipeObject reports Started, since that object may not be placed yet when
 * this Start runs.
 */
using UnityEngine;

namespace Utils.Splines.Pipes
{
    [ExecuteInEditMode]
    public class PipeCircle : MonoBehaviour
    {
        
        public PipeObject PipeObject;

        /// <summary>
        /// Circle should be drawn once after the PipeObject's T parameter is 
        /// initialised.
        /// </summary>
        private bool _started;

        void Start()
        {
            DrawCircleTransform();
        }

        void Update()
        {
            if (!Application.isPlaying) {
                DrawCircleTransform();
            }

            if (!_started && PipeObject != null && PipeObject.Started) {
                DrawCircleTransform();
                _started = true;
            }
        }

        private void DrawCircleTransform()
        {
            if (PipeObject == null || PipeObject.Pipe == null) {
                return;
            }
            transform.position = PipeObject.Pipe.Spline.GetPointFromCache(PipeObject.T).position;
            transform.rotation = PipeObject.transform.rotation;
        }

    }
}
