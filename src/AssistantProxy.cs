/*
 * Translates game signals into assistant events. It listens to view-model and resource changes and
 * raises AssistantEvent values on the view model, which the Assistant filters and queues. It also
 * stops the assistant entirely on scene fades and when the carousel closes. Init must receive the
 * Assistant before any of these signals fire, since the handlers use the stored reference and the
 * low-time action.
 */
using System;
using App.Controllers;
using App.Data;
using App.Models;
using UnityEngine;

public class AssistantProxy : ActiveComponent
{
    Assistant _assistant;
    /// <summary>
    /// Kept so its threshold can be read. It is set to null after it fires, so the warning is
    /// raised at most once per Init.
    /// </summary>
    AssistantAction _lowTime;

    public void Init(Assistant assistant)
    {
        base.Init();

       
        _lowTime = _staticData.GetAssistantAction(AssistantEvent.LowTime);
        _assistant = assistant;

        _viewModel.PictureReady.AddListener(PictureReady);
        _viewModel.NewRootDrawed.AddListener(OnNewRootDrawed);
        _viewModel.ShopViewSwitched.AddListener(OnShopViewSwitched);
        _viewModel.CarouselItemDrawed.AddListener(OnCarouselItemDrawed);
        _viewModel.OvertipSwitched.AddListener(OnOvertipSwitched);
        _viewModel.SceneFadeStarted.AddListener(InterruptBySceneFade);
        
        // Both the start and the end of a fade interrupt the assistant, so anything queued between
        // the two is also dropped.
        _viewModel.SceneFadeded.AddListener(InterruptBySceneFade);
        _viewModel.RacingCountdownStart.AddListener(OnRacingCountDownStart);

        _model.Resources.Changed.AddListener(OnMainResourcesChainged);
        _viewModel.CarouselSwitched.AddListener(OnCarouselSwitched);
        _viewModel.RacingEndScreenSwitched.AddListener(OnRacingEndScreenSwitched);
        _viewModel.StartFlight.AddListener(OnStartFlight);
        _viewModel.RootNodeEffectsPlayStart.AddListener(OnRootNodeEffectsPlayStart);
    }

    void OnStartFlight()
    {
        _viewModel.AssistantEvent.Invoke(AssistantEvent.StartFlight);
    }

