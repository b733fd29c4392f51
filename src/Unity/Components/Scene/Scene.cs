/*
 * Finds objects and components in the loaded scene. Paths may be nested ("Head/Main Camera"), need
 * not start at a root, and reach inactive objects, since views are bound before their roots are
 * switched on. Components searched by type and not found are added to DefaultComponentsBase (or to
 * the binding base when one is given).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Unity.Components.Scene
{
    public static class Scene
    {
        static GameObject _defaultComponentsBase;

        /// <summary>
        /// Where FindOrCreate adds components that the scene does not hold; made on first need when
        /// nothing has set it.
        /// </summary>
        public static GameObject DefaultComponentsBase
        {
            get
            {
                if (_defaultComponentsBase == null)
                    _defaultComponentsBase = new GameObject("__components__");
                return _defaultComponentsBase;
            }
            set { _defaultComponentsBase = value; }
        }

        public static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        public static T[] FindAll<T>() where T : Object
        {
            return Object.FindObjectsOfType<T>();
        }

        public static T FindOrCreate<T>() where T : Component
        {
            return (T)FindOrCreate(typeof(T), null);
        }

        public static T GetOrCreate<T>(GameObject go) where T : Component
        {
            return (T)GetOrCreate(go, typeof(T));
        }

        /// <summary>
        /// The object with that name or path, inactive ones too; null when there is none.
        /// </summary>
        public static GameObject FindByName(string name)
        {
            return Engine.FindByPath(name, true);
        }

        /// <summary>
        /// The component of the first object under root (root included) named childName.
        /// </summary>
        public static T FindInChildren<T>(Transform root, string childName) where T : Component
        {
            if (root == null)
                return null;

            foreach (var c in root.GetComponentsInChildren<T>(true))
            {
                if (c.name == childName)
                    return c;
            }
            return null;
        }

        /// <summary>
        /// The GameObject, Transform or component of type t on the object at path; null when there
        /// is no such object.
        /// </summary>
        public static Object GetObject(string path, Type t)
        {
            var go = FindByName(path);
            return go == null ? null : Get(go, t);
        }

        /// <summary>
        /// As GetObject, with the path taken from root.
        /// </summary>
        public static Object GetChild(Transform root, string path, Type t)
        {
            if (root == null)
                return GetObject(path, t);

            var child = root.Find(path);
            return child == null ? null : Get(child.gameObject, t);
        }

        public static Object Get(GameObject go, Type t)
        {
            if (go == null)
                return null;
            if (t == typeof(GameObject))
                return go;
            return go.GetComponent(t);
        }

        public static Object GetOrCreate(GameObject go, Type t)
        {
            var found = Get(go, t);
            if (found != null || go == null)
                return found;
            return go.AddComponent(t);
        }

        /// <summary>
        /// A live component of type t: anywhere in the scene, or under bindingBase (inactive ones
        /// included) when it is given.
        /// </summary>
        public static Object Find(Type t, Transform bindingBase)
        {
            if (bindingBase == null)
                return Object.FindObjectOfType(t);

            var found = bindingBase.gameObject.GetComponentsInChildren(t, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static Object FindOrCreate(Type t, Transform bindingBase)
        {
            var found = Find(t, bindingBase);
            if (found != null)
                return found;

            var go = bindingBase != null ? bindingBase.gameObject : DefaultComponentsBase;
            return go.AddComponent(t);
        }
    }

    public static class GameObjectExtensions
    {
        public static T GetOrCreate<T>(this GameObject go) where T : Component
        {
            return Scene.GetOrCreate<T>(go);
        }

        /// <summary>
        /// Always adds a new component.
        /// </summary>
        public static T Create<T>(this GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }
    }
}
