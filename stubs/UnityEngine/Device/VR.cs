// Stands in for the engine's VR settings: whether the headset view is mirrored to the screen (nothing is shown here).
namespace UnityEngine.VR
{
    public static class VRSettings
    {
        public static bool showDeviceView { get; set; } = true;
    }
}