    void OnRacingEndScreenSwitched(bool enabled)
    {
        if (enabled)
        {
            if (Logic.IsFinalRacing(_model))
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.FinalFinish);
            }
            else
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.Finish);
            }
        }
    }

    void OnRacingCountDownStart()
    {
        _viewModel.AssistantEvent.Invoke(AssistantEvent.Start);
    }

    void OnMainResourcesChainged()
    {
        if (_model.State == ScenarioState.Racing)
        {
            // For example, with a Value of 10, the change that takes remaining time from 10.2 to
            // 9.8 raises LowTime once.
            if (_lowTime != null && _model.Resources.Time < _lowTime.Value)
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.LowTime);
                _lowTime = null;
            }

            //new alert & final racing virus alert
            if (_viewModel.RacingFailAlertsOutruns != null && _viewModel.IsMovingOnRacing)
            {           
                // The alert fires while remaining time is less than 0.5 above an outrun time; for
                // an outrun at 20, a time of 20.3 gives dt 0.3 and fires. This runs on every
                // resource change, so several changes inside that window can raise it repeatedly.
                for (int i = _viewModel.RacingFailAlertsOutruns.Length - 1; i >= 0; i--)
                {
                    var dt = _viewModel.RacingFailAlertsOutruns[i] - _model.Resources.Time;

                    if (dt < 0.5f && dt > 0f)
                    { 
                        OnVirusAlertTouched();
                    }
                }
            }
        }
    }

    void OnCarouselSwitched(bool enabled, bool isInteractible)
    {
        if (enabled == false)
        {
            _assistant.InterruptAll();
        }
    }

    void InterruptBySceneFade()
    {
        _assistant.InterruptAll();
    }

    void OnOvertipSwitched(MetaObjectType type, bool enabled)
    {
    }

    /// <summary>
    /// A carousel item whose name matches an AssistantEvent triggers that event. Enum.Parse throws
    /// for any other string, which leaves None, and nothing is raised.
    /// </summary>
    void OnCarouselItemDrawed(string item)
    {
        var ev = AssistantEvent.None;
        
        try
        {
            ev = (AssistantEvent)Enum.Parse(typeof(AssistantEvent), item);
        }
        catch { }

        if (ev != AssistantEvent.None) {
            _viewModel.AssistantEvent.Invoke(ev);
        }
    }

    void OnVirusAlertTouched()
    {
        _viewModel.AssistantEvent.Invoke(AssistantEvent.VirusRingBypass);
        _viewModel.AssistantEvent.Invoke(AssistantEvent.FinalRacingVirusAlert);
    }

    void OnShopViewSwitched(bool enabled)
    {
        // Shop dialogs apply only in the meta-strategy state.
        if (_model.State != ScenarioState.MetaStrategy)
            return;

        if (Logic.IsTutorial(_model))
        {
            // In the tutorial with at least one step, opening the shop explains it and closing it
            // sends the player to the nucleus race. On close, these lines are raised in addition
            // to the close event below.
            if (_model.GameplaySteps.Count > 0)
            {
                if (enabled)
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.ShopHowTo);
                else
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.BeginRacingToNucleus);
            }
        }

        if (!enabled && Logic.IsMetaGameTutorial(_model))
        {
            _view.PlayEffect(ComplexEffectType.MetaGameGowTo);
        }

        if (enabled == false)
        {
            // On close, the last-step check chooses the nucleus-ready line over the generic one.
            if (Logic.IsOnLastStep(_model.MetaModel.Tree))
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.ShopCloseNucleusReady);
            }
            else
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.ShopClose);
            }
        }
    }

    void OnRootNodeEffectsPlayStart()
    {
        var newRootNode = _model.MetaModel.Tree.RootNode;

        // Fog and virus lines are skipped before any gameplay step exists. Fog counts whether it
        // is present now or was present before.
        if (_model.GameplaySteps.Count > 0)
        {
            if (newRootNode.MetaObject.WithFog || newRootNode.MetaObject.WasWithFog)
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnFog);

            }

            if (newRootNode.MetaObject.WithVirus)
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnVirus);
            }
        }
    }

    void OnNewRootDrawed()
    {
        if (_model.State != ScenarioState.MetaStrategy)
            return;

        // BeginRacing is raised on every new root in meta-strategy. The organelle-specific line
        // below is added only in edu mode after at least one finished step, and types without a
        // case add nothing.
        _viewModel.AssistantEvent.Invoke(AssistantEvent.BeginRacing);

        var newRootNode = _model.MetaModel.Tree.RootNode;

        if (_staticData.Config.EduMode && _model.FinishedGameplayStepsCount > 0)
        {
            switch (newRootNode.MetaObject.Data.Type)
            {
                case MetaObjectType.Centrosome:
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnCentrosome);
                    break;

                case MetaObjectType.Golgi:
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnGolgi);
                    break;

                case MetaObjectType.Lysosome:
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnLysosome);
                    break;

                case MetaObjectType.Mitochondrion:
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnMitochondrion);
                    break;

                case MetaObjectType.Ribosome:
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnRibosome);
                    break;

                case MetaObjectType.Vesicle:
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnVesicle);
                    break;
            }
        }
    }

    void PictureReady()
    {
        // The order matters because the assistant queue is first in, first out, so the
        // introduction plays before the meta-game start line.
        if (_model.State == ScenarioState.MetaStrategy)
        {
            _viewModel.AssistantEvent.Invoke(AssistantEvent.Introduction);
            _viewModel.AssistantEvent.Invoke(AssistantEvent.MetagameStart);
        }
    }
}
