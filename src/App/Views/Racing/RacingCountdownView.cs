/*
 * Controls the racing countdown overlay: images for three, two, one and go, plus two effect
 * images. Enabling or disabling the view hides them all, and Play yields until the Animator's
 * CountDownFull animation finishes.
 */
namespace App.Views.Racing {
	using System.Collections;
	using System.Collections.Generic;
	using Unity.Components.Scene;
	using UnityEngine;
	using UnityEngine.UI;

	public class RacingCountdownView : BasicView {

		[SceneBind("ImageFX1")]
		private Image _fx1;
		[SceneBind("ImageFX2")]
		private Image _fx2;
		[SceneBind("Image1")]
		private Image _i1;
		[SceneBind("Image2")]
		private Image _i2;
		[SceneBind("Image3")]
		private Image _i3;
		[SceneBind("ImageGo")]
		private Image _igo;

		private Animator _anim;

		
		/// <summary>
		/// Each entry pairs a countdown image with its effect image. The first effect image appears
		/// in three entries, so SwitchImages sets it several times.
		/// </summary>
		private List<Image[]> _items = new List<Image[]>();
		
		protected override void OnInit(){
			SceneBindContainer.BindObjects (this, transform);

			_anim = GetComponent<Animator> ();

			_items.Add (new [] { _i1, _fx1 });
			_items.Add (new [] { _i2, _fx1 });
			_items.Add (new [] { _i3, _fx1 });
			_items.Add (new [] { _igo, _fx2 });
		}
		
		protected override void OnACEnabled ()
		{
			SwitchImages (false);
		}
		
		protected override void OnACDisabled ()
		{
			SwitchImages (false);
		}

		private void SwitchImages(bool enabled){
			foreach (var set in _items) {

				foreach (var i in set) {
					i.gameObject.SetActive (enabled);
				}
			}
			
		}

		/// <summary>
		/// Runs as a coroutine started on this component, so callers can yield on it to wait for
		/// the countdown to end.
		/// </summary>
		public IEnumerator Play() {
			yield return StartCoroutine (_anim.WaitForAnimation ("CountDownFull"));
		}
	}
}
