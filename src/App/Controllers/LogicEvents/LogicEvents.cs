/*
 * Runs scripted dialogs when the game reaches given conditions. LogicEvent components in the scene
 * each hold up to four optional conditions on scenario state, player time, last segment score and
 * star count. LogicEventsManager collects these events once at init and subscribes to model change
 * events, caching the latest value of each. On every change it checks all events again. An event
 * whose active conditions all pass is disabled and plays its range of dialogs, so it cannot fire
 * again while disabled.
 */
using App.Data;
using System.Collections.Generic;
using UnityEngine;

namespace App.Controllers.LogicEvents
{
    using Model = App.Models.Model;
    using Log = Unity.Components.Logs.Log;

    /// <summary>
    /// Inactive conditions are skipped, so an event with none active passes on the first check.
    /// </summary>
    public class Condition
    {
        public bool Active;
    }

    [System.Serializable]
    public class StarCondition : Condition
    {
        public string DisplayName = "StarCondition";
        public int MinStarCount;
        public int MaxStarCount;

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public bool IsPassed(int starCount)
        {
            return starCount <= MaxStarCount
                && starCount >= MinStarCount;
        }
    }


    [System.Serializable]
    public class StateCondition : Condition
    {
        public string DisplayName = "StateCondition";
        public ScenarioState StateRequired = ScenarioState.Loading;
        public bool IsPassed(ScenarioState state)
        {
            return StateRequired == state;
        }
    }

    [System.Serializable]
    public class TimeCondition : Condition
    {
        public string DisplayName = "TimeCondition";
        public float MainAnimTimeRequired;
        public float MaxMainAnimTimeRequired;
        public bool IsPassed(float time)
        {
            // A maximum of 0 means there is no upper bound. For example, Min 5 with Max 0 accepts
            // any time of 5 or more, and Max 10 accepts 5 to 10 inclusive.
            if(MaxMainAnimTimeRequired == 0)
            {
                return (MainAnimTimeRequired <= time);
            }
            return (MainAnimTimeRequired <= time && time <= MaxMainAnimTimeRequired);
        }
    }

    [System.Serializable]
    public class LastSegmentScoreCondition : Condition
    {
        public string DisplayName = "LastSegmentScore";
        public int ScoreAtLastSegmentRequired;
        public bool IsPassed(int score)
        {
            return ScoreAtLastSegmentRequired <= score;
        }
    }
    public class LogicEvent : MonoBehaviour
    {
        public string DisplayName = "GameStateEvent";
        public StateCondition StateCondition = new StateCondition();
        public TimeCondition TimeCondition = new TimeCondition();
        public LastSegmentScoreCondition LastSegmentScoreCondition = new LastSegmentScoreCondition();
        public StarCondition StarCondition = new StarCondition();
        public string StartDialog;
        public string EndDialog;
        private void Start()
        {
            
        }

    }

    public class LogicEventsManager : ActiveComponent
    {
        [SceneBind] DialogsController _dialogs;
        List<LogicEvent> _activeEvents = new List<LogicEvent>();

        /// <summary>
        /// Cached values stay at their defaults until the matching model event fires.
        /// </summary>
        private ScenarioState _state;
        private float _time;
        private int _score;
        /// <summary>
        /// Guards listener removal in OnDestroy when OnInit never ran.
        /// </summary>
        private bool _subscribed = false;
        private int _starsCount;
        
        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
            // Events are gathered only here, so events added later are not tracked.
            _activeEvents.AddRange(FindObjectsOfType<LogicEvent>());
            Log.Debug("GameStateEvents init, {0} events found", _activeEvents.Count);
            _model.StateChanged.AddListener(ScenarioStateChanged);
            _model.PlayerTimeChanged.AddListener(TimeChanged);
            _model.ScoreValueChanged.AddListener(ScoreChanged);
            _model.GameResultsCalculated.AddListener(StarsCountChanged);
            _subscribed = true;
        }
        private void StarsCountChanged(App.Models.GameResults result)
        {
            _starsCount = result.Score;
            TryToExecuteEvents();
        }
        private void TimeChanged()
        {
            _time = _model.PlayerTime;

            TryToExecuteEvents();
        }
        private void ScoreChanged()
        {
            _score = _model.ScoreValue;
            TryToExecuteEvents();
        }
        private void ScenarioStateChanged(ScenarioState old, ScenarioState value)
        {
            _state = value;
            TryToExecuteEvents();
        }

        /// <summary>
        /// Active conditions are combined with AND, and the first one that fails returns false. The
        /// state is read from the model.
        /// </summary>
        private bool IsPassed(LogicEvent ev, ScenarioState state, float time, int score, int stars)
        {
            if(ev.StateCondition != null && ev.StateCondition.Active)
            {
                bool appropriateState = ev.StateCondition.IsPassed(_model.State);
                if (!appropriateState)
                    return false;
            }
            if (ev.TimeCondition != null && ev.TimeCondition.Active)
            {
                bool appropriateTime = ev.TimeCondition.IsPassed(time);
                if (!appropriateTime)
                    return false;
            }
            if (ev.LastSegmentScoreCondition != null && ev.LastSegmentScoreCondition.Active)
            {
                bool appropriateScore = ev.LastSegmentScoreCondition.IsPassed(score);
                if (!appropriateScore)
                    return false;
            }
            if (ev.StarCondition != null && ev.StarCondition.Active)
            {
                bool appropriateCount = ev.StarCondition.IsPassed(stars);
                if (!appropriateCount)
                    return false;
            }
            return true;
        }
        public int TryToExecuteEvents()
        {
            int executionCount = 0;
            foreach(var ev in _activeEvents)
            {
                if (ev.enabled)
                {
                    if (IsPassed(ev, _state, _time, _score, _starsCount))
                    {
                        Log.Debug("executing logic event '{0}'", ev.DisplayName);
                        // Disabling the event before its dialogs start marks it as fired for later
                        // checks.
                        ev.enabled = false;
                        StartCoroutine(_dialogs.PlayFromToDialogs(ev.StartDialog, ev.EndDialog));
                        executionCount++;
                    }
                }
            }
            if(executionCount > 0)
            {
                Log.Debug("{0} logic events executed", executionCount);
            }
            return executionCount;
        }

        private void OnDestroy()
        {
            TryToUnsubscribe();
        }

        private void TryToUnsubscribe()
        {
            if (_subscribed)
            {
                _model.StateChanged.RemoveListener(ScenarioStateChanged);
                _model.PlayerTimeChanged.RemoveListener(TimeChanged);
                _model.ScoreValueChanged.RemoveListener(ScoreChanged);
                _model.GameResultsCalculated.RemoveListener(StarsCountChanged);
                _subscribed = false;
            }
        }
    }
}
