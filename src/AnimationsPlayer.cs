/*
 * Plays a list of clips one after another on the attached Animation, wrapping to the first after
 * the last.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays animations in a loop
/// </summary>
[RequireComponent(typeof (Animation))]
public class AnimationsPlayer : MonoBehaviour
{
    /// <summary>
    /// Array of animation clips, which are played in a loop.
    /// </summary>
    public AnimationClip[] Clips;

    private int _i;

    void Start()
    {
        // Needs at least one clip; the clip is added to the component again each time it starts.
        var clip = Clips[_i];
        GetComponent<Animation>().AddClip(clip, clip.name);
        GetComponent<Animation>().clip = clip;
        GetComponent<Animation>().Play();
    }

    void Update()
    {
        // The next clip starts only once the current one stops, so a clip that loops by itself
        // holds the sequence; with 3 clips the order is 0, 1, 2, 0.
        if (!GetComponent<Animation>().isPlaying) {
            _i = (_i + 1) % Clips.Length;
            Start();

        }
    }
}
