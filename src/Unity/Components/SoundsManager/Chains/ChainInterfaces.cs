/*
 * Strategy contracts: one hands over from an ending to a starting AudioSource over a duration, one
 * picks the next clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Components.SoundsManager.Chains
{
    public interface ICrossMode
    {
        void Change(AudioSource ended, AudioSource started, float changeDuration);
    }

    public interface IPlaylistModes
    {
        AudioClip GetNextTrack(List<AudioClip> clips);
        void Reset();
    }
}
