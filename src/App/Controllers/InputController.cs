/*
 * Turns raw Unity input into calls on the shared view model and keeps the on-screen pause button
 * in sync with the pause state. OnInit binds scene objects, logs connected gamepads and wires the
 * button and the view model's PauseMenuSwitched event. While IsEnabled, Update then polls mouse,
 * gamepad, Cardboard and keyboard input every frame. All pause requests go through
 * HandlePauseCall. Skip requests go through HandleActivityInterruption, which fires
 * InterruptionInput only when a skippable cut scene plays or transitions are not allowed. Two
 * static helpers report the horizontal touch position and whether a gamepad is attached.
 */
using System;
using System.IO;
using App.Models;
using Unity.Components.Logs;
using Unity.Tools;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;

namespace App.Controllers
{
    public class InputController : ActiveComponent
    {
        [SceneBind("ScreenUI/PauseButton")]
        private Button _pauseButton;
        [SceneBind("ScreenUI/PauseButton/Play")]
        private Image _playImage;
        [SceneBind("ScreenUI/PauseButton/Pause")]
        private Image _pauseImage;

        protected override void OnInit()
        {
            base.OnInit();
            // Fills the SceneBind fields above; the listener wiring below dereferences them, so it
            // has to come after this call.
            SceneBindContainer.BindObjects(this);
            foreach (var item in Input.GetJoystickNames())
            {
                Log.Debug("gamepad: {0}",item);
            }
            _pauseButton.onClick.AddListener(HandlePauseCall);
            _viewModel.PauseMenuSwitched.AddListener(OnPauseSwitched);
        }

        /// <summary>
        /// Shows the Play icon while paused and the Pause icon otherwise, so the button always
        /// offers the opposite action.
        /// </summary>
        private void OnPauseSwitched(bool pause)
        {
            if (pause)
            {
                _playImage.enabled = true;
                _pauseImage.enabled = false;
            }
            else
            {
                _playImage.enabled = false;
                _pauseImage.enabled = true;
            }
        }


        void HandlePauseCall()
        {
            _viewModel.PauseMenuInput.Invoke();
        }


        #region Update
        private bool IsInterruptibleActivityLive()
        {
            return _viewModel.IsSkippableCutScenePlaying || !_viewModel.IsTransitionAllowed;
        }
        /// <summary>
        /// Returns whether an interruption was sent, which lets callers fall back to pausing when
        /// nothing was interruptible.
        /// </summary>
        private bool HandleActivityInterruption()
        {
            var r = IsInterruptibleActivityLive();
            if (r)
            {
                _viewModel.InterruptionInput.Invoke();
            }
            return r;
        }

        private void Update()
        {
            if (IsEnabled)
            {
                if (Input.GetMouseButtonDown(0))
                    _viewModel.ClickInput.Invoke(Input.mousePosition);

                if (Input.GetKeyDown(KeyCode.JoystickButton9) || Input.GetKeyDown(KeyCode.JoystickButton7))
                {
                    HandlePauseCall();
                }
                if (Input.GetKeyDown(KeyCode.JoystickButton1) || Input.GetKeyDown(KeyCode.JoystickButton17))
                {
                    HandleActivityInterruption();
                }

               
                var t = Input.GetMouseButtonDown(0);
                // In VR, a Cardboard tilt, a trigger or a mouse click first tries to interrupt,
                // and toggles pause only if nothing is interruptible. This path is skipped
                // whenever timeScale is zero.
                if (Time.timeScale > 0 && OVRSwitcher.IsVRModeEnabled() && (Cardboard.SDK.Tilted || Cardboard.SDK.Triggered||t))
                {
                    if(!HandleActivityInterruption())
                        HandlePauseCall();
                }

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call<bool>("moveTaskToBack", true);
                }

                // Outside VR a click only interrupts, and only while the view model reports no
                // movement.
                if (!OVRSwitcher.IsVRModeEnabled() && t)
                {
                    if (!_viewModel.IsMoving)
                        HandleActivityInterruption();
                }

                if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.F10))
                {
                    // Builds a path one level above the data folder, such as
                    // dataPath/../screenshots/shot, using the platform separator.
                    ScreenShotsTool.ShotRealSize(String.Format("{0}{1}..{1}screenshots{1}shot", Application.dataPath, Path.DirectorySeparatorChar), "png");
                }

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    OVRSwitcher.Recenter();
                }
                if (Input.GetKeyDown(KeyCode.M))
                    VRSettings.showDeviceView = !VRSettings.showDeviceView;
            }

        }
        #endregion

        public static float GetTouchInput()
        {
            if (Input.touchCount>0)
            {
                // Maps the first touch's x to the range -1 to 1, so the left edge gives -1 and the
                // centre 0; for example, x=270 on a 1080-wide screen gives 2*(0.25-0.5) = -0.5.
                // With no touch it returns 0.
                var t = Input.touches[0].position.x;
                t /= Screen.width;
                return 2*(t-0.5f);
            }
            return 0;
        }

        public static bool IsGamepad()
        {
            var inputs=Input.GetJoystickNames();
            return inputs != null && inputs.Length>0;
        }
    }
}
