/*
 * Calls a callback only when one was given.
 */
using System;

namespace Unity.Components.Events
{
    public static class EventHelper
    {
        public static void Invoke(Action a)
        {
            if (a != null)
                a();
        }

        public static void Invoke<T>(Action<T> a, T arg)
        {
            if (a != null)
                a(arg);
        }
    }
}
