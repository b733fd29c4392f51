/*
 * Runs the racing state of the game. OnInit binds and hides the views. OnACEnabled takes the
 * current gameplay step, loads that level's scene additively, spawns a random pipe and fills it
 * with generated objects, records starting values in a fresh RacingResult and readies the racer
 * with paused music. The view model's PictureReady event leads, after an optional tutorial effect,
 * to a four-second countdown that starts both the music and the racer. When the racer reports
 * Done, OnRacingDone scores and applies the result and shows the end screen. The state then ends
 * once transitions are allowed and five more seconds have passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Data;
using App.Models;
using App.Views;
using App.Views.Racing;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using UnityEngine;
using Utils.Splines.Pipes;
using Object = UnityEngine.Object;

namespace App.Controllers.Racing
{
    public class RacingController : StateController
    {
        public const string PIPE_OBJECT_NAME = "__pipe__";
        public const string CONTAINER_OBJECT_NAME = "__racing_objects__";

        public List<PipeSet> PipesSets = new List<PipeSet>();

        [SceneBind] 
        private ResourcesView _resourcesView;

        [SceneBind] 
        private RacingGenerator _generator;

        [SceneBind("RacingEndScreen", true)]
        private RacingEndScreenView _racingEndScreenView;

		[SceneBind("CountDown", true)]
		private RacingCountdownView _racingCountdownView;

        [SceneBind("MultiSliderRacing", true)] 
        private MultiSlider _progressSlider;

        private GameStep _step;
        private Pipe _pipe;
        private PipeRacer _racer;
        private ComplexitySet _set;
        private RacingContainer _container;
        private List<Unity.Components.Scene.SceneAnchor> _additiveAnchors;
        private IAudioSourceController _game;

        /// <summary>
        /// Groups the pipe prefabs for one MetaObjectType. Pipe is not serialized: it holds the
        /// prefab picked for the current run.
        /// </summary>
        [Serializable]
        public class PipeSet
        {
            public MetaObjectType MetaObjectType;
            [NonSerialized, HideInInspector]
            public GameObject Pipe;
            public List<GameObject> Pipes = new List<GameObject>();
        }

        protected override void OnInit()
        {
            // This must come first, because the view fields used below are filled by this binding.
            SceneBindContainer.BindObjects(this);
			_racingEndScreenView.Init();
			_racingCountdownView.Init();
            _progressSlider.Init();

			_racingCountdownView.Disable();

            _resourcesView.Init();

            Children.Add(_resourcesView);
            Children.Add(_progressSlider);

            SwitchChildren(false);
            _racingEndScreenView.Disable();

            _viewModel.RacingPauseRequest.AddListener(OnRacingPauseRequested);
            _viewModel.PictureReady.AddListener(OnPictureReady);
        }

        /// <summary>
        /// Returns the first set whose type matches and picks a new random pipe into it on each
        /// call. With no match, an error is logged and a random set is used instead.
        /// </summary>
        private PipeSet GetPipesSet(MetaObjectType type)
        {
            foreach (var set in PipesSets)
            {
                if (set.MetaObjectType == type)
                {
                    set.Pipe = set.Pipes.GetRandomItem();
                    return set;
                }
            }

            Log.Error("no PipeSet found for type {0}, taking random", type);
            var pipeSet = PipesSets.GetRandomItem();
            pipeSet.Pipe = pipeSet.Pipes.GetRandomItem(); 

            return pipeSet;
        }

        private void SetupPipeSet(MetaObjectType type)
        {
            var pipesSet = GetPipesSet(type);
            Log.Debug("level: {0} pipe: {1}", pipesSet.MetaObjectType, pipesSet.Pipe.name);

            // The scene to load is named after the set's MetaObjectType, lower-cased.
            Application.LoadLevelAdditive(pipesSet.MetaObjectType.ToString().ToLowerInvariant());
            Instantiate(pipesSet.Pipe);

            StartCoroutine(Anchor());
        }

        /// <summary>
        /// Waits for two frame ends before attaching anchors, so that the additively loaded scene's
        /// objects exist by then. The returned list is detached in OnACDisabled.
        /// </summary>
        private IEnumerator Anchor()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            _additiveAnchors = Unity.Components.Scene.SceneAnchor.AttachAnchors();
        }

        protected override void OnACEnabled()
        {
            SwitchChildren(true);
            _racingEndScreenView.Disable();

            // Peek leaves the step in the queue; this controller only reads it and fills in its
            // RacingResult.
            _step = _model.GameplaySteps.Peek();
            _set = _model.ComplexitySet;

            SetupPipeSet(_step.Node.MetaObject.Data.Type);

            // This finds the pipe instantiated by SetupPipeSet in the same call and renames it.
            _pipe = Scene.Find<Pipe>();
            _pipe.name = PIPE_OBJECT_NAME;

            _container = _generator.Generate(_set.RacingParams, _step.RacingParams, 
                _set.RacingObjectDistribution, _pipe);

            _container.name = CONTAINER_OBJECT_NAME;

            _racer = Scene.Find<PipeRacer>();

            _step.RacingResult = new RacingResult();
            _step.RacingResult.MetaObject = _step.Node.MetaObject;
            // The start values are captured here so that OnRacingDone can log them against the
            // values at the end.
            _step.RacingResult.StartOutrunTime = _model.Resources.Time;
            _step.RacingResult.StartPoints = _model.Resources.Points;
            _step.RacingResult.TotalBonuses = _container.TotalBonuses;
            _step.RacingResult.Resources = _model.Resources;
            _step.RacingResult.Items = new ItemType[_model.Items.Count];
            for (int i = 0; i < _model.Items.Count; i++)
            {
                _step.RacingResult.Items[i] = _model.Items[i].Data.Type;
            }
            
            // The music starts paused; CountdownAndStart resumes it from time zero when the
            // countdown ends.
            _game = Sound.PlayMusic("racing");
            _game.Pause();

            _racer.Init(_pipe, _set.RacingParams, _step.RacingParams, ref _step.RacingResult, _container);
            _racer.Done.AddListener(OnRacingDone);
        }

        /// <summary>
        /// Ignored while the state is disabled. At most one tutorial effect plays, chosen in the
        /// order shown, and its completion callback starts the countdown.
        /// </summary>
        private void OnPictureReady()
        {
            if (IsEnabled)
            {
                if (Logic.IsRacingTutorial(_model))
                {
                    _view.PlayEffect(ComplexEffectType.RacingHowTo, () => StartCoroutine(CountdownAndStart()));
                }
                else if (Logic.IsRacingControlTutorial(_model))
                {
                    _view.PlayEffect(ComplexEffectType.RacingControlHowTo, () => StartCoroutine(CountdownAndStart()));
                }
                else if (Logic.IsShootingTutorial(_model))
                {
                    _view.PlayEffect(ComplexEffectType.ShootingHowTo, () => StartCoroutine(CountdownAndStart()));
                }
                else
                {
                    StartCoroutine(CountdownAndStart());
                }
            }
        }

        private void OnRacingPauseRequested(bool pause)
        {
            if (IsEnabled && _racer != null)
            {
                _racer.IsPaused = pause;
            }
        }

		/// <summary>
		/// Three countdown ticks and a final go sound, one second apart, so the racer starts four
		/// seconds after this begins.
		/// </summary>
		private IEnumerator CountdownAndStart()
		{
			_viewModel.RacingCountdownStart.Invoke();
			_racingCountdownView.Enable();
			StartCoroutine( _racingCountdownView.Play() );

            Sound.PlayUIRandom(SoundConfig.Countdown);
			yield return new WaitForSeconds(1f);
            Sound.PlayUIRandom(SoundConfig.Countdown);
            yield return new WaitForSeconds(1f);
            Sound.PlayUIRandom(SoundConfig.Countdown);
            yield return new WaitForSeconds(1f);
            Sound.PlayUI(SoundConfig.CountdownGo);
			yield return new WaitForSeconds(1f);

			_racingCountdownView.Disable();
		    _game.UnPause();
            _game.Player.time = 0f;
			_game.Player.Play();

			_viewModel.RacingCountdownDone.Invoke();

            _viewModel.IsMovingOnRacing = true;
			_racer.StartMoving();
        }

        protected override void OnACDisabled()
        {
            SwitchChildren(false);
            _racingEndScreenView.Disable();

            if (_additiveAnchors != null)
            {
                Unity.Components.Scene.SceneAnchor.DettachAndDeleteAnchors(_additiveAnchors);
                _additiveAnchors = null;
            }
        }

        /// <summary>
        /// While the racer moves, both progress values are scaled by the usable track length 1 -
        /// GetEndT. For example, with GetEndT 0.1 and T 0.45, the slider gets 0.45 / 0.9 = 0.5.
        /// </summary>
        private void Update()
        {
            if (!IsInited)
                return;

            if (_racer != null && _racer.IsMoving)
            {
                _viewModel.IsMoving = true;

                var widthT = 1f - _racer.GetEndT();
                var t = _racer.T;
                var sideT = _racer.FailT;

                _progressSlider.Redraw(t / widthT, sideT / widthT);
            }
            else
            {
                _viewModel.IsMoving = false;
            }
        }

        void StopSound()
        {
            if (_game != null)
            {
                // The music fades out over 0.8 seconds. Clearing _game keeps a later call, such as
                // the one from OnDestroy, from stopping it again.
                _game.Stop(false, 0.8f);
                _game = null;
            }
        }

        private void OnDestroy()
        {
            StopSound();
        }

        /// <summary>
        /// Unsubscribes first, so one racer's Done is handled once per enable.
        /// </summary>
        private void OnRacingDone()
        {
            _viewModel.IsMovingOnRacing = false;
            _racer.Done.RemoveListener(OnRacingDone);

            StopSound();

            var result = _step.RacingResult;
            Log.Debug(string.Format("racing done: outrun {0}->{1} points {2}->{3}",
                result.StartOutrunTime, result.Resources.Time,
                result.StartPoints, result.Resources.Points));

            // A failed game scores zero and gets no per-session points. Otherwise the score comes
            // from fails and the gathered and total bonuses, and PointsPerSession is added to the
            // result's resources.
            var failed = Logic.IsGameFailed(result.Resources);
            if (failed)
            {
                result.Score = 0;
            }
            else
            {
                result.Score = Logic.CalculateRacingScore(result.FailsCount,
                    result.BonusesGathered, result.TotalBonuses, _set.RacingParams);

                result.Resources.Add(_set.RacingParams.PointsPerSession, 0, "points per session");
            }

            Log.Debug("racing done: score={0} fails={1} bonuses={2}/{3}", 
                result.Score,
                result.FailsCount, result.BonusesGathered, result.TotalBonuses);
            _model.ScoreValue = result.Score;
            
            Logic.ApplyRacingResults(_model, result);

            // End values are read after ApplyRacingResults, so they include its changes.
            result.EndPoints = _model.Resources.Points;
            result.EndOutrunTime = _model.Resources.Time;
            
            // Counted for failed and finished races alike; only a finished race shows the end
            // screen before the state ends.
            _model.FinishedGameplayStepsCount++;

            if(!failed)
            {
                _racingEndScreenView.UpdateData(result);
                _racingEndScreenView.Enable();
                _viewModel.RacingEndScreenSwitched.Invoke(true);

                StartCoroutine(WaitAndDone());
            }
            else
            {
                FireStateDone();
            }
        }

        /// <summary>
        /// Checks IsTransitionAllowed once per frame end, at least one frame, and then holds the
        /// end screen for five seconds before ending the state.
        /// </summary>
        private IEnumerator WaitAndDone()
        {
            do
            {
                yield return new WaitForEndOfFrame();
            } 
            while(!_viewModel.IsTransitionAllowed);

            yield return new WaitForSeconds(5);

            FireStateDone();
        }
    }
}
