/*
 * Sets up an AudioSource for a clip and starts it. Looping and a random start point come from
 * ClipPlayMode flags, while the two-argument overload always plays once with no looping.
 */
using System;
using UnityEngine;

namespace Unity.Components.SoundsManager.Core
{
	internal static class Processor
	{
		// One generator for all sounds: a new one per call may take the same clock seed as the last.
		private static readonly System.Random _random = new System.Random();

		public static void PlaySound(AudioSource source, AudioClip clip, ClipPlayMode mode)
		{

			// Mode is a flag set, so Loop and FromRandomPoint can be combined.
			if ((mode & ClipPlayMode.Loop) == ClipPlayMode.Loop) {
				source.loop = true;
			}
			else {
				source.loop = false;
			}

			source.clip = clip;

			if ((mode & ClipPlayMode.FromRandomPoint) == ClipPlayMode.FromRandomPoint) {
				// The start point falls in the first half of the clip. Example: a 10 s clip starts
				// somewhere between 0 and 5 s.
				source.time = (float)((clip.length / 2f) * _random.NextDouble());
			}

			source.Play();
		}

		public static void PlaySound(AudioSource source, AudioClip clip)
		{
			source.clip = clip;
			source.loop = false;
			source.Play();
		}
	}
}
