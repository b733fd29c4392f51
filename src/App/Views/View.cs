/*
 * Runs the main scene view. On init it activates the view roots, binds cameras, screen effects,
 * canvases and child views, and subscribes to feedback requests and item additions. Feedback and
 * new items flash all screen effects in a color unless the screen is faded, while critical
 * resources pin a red tint. Fades play on every camera together; the left-eye fade decides when
 * PlayFade ends and what IsFaded returns. PlayFadeOut and PlayFadeIn bracket IsFadeInProgress, and
 * Update adds keyboard toggles.
 */
namespace App.Views
{
	using System.Collections;
	using Unity.Components.Logs;
	using Unity.Components.Scene;
	using Unity.Components.SoundsManager;
	using UnityEngine;
	using UnityEngine.UI;
	using App.Controllers;
	using App.Models;
	using Unity.Utils;
	using System;
	using System.Collections.Generic;

	// Main View -----------------------------------------------------------------

	public class View : ActiveComponent
	{
		public MeshRenderer[] FirstBlackScreenObjects;
		public GameObject[] ViewRoots;
		public GameObject Sound3DPrototype;

		[SceneBind("Head/Main Camera")] private Camera _cameraMain;
		[SceneBind("LeftEyeAnchor")] private Camera _cameraL;
		[SceneBind("RightEyeAnchor")] private Camera _cameraR;
		private Camera[] _camera;

		[SceneBind("Head/Main Camera", true)] private ScreenEffect _screenEffectMain;
		[SceneBind("LeftEyeAnchor", true)] private ScreenEffect _screenEffectL;
		[SceneBind("RightEyeAnchor", true)] private ScreenEffect _screenEffectR;
		private ScreenEffect[] _screenEffect;

		[SceneBind("HelmetGeo")] private MeshRenderer _helmet;
		[SceneBind("CameraUI")] private Canvas _cameraCanvas;
		[SceneBind("HelmetUI")] private Canvas _helmetCanvas;
		[SceneBind("ScreenUI")] private Canvas _screenCanvas;

		[SceneBind()] private ComplexEffectsView _ceView;
		[SceneBind()] private ResourcesView _resourcesView;

		Fade _fr = null;
		Fade _fm = null;
		Fade _fl = null;
		bool _isFadeInProgres = false;

		protected override void OnInit()
		{
			// The roots are switched on before BindObjects runs, so their children are active at
			// binding time. Null entries are skipped.
			if (ViewRoots != null)
			{
				foreach (var viewRoot in ViewRoots)
				{
					if (viewRoot != null)
					{
						viewRoot.SetActive(true);
					}
				}
			}
			SceneBindContainer.BindObjects(this);
			Sound.Set3DPrototype(Sound3DPrototype);
			_resourcesView.Init();
			_ceView.Init();
			_cameraCanvas.enabled = true;
			_helmetCanvas.enabled = true;
			
			_viewModel.FeedbackRequest.AddListener(OnFeedbackRequest);
			_model.ItemAddedEvent.AddListener(OnItemAdded);

			_screenEffect = new ScreenEffect[]{_screenEffectMain, _screenEffectR, _screenEffectL};
			// This array is filled here and not read anywhere in this class.
			_camera = new Camera[]{_cameraMain, _cameraL, _cameraMain};
		}

		void Update()
		{
			// F5 flips each canvas separately, so canvases that start in different states remain
			// opposite.
			if(Input.GetKeyDown(KeyCode.F5))
			{
				if(_cameraCanvas != null)
				{
					_cameraCanvas.enabled = !_cameraCanvas.enabled;
				}

				if(_screenCanvas != null)
				{
					_screenCanvas.enabled = !_screenCanvas.enabled;
				}

				if(_helmetCanvas != null)
				{
					_helmetCanvas.enabled = !_helmetCanvas.enabled;
					Log.Debug("ui switch: {0}", _helmetCanvas.enabled);
				}
			}

			if(Input.GetKeyDown(KeyCode.F6))
			{
				if(_helmet != null)
				{
					var enabled = !_helmet.enabled;
					_helmet.enabled = enabled;
					Log.Debug("helmet switch: {0}", _helmet.enabled);
				}
			}

			// F7 works only in debug builds. It looks up the racing objects by name on each press
			// and does nothing if they are absent.
			if(Debug.isDebugBuild && Input.GetKeyDown(KeyCode.F7))
			{
				var racingObj = GameObject.Find(Controllers.Racing.RacingController.CONTAINER_OBJECT_NAME);
				if(racingObj != null)
				{
					racingObj.SetActive(!racingObj.activeInHierarchy);
				}

				var pipe = GameObject.Find(Controllers.Racing.RacingController.PIPE_OBJECT_NAME);
				if(pipe != null)
				{
					bool enabled = false;
					var arr = pipe.GetComponentsInChildren<MeshRenderer>();
					// Each pipe renderer is inverted on its own, and the log reports the state
					// after every flip.
					foreach(var i in arr)
					{
						i.enabled = !i.enabled;
						enabled = i.enabled;
						Log.Debug("pipe switch: {0}", enabled);
					}
				}
			}
		}

