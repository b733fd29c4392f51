/*
 * Pairs a sound clip's name with the delay to wait before that clip starts.
 */
using UnityEngine;

namespace Unity.Components.SoundsManager
{
	public class SoundWithDelay
	{
        public string ClipName;
        public float StartDelay;

        public SoundWithDelay(string name, float delay)
        {
            ClipName = name;
            StartDelay = delay;
        }
	}
}
