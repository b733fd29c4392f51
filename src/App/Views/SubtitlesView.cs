/*
 * Shows the view model's current dialog line as localized subtitle text whenever DialogChanged
 * fires, and hides the text when there is no dialog.
 */
namespace App.Views
{
	using Localization;
	using Unity.Components.SoundsManager;
	using UnityEngine.UI;
	using UnityEngine;

	public class SubtitlesView : ActiveComponent
	{
		[SceneBind("CameraUI/Subtitles")] private Text _text;

		protected override void OnInit()
		{
			SceneBindContainer.BindObjects(this);
			
			_viewModel.DialogChanged.AddListener(OnDialogChanged);
		}

		private void OnDialogChanged()
		{
			var dialog = _viewModel.CurrentDialog;
			if (dialog != null)
			{
				// The message sound plays only when the text was hidden, so replacing one shown
				// line with another is silent.
				if (!_text.enabled)
				{
					Sound.PlayUI(SoundConfig.Message);
				}
				_text.text = TextResources.GetString(dialog.Id);
				_text.enabled = true;
			}
			else
			{
				_text.text = string.Empty;
				_text.enabled = false;
			}
		}
	}
}