		public void SwitchCriticalResourceView(bool isCritical)
		{
			if(isCritical)
			{
				foreach(var i in _screenEffect)
				{
					// The red tint stays until this method is called with isCritical false.
					i.ShowAndFix(Color.red);
				}
			}
			else
			{
				foreach(var i in _screenEffect)
				{
					i.RemoveFix();
				}
			}
		}

		public void AppearHiddenObjects()
		{
			// The hidden objects are revealed only once. The array is set to null afterwards, so
			// later calls skip this block and leave the screen canvas as it is.
			if(FirstBlackScreenObjects!=null && FirstBlackScreenObjects.Length>0)
			{
				foreach(var i in FirstBlackScreenObjects)
				{
					i.enabled = true;
				}
				FirstBlackScreenObjects = null;
				_screenCanvas.enabled = true;
			}
		}

		public void PlayEffect(ComplexEffectType ce)
		{
			PlayEffect (ce, null);
		}

		public void PlayEffect(ComplexEffectType ce, Action callback)
		{
			_ceView.PlayEffect (ce, callback);
		}

		void OnItemAdded (Item item)
		{
			OnFeedbackRequest(ScreenFeedback.Positive);
		}

		void OnFeedbackRequest(ScreenFeedback feedback)
		{
			// No flash plays while the screen is faded. IsFaded checks only the left-eye fade, so
			// it stays false until a fade has been created there.
			if(!IsFaded ())
			{
				// White is the fallback for feedback that is neither Positive nor Negative. Each
				// effect then flashes for 1.5 s.
				var color = Color.white;

				if(feedback == ScreenFeedback.Positive)
				{
					color = Color.green;
				}
				else if(feedback == ScreenFeedback.Negative)
				{
					color = Color.red;
				}

				foreach(var i in _screenEffect)
				{
					StartCoroutine (i.Play (1.5f, color));
				}
			}
		}

		public bool IsFadeInProgress
		{
			get
			{
				return _isFadeInProgres;
			}
		}

		public bool IsFaded()
		{
			return _fl != null && _fl.IsFaded ();
		}

		public IEnumerator PlayFadeOut(float length)
		{
			// The flag goes up when the fade out starts and comes down only after the fade in
			// finishes, so it spans the whole dark period between them.
			_isFadeInProgres = true;
			yield return StartCoroutine (PlayFade(length, false));
		}

		public IEnumerator PlayFadeIn(float length)
		{
			yield return StartCoroutine (PlayFade(length, true));
			_isFadeInProgres = false;
		}

		IEnumerator PlayFade(float length, bool fadeIn)
		{
			// Each camera gets its own Fade component, and all fades run in parallel. Only the
			// left one is awaited, so without a left camera this coroutine ends at once.
			if (_cameraR != null) 
			{
				_fr = Scene.GetOrCreate<Fade> (_cameraR.gameObject);
				StartCoroutine (_fr.PlayFade (length, fadeIn));
			}
			if (_cameraMain != null) 
			{
				_fm = Scene.GetOrCreate<Fade> (_cameraMain.gameObject);
				StartCoroutine (_fm.PlayFade (length, fadeIn));
			}
			if (_cameraL != null) 
			{
				_fl = Scene.GetOrCreate<Fade> (_cameraL.gameObject);
				StartCoroutine (_fl.PlayFade (length, fadeIn));
				yield return StartCoroutine (_fl.WaitForFade ());
			}
		}

		public void RemoveFades()
		{
			// Only the Fade components are destroyed; the cameras themselves stay.
			if (_fr != null)
			{
				Destroy (_fr);
			}
			if (_fm != null) 
			{
				Destroy (_fm);
			}
			if (_fl != null) 
			{
				Destroy (_fl);
			}
		}
	}
}
