using System;
using App.Data;
using Unity.Components.Events;
using Logic = App.Controllers.Logic;

namespace App.Views
{
    /// <summary>
    /// Runs the Start carousel, then the Intro carousel, then the Intro cut scene. The Start
    /// carousel is skipped on a restart or in a debug build, which goes straight to Intro. Each
    /// hook removes its own listener before acting, so the Intro carousel's cycles do not restart
    /// it. Pressing the start button disables the carousel, requests flight and hands the callback
    /// to the cut scene.
    /// </summary>
    public class IntroComplexEffect : ComplexEffect
    {
        public override void Play(Action<bool> callback)
        {
            base.Play(callback);
            _carousel.Enable();
            if (!Logic.IsRestarted(_model) && !UnityEngine.Debug.isDebugBuild)
            {
                _carousel.Play(CarouselType.Start);
            }
            else
            {
                OnCarouselCycleDone();
            }
        }

        /// <summary>
        /// Called directly or after the Start carousel's first cycle; removing the listener first
        /// keeps later Intro cycles from replaying Intro.
        /// </summary>
        protected override void OnCarouselCycleDone()
        {
            _carousel.OnCycleDone.RemoveListener(OnCarouselCycleDone);
            _carousel.Play(CarouselType.Intro);
        }

        protected override void OnCarouselDone()
        {
            _carousel.OnInterrupted.RemoveListener(OnCarouselDone);
            _carousel.Disable();
            _viewModel.StartFlight.Invoke();
            _cutScene.Play(CutScene.Intro, _callback);
        }
    }
}
