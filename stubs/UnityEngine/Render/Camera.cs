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

        /// <summary>
        /// Render does nothing here, unlike Unity, where it draws the camera's view at once into
        /// its target.
        /// </summary>
        public void Render() { }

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
                // Both textures are new blank ones the size of the screen on each frame, so
                // OnRenderImage gets no image in source, unlike Unity, where source holds what the
                // camera drew.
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
