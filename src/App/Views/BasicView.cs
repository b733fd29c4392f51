/*
 * Base class for canvas views. Init caches the view's own Canvas, and Enable and Disable toggle
 * that Canvas and the GameObject together before calling the base. The static SetActive helpers do
 * the same for any object and look up its Canvas.
 */
using Unity.Components.Scene;
using UnityEngine;

namespace App.Views
{
    /// <summary>
    /// Basic view
    /// </summary>
    public class BasicView : ActiveComponent
    {
        protected Canvas _canvas;

        public override void Init()
        {
            // The Canvas is cached before base.Init runs, so Enable and Disable can use it; it is
            // null if the object has no Canvas.
            _canvas = gameObject.GetComponent<Canvas>();

            base.Init();
        }

        public override void Enable()
        {
            SetActive(gameObject, _canvas, true);

            base.Enable();
        }

        public override void Disable()
        {
            SetActive(gameObject, _canvas, false);

            base.Disable();
        }

        public static void SetActive(Transform root, bool enabled)
        {
            SetActive(root.gameObject, enabled);
        }

        public static void SetActive(GameObject root, bool enabled)
        {
            SetActive(root, root.GetComponent<Canvas>(), enabled);
        }

        public static void SetActive(GameObject root, Canvas c, bool enabled)
        {
            // With no Canvas, only the GameObject is toggled.
            if (c != null)
            {
                c.enabled = enabled;
            }

            root.SetActive(enabled);
        }

        /// <summary>
        /// Switch relies on IsEnabled from ActiveComponent to choose between Disable and Enable.
        /// </summary>
        public virtual void Switch()
        {
            if (IsEnabled)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }
    }
}
