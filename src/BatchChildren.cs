/*
 * Combines child mesh objects for static batching at start. Children are grouped at most
 * MAX_OBJECTS at a time, each group under a new root GameObject. When Recursively is set, it also
 * descends into each child's own children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Statically batches children into a group.
/// </summary>
public class BatchChildren : MonoBehaviour
{
    /// <summary>
    /// Maximum number of objects which will be batched into one chunk.
    /// </summary>
    /// <remarks>
    /// https://docs.unity3d.com/Manual/DrawCallBatching.html
    /// </remarks>
    public int MAX_OBJECTS = 5;

    public bool Recursively;

    void Start()
    {
        Batch(transform, Recursively);
    }

    void Batch(Transform t, bool rec) {
        int counter = 0;
        int objsCount = 0;

        List<GameObject> objsToBatch = new List<GameObject>();
        List<Transform> batchingCandidates = new List<Transform>();

        foreach (Transform cand in t) {
            batchingCandidates.Add(cand);
        }

        batchingCandidates.Sort(UnityUtils.CompareTransform);

        foreach (Transform cand in batchingCandidates) {
            objsCount++;

            MeshRenderer mr = cand.GetComponent<MeshRenderer>();
            if (mr != null) {
                objsToBatch.Add(cand.gameObject);
            }

            // A group is combined when it reaches MAX_OBJECTS renderers or when the last child is
            // reached: with MAX_OBJECTS 5 and 12 children that all have renderers, groups of 5, 5
            // and 2 result.
            if (objsToBatch.Count >= MAX_OBJECTS || objsCount == t.childCount) {
                var obj = new GameObject(string.Format("batch {0}/{1}", gameObject.name, counter));
                obj.hideFlags = HideFlags.NotEditable;

                StaticBatchingUtility.Combine(objsToBatch.ToArray(), obj);
                objsToBatch.Clear();

                counter++;
            }
            // Recursion visits every child, with or without a renderer, and each call restarts its
            // own counter under the same name prefix.
            if (rec) {
                Batch(cand, rec);
            }
        }
    }
}
