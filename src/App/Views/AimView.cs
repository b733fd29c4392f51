/*
 * Shows the aim reticle and the radial progress fill on the camera UI. Showing and hiding run
 * through the FadeAndSwitch coroutine, which moves the aim's alpha and finally raises
 * AimViewSwitched. _active blocks progress updates while the aim is hidden, and _interrupted stops
 * a fade that is still running. Progress comes either from direct calls or from
 * ViewModel.ProgressChanged, which OnInit subscribes to.
 */
using System.Collections;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views
{
    /// <summary>
    /// Represents aim and progress bar view
    /// </summary>
    public class AimView : BasicView
    {
        [SceneBind("CameraUI/Aim")]
        private Image _aim;

        [SceneBind("CameraUI/RadialProgress")]
        private Image _radialProgress;

        private bool _active;
        private bool _interrupted;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);

            _viewModel.ProgressChanged.AddListener(OnDataUpdated);
        }
         
        /// <summary>
        /// Hide immediately
        /// </summary>
        public void HideAim()
        {
            // The flag is set before the coroutine starts, so any fade still running exits at its
            // next check. Hiding is immediate, so the aim turns off at once and
            // AimViewSwitched(false) is raised.
            _interrupted = true;
            _active = false;

            StartCoroutine(FadeAndSwitch(false, true));

            // The bar is hidden directly, because UpdateTargetProgress ignores calls once _active
            // is false.
            _radialProgress.enabled = false;
        }

        /// <summary>
        /// Fade in
        /// </summary>
        public void ShowAim()
        {
            ShowAim(false);
        }

        public void ShowAim(bool immediate)
        {
            _interrupted = false;
            _active = true;

            StartCoroutine(FadeAndSwitch(true, immediate));
        }

        private IEnumerator FadeAndSwitch(bool enable, bool immediate)
        {
            if (_aim == null) yield break;

            if (!immediate)
            {
                Color color = _aim.color;
                Color targetColor = _aim.color;

                if (enable)
                {
                    color.a = 0;
                    targetColor.a = 1;
                }
                else
                {
                    color.a = 1;
                    targetColor.a = 0;
                }

                _aim.color = color;
                _aim.gameObject.SetActive(true);
                _aim.enabled = true;

                // Alpha changes by 1 per unscaled second, so a full fade takes about one second
                // even when time is paused. The exact comparison ends the loop because MoveTowards
                // lands exactly on the target.
                while (_aim.color.a != targetColor.a)
                {
                    // An interrupted fade exits without its final enable step and without raising
                    // AimViewSwitched.
                    if (_interrupted) yield break;

                    Color c = _aim.color;
                    c.a = Mathf.MoveTowards(c.a, targetColor.a, Time.unscaledDeltaTime);
                    _aim.color = c;
                    yield return new WaitForEndOfFrame();
                }
            }

            _aim.enabled = enable;
            _aim.gameObject.SetActive(enable);

            _viewModel.AimViewSwitched.Invoke(enable);
        }

        /// <summary>
        /// Updating radial bar
        /// </summary>
        public void UpdateTargetProgress(float value)
        {
            UpdateTargetProgress(value > 0, value);
        }

        private void OnDataUpdated()
        {
            UpdateTargetProgress(_viewModel.Progress > 0, _viewModel.Progress);
        }

        public void UpdateTargetProgress(bool enabled, float value)
        {
            // Progress received while the aim is hidden is dropped, not kept for the next show.
            if (!_active) return;

            // For example, 1.4 fills to 1 and -0.2 to 0. Callers decide enabled from the raw value
            // being above 0.
            value = Mathf.Clamp01(value);

            _radialProgress.enabled = enabled;
            _radialProgress.fillAmount = value;
        }
    }
}
