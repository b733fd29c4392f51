using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Components.Logs;

namespace Unity.Components.Scene
{
    /// <summary>
    /// Spawn on hotkey. 
    /// </summary>
    public class SpawnOnHotkey : MonoBehaviour
    {
        const float INPUT_TIMEOUT = 0.4f;

        /// <summary>
        /// Log time for spawn
        /// </summary>
        public bool WriteLogs;

        /// <summary>
        /// How the object is spawned
        /// </summary>
        public enum SpawnMode
        {
            Instantiate,
            Activate
        }

        /// <summary>
        /// Spawn Object
        /// </summary>
        [Serializable]
        public class SpawnItem
        {
            /// <summary>
            /// Hotkey for spawning
            /// </summary>
            public KeyCode HotKey = KeyCode.S;

            /// <summary>
            /// Spawn Mode
            /// </summary>
            public SpawnMode Mode;

            /// <summary>
            /// Object to spawn
            /// </summary>
            public GameObject Object;

            /// <summary>
            /// Spawn only in debug builds
            /// </summary>
            public bool DebugOnly = true;

            /// <summary>
            /// Active flag
            /// </summary>
            private bool _isActive = true;

            /// <summary>
            /// Active state
            /// </summary>
            public bool IsActive
            {
                get { return _isActive; }
                set { _isActive = value; }
            }
        }

        /// <summary>
        /// Debug spawns
        /// </summary>
        public List<SpawnItem> Items = new List<SpawnItem>();

        float _time;
        float _nextKeyPressTime;

        private void Update()
        {
            if (_time != 0 && WriteLogs)
            {
                var delta = Time.realtimeSinceStartup - _time;
                _time = 0;
                Log.Debug("spawned and rendered in {0}s", delta);
            }

            if (Time.realtimeSinceStartup < _nextKeyPressTime) return;

            bool clicked = false;
            foreach (var item in Items)
            {
                if (!item.IsActive || item.Object == null) continue;
                if (!Debug.isDebugBuild && item.DebugOnly) continue;

                if (Input.GetKey(item.HotKey))
                {
                    _time = Time.realtimeSinceStartup;
                    if (item.Mode == SpawnMode.Instantiate)
                    {
                        GameObject.Instantiate(item.Object);
                    }
                    else if (item.Mode == SpawnMode.Activate)
                    {
                        item.Object.SetActive(!item.Object.activeSelf);
                    }

                    clicked = true;
                }
            }

            if (clicked)
            {
                _nextKeyPressTime = Time.realtimeSinceStartup + INPUT_TIMEOUT;
            }
        }
    }
}
