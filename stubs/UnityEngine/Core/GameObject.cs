// Stand-in for the engine's GameObject: a named node with components, a tag, a layer and an
// active flag that holds down the hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool Persistent;
        internal bool IsTemplate; // a prefab held by Resources, outside every level
        bool _active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            var t = new Transform();
            t.Attach(this);
            Components.Add(t);
            if (inScene) Engine.AddRoot(this);
            else IsTemplate = true;
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var c in components) AddComponent(c);
        }

        public Transform transform { get { return (Transform)Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return _active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (IsDestroyed) return false;
                var p = transform.parent;
                if (p == null) return _active && !IsTemplate;
                return _active && p.gameObject.activeInHierarchy;
            }
        }

        internal void SetActiveSilently(bool value) { _active = value; }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool before = activeInHierarchy;
            _active = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.OnActivityChanged(this, after);
        }

        public void SetActiveRecursively(bool value)
        {
            foreach (Transform c in transform.Children.ToArray()) c.gameObject.SetActiveRecursively(value);
            SetActive(value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                // a UI object's transform becomes a RectTransform, keeping place and children
                if (transform is RectTransform) return transform;
                var rt = new RectTransform();
                rt.TakeOver(transform, this);
                Components[0] = rt;
                return rt;
            }
            var c = Engine.CreateComponent(type, this);
            Components.Add(c);
            Engine.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in Components) if (!c.IsDestroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return Components.Where(c => !c.IsDestroyed && c is T).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type) { return Components.Where(c => !c.IsDestroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            Collect(this, type, includeInactive, result);
            return result.ToArray();
        }

        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.IsTemplateTree) return;
            result.AddRange(go.GetComponents(type));
            foreach (var c in go.transform.Children) Collect(c.gameObject, type, includeInactive, result);
        }

        // inside a prefab template the inactive flag of the root does not hide its children
        internal bool IsTemplateTree { get { return transform.root.gameObject.IsTemplate && _active; } }

        public static GameObject Find(string name) { return Engine.FindByPath(name, false); }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.AllSceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }
    }
}
