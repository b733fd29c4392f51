/*
 * Places UI transforms on a sphere around Center whose radius is Center's distance to FlatCanvas.
 * Each entry pairs a UI element with either a world Transform or a fixed world point. Update
 * re-places every entry in _items each frame, so entries that follow a Transform track it as it
 * moves. AddOnLookPointAndFix places an element once in the current look direction without storing
 * it, so later frames leave it where it is.
 */
namespace Unity.Components.UI
{
    using System.Collections.Generic;
    using UnityEngine;

    public class SphereCanvas : MonoBehaviour
    {
        public Transform Center;
        public Transform FlatCanvas;

        List<Item> _items = new List<Item>();

        public void Remove(Transform r)
        {
            // Only the first entry with this UI element is removed.
            Item i = null;
            foreach (var item in _items)
            {
                if (item.UIElement == r)
                {
                    i = item;
                    break;
                }
            }
            _items.Remove(i);
        }

        public void Add(Transform worldObject, Transform uiObject)
        {
            Item i = new Item() {
                    WorldElement = worldObject,
                    UIElement = uiObject
                    };
            _items.Add(i);
            UpdateItem(i);
        }

        public void Add(Vector3 worldPos, Transform uiObject)
        {
            Item i = CreateItem(worldPos, uiObject);

            _items.Add(i);
            UpdateItem(i);
        }

        Item CreateItem(Vector3 worldPos, Transform uiObject)
        {
            return new Item() {
                    WorldPosition = worldPos,
                    UIElement = uiObject
                    };
        }

         public void AddOnLookPoint(Transform worldObject, Transform uiObject)
        {
            // The element goes along Center's forward at the world object's distance, so it
            // appears where the viewer looks rather than in the object's direction.
            float distance = Vector3.Distance(Center.position, worldObject.position);
            Vector3 worldPos = Center.position + distance * Center.forward;
            Add(worldPos, uiObject);
        }

        public void AddOnLookPointAndFix(Transform worldObject, Transform uiObject)
        {
            float distance = Vector3.Distance(Center.position, worldObject.position);
            Vector3 worldPos = Center.position + distance * Center.forward;

            Item i = CreateItem(worldPos, uiObject);
            UpdateItem(i);
        }

        void UpdateItem(Item i)
        {
            if (i.UIElement != null)
            {
                // A zero WorldPosition counts as unset. An entry with no WorldElement and a point
                // exactly at the origin is therefore never positioned.
                if(i.WorldElement != null || i.WorldPosition != Vector3.zero)
                {
                    Vector3 worldTarget = i.WorldPosition;
                    // A WorldElement overrides WorldPosition when both are set.
                    if(i.WorldElement != null)
                    {
                        worldTarget = i.WorldElement.position;
                    }
                    Vector3 dir = (worldTarget - Center.position).normalized;
                    float distance = Vector3.Distance(Center.position, FlatCanvas.position);

                    // Example: with FlatCanvas 2 units from Center and a target 10 units ahead,
                    // the element lands 2 units from Center in the target's direction.
                    i.UIElement.position = Center.position + dir * distance;

                    // rotation

                    var r = Center.rotation;
                    var fixAngles = r.eulerAngles;
                    // Subtracting Center's local roll from its world rotation stops the element
                    // from tilting with that roll. FlatCanvas's local rotation is then applied on
                    // top.
                    fixAngles.z -= Center.localRotation.eulerAngles.z;
                    r = Quaternion.Euler(fixAngles);
                    i.UIElement.rotation = r * FlatCanvas.localRotation;

                }
            }
        }

        void Update()
        {
            foreach (var i in _items)
            {
                UpdateItem(i);
            }
        }

        /// <summary>
        /// One tracked placement. WorldElement, when set, wins over WorldPosition.
        /// </summary>
        class Item
        {
            public Transform WorldElement;
            public Transform UIElement;
            public Vector3 WorldPosition = Vector3.zero;
        }
    }
}
