/*
 * Shows or hides the aiming reticle for gamepad and VR play in response to view-model events.
 * Initialization binds scene objects and decides whether the aim is needed at all. Screen, flight
 * and menu events are subscribed only when it is needed, and each VR-mode change re-evaluates this
 * and subscribes or unsubscribes. Every handler funnels into Switch, which routes to Enable or
 * Disable, so the view and the base component state always change together.
 */
using App.Controllers;
using App.Data;
using App.Models;
using App.Views;
using UnityEngine;
using UnityEngine.EventSystems;

namespace App.Controllers
{
    public class AimController : ActiveComponent
    {
        [SceneBind(true)]
        AimView _view;

        [SceneBind]
        AimWatcher _aim;

        /// <summary>
        /// Holds the enabled state captured when the pause menu opens, and is restored when the
        /// menu closes.
        /// </summary>
        bool _beforePauseMenu = false;
        /// <summary>
        /// Guards Subscribe and UnSubscribe so that repeated calls never add a listener twice or
        /// remove one that was never added.
        /// </summary>
        bool _subscribed = false;

        Vector3 _mousePos = Vector3.zero;
        float _mouseCheckFreq = 2.0f;
        float _mouseCheckTime = 0.0f;

        int _minMoveFrames = 20;

        int _moveFrame = 0;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);

            _view.Init();
            // This is only a first value. The direct OnVRModeChanged call at the end of OnInit
            // recomputes it with IsVRModeEnabled and applies the matching subscription and
            // visibility.
            _viewModel.IsAimPresented = InputController.IsGamepad() || OVRSwitcher.IsOVR();
            
            // Starts hidden with the watcher off, so the aim appears only once an event or the
            // VR-mode check turns it on.
            Switch(false);
            OnAimViewSwitched(false);
            
            if (_viewModel.IsAimPresented)
            {
                Subscribe();
            }

            _viewModel.AimViewSwitched.AddListener(OnAimViewSwitched);
            _viewModel.VRModeChanged.AddListener(OnVRModeChanged);
            // Runs once now so the starting state matches the current input and VR mode instead of
            // waiting for the first change event.
            OnVRModeChanged();
        }

        void OnVRModeChanged()
        {
            _viewModel.IsAimPresented = InputController.IsGamepad() || OVRSwitcher.IsVRModeEnabled();

            // When neither a gamepad nor VR mode is present, the listeners are dropped, so scene
            // events can no longer bring the aim back.
            if (_viewModel.IsAimPresented)
            {
                Subscribe();
                Switch(true);
                OnAimViewSwitched(true);
            }
            else
            {
                UnSubscribe();
                Switch(false);
                OnAimViewSwitched(false);
            }
        }

        void UnSubscribe()
        {
            if (!_subscribed)
                return;

            _subscribed = false;

            _viewModel.NewRootDrawed.RemoveListener(OnNewRootDrawed);
            _viewModel.CarouselSwitched.RemoveListener(OnCarouselSwitched);
            _viewModel.SceneFadeStarted.RemoveListener(OnSceneFadeStarted);
            _viewModel.EndScreenWindowSwitched.RemoveListener(OnEndScreenWindowSwitched);
            _viewModel.FlightToNewNodeStarted.RemoveListener(OnFlightToNewNodeStarted);
            _viewModel.StartMenuWindowSwitched.RemoveListener(OnStartMenuWindowSwitched);
            _viewModel.PauseMenuSwitched.RemoveListener(OnPauseMenuSwitched);
        }

        void Subscribe()
        {
            if (_subscribed)
                return;

            _subscribed = true;

            _viewModel.NewRootDrawed.AddListener(OnNewRootDrawed);
            _viewModel.CarouselSwitched.AddListener(OnCarouselSwitched);
            _viewModel.SceneFadeStarted.AddListener(OnSceneFadeStarted);
            _viewModel.EndScreenWindowSwitched.AddListener(OnEndScreenWindowSwitched);
            _viewModel.FlightToNewNodeStarted.AddListener(OnFlightToNewNodeStarted);
            _viewModel.StartMenuWindowSwitched.AddListener(OnStartMenuWindowSwitched);
            _viewModel.PauseMenuSwitched.AddListener(OnPauseMenuSwitched);
        }

        void OnShootingModeSwitched(bool enabled)
        {
            if (enabled)
                Enable(true);
            else
                Disable();
        }

        void OnPauseMenuSwitched(bool enabled)
        {
            if (enabled)
            {
                // Remembers whether the aim was on; the hide-then-show that follows leaves the
                // reticle visible while the menu is open.
                _beforePauseMenu = IsEnabled;

                Switch(false);
                Switch(enabled);
            }
            else
            {
                // On close, returns to the state saved above rather than forcing the aim on or
                // off.
                Switch(_beforePauseMenu);
            }
        }

        void OnEndScreenWindowSwitched(bool enabled)
        {
            // Only the opening of the window matters; closing it leaves the aim as it is.
            if (enabled)
            {
                Switch(enabled);
            }
        }

        void OnStartMenuWindowSwitched(bool enabled)
        {
            if (enabled)
            {
                Switch(enabled);
            }
        }

        void OnFlightToNewNodeStarted()
        {
            Switch(false);
        }
        
        void OnSceneFadeStarted()
        {
            Switch(false);
        }

        void OnCarouselSwitched(bool enabled, bool isInteractible)
        {
            // A non-interactive carousel leaves the aim untouched.
            if (isInteractible)
            {
                Switch(enabled);
            }
        }

        void OnNewRootDrawed()
        {
           Switch(true);
        }

        void OnAimViewSwitched(bool enabled)
        {
            // Skipped when no AimWatcher was bound.
            if (_aim != null)
                _aim.enabled = enabled;
        }

        public override void Disable()
        {
            if (_view != null)
                _view.HideAim();

            // TryToInterrupt runs on every hide, including each Switch(false) coming from fades,
            // flights and menus.
            TriggeredTarget.TryToInterrupt();

            base.Disable();
        }

        public void Enable(bool immediate)
        {
            if (_view != null)
                _view.ShowAim(immediate);

            base.Enable();
        }

        /// <summary>
        /// All event-driven switches show the aim non-immediately; only a direct Enable(true) shows
        /// it immediately.
        /// </summary>
        public void Switch(bool enabled)
        {
            if (enabled)
                Enable(false);
            else 
                Disable();
        }
    }
}
