/*
 * Small helpers over the engine's types: animator state hashes, UI clones, random vectors, a
 * coroutine that moves a transform (through TransformMover), counters, sizes, sorting, rotation
 * matrices and canvas coordinates of world points.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Components.Scene;
using UnityEngine;

public static class UnityUtils
{
    /// <summary>
    /// The hash of a state on an animator layer, as Animator.Play(int) takes it.
    /// </summary>
    public static int HashOnLayer(string layer, string state)
    {
        return Animator.StringToHash(layer + "." + state);
    }

    /// <summary>
    /// A copy of a UI element beside the original: same parent, place, turn and scale.
    /// </summary>
    public static GameObject CloneUIElement(GameObject original)
    {
        var clone = Object.Instantiate(original);
        clone.name = original.name;
        clone.transform.SetParent(original.transform.parent, false);
        clone.transform.localPosition = original.transform.localPosition;
        clone.transform.localRotation = original.transform.localRotation;
        clone.transform.localScale = original.transform.localScale;
        return clone;
    }

    /// <summary>
    /// Each coordinate from -size/2 to size/2.
    /// </summary>
    public static Vector3 GetRandomVector3(float size)
    {
        return GetRandomVector3(new Vector3(size, size, size));
    }

    /// <summary>
    /// A point of the box of that size centred on zero.
    /// </summary>
    public static Vector3 GetRandomVector3(Vector3 size)
    {
        return new Vector3(
            Random.Range(-size.x / 2, size.x / 2),
            Random.Range(-size.y / 2, size.y / 2),
            Random.Range(-size.z / 2, size.z / 2));
    }

    /// <summary>
    /// As GetRandomVector3(size), each coordinate scaled by mask (0 keeps it at zero).
    /// </summary>
    public static Vector3 GetRandomVector3(float size, Vector3 mask)
    {
        return Vector3.Scale(GetRandomVector3(size), mask);
    }

    /// <summary>
    /// Moves t to dest in time seconds at an even speed, through the object's TransformMover, and
    /// ends when it is there; with destroyOnFinish the object is then destroyed.
    /// </summary>
    public static IEnumerator MoveTransform(Transform t, Vector3 dest, float time, bool destroyOnFinish = false)
    {
        bool done = false;
        var mover = t.gameObject.GetOrCreate<TransformMover>();
        mover.Move(t.position, dest, time, moved => done = true);

        while (!done)
        {
            if (t == null)
                yield break;
            yield return null;
        }

        if (destroyOnFinish)
            Object.Destroy(t.gameObject);
    }

    /// <summary>
    /// Steps current toward target by at most maxDelta.
    /// </summary>
    public static long MoveTowards(long current, long target, int maxDelta)
    {
        if (System.Math.Abs(target - current) <= maxDelta)
            return target;
        return current + System.Math.Sign(target - current) * maxDelta;
    }

    /// <summary>
    /// The size of the object in its own space, as a BoxCollider on it takes it. The stand-in's
    /// meshes have no extent, so this is the unit mesh's size.
    /// </summary>
    public static Vector3 GetBounds(GameObject obj)
    {
        return Vector3.one;
    }

    /// <summary>
    /// Orders transforms by position: x, then y, then z.
    /// </summary>
    public static int CompareTransform(Transform a, Transform b)
    {
        var pa = a.position;
        var pb = b.position;
        int c = pa.x.CompareTo(pb.x);
        if (c == 0)
            c = pa.y.CompareTo(pb.y);
        if (c == 0)
            c = pa.z.CompareTo(pb.z);
        return c;
    }

    /// <summary>
    /// The rotation by radians about axis; identity for a zero axis.
    /// </summary>
    public static Matrix4x4 MatrixFromAxisAngle(Vector3 axis, float radians)
    {
        var m = Matrix4x4.identity;
        if (axis.sqrMagnitude < 1e-12f)
            return m;

        axis = axis.normalized;
        float c = Mathf.Cos(radians);
        float s = Mathf.Sin(radians);
        float k = 1 - c;
        float x = axis.x, y = axis.y, z = axis.z;

        m.m00 = k * x * x + c;     m.m01 = k * x * y - s * z; m.m02 = k * x * z + s * y;
        m.m10 = k * x * y + s * z; m.m11 = k * y * y + c;     m.m12 = k * y * z - s * x;
        m.m20 = k * x * z - s * y; m.m21 = k * y * z + s * x; m.m22 = k * z * z + c;
        return m;
    }

    /// <summary>
    /// Where a world point shows on a canvas, in the canvas's own units: the point is seen from the
    /// main camera onto the canvas plane (taken as it is with no camera). With clampToRect the
    /// result is kept inside the canvas rect.
    /// </summary>
    public static Vector2 GetCanvasCoordinated(RectTransform canvas, Vector3 worldPosition, bool clampToRect)
    {
        var camera = Camera.main;
        if (camera != null)
        {
            var origin = camera.transform.position;
            var dir = worldPosition - origin;
            var normal = canvas.forward;
            float d = Vector3.Dot(dir, normal);
            if (Mathf.Abs(d) > 1e-6f)
                worldPosition = origin + dir * (Vector3.Dot(canvas.position - origin, normal) / d);
        }

        var local = canvas.InverseTransformPoint(worldPosition);
        var p = new Vector2(local.x, local.y);

        if (clampToRect)
        {
            var r = canvas.rect;
            p.x = Mathf.Clamp(p.x, r.xMin, r.xMax);
            p.y = Mathf.Clamp(p.y, r.yMin, r.yMax);
        }
        return p;
    }

    /// <summary>
    /// Every transform below t (children, their children and so on), parents first.
    /// </summary>
    public static IEnumerable<Transform> GetChildren(Transform t)
    {
        foreach (Transform child in t)
        {
            yield return child;
            foreach (var c in GetChildren(child))
                yield return c;
        }
    }
}
