// Stand-in for the engine's cameras: settings, a real perspective projection, and the render messages to scripts on cameras; nothing is drawn.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = Color.gray;
        public RenderTexture targetTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public int cullingMask { get; set; } = -1;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.AllSceneObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (var c in go.Components)
                        if (c is Camera cam && cam.enabled && !cam.IsDestroyed) return cam;
                }
                return null;
            }
        }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; farClipPlane = other.farClipPlane; clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor; targetTexture = other.targetTexture;
            useOcclusionCulling = other.useOcclusionCulling; cullingMask = other.cullingMask;
        }

        public void Render() { }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
        static float Aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>x, y from 0 to 1 across the view, z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = TanHalf;
            return new Vector3(0.5f + 0.5f * l.x / (l.z * t * Aspect), 0.5f + 0.5f * l.y / (l.z * t), l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        Vector3 ViewDirection(float vx, float vy)
        {
            float t = TanHalf;
            return new Vector3((2f * vx - 1f) * t * Aspect, (2f * vy - 1f) * t, 1f);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            return new Ray(transform.position, transform.rotation * ViewDirection(position.x, position.y));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
        }

        /// <summary>The point under a screen position at position.z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var d = ViewDirection(position.x / Screen.width, position.y / Screen.height);
            return transform.position + transform.rotation * (d * position.z);
        }

#pragma warning disable CA2255 // the stand-in hooks itself into the frame loop when first loaded
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init() { Engine.Rendering += SendRenderMessages; }

        /// <summary>OnPreRender, OnPostRender and OnRenderImage(source, destination) to the enabled
        /// scripts on each active object that carries an enabled camera.</summary>
        static void SendRenderMessages()
        {
            foreach (var go in Engine.AllSceneObjects().ToArray())
            {
                if (!go.activeInHierarchy || !go.Components.Any(c => c is Camera cam && cam.enabled && !cam.IsDestroyed)) continue;
                Func<MonoBehaviour[]> scripts = () => go.Components.OfType<MonoBehaviour>()
                    .Where(b => b.enabled && b.Started && !b.IsDestroyed && go.activeInHierarchy).ToArray();
                foreach (var s in scripts()) Engine.Send(s, "OnPreRender");
                foreach (var s in scripts()) Engine.Send(s, "OnPostRender");
                var source = new RenderTexture(Screen.width, Screen.height);
                var destination = new RenderTexture(Screen.width, Screen.height);
                foreach (var s in scripts())
                {
                    var m = Engine.FindMethod(s.GetType(), "OnRenderImage");
                    if (m == null || m.GetParameters().Length != 2) continue;
                    try { m.Invoke(s, new object[] { source, destination }); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                }
            }
        }
    }
}
