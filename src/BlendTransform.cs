/*
 * Moves every follower each frame to the weighted average of the node positions. A node can be
 * linked by reference or found once by name at start.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class BlendTransform : MonoBehaviour
{

    [Serializable]
    public class BlendNode
    {
        public Transform Object;
        public string Name;
        public float Weight = 1;
        public float NormalizedWeight = 1;

        public void Init()
        {
            if (Object == null) {
                // GameObject.Find matches only active objects; a node whose lookup fails adds
                // nothing to the averaged position.
                GameObject obj = GameObject.Find(Name);
                if (obj != null) {
                    Object = obj.transform;   
                }
            }
        }

    }

    public BlendNode[] Nodes;
    public GameObject[] Followers;

    void Start()
    {
        foreach (var node in Nodes) {
            node.Init();
        }
    }

    void Update()
    {
        // Find normalized weights
        float f = 0f;

        foreach (var blendNode in Nodes) {
            if (blendNode != null && blendNode.Object != null) {
                f += blendNode.Weight;
            }
        }

        // A zero total is replaced by 1 so the division is defined; with all weights zero,
        // followers go to the origin.
        if (f == 0) {
            f = 1f;
        }

        Vector3 newPos = Vector3.zero;

        foreach (var blendNode in Nodes) {
            if (blendNode != null && blendNode.Object != null) {
                // Example: weights 1 and 3 at x = 0 and x = 4 give shares of 0.25 and 0.75, and a
                // position of x = 3.
                blendNode.NormalizedWeight = blendNode.Weight/f;
                newPos += blendNode.Object.position*blendNode.NormalizedWeight;
            }
        }

        foreach (var objectContext in Followers) {
            if (objectContext != null) {
                objectContext.transform.position = newPos;
            }
        }
    }
}
