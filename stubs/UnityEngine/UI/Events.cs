// Stands in for the engine's UnityEvent: a serializable list of callbacks invoked in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // runtime listeners only; a copy made by Instantiate starts with none
        [NonSerialized] readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { _calls.Add(call); }
        public void RemoveListener(UnityAction call) { _calls.Remove(call); }

        public void Invoke()
        {
            foreach (var call in _calls.ToArray()) call();
        }
    }
}
