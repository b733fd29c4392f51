/*
 * A colour laid over a camera's view: Play flashes it and lets it fade over a duration,
 * ShowAndFix keeps it shown (a flash does not change it then) until RemoveFix. The stand-in draws
 * nothing, so only the colour and its strength are kept.
 */
using System.Collections;
using UnityEngine;

namespace Unity.Utils
{
    public class ScreenEffect : MonoBehaviour
    {
        public Color Color { get; private set; }

        /// <summary>
        /// How strongly the colour shows: 0 not at all, 1 fully.
        /// </summary>
        public float Strength { get; private set; }

        bool _fixed;

        public IEnumerator Play(float duration, Color color)
        {
            if (_fixed)
                yield break;

            Color = color;
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                if (_fixed)
                    yield break;
                Strength = 1f - t / duration;
                yield return null;
            }

            if (!_fixed)
                Strength = 0f;
        }

        public void ShowAndFix(Color color)
        {
            _fixed = true;
            Color = color;
            Strength = 1f;
        }

        public void RemoveFix()
        {
            _fixed = false;
            Strength = 0f;
        }
    }
}
