/*
 * Queues and plays the spoken assistant's dialog sequences in response to AssistantEvent signals
 * from the view model. OnAssistantEvent adapts the event for the tutorial, looks up its action,
 * filters it by execution type and play frequency, marks it played and queues it. Update starts
 * the next queued action, one at a time, after a short pause, and ExecAction drives the dialogs
 * while checking for interruptions every frame. IsWorking is mirrored into IsTransitionAllowed so
 * that transitions wait while the assistant speaks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Data;
using Unity.Components;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using App.Models;
using Unity.Components.Logs;


public class Assistant : ActiveComponent
{
    [SceneBind]
    DialogsController _dialogs;

    [SceneBind]
    App.Views.SubtitlesView _sview;

    [SceneBind]
    App.Views.AssistantView _assistantView;

    [SceneBind]
    AssistantProxy _assistantProxy;

    public App.Controllers.DialogsController Dialogs { get { return _dialogs; } }

    
    /// <summary>
    /// Set by InterruptAll while an action is playing, and consumed by the next interruption check.
    /// </summary>
    bool _allInterrupted = false;

    bool _isExecuting = false;

    
    /// <summary>
    /// The minimum number of seconds between the end of one action and the start of the next.
    /// </summary>
    float _dialogsCooldown = 2.0f;
    float _lastEndedTime;

    /// <summary>
    /// For each action, the earliest Time.time at which a Cooldown action may be queued again.
    /// </summary>
    Dictionary<AssistantAction, float> _cooldowns = new Dictionary<AssistantAction, float>();
    /// <summary>
    /// Events that TryToInterrupt asked to stop. Each entry stops one playback of that event, and
    /// the set is emptied once the queue drains.
    /// </summary>
    HashSet<AssistantEvent> _interruptions = new HashSet<AssistantEvent>();
    HashSet<AssistantEvent> _playedThisSession = new HashSet<AssistantEvent>();

    List<AssistantAction> _actions = new List<AssistantAction>();

    protected override void OnInit()
    {
        SceneBindContainer.BindObjects(this);

        _assistantProxy.Init(this);
        
        _dialogs.Init();
        
        _sview.Init();
        _assistantView.Init();

        _viewModel.InterruptionInput.AddListener(InterruptAll);
        _viewModel.AssistantEvent.AddListener(OnAssistantEvent);
        _model.ComplexitySelectedEvent.AddListener(OnComplexitySelected);
    }
  
    void OnComplexitySelected()
    {
        if (Logic.IsTutorial(_model))
        {
            _assistantView.SetTutorialEnvironment();
        }
    }

    /// <summary>
    /// In tutorial mode a Win becomes WinTutorial; every other event passes through unchanged.
    /// </summary>
    static AssistantEvent TryToAdaptEvent(AssistantEvent ev)
    {
        var isTutorial = Logic.IsTutorial(_model);

        if (isTutorial)
        {
            switch (ev)
            {
                case AssistantEvent.Win:
                    return AssistantEvent.WinTutorial;
            }
        }

        return ev;
    }

    public bool IsWorking
    {
        get
        {
            return _isExecuting || _actions.Count > 0;
        }
    }

    /// <summary>
    /// Once-per-user actions are also stored in the persistent model, so they count across
    /// launches. Marking happens at queue time, so an action that InterruptAll later drops still
    /// counts as played.
    /// </summary>
    void MarkActionAsPlayed(AssistantAction action)
    {
        if (action.ExecType == AssistantExecutionType.AlwaysMediumOncePerUserOther)
        {
            _model.PersistentModel.PlayedAssistantEvents.TryAdd(action.Event);
        }

        _playedThisSession.TryAdd(action.Event);
    }

    void OnAssistantEvent(AssistantEvent ev)
    {
        var newEvent = TryToAdaptEvent(ev);

        var action = _staticData.GetAssistantAction(newEvent);

        if (action == null)
        {
            Log.Debug("unable to exec assistant event, no data found for '{0}'", ev);
            return;
        }

        if (IsActionActual(action))
        {
            MarkActionAsPlayed(action);
            _actions.Add(action);

            // Blocks transitions at once instead of waiting for the next Update.
            UpdatePublicWorkingState();
        }
    }

    void UpdatePublicWorkingState()
    {
        _viewModel.IsTransitionAllowed = !IsWorking;
    }

    void Update()
    {
        if (_actions.Count > 0 && _isExecuting == false)
        {
            // Waits out the gap since the last action ended. With 2 s and an end at t=10, the next
            // action starts after t=12.
            if (Time.time > _lastEndedTime + _dialogsCooldown)
            {
                var action = _actions[0];

                _actions.RemoveAt(0);

                // The cooldown is stamped when playback starts. For example, a Value of 30 at
                // t=100 blocks re-queuing until t=130.
                if (action.PlayFreq == DialogSequenceFreq.Cooldown)
                {
                    _cooldowns.TryAdd(action, 0.0f);
                    _cooldowns[action] = Time.time + action.Value;
                }

                StartCoroutine(ExecAction(action));
            }
        }

        UpdatePublicWorkingState();
    }

    public IEnumerator ExecAction(AssistantAction action)
    {
        _isExecuting = true;

        _assistantView.TryToShowAction(action);

        // The dialogs run in their own coroutine, and this loop only polls them. The do-while
        // always yields at least one frame before checking IsPlaying or interruptions.
        StartCoroutine(_dialogs.PlayFromToDialogs(action.StartId, action.EndId, action.PlayType));
        do
        {
            yield return new WaitForEndOfFrame();

            if (MarkInterruptedIfSo(action))
            {
                Log.Debug("assistant: interrupted {0}", action.Event);
                
                _dialogs.TryToInterrupt();

                break;
            }
        } while (_dialogs.IsPlaying);

        _assistantView.TryToHideAction(action);

        _isExecuting = false;

        // Leftover interruption requests are cleared only when nothing else is queued, so a
        // request can still stop a queued action of the same event.
        if (_actions.Count == 0)
        {
            _interruptions.Clear();
        }

        // Marks the start of the gap that Update measures before starting the next action.
        _lastEndedTime = Time.time;
    }

    /// <summary>
    /// Ignored when nothing is queued or playing, so an idle assistant records no request.
    /// </summary>
    public void TryToInterrupt(AssistantEvent ev)
    {
        if (_actions.Count > 0 || IsWorking)
        {
            _interruptions.TryAdd(ev);
        }
    }

    /// <summary>
    /// Drops everything queued and flags the current action to stop at its next frame check. When
    /// the assistant is idle, this only leaves an empty queue.
    /// </summary>
    public void InterruptAll()
    {
        Log.Debug("assistant: interrupt all");

        if (_actions.Count > 0)
        {
            _actions.Clear();
        }

        if (_isExecuting)
        {
            _allInterrupted = true;
        }
    }

    /// <summary>
    /// A global interrupt takes priority and is consumed on use; otherwise one matching per-event
    /// request is consumed.
    /// </summary>
    bool MarkInterruptedIfSo(AssistantAction action)
    {
        if (_allInterrupted)
        {
            _allInterrupted = false;
            return true;
        }

        if (_interruptions.Contains(action.Event))
        {
            _interruptions.Remove(action.Event);
            return true;
        }

        return false;
    }

    bool IsActionActual(AssistantAction action)
    {
        return CheckExecType(action) && CheckFreq(action);
    }

    /// <summary>
    /// An action already in the queue is rejected whatever its frequency, and an unknown frequency
    /// is also rejected. For Probably, Value is a chance in [0,1], so 0.3 passes about three times
    /// in ten.
    /// </summary>
    bool CheckFreq(AssistantAction action)
    {
        if (_actions.Contains(action))
            return false;

        if (action.PlayFreq == DialogSequenceFreq.Always)
        {
            return true;
        }

        if (action.PlayFreq == DialogSequenceFreq.OncePerSession)
        {
            return !IsPlayedForThisSession(action);
        }

        if (action.PlayFreq == DialogSequenceFreq.Cooldown)
        {
            var cooldownTime = 0.0f;
            _cooldowns.TryGetValue(action, out cooldownTime);
            return Time.time > cooldownTime;
        }

        if (action.PlayFreq == DialogSequenceFreq.Probably)
        {
            return UnityEngine.Random.value <= action.Value;
        }

        return false;
    }

    bool CheckExecType(AssistantAction action)
    {
        if (action.ExecType == AssistantExecutionType.Always)
        {
            return true;
        }

        if (action.ExecType == AssistantExecutionType.Tutorial)
        {
            return Logic.IsTutorial(_model);
        }

        // Never plays in the tutorial, always plays at medium complexity, and otherwise plays only
        // if this user has never heard it.
        if (action.ExecType == AssistantExecutionType.AlwaysMediumOncePerUserOther)
        {
            if (Logic.IsTutorial(_model))
                return false;

            if (Logic.IsMedium(_model))
                return true;

            return !IsPlayedForThisUser(action);
        }

        if (action.ExecType == AssistantExecutionType.NotTutorial)
        {
            return !Logic.IsTutorial(_model);
        }

        return false;
    }

    bool IsPlayedForThisSession(AssistantAction action)
    {
        return _playedThisSession.Contains(action.Event);
    }

    bool IsPlayedForThisUser(AssistantAction action)
    {
        return _model.PersistentModel.PlayedAssistantEvents.Contains(action.Event);
    }
}
