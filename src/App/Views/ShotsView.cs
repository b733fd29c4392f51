/*
 * Drives the shot counter on the helmet UI. Show and Hide change its root only when the active
 * state would actually change, and UpdateCounter sets a fill bar and a two-digit number.
 */
namespace App.Views
{
	using UnityEngine;
	using UnityEngine.UI;

	public class ShotsView : ActiveComponent
	{
		[SceneBind("HelmetUI/ShotCounter")] private Transform _baseObject;
		[SceneBind("ShotCounter/NewShotBar")] private Image _counterProgress;
		[SceneBind("ShotCounter/NewShotCounter")] private Text _counterText;

		protected override void OnInit()
		{
			SceneBindContainer.BindObjects(this);
		}

		public void Hide()
		{
			if(_baseObject.gameObject.activeInHierarchy)
			{
				_baseObject.gameObject.SetActive(false);
			}
		}

		public void Show()
		{
			if(!_baseObject.gameObject.activeInHierarchy)
			{
				_baseObject.gameObject.SetActive(true);
			}
		}

		public void UpdateCounter(float val, float max)
		{
			// Example: with val 0 and max 5, the value becomes 0.1, the fill becomes 0.02 and the
			// text reads "00". A val of 3.6 reads "04".
			float valClamped = Mathf.Clamp(val, 0.1f, max);

			var progress = valClamped / max;
			_counterProgress.fillAmount = progress;

			_counterText.text = string.Format("{0:00}", valClamped);
		}
		
	}
}
