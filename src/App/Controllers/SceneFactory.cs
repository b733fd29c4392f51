/*
 * Static helpers that clone prefabs loaded from Resources, plus a scene component whose OnInit
 * passes itself to SceneBindContainer.BindObjects. Instantiate returns null when the path loads
 * nothing or a non-GameObject asset. InstantiateOrPrimitive substitutes a plain cube in that case,
 * so its callers always get an object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace App.Controllers{
    public class SceneFactory : ActiveComponent
    {
        /// <summary>
        /// Serializable, so the name and prefab pairs in Objects can be edited in the inspector.
        /// </summary>
        [Serializable]
        public class Item
        {
            public String Name;
            public GameObject Object;
        }

        public List<Item> Objects;
        [SceneBind("root")] private Transform _root;

        public Dictionary<App.Models.MetaObject , GameObject> _objects = new Dictionary<Models.MetaObject, GameObject>();

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
        }

        public static GameObject Instantiate(String path)
        {
            GameObject res = Resources.Load(path) as GameObject;
            if (res != null)
            {
                return GameObject.Instantiate(res);
            }

            return null;
        }


        public static GameObject InstantiateOrPrimitive(String path)
        {
            GameObject res = Resources.Load(path) as GameObject;
            return InstantiateOrPrimitive(res);
        }

        public static GameObject InstantiateOrPrimitive(GameObject prot)
        {
            if (prot == null)
            {
                return GameObject.CreatePrimitive(PrimitiveType.Cube);
            }

            return GameObject.Instantiate(prot);
        }
    }   
}
