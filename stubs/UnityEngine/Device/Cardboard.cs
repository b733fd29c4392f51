// Stands in for the Cardboard headset SDK: the VR mode switch, the trigger and tilt gestures (the player program gives them), and recentring the head.
namespace UnityEngine
{
    public class Cardboard : MonoBehaviour
    {
        static Cardboard _sdk;
        int _triggerFrame = -1;
        int _tiltFrame = -1;

        /// <summary>The one SDK object: the scene's, else made on demand and kept across levels.</summary>
        public static Cardboard SDK
        {
            get
            {
                if (_sdk == null) _sdk = FindObjectOfType<Cardboard>();
                if (_sdk == null)
                {
                    var go = new GameObject("Cardboard");
                    _sdk = go.AddComponent<Cardboard>();
                    DontDestroyOnLoad(go);
                }
                return _sdk;
            }
        }

        public bool VRModeEnabled { get; set; } = true;

        /// <summary>True during the one frame after Trigger() was called.</summary>
        public bool Triggered { get { return Time.frameCount == _triggerFrame; } }

        /// <summary>True during the one frame after Tilt() was called.</summary>
        public bool Tilted { get { return Time.frameCount == _tiltFrame; } }

        /// <summary>The player's trigger press (the headset's button): seen by the next frame.</summary>
        public void Trigger() { _triggerFrame = Time.frameCount + 1; }

        /// <summary>The player's tilt of the headset: seen by the next frame.</summary>
        public void Tilt() { _tiltFrame = Time.frameCount + 1; }

        /// <summary>Takes the present pose as straight ahead: the tracked heads face forward again.</summary>
        public void Recenter()
        {
            foreach (var head in FindObjectsOfType<CardboardHead>()) head.transform.localRotation = Quaternion.identity;
        }

        void Awake() { if (_sdk == null) _sdk = this; }
    }

    /// <summary>The head that the headset's tracking turns; the player program turns it here.</summary>
    public class CardboardHead : MonoBehaviour { }

    /// <summary>The stereo (two-eye) rendering of a camera; nothing is drawn here.</summary>
    public class StereoController : MonoBehaviour { }
}
