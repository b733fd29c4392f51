/*
 * Maps triggers to scenario states. Once _model is available, it groups Items by trigger and
 * subscribes to each trigger's OnEnter. Entering a trigger then applies every state listed for it,
 * in Items order.
 */
using System.Collections.Generic;
using App.Data;
using UnityEngine;
using Unity.Components.Logs;

public class StatesSwitcher : ActiveComponent
{
    [System.Serializable]
    public class StateSwitch
    {
        public ScenarioState State;
        public Trigger Trigger;
    }

    private bool _isInited;
    public List<StateSwitch> Items = new List<StateSwitch>();

    private Dictionary<Trigger, List<StateSwitch>> _switchers =
        new Dictionary<Trigger, List<StateSwitch>>();

    /// <summary>
    /// Runs from Start and from every Update until _model exists; the flag limits the setup to one
    /// run.
    /// </summary>
    private void TryToInit()
    {
        if (_isInited)
            return;
        if (_model != null)
        {
            _isInited = true;
            foreach (var item in Items)
            {
                if (!_switchers.ContainsKey(item.Trigger))
                    _switchers.Add(item.Trigger, new List<StateSwitch>());
                _switchers[item.Trigger].Add(item);
                // A trigger listed in several items is subscribed once per item, so OnTrigger runs
                // that many times and applies the whole list each time.
                item.Trigger.OnEnter.AddListener(OnTrigger);
            }
        }
    }

    private void OnTrigger(Trigger sender)
    {
        // Every sender was added as a key during init, so the lookup finds its list.
        List<StateSwitch> switches = _switchers[sender];
        foreach(var sw in switches)
        {
            Log.Debug("changing state to {0} by trigger {1}",sw.State, sw.Trigger.name);
            _model.UpdateState(sw.State);
        }
    }

    private void OnDestroy()
    {
        
    }

    void Update()
    {
        TryToInit();
    }

    void Start()
    {
        TryToInit();
    }

}
