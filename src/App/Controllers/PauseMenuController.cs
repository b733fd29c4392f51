/*
 * Shows and hides the pause menu and freezes play while paused. Pausing sets Time.timeScale to 0
 * and pauses UI sound, and unpausing restores scale 1.
 */
using App.Views;
using Unity.Components;
using Unity.Components.SoundsManager;
using UnityEngine;

namespace App.Controllers
{
    public class PauseMenuController : ActiveComponent
    {
        /// <summary>
        /// Derived from timeScale, so any code that sets it to 0 counts as paused.
        /// </summary>
        public static bool IsPaused
        {
            get { return Time.timeScale == 0; }
        }

        [SceneBind("PauseMenu", true)]
        private PauseMenuView _menuView;

        protected override void OnInit()
        {
            base.OnInit();
            SceneBindContainer.BindObjects(this);

            _menuView.Init();
            _menuView.Disable();

            _menuView.CloseMenu.AddListener(OnCloseMenu);
            _viewModel.PauseMenuSwitched.AddListener(OnPauseMenuSwitched);
            _viewModel.PauseMenuInput.AddListener(OnPauseMenuInput);
        }

        private void OnPauseMenuSwitched(bool enabled)
        {
            Pause(enabled);
        }

        public static void Pause(bool enabled)
        {
            Time.timeScale = enabled ? 0 : 1;
            if (enabled)
                Sound.PauseUI();
            else Sound.UnPauseUI();
        }

        /// <summary>
        /// Only hides the view. Time scale changes through PauseMenuSwitched, not here.
        /// </summary>
        private void OnCloseMenu()
        {
            _menuView.Disable();
        }

        /// <summary>
        /// Menu input is ignored while a view fade is running.
        /// </summary>
        private void OnPauseMenuInput()
        {
            if (!_view.IsFadeInProgress)
                _menuView.Switch();
        }
    }
}
