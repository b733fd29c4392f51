/*
 * Exercises the weak events: creates a Father and two Child objects, passes the father to each
 * child's Init, and fires the father's Event and EventString at start and from an on-screen
 * button. Other buttons drop the first child from the array or force a garbage collection, so
 * invocations before and after collection can be compared.
 */
namespace Unity.Components.Events.Test
{
    using System;
    using UnityEngine;

    public class EventTest : MonoBehaviour
    {
        private Father father;

        private Child[] children;

        public void Start()
        {
            father = new Father();

            int n = 2;

            children = new Child[n];
            for (int i = 0; i < n; i++)
            {
                var child = new Child();

                child.Init(father);

                children[i] = child;
            }

            father.Event.Invoke();
            father.EventString.Invoke("SOME_STRING");
        }

        private void OnGUI()
        {
            if (GUILayout.Button("invoke"))
            {
                father.Event.Invoke();
                father.EventString.Invoke("SOME_STRING");
            }

            if (GUILayout.Button("clear gc"))
            {
                Clear();
            }

            if (GUILayout.Button("destroy 0"))
            {
                children[0] = null;
                Debug.Log("destroy 0 element done");
            }
        }

        private void Clear()
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Debug.Log("clear done");
        }
    }
}
