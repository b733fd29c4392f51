/*
 * Treats a point as visible when it is closer to the camera than the far clip plane minus an
 * offset; with a far plane of 1000 and an offset of 50, that means within 950 units.
 */
using UnityEngine;
using App.Models;
using App.Controllers;
using App.Data;
using Debug = UnityEngine.Debug;
using Unity.Components;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    public float FAR_CLIP_PLANE_OFFSET = 50.0f;

    public bool IsPointVisible(Vector3 point)
    {
        return Vector3.Distance(point, transform.position) 
                < GetComponent<Camera>().farClipPlane - FAR_CLIP_PLANE_OFFSET; 
    }
}
