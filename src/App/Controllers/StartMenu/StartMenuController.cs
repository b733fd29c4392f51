/*
 * Drives the start menu state. When the view model reports the picture is ready, it plays an outro
 * comic for a restarted game whose last result was a win, and otherwise goes straight to the
 * intro. The intro path can wait on an on-screen message, then stops the intro sound, plays the
 * intro effect, resumes the ambient sound and enables the difficulty view. Choosing a difficulty
 * records it through Logic and fires StateDone.
 */
using System.Collections;
using System.Collections.Generic;
using App.Data;
using App.Models;
using App.Views;
using App.Views.StartMenu;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using Models = App.Models;

namespace App.Controllers.StartMenu
{
	public class StartMenuController : StateController
	{
		[SceneBind("DifficultyScreen", true)]
		StartMenuView _startMenuView;

		[SceneBind("ImportantMessage", true)]
		private UnityEngine.UI.Text _message;

		private IAudioSourceController _ambient;

		protected override void OnInit()
		{
			// Scene fields must be bound before _startMenuView is used below.
			SceneBindContainer.BindObjects(this);

			_startMenuView.Init();

			_startMenuView.Disable();

			_viewModel.PictureReady.AddListener(OnPictureReady);
			_startMenuView.Selected.AddListener(OnComplexitySelected);
		}

		private void OnPictureReady()
		{
			// Ready events that arrive while this state is disabled are ignored.
			if (IsEnabled)
			{
				if (Logic.IsRestarted(_model))
				{
					var results = _model.InstanceModel.Results.LastItem();
					if (results != null && results.IsWin)
					{
						// Extreme and Hard wins get their own outro comic; both branches go on to
						// OnResultsCarouselDone.
						if(results.Complexity == Complexity.Extreme || results.Complexity == Complexity.Hard)
						{
							_view.PlayEffect(ComplexEffectType.OutroComicsExtremeHard, OnResultsCarouselDone);
						}
						else
						{
							_view.PlayEffect(ComplexEffectType.OutroComics, OnResultsCarouselDone);
						}

					}
					else
					{
						PlayIntroAndStart();
					}
				}
				else
				{
					PlayIntroAndStart();
				}
			}
		}

		private void OnResultsCarouselDone()
		{
			StartCoroutine(OnResultsCarouselDoneInner());
		}

		/// <summary>
		/// Fades out, waits the configured restart pause, fades back in and removes the fade
		/// overlays before starting the intro.
		/// </summary>
		private IEnumerator OnResultsCarouselDoneInner()
		{
			yield return StartCoroutine(_view.PlayFadeOut(_staticData.Config.FadeLength));
			yield return new WaitForSeconds(_staticData.Settings.PauseBeforeRestart);
			yield return StartCoroutine(_view.PlayFadeIn(_staticData.Config.FadeLength));
			_view.RemoveFades();

			PlayIntroAndStart();
		}

		private void PlayIntroAndStart()
		{
			StartCoroutine(PlayIntroAndStartIE());
		}

		private IEnumerator PlayIntroAndStartIE()
		{
			// The message stays up for at most 7 seconds of scaled frame time, or until any key is
			// held, and then fades out over half a second.
			if (_message != null && _message.enabled)
			{
				float time = 0;
				while (time < 7f)
				{
					if (Input.anyKey)
						break;
					yield return new WaitForEndOfFrame();
					time += Time.deltaTime;
				}

				_message.CrossFadeAlpha(0, 0.5f, true);
				yield return new WaitForSeconds(0.5f);
			}
			
			SoundProxy.StopIntro();
			_view.PlayEffect(ComplexEffectType.Intro, OnIntroDone);
			yield break;
		}


		private void OnIntroDone()
		{
			SoundProxy.StartOrResumeAmbient();
			_startMenuView.Enable();
		}

		protected override void OnACEnabled()
		{
			CutSceneView.LoadAdditionalAssetsForIntro();
			// The message is shown only in VR mode on a run that is not a restart;
			// PlayIntroAndStartIE waits on it.
			if (OVRSwitcher.IsVRModeEnabled() && Logic.IsRestarted(_model) == false 
				&& _message != null)
			{
				_message.enabled = true;
			}
			SoundProxy.StartIntro();

			base.OnACEnabled();
		}

		protected override void OnACDisabled()
		{
			SoundProxy.StopIntro();
			_startMenuView.Disable();
		}

		public void OnComplexitySelected(Complexity c)
		{
			// Removing the listener first makes later selections do nothing, so the state finishes
			// once.
			_startMenuView.Selected.RemoveListener(OnComplexitySelected);
			Sound.PlayUI(SoundConfig.Click);
			Logic.SelectComplexity(_model, _staticData, c);
			FireStateDone();
		}
	}
}
