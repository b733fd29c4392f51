/*
 * Events that hold their listeners only through weak references, so registering a handler does not
 * keep its target object alive. Each WeakHandler splits a delegate into its MethodInfo, held
 * strongly, and its target, held weakly. The WeakEvent classes keep these in a linked list, and
 * Invoke calls, through reflection, every static handler and every handler whose target is still
 * reachable. The three variants differ only in how many arguments they pass. Handlers whose target
 * has been collected, even during the same Invoke, stay in the list and are skipped on each Invoke
 * until Clear or RemoveListener drops them.
 */
namespace Unity.Components.Events
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using Unity.Components.Logs;
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// Holds the delegate's method strongly and its target weakly; the delegate itself is not kept,
    /// so nothing here roots the listener object.
    /// </summary>
    public class WeakHandler
    {
        public MethodInfo Method;
        public WeakReference Object;

        public WeakHandler(Action a)
        {
            Method = a.Method;
            Object = new WeakReference(a.Target);
        }
    }

    public class WeakHandler<T>
    {
        public MethodInfo Method;
        public WeakReference Object;

        public WeakHandler(Action<T> a)
        {
            Method = a.Method;
            Object = new WeakReference(a.Target);
        }
    }

    public class WeakHandler<T1, T2>
    {
        public MethodInfo Method;
        public WeakReference Object;

        public WeakHandler(Action<T1, T2> a)
        {
            Method = a.Method;
            Object = new WeakReference(a.Target);
        }
    }

    public class WeakEvent
    {
        /// <summary>
        /// Listeners in registration order; Invoke calls them in this order.
        /// </summary>
        private LinkedList<WeakHandler> _listeners = new LinkedList<WeakHandler>();

        public void AddListener(Action a)
        {
            _listeners.AddLast(new WeakHandler(a));
        }

        public void Clear()
        {
            _listeners.Clear();
        }

        /// <summary>
        /// Matches on the target object alone (a static handler on its method), so if two methods of
        /// one instance are registered, the first in list order is removed whichever method was
        /// passed; at most one entry is removed per call.
        /// </summary>
        public void RemoveListener(Action a)
        {
            var inst = a.Target;
            WeakHandler itemToRemove = null;
            foreach (var weakHandler in _listeners)
            {
                if (weakHandler.Method.IsStatic ? weakHandler.Method == a.Method
                    : weakHandler.Object.IsAlive && weakHandler.Object.Target == inst)
                {
                    itemToRemove = weakHandler;
                    break;
                }
            }
            if (itemToRemove != null)
            {
                _listeners.Remove(itemToRemove);
            }
        }

        /// <summary>
        /// Live handlers are first copied to a separate list, so a handler that adds or removes
        /// listeners while running does not change the list being enumerated, which would make
        /// LinkedList enumeration throw.
        /// </summary>
        public void Invoke()
        {
            LinkedList<WeakHandler> invokeList = new LinkedList<WeakHandler>();

            foreach (var weakHandler in _listeners)
            {
                if (!weakHandler.Method.IsStatic && !weakHandler.Object.IsAlive)
                {
                    continue;
                }

                invokeList.AddLast(weakHandler);
            }

            foreach (var weakHandler in invokeList)
            {
                MethodInfo method = weakHandler.Method;
                object target = weakHandler.Object.Target;
                if (target == null && !method.IsStatic)
                {
                    continue; // collected since the snapshot, e.g. during an earlier handler
                }
                // Called through reflection with no arguments; an exception thrown by the handler
                // arrives wrapped in a TargetInvocationException and stops the remaining handlers.
                method.Invoke(target, null);
            }
        }
    }

    public class WeakEvent<T>
    {
        private LinkedList<WeakHandler<T>> _listeners = new LinkedList<WeakHandler<T>>();

        public void AddListener(Action<T> a)
        {
            _listeners.AddLast(new WeakHandler<T>(a));
        }

        public void Clear()
        {
            _listeners.Clear();
        }

        public void RemoveListener(Action<T> a)
        {
            var inst = a.Target;
            WeakHandler<T> itemToRemove = null;
            foreach (var weakHandler in _listeners)
            {
                if (weakHandler.Method.IsStatic ? weakHandler.Method == a.Method
                    : weakHandler.Object.IsAlive && weakHandler.Object.Target == inst)
                {
                    itemToRemove = weakHandler;
                    break;
                }
            }
            if (itemToRemove != null)
            {
                _listeners.Remove(itemToRemove);
            }
        }

        public void Invoke(T a)
        {
            LinkedList<WeakHandler<T>> invokeList = new LinkedList<WeakHandler<T>>();

            foreach (var weakHandler in _listeners)
            {
                if (!weakHandler.Method.IsStatic && !weakHandler.Object.IsAlive)
                {
                    continue;
                }

                invokeList.AddLast(weakHandler);
            }

            foreach (var weakHandler in invokeList)
            {
                MethodInfo method = weakHandler.Method;
                object target = weakHandler.Object.Target;
                if (target == null && !method.IsStatic)
                {
                    continue; // collected since the snapshot, e.g. during an earlier handler
                }
                // The argument is boxed into an object array; the same snapshot and reflection
                // rules as the parameterless Invoke apply.
                method.Invoke(target, new object[] { a });
            }
        }
    }

    public class WeakEvent<T1, T2>
    {
        private LinkedList<WeakHandler<T1, T2>> _listeners = new LinkedList<WeakHandler<T1, T2>>();

        public void AddListener(Action<T1, T2> a)
        {
            _listeners.AddLast(new WeakHandler<T1, T2>(a));
        }

        public void Clear()
        {
            _listeners.Clear();
        }

        public void RemoveListener(Action<T1, T2> a)
        {
            var inst = a.Target;
            WeakHandler<T1, T2> itemToRemove = null;
            foreach (var weakHandler in _listeners)
            {
                if (weakHandler.Method.IsStatic ? weakHandler.Method == a.Method
                    : weakHandler.Object.IsAlive && weakHandler.Object.Target == inst)
                {
                    itemToRemove = weakHandler;
                    break;
                }
            }
            if (itemToRemove != null)
            {
                _listeners.Remove(itemToRemove);
            }
        }

        public void Invoke(T1 a1, T2 a2)
        {
            LinkedList<WeakHandler<T1, T2>> invokeList = new LinkedList<WeakHandler<T1, T2>>();

            foreach (var weakHandler in _listeners)
            {
                if (!weakHandler.Method.IsStatic && !weakHandler.Object.IsAlive)
                {
                    continue;
                }

                invokeList.AddLast(weakHandler);
            }

            foreach (var weakHandler in invokeList)
            {
                MethodInfo method = weakHandler.Method;
                object target = weakHandler.Object.Target;
                if (target == null && !method.IsStatic)
                {
                    continue; // collected since the snapshot, e.g. during an earlier handler
                }
                // Arguments are passed in declaration order as a two-element array.
                method.Invoke(target, new object[] { a1, a2 });
            }
        }
    }
}
