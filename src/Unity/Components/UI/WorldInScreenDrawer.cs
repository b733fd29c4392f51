/*
 * Keeps a list of UI graphics pinned to world transforms, and every frame moves each graphic to
 * the canvas position of its transform, measured against ScreenRect. All Add overloads end in the
 * four-argument one, which can give an entry an end time on the real-time clock. Update first
 * gathers expired entries, and entries whose transform or graphic is gone, into a separate list.
 * It removes them only after the loop, because changing _items inside its own foreach would throw.
 * Each removed entry then has its handler invoked with its graphic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Components.Events;
using UnityEngine.UI;


namespace Unity.Components.UI{

    /// <summary>
    /// Переводит позицию из мирового пространства в экранное и рисует там UI элемент
    /// </summary>
    public class WorldInScreenDrawer : MonoBehaviour {

        /// <summary>
        /// Прямоугольник на экране - опорная точка для отрисовки
        /// </summary>
        public RectTransform ScreenRect;

        /// <summary>
        /// Live entries, scanned in insertion order; duplicates are allowed and each copy is
        /// positioned and expires on its own.
        /// </summary>
        List<Item> _items = new List<Item>();
        /// <summary>
        /// Scratch list reused every frame for entries to drop after the scan.
        /// </summary>
        List<Item> _todel = new List<Item>();

        /// <summary>
        /// Start runs before the first Update, so ScreenRect is set by the time positions are
        /// computed.
        /// </summary>
        void Start() {
            if(ScreenRect == null) {
                ScreenRect = GetComponent<RectTransform>();
            }
        }

        /// <summary>
        /// Добавляет объект в очередь
        /// </summary>
        public void Add(Transform worldObject, Graphic uiObject) {
            Add(worldObject, uiObject, 0f);
        }

        /// <summary>
        /// Добавляет объект в очередь, с определенным временем жизни (в случае 0 - жить всегда)
        /// </summary>
        public void Add(Transform worldObject, Graphic uiObject, float duration) {
            Add(worldObject, uiObject, duration, null);
        }

        /// <summary>
        /// Добавляет объект в очередь, с определенным временем жизни (в случае 0 - жить всегда), с вызовом обработчика при окончании времени
        /// </summary>
        public void Add(Transform worldObject, Graphic uiObject, float duration, Action<Graphic> onTimeout) {
            // An end time of 0 means the entry never expires, e.g. duration 2 at realtime 10 gives
            // 12, and the entry is dropped on the first frame after 12; a negative duration gives
            // a past time and removal on the next frame.
            var endtime = 0f;
            if(duration != 0) {
                // realtimeSinceStartup ignores Time.timeScale, so lifetimes keep running while the
                // game is paused.
                endtime = Time.realtimeSinceStartup + duration;
            }

            Item item = new Item {
                WorldElement = worldObject,
                UIElement = uiObject,
                EndTime = endtime,
                OnTimeout = onTimeout
            };

            _items.Add(item);
        }

        void Update() {
            // Without clearing, last frame's entries would be removed again and their handlers
            // fired twice.
            _todel.Clear();

            foreach(var e in _items) {
                // если время жизни истекло, пометить на удаление
                if(e.EndTime != 0 && Time.realtimeSinceStartup > e.EndTime) {
                    _todel.Add(e);
                }
                else {
                    // рисуем поверх экрана

                    if(e.UIElement != null && e.WorldElement != null) {
                        // переводим мировую точку в координаты на экране
                        e.UIElement.rectTransform.anchoredPosition = UnityUtils.GetCanvasCoordinated(ScreenRect, e.WorldElement.position, false);
                    }
                    else {
                        // объект был уничтожен, пометить на удаление
                        _todel.Add(e);
                    }
                }

            }


            // The handler fires for every removal, including destroyed objects, so the graphic it
            // receives may already be destroyed.
            foreach(var del in _todel) {
                _items.Remove(del);
                EventHelper.Invoke(del.OnTimeout, del.UIElement);
            }
        }

        class Item {
            public Transform WorldElement;
            public float EndTime;
            public Graphic UIElement;
            public Action<Graphic> OnTimeout;
        }
    }
}
