// Stand-in for the engine's Time, Input, Screen and Debug: simulated time at the player's fixed
// frame step, input state that the player program sets, and the log on standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
        /// <summary>
        /// Unity averages deltaTime over recent frames; this stub returns the current frame's value
        /// unchanged.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        /// <summary>
        /// Grows by the simulated step passed to Advance, not by wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            realtimeSinceStartup += dt;
            time += dt * timeScale;
        }

        internal static void Reset() { time = 0; realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static readonly bool[] _mouseDown = new bool[3];
        static readonly List<Touch> _touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static bool anyKey { get { return _down.Count > 0; } }
        public static Touch[] touches { get { return _touches.ToArray(); } }
        public static int touchCount { get { return _touches.Count; } }

        public static bool GetKey(KeyCode key) { return _down.Contains(key); }
        /// <summary>
        /// Gives the same answer as GetKey here; Unity's GetKeyDown is true only on the frame the
        /// key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return _mouseDown[button]; }
        /// <summary>
        /// An axis name that was never set gives 0 here; Unity throws an ArgumentException for an
        /// axis not defined in its input settings.
        /// </summary>
        public static float GetAxis(string name) { float v; return _axes.TryGetValue(name, out v) ? v : 0f; }
        public static string[] GetJoystickNames() { return new string[0]; }

        /// <summary>The player's 'key' command: the key is down for the next frame.</summary>
        public static void PressKey(KeyCode key) { _down.Add(key); }
        public static void SetAxis(string name, float value) { _axes[name] = value; }
        public static void PressMouse(int button, Vector3 position) { mousePosition = position; _mouseDown[button] = true; }
        public static void SetTouches(params Touch[] touches) { _touches.Clear(); _touches.AddRange(touches); }

        internal static void EndFrame()
        {
            _down.Clear();
            for (int i = 0; i < _mouseDown.Length; i++) _mouseDown[i] = false;
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; } = true;

        /// <summary>Where the log goes; the player writes it to standard output.</summary>
        public static Action<LogType, string> Sink = (t, m) => Console.WriteLine(t == LogType.Log ? m : t + ": " + m);

        public static void Log(object message) { Sink(LogType.Log, message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Sink(LogType.Warning, message?.ToString()); }
        public static void LogError(object message) { Sink(LogType.Error, message?.ToString()); }
        public static void LogException(Exception ex) { Sink(LogType.Exception, ex.ToString()); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
