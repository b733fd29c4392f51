/*
 * Copies local position, rotation and scale from transforms under Source onto same-named
 * transforms under this object. Sync() keys Source and the transforms UnityUtils.GetChildren
 * returns for it by name, with repeated names passed through TryAdd. It then hands each of this
 * object's children to the per-transform Sync. That method finds a match by name and copies only
 * the values that differ, logging each change.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Components.Logs;

namespace Unity.Components.Scene
{
    /// <summary>
    /// Synchronizes slave scene to working LEVEL
    /// </summary>
    public class SyncTransforms : MonoBehaviour
    {
        /// <summary>
        /// Target to sync
        /// </summary>
        [HideInInspector]
        public Transform Destination;

        /// <summary>
        /// Source to sync from
        /// </summary>
        public Transform Source;

        /// <summary>
        /// Perform sync
        /// </summary>
        public void Sync()
        {
            // Destination is overwritten with this object's transform on every call, so any value
            // set on the field beforehand is ignored.
            Destination = transform;
            Log.Debug("syncing...");
            var dict = new Dictionary<string, Transform>();

            // Source must be assigned or this throws; Source itself is keyed too, so a destination
            // child with Source's name receives Source's local values.
            UnityTypeExtensions.TryAdd(dict, Source.name, Source);
            var children = UnityUtils.GetChildren(Source);
            foreach (var child in children)
            {
                UnityTypeExtensions.TryAdd(dict, child.name, child);
            }

            Log.Debug("found {0} records for sync", dict.Count);
            var destChildren = UnityUtils.GetChildren(Destination);
            foreach (var child in destChildren)
            {
                Sync(child, dict);
            }
            Log.Debug("syncing...done");
        }

        /// <summary>
        /// Sync transform to source
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="source"></param>
        public void Sync(Transform dest, Dictionary<string, Transform> source)
        {
            Transform other;
            // A null dest, a null dictionary or a name with no match is skipped silently, leaving
            // that transform unchanged.
            if (dest != null && source != null && source.TryGetValue(dest.name, out other))
            {
                // Position, rotation and scale are compared and assigned separately, so the log
                // lists only the components that actually changed.
                if (dest.localPosition != other.localPosition)
                {
                    Log.Debug("'{0}' lpos: {1} -> {2}", dest.name, dest.localPosition,
                              other.localPosition);
                    dest.localPosition = other.localPosition;
                }

                if (dest.localRotation != other.localRotation)
                {
                    Log.Debug("'{0}' lrot: {1} -> {2}", dest.name, dest.localRotation,
                              other.localRotation);
                    dest.localRotation = other.localRotation;
                }

                if (dest.localScale != other.localScale)
                {
                    Log.Debug("'{0}' lscale: {1} -> {2}", dest.name, dest.localScale, other.localScale);
                    dest.localScale = other.localScale;
                }
            }
        }
    }
}
