/*
 * Marks a curve node in the scene view with an icon.
 */
using UnityEngine;

public class SplineNode : MonoBehaviour
{
    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "SplineNode.png");   
    }
}
