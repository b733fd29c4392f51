/*
 * A fade to and from black on a camera. PlayFade runs the fade over its length in real time (it
 * goes on while the game is paused); WaitForFade ends when no fade is running; IsFaded is true
 * once a fade out has ended and the view is black. The stand-in draws nothing, so only the state
 * is kept.
 */
using System.Collections;
using UnityEngine;

namespace Unity.Utils
{
    public class Fade : MonoBehaviour
    {
        /// <summary>
        /// How black the view is: 0 clear, 1 black.
        /// </summary>
        public float Alpha { get; private set; }

        bool _inProgress;

        public IEnumerator PlayFade(float length, bool fadeIn)
        {
            float from = fadeIn ? 1f : 0f;
            float to = fadeIn ? 0f : 1f;

            _inProgress = true;
            Alpha = from;

            for (float t = 0f; t < length; t += Time.unscaledDeltaTime)
            {
                Alpha = Mathf.Lerp(from, to, t / length);
                yield return null;
            }

            Alpha = to;
            _inProgress = false;
        }

        public IEnumerator WaitForFade()
        {
            while (_inProgress)
                yield return null;
        }

        public bool IsFaded()
        {
            return !_inProgress && Alpha >= 1f;
        }
    }
}
