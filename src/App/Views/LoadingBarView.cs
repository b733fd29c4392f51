/*
 * Shows a radial progress image that keeps cycling while loading is active. PlayLoading and
 * StopLoading show or hide the image, and Update advances its fill each frame while playing.
 */
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views
{
    public class LoadingBarView : ActiveComponent
    {
        public float FullBarTime = 1;

        [SceneBind("CameraUI/RadialProgress")]
        private Image _radialProgress;

        private bool _isPlaying;
        private float _currentValue;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
        }

        public void PlayLoading()
        {
            _isPlaying = true;
            _radialProgress.enabled = _isPlaying;
        }

        public void StopLoading()
        {
            _isPlaying = false;
            _radialProgress.fillAmount = 0;
            _radialProgress.enabled = _isPlaying;
        }

        private void Update()
        {
            if (_isPlaying)
            {
                _radialProgress.enabled = true;
                // FullBarTime is the number of seconds per full sweep; with 1, the ring fills in
                // about a second and then wraps to 0. StopLoading clears the fill but not
                // _currentValue, so a restart continues from the last value.
                _currentValue += Time.deltaTime / FullBarTime;
                if (_currentValue >= 1)
                {
                    _currentValue = 0;
                }
                _radialProgress.fillAmount = _currentValue;
            }
        }
    }
}
