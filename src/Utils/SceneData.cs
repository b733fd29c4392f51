/*
 * Objects the game keeps across level loads. SystemGObject is the persistent object that hosts the
 * game's system components, made on first use. MakeObjectPersistent keeps an object (its root) when
 * levels change and remembers it, so a relaunch can find what the last game kept. The camera
 * helpers are found in the scene, or made where they can work.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public static class SceneData
    {
        static GameObject _systemGObject;
        static CameraController _cameraController;
        static CameraRectWatcher _cameraRectWatcher;
        static readonly List<GameObject> _persistent = new List<GameObject>();

        public static GameObject SystemGObject
        {
            get
            {
                if (_systemGObject == null)
                {
                    _systemGObject = new GameObject("__system__");
                    MakeObjectPersistent(_systemGObject);
                }
                return _systemGObject;
            }
        }

        /// <summary>
        /// The live objects made persistent so far.
        /// </summary>
        public static List<GameObject> PersistentObjects
        {
            get
            {
                _persistent.RemoveAll(o => o == null);
                return new List<GameObject>(_persistent);
            }
        }

        public static void MakeObjectPersistent(GameObject go)
        {
            if (go == null)
                return;

            Object.DontDestroyOnLoad(go);
            var root = go.transform.root.gameObject;
            if (!_persistent.Contains(root))
                _persistent.Add(root);
        }

        public static void MakeObjectPersistent(Transform t)
        {
            if (t != null)
                MakeObjectPersistent(t.gameObject);
        }

        /// <summary>
        /// The scene's CameraController, else one added to the main camera (it needs a Camera).
        /// </summary>
        public static CameraController CameraController
        {
            get
            {
                if (_cameraController == null)
                {
                    _cameraController = Object.FindObjectOfType<CameraController>();
                    var camera = Camera.main;
                    if (_cameraController == null && camera != null)
                        _cameraController = camera.gameObject.AddComponent<CameraController>();
                }
                return _cameraController;
            }
        }

        /// <summary>
        /// The scene's CameraRectWatcher, else one added to the system object.
        /// </summary>
        public static CameraRectWatcher CameraRectWatcher
        {
            get
            {
                if (_cameraRectWatcher == null)
                {
                    _cameraRectWatcher = Object.FindObjectOfType<CameraRectWatcher>();
                    if (_cameraRectWatcher == null)
                        _cameraRectWatcher = SystemGObject.AddComponent<CameraRectWatcher>();
                }
                return _cameraRectWatcher;
            }
        }
    }
}
