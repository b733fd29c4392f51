/*
 * Lets animation events play a clip through SoundsManager's PlayUI.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationEventListener : MonoBehaviour {
	public void PlaySound(AudioClip clip)
	{
		Unity.Components.SoundsManager.Sound.PlayUI(clip);
	}
}
