/*
 * Runs the meta phase of a round between races. On enable it either ends the game or resumes
 * ambient sound and shows its child views. Ending the game saves the best stars, records and
 * reports the result, and plays a win or defeat cutscene before the end screen appears. When the
 * meta model reports a new root candidate, it pushes a GameStep with racing parameters and signals
 * that this state is done. Outside VR mode, holding touch input rotates the head transform.
 */
using UnityEngine;
using Unity.Components;
using App.Controllers;
using App.Models;
using App.Stats;
using App.Views.Meta;
using System.Collections;
using App.Data;
using App.Views;

namespace App.Controllers.Meta
{
    public class MetaGameController : StateController
    {
        [SceneBind]
        private ShopController _shop;

        [SceneBind]
        private MetaTreeController _metaTree;

        [SceneBind]
        private ResourcesView _resourcesView;

        [SceneBind("GameEndScreen", true)]
        private EndGameView _egView;

        private float _inputCurrentTime;
        private float _inputHoldTime = 0.5f;

        private float _rotationSpeed = 10f;

        protected override void OnInit()
        {
            // Scene-bound fields must be resolved first, because every following call uses them.
            SceneBindContainer.BindObjects(this);

            _egView.Init();
            _egView.Disable();

            _metaTree.Init();
            _shop.Init();
            _resourcesView.Init();

            // Registering the three views as Children lets SwitchChildren show or hide them
            // together. They start hidden and are shown only when OnACEnabled finds the game still
            // running.
            Children.Add(_resourcesView);
            Children.Add(_metaTree);
            Children.Add(_shop);

            SwitchChildren(false);

            _egView.OnClosePressed.AddListener(OnEGViewClosePressed);
            _model.MetaModel.RootCandidateUpdated
                .AddListener(OnRootCandidateUpdated);
        }

        protected override void OnACEnabled()
        {
            // Winning is checked on the whole model and failing only on resources. If both hold,
            // finishWin still picks the win score and the win cutscene.
            bool finishWin = Logic.IsGameEnded(_model);
            bool finishFail = Logic.IsGameFailed(_model.Resources);

            if (finishFail || finishWin)
            {
                int score = 0;
                if (finishWin)
                    score = Logic.CalculateFinalScore(_model);

                // Stars are kept per complexity as a best value. With 3 saved and a new score of
                // 2, 3 stays. A fail scores 0, so it never lowers the record.
                Complexity c = _model.ComplexitySet.Complexity;
                int sav = _model.PersistentModel.StarsHistory[c];
                int val = Mathf.Max(sav, score);
                _model.PersistentModel.StarsHistory[c] = val;
                Program.UpdateSaves();

                _egView.UpdateData(score, finishWin);

                GameResults result = new GameResults();
                result.IsWin = finishWin;
                result.Complexity = c;
                result.Score = score;
                _model.InstanceModel.Results.Add(result);
                AnalyticsController.RegisterGameResult(
                    result,
                    _model.GameplaySteps);

                _model.GameResultsCalculated.Invoke(result);

                // The assistant event runs on its own coroutine, so it may fire before or after
                // the cutscene callback shows the end screen.
                StartCoroutine(FireWinFailAssistantEvent(finishWin));

                if (finishWin)
                {
                    _view.PlayEffect(ComplexEffectType.WinCutScene,
                        () => {
                            _egView.Enable();
                        });     
                }
                else if(finishFail)
                {
                    _view.PlayEffect(ComplexEffectType.DefeatCutScene,
                        () => {
                            _egView.Enable();
                        });
                }
            }
            else
            {
                // The game is not over, so ambient sound resumes and the meta views are shown.
                SoundProxy.StartOrResumeAmbient();
                SwitchChildren(true);
            }
        }
        
        private IEnumerator FireWinFailAssistantEvent(bool win)
        {
            // WaitForSeconds counts scaled time, so this delay stalls while Time.timeScale is 0.
            yield return new WaitForSeconds(2);
            _viewModel.AssistantEvent.Invoke(
                    win ? AssistantEvent.Win
                        : AssistantEvent.Fail);
        }

        protected override void OnACDisabled()
        {
            SoundProxy.PauseAmbient();
            SwitchChildren(false);
            // Update rotates the head only outside VR mode, so that rotation is reset here when
            // leaving the state.
            if (!OVRSwitcher.IsVRModeEnabled())
                OVRSwitcher.GetHead().localRotation = Quaternion.identity;
        }

        private void OnEGViewClosePressed()
        {
            _egView.Disable();
            _controller.RestartApp(true);
        }

        private void OnRootCandidateUpdated()
        {
            StartRacing();
        }

        private RacingParams GenerateRacingPrams(
                Branch b,
                GameStep lastStep)
        {
            // A null branch gives PathComplexity 0. A null lastStep leaves LastRacingWasCritical
            // at its default.
            RacingParams result = new RacingParams();
            if(b != null)
                result.PathComplexity = b.Data.P1;
            else result.PathComplexity = 0;

            // This is read before the new step is pushed, so the first step gets 0, the second 1,
            // and so on.
            result.StepNumber = _model.GameplaySteps.Count;
            if(lastStep != null)
                result.LastRacingWasCritical =
                    lastStep.RacingResult.CriticalZoneTouched;

            result.IsFinal = Logic.IsFinal(b);

            return result;
        }

        private void StartRacing()
        {
            GameStep step = new GameStep();
            step.Node = _model.MetaModel.RootCandidate;
            step.Branch = _model.MetaModel.BranchToCandidate;
            step.NodeWithFog = _model.MetaModel.RootCandidate.MetaObject.WithFog;
            step.NodeWithVirus =
            _model.MetaModel.RootCandidate.MetaObject.WithVirus;

            // The previous step must be peeked before Push, otherwise Peek would return the new
            // step itself.
            GameStep lastStep = null;
            if (_model.GameplaySteps.Count > 0)
                lastStep = _model.GameplaySteps.Peek();

            step.RacingParams = GenerateRacingPrams(step.Branch, lastStep);
            _model.GameplaySteps.Push(step);

            // Signals that this state has finished, once the new step is already on the stack.
            FireStateDone();
        }

        private void Update()
        {
            if (IsEnabled && !OVRSwitcher.IsVRModeEnabled())
            {
                float move = InputController.GetTouchInput();

                // Hold time builds while input is non-zero and resets on any frame with zero
                // input, so only a press held past _inputHoldTime (0.5 s) rotates the head.
                if (move != 0)
                    _inputCurrentTime += Time.deltaTime;
                else _inputCurrentTime = 0;

                if (_inputCurrentTime > _inputHoldTime)
                {
                    Transform t = OVRSwitcher.GetHead();
                    // The angle is deltaTime * 10 * move degrees. At 60 fps with move 1, that is
                    // about 0.17 per frame, or 10 per second.
                    t.Rotate(t.up,
                        Time.deltaTime * _rotationSpeed * move);
                }
            }
        }
    }
}
