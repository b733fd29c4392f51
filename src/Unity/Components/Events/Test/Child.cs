/*
 * A listener of EventTest: Init subscribes it to the father's events, and each call is logged with
 * the child's number, so the log shows which children are still reached.
 */
namespace Unity.Components.Events.Test
{
    using UnityEngine;

    public class Child
    {
        static int _count;
        readonly int _number = ++_count;

        public void Init(Father father)
        {
            father.Event.AddListener(OnEvent);
            father.EventString.AddListener(OnEventString);
        }

        void OnEvent()
        {
            Debug.Log(string.Format("child {0}: event", _number));
        }

        void OnEventString(string s)
        {
            Debug.Log(string.Format("child {0}: event '{1}'", _number, s));
        }
    }
}
