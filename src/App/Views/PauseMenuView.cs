/*
 * A pause menu with resume, close, exit game, exit app and a VR view toggle, each bound by a path
 * under this transform. Enabling or disabling it reports the state through the view model's
 * PauseMenuSwitched and refreshes the toggle. Buttons that leave the menu first act through the
 * controller and then raise CloseMenu for the owner to hide it.
 */
namespace App.Views
{
	using UnityEngine;
	using Unity.Components.Scene;
	using UnityEngine.UI;
	using Models;
	using Unity.Components.Events;
	using Unity.Components.Logs;

	public class PauseMenuView : BasicView
	{
		[SceneBind("CloseButton", true)]
		private TargetedUI _closeButton;

		[SceneBind("ResumeButton", true)]
		private TargetedUI _resumeButton;

		[SceneBind("ExitGameButton", true)]
		private TargetedUI _exitGameButton;

		[SceneBind("ExitAppButton", true)]
		private TargetedUI _exitAppButton;

		[SceneBind("ViewControlToggle", true)]
		private TargetedUI _viewControlButton;

		[SceneBind("ViewControlToggle")]
		private Image _viewControlToggle;

		[SceneBind("ViewControlToggle/ToggleOn")]
		private Image _viewControlToggleOn;

		[SceneBind("ViewControlToggle/ButtonText")]
		private Text _viewControlToggleText;
		
		/// <summary>
		/// Holds the label text as it was in OnInit, so the " On" or " Off" suffix is added to it
		/// fresh each time instead of piling up.
		/// </summary>
		private string _viewControlBaseText = string.Empty;

		/// <summary>
		/// Raised by resume, close, exit game and exit app, each after its own action.
		/// </summary>
		public WeakEvent CloseMenu = new WeakEvent();


		protected override void OnInit()
		{
			base.OnInit();

			SceneBindContainer.BindObjects(this, transform);

			_viewControlButton.OnActivated.AddListener(OnViewControl);
			_exitAppButton.OnActivated.AddListener(OnExitAppButton);
			_exitGameButton.OnActivated.AddListener(OnExitGameButton);
			_resumeButton.OnActivated.AddListener(OnResumeButton);
			// Close and resume share one handler and do the same thing.
			_closeButton.OnActivated.AddListener(OnResumeButton);

			_viewControlBaseText = _viewControlToggleText.text;
			RedrawViewControl();
		}

		protected override void OnACDisabled()
		{
			RedrawViewControl();

			_viewModel.PauseMenuSwitched.Invoke(false);
			
			base.OnACDisabled();
		}

		protected override void OnACEnabled()
		{
			RedrawViewControl();
			
			_viewModel.PauseMenuSwitched.Invoke(true);
			
			base.OnACEnabled();
		}

		private void OnResumeButton(TargetedUI sender)
		{
			CloseMenu.Invoke();
		}

		private void OnExitGameButton(TargetedUI sender)
		{
			_controller.RestartApp(false);
			CloseMenu.Invoke();
		}

		private void OnExitAppButton(TargetedUI sender)
		{
			_controller.ExitApp();
			CloseMenu.Invoke();
		}

		/// <summary>
		/// Switches between VR and plain camera mode based on the current mode, then redraws so the
		/// label shows the new state.
		/// </summary>
		private void OnViewControl(TargetedUI sender)
		{
			Log.Debug("OnViewControl switch");
			
			if (OVRSwitcher.IsVRModeEnabled())
			{
				OVRSwitcher.ToCamera();
			}
			else
			{
				OVRSwitcher.ToOVR();
			}
			
			RedrawViewControl();
		}

		private void RedrawViewControl()
		{
			// The toggle's "on" image and the label suffix both follow the current VR mode, not a
			// stored flag.
			var vrEnabled = OVRSwitcher.IsVRModeEnabled();
			_viewControlToggleOn.enabled = vrEnabled;
			_viewControlToggleText.text = _viewControlBaseText + (vrEnabled ? " On" : " Off");
		}
	}
}
