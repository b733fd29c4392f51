/*
 * Runs the app's scenario cycle across level loads. OnInit binds scene objects and starts the
 * shared services. It then registers and disables the StartMenu, MetaStrategy and Racing
 * controllers and listens for their StateDone and for the model's StateChanged. Run starts the
 * first cycle: OnLevelLoaded writes the pending state into the model, which makes OnStateChanged
 * enable the matching controller, then fades in and raises PictureReady. When a controller reports
 * done, DoneState fades out, picks the next pending state and level, and loads it, and the next
 * level load runs OnLevelLoaded again.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;

namespace App.Controllers
{
	public class Controller : ActiveComponent
	{
		[SceneBind] SoundProxy _soundProxy;
		[SceneBind] OVRSwitcher _ovrSwitcher;
		[SceneBind] PauseMenuController _pause;
		[SceneBind] Assistant _assistant;
		[SceneBind] SceneFactory _sceneFactory;
		[SceneBind("Player")] Transform _player;
		[SceneBind] Stats.AnalyticsController _analyticsController;
		[SceneBind] InputController _input;
		[SceneBind] AimController _aim;
		[SceneBind] StartMenu.StartMenuController _startMenu;
		[SceneBind] Meta.MetaGameController _meta;
		[SceneBind] Racing.RacingController _racing;
		[SceneBind] AchievementsController _achievement;
		[SceneBind] LogicEvents.LogicEventsManager _logicEvents;
		[SceneBind] PlayerTimeReporter _playerTime;

		/// <summary>
		/// Loading has no entry here, so for it no controller is enabled or disabled and fade-in
		/// keeps its default of true.
		/// </summary>
		Dictionary<Data.ScenarioState, StateController> _sceneControllers = new Dictionary<Data.ScenarioState, StateController>();
		/// <summary>
		/// Set only by Run; until then Unity's level-load callbacks are ignored.
		/// </summary>
		bool _started;
		/// <summary>
		/// State the next loaded level is entered in; written by Run and DoneState, consumed by
		/// OnLevelLoaded.
		/// </summary>
		Data.ScenarioState _nowLoadingState;

		protected override void OnInit()
		{
			// Must come first, because every Init call below uses fields filled by this binding.
			SceneBindContainer.BindObjects(this);

			_assistant.Init();
			_logicEvents.Init();
			_playerTime.Init();
			_analyticsController.Init();
			_pause.Init();
			_input.Init();
			_achievement.Init();
			_soundProxy.Init();
			_ovrSwitcher.Init();

			// Keeps the player object alive across Application.LoadLevel calls.
			Utils.SceneData.MakeObjectPersistent(_player.gameObject);

			// Dictionary.Add throws on a duplicate key, so OnInit can succeed only once per
			// instance.
			_sceneControllers.Add(Data.ScenarioState.StartMenu, _startMenu);
			_sceneControllers.Add(Data.ScenarioState.MetaStrategy, _meta);
			_sceneControllers.Add(Data.ScenarioState.Racing, _racing);

			foreach (var sc in _sceneControllers)
			{
				sc.Value.Init();
				// All start disabled; the one for the current state is enabled later through
				// OnStateChanged.
				sc.Value.Disable();
				sc.Value.StateDone.AddListener(OnStateDone);
			}

			_model.StateChanged.AddListener(OnStateChanged);
		}

		void OnDestroy()
		{
			_model.StateChanged.RemoveListener(OnStateChanged);

			foreach (var sc in _sceneControllers)
			{
				sc.Value.StateDone.RemoveListener(OnStateDone);
			}
		}

		void OnStateChanged(Data.ScenarioState oldState, Data.ScenarioState newState)
		{
			StateController state;
			// Either state may lack a controller, for example Loading, and that half is then
			// skipped.
			if (_sceneControllers.TryGetValue(oldState, out state))
			{
				state.Disable();
			}
			if (_sceneControllers.TryGetValue(newState, out state))
			{
				state.Enable();
			}
		}

		public void Run()
		{
			Log.Debug("controller run #{0}", GetInstanceID());

			_aim.Init();
			_aim.Disable();

			_nowLoadingState = Data.ScenarioState.Loading;
			_started = true;
			// Passes 0 to run the first cycle in the current scene without loading a level.
			OnLevelWasLoaded(0);
		}

		void OnLevelWasLoaded(int level)
		{
			if (!_started)
			{
				return;
			}

			StartCoroutine(OnLevelLoaded());
		}

		IEnumerator OnLevelLoaded()
		{
			Log.Debug("controller: level '{0}' was loaded, state {1}", Application.loadedLevelName, _nowLoadingState);

			// The anchor list is replaced on every load and detached in DoneState before the next
			// load.
			AttachAnchors();

			// while loading
			if (_nowLoadingState == Data.ScenarioState.Loading)
			{
				// Loading finishes at once: OnStateDone(null) starts DoneState, which picks
				// StartMenu and loads "metagame", so no fade-in or PictureReady happens here.
				_model.UpdateState(_nowLoadingState);

				OnStateDone(null);
				yield break;
			}

			// new location
			if (_nowLoadingState == Data.ScenarioState.StartMenu)
			{
				// All three branches make the same call; any other pending state leaves the model
				// unchanged.
				_model.UpdateState(_nowLoadingState);
			}
			else if (_nowLoadingState == Data.ScenarioState.MetaStrategy)
			{
				_model.UpdateState(_nowLoadingState);
			}
			else if (_nowLoadingState == Data.ScenarioState.Racing)
			{
				_model.UpdateState(_nowLoadingState);
			}

			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			bool isFadeInRequired = true;

			StateController controller;
			// Looks up the model's current state rather than the pending one.
			if (_sceneControllers.TryGetValue(_model.State, out controller))
			{
				isFadeInRequired = controller.IsVisualUpdateRequired;
			}

			// Recentering happens only on entering StartMenu in a run that is not a restart.
			if (!Logic.IsRestarted(_model) && _nowLoadingState == Data.ScenarioState.StartMenu)
			{
				OVRSwitcher.Recenter();
			}

			if (isFadeInRequired)
			{
				// fade in
				yield return StartCoroutine(_view.PlayFadeIn(_staticData.Config.FadeLength));
				_view.RemoveFades();
			}

			// Raised whether or not a fade-in was played.
			_viewModel.PictureReady.Invoke();
		}

		IEnumerator DoneState()
		{
			// fade out
			if (!_view.IsFaded())
			{
				// The fade-out and its two events are skipped when the view is already faded.
				_viewModel.SceneFadeStarted.Invoke();
				yield return StartCoroutine(_view.PlayFadeOut(_staticData.Config.FadeLength));
				_viewModel.SceneFadeded.Invoke();
			}

			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			Log.Debug("controller: state {0} done", _model.State);
			DettachAnchors();

			_view.AppearHiddenObjects();

			// select level & state
			Log.Debug("controller: selecting level & state");
			var levelName = string.Empty;
			// Transitions: Loading and Racing both go to "metagame"; for example, after Racing is
			// done the pending state becomes MetaStrategy. StartMenu goes to MetaStrategy on
			// "metagame", and MetaStrategy goes to Racing on "racing".
			switch (_model.State)
			{
				case Data.ScenarioState.Loading:
					_nowLoadingState = Data.ScenarioState.StartMenu;
					levelName = "metagame";
					break;

				case Data.ScenarioState.StartMenu:
					_nowLoadingState = Data.ScenarioState.MetaStrategy;
					levelName = "metagame";
					break;

				case Data.ScenarioState.MetaStrategy:
					_nowLoadingState = Data.ScenarioState.Racing;
					levelName = "racing";
					break;

				case Data.ScenarioState.Racing:
					_nowLoadingState = Data.ScenarioState.MetaStrategy;
					levelName = "metagame";
					break;
			}

			Log.Debug("controller: loading level={0} state={1}", levelName, _nowLoadingState);
			Application.LoadLevel(levelName);
		}

		/// <summary>
		/// Reached from any registered controller's StateDone and from the Loading step, and each
		/// call starts its own DoneState coroutine.
		/// </summary>
		public void OnStateDone(StateController sender)
		{
			StartCoroutine(DoneState());
		}

		/// <summary>
		/// Anchors returned by the last AttachAnchors call, kept so DettachAnchors can release
		/// exactly those.
		/// </summary>
		List<Unity.Components.Scene.SceneAnchor> _attached = new List<Unity.Components.Scene.SceneAnchor>();

		void AttachAnchors()
		{
			_attached = Unity.Components.Scene.SceneAnchor.AttachAnchors();
		}

		void DettachAnchors()
		{
			Unity.Components.Scene.SceneAnchor.DettachAnchors(_attached);
			_attached.Clear();
		}

		public void ExitApp()
		{
			StartCoroutine(ExitAppInner());
		}

		IEnumerator ExitAppInner()
		{
			// The object is removed only if it is found by name before quitting.
			var g = GameObject.Find("SteamManager");
			if (g != null)
			{
				Destroy(g);
			}

			if (!_view.IsFaded())
			{
				_viewModel.SceneFadeStarted.Invoke();
				yield return StartCoroutine(_view.PlayFadeOut(_staticData.Config.FadeLength));
			}

			Application.Quit();
		}

		public void RestartApp(bool gameEnded)
		{
			if (!gameEnded)
			{
				// If the game has not ended, a null result is appended before the relaunch.
				_model.InstanceModel.Results.Add(null);
			}
			StartCoroutine(RestartAppInner());
		}

		IEnumerator RestartAppInner()
		{
			if (!_view.IsFaded())
			{
				_viewModel.SceneFadeStarted.Invoke();
				yield return StartCoroutine(_view.PlayFadeOut(_staticData.Config.FadeLength));
			}

			Relauncher.Relaunch();
		}
	}
}
