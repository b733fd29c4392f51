/*
 * Draws two values on one slider bar: Value1 drives the Slider, and Value2 gets its own handle and
 * fill image. Redraw keeps Value2 within 0 and Value1, and hides the second handle and fill when
 * Value2 is zero.
 */
namespace App.Views {
	using UnityEngine;
	using Unity.Components.Scene;
	using UnityEngine.UI;

	public class MultiSlider : BasicView{
		public Image Handle2;
		public Image Fill2;
		public Slider Slider;

		[Range(0f, 1f)]
		public float Value1;

		[Range(0f, 1f)]
		public float Value2;

		protected override void OnACEnabled ()
		{
			Redraw (0, 0);
			base.OnACEnabled ();
		}

		public void Redraw(float v1, float v2){
			Value1 = v1;
			Value2 = v2;

			Value1 = Mathf.Clamp01 (Value1);
			// Example: with v1 = 0.6 and v2 = 0.8, Value2 becomes 0.6, so the second fill never
			// goes past the main value.
			Value2 = Mathf.Clamp01 (Mathf.Min (Value2, Value1));

			if (Value2 == 0) {
				if (Handle2 != null) {
					Handle2.enabled = false;
				}
				if (Fill2 != null) {
					Fill2.enabled = false;
				}
			} else {
				if (Handle2 != null) {
					Handle2.enabled = true;
					// Setting min and max anchors to the same x places the handle at that fraction
					// of the bar's width.
					Handle2.rectTransform.anchorMin = new Vector2 (Value2, 0);
					Handle2.rectTransform.anchorMax = new Vector2 (Value2, 1);
				}

				if (Fill2 != null) {
					Fill2.enabled = true;
					Fill2.rectTransform.anchorMin = new Vector2 (0, 0);
					Fill2.rectTransform.anchorMax = new Vector2 (Value2, 1);
				}
			}

			Slider.value = Value1;
		}
		
	}
}
