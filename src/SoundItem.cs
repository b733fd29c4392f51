/*
 * Serializable inspector entry that pairs a name with an audio clip asset.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundItem
{
    public string Name;
    [SerializeField]
    public AudioClip Clip;
}
