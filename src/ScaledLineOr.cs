/*
 * A road drawn between two points: each frame the object sits midway between S and E, its forward
 * axis turned from S to E, and its z scale stretched to the distance between them less Offset at
 * each end (for the radius of the objects it joins).
 */
using UnityEngine;

public class ScaledLineOr : MonoBehaviour
{
    public Transform S;
    public Transform E;
    public float Offset;

    public void SetMaterial(Material material)
    {
        foreach (var r in GetComponentsInChildren<Renderer>(true))
            r.material = material;
    }

    void LateUpdate()
    {
        if (S == null || E == null)
            return;

        var start = S.position;
        var end = E.position;
        var d = end - start;
        if (d.sqrMagnitude < 1e-8f)
            return;

        transform.position = (start + end) / 2;
        transform.rotation = Quaternion.LookRotation(d);
        var scale = transform.localScale;
        scale.z = Mathf.Max(0f, d.magnitude - 2 * Offset);
        transform.localScale = scale;
    }
}
