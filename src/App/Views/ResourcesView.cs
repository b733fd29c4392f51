/*
 * Shows the player's time resource in the left counter and points in the right. It redraws
 * whenever the model's resources change or the view model asks for a redraw, but writes text only
 * while it is enabled. Each counter can be replaced by a "hidden" text when the view model says
 * not to show it.
 */
namespace App.Views {
	using UnityEngine;
	using Unity.Components.Scene;
	using UnityEngine.UI;

	public class ResourcesView : ActiveComponent
	{
		[SceneBind("LeftCounter")]
		private Transform _leftCounter;

		[SceneBind("RightCounter")]
		private Transform _rightCounter;

		[SceneBind("LeftCounter/Counter")]
		private Text _leftText;

		[SceneBind("RightCounter/Counter")]
		private Text _rightText;

		protected override void OnInit()
		{
			SceneBindContainer.BindObjects(this);

			_model.Resources.Changed.AddListener(OnMainResourcesChainged);
			_viewModel.ResourcesRedrawRequest.AddListener(OnMainResourcesChainged);
        }

		private void OnDestroy()
		{

		}
		
		public override void Enable()
		{
			BasicView.SetActive(_leftCounter.gameObject, null, true);
			BasicView.SetActive(_rightCounter.gameObject, null, true);
			base.Enable();
			// Refreshes right after enabling, because changes that came in while the view was
			// disabled were not drawn.
			OnMainResourcesChainged();
		}

		public override void Disable()
		{
			BasicView.SetActive(_leftCounter.gameObject, null, false);
			BasicView.SetActive(_rightCounter.gameObject, null, false);
			base.Disable();
		}
	
		private void OnMainResourcesChainged()
		{
			if (IsEnabled)
			{
				if (_viewModel.ShowTimeResource)
				{
					// Truncated to tenths and formatted with one decimal; for example, 12.39 shows
					// as "12.3".
					_leftText.text = GetFormattedTime(_model.Resources.Time).ToString ("0.0");
				}
				else
				{
					_leftText.text = Localization.TextResources.GetString("HiddenResource");
				}

				if (_viewModel.ShowProteinResource)
				{
					_rightText.text = GetFormattedPoints(_model.Resources.Points).ToString();
				}
				else
				{
					_rightText.text = Localization.TextResources.GetString("HiddenResource");
				}
			}
		}

		public static float GetFormattedTime(float value)
		{
			return Truncate (value, 1);
		}

		/// <summary>
		/// Rounds up; for example, 4.1 gives 5 and -4.9 gives -4.
		/// </summary>
		public static float GetFormattedPoints(float value)
		{
			return Mathf.CeilToInt (value);
		}

		/// <summary>
		/// Cuts the value toward zero to the given number of decimals. Example with digits 1: 12.39
		/// gives 123.9, which truncates to 123 and then 12.3, while -1.25 gives -1.2.
		/// </summary>
		public static float Truncate(float value, int digits)
		{	
			double mult = Mathf.Pow(10.0f, (float)digits);
			double result = System.Math.Truncate(mult * value) / mult;
			return (float)result;
		}	
	}
}
