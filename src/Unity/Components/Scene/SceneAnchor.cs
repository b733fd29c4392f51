/*
 * An anchor point in a level for an object that outlives the level, such as the player rig.
 * AttachAnchors puts each anchor's Target (found by name or path, inactive too) under the anchor,
 * at its place and turn. Before the next level loads, DettachAnchors makes those objects roots
 * again, so the level's unloading does not take them with it; DettachAndDeleteAnchors also
 * destroys the anchors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Components.Scene
{
    public class SceneAnchor : MonoBehaviour
    {
        /// <summary>
        /// Name or path of the object placed at this anchor.
        /// </summary>
        public string Target = "Player";

        [System.NonSerialized]
        private Transform _attached;

        /// <summary>
        /// Attaches the target of every live anchor in the scene that holds nothing yet and returns
        /// the anchors that attached one.
        /// </summary>
        public static List<SceneAnchor> AttachAnchors()
        {
            var result = new List<SceneAnchor>();
            foreach (var anchor in Object.FindObjectsOfType<SceneAnchor>())
            {
                if (anchor.Attach())
                    result.Add(anchor);
            }
            return result;
        }

        public static void DettachAnchors(List<SceneAnchor> anchors)
        {
            if (anchors == null)
                return;

            foreach (var anchor in anchors)
            {
                if (anchor != null)
                    anchor.Dettach();
            }
        }

        public static void DettachAndDeleteAnchors(List<SceneAnchor> anchors)
        {
            DettachAnchors(anchors);

            if (anchors == null)
                return;

            foreach (var anchor in anchors)
            {
                if (anchor != null)
                    Destroy(anchor.gameObject);
            }
        }

        bool Attach()
        {
            if (_attached != null && _attached.parent == transform)
                return false;

            var target = Scene.FindByName(Target);
            if (target == null || target.transform == transform || transform.IsChildOf(target.transform))
                return false;

            _attached = target.transform;
            _attached.parent = transform;
            _attached.localPosition = Vector3.zero;
            _attached.localRotation = Quaternion.identity;
            return true;
        }

        void Dettach()
        {
            if (_attached != null && _attached.parent == transform)
                _attached.parent = null;
            _attached = null;
        }
    }
}
