/*
 * Debug helper that plays AutoPlayClip on start and copies Speed into the Animator every frame, so
 * the speed can be tuned live. It can also keep the checkpoint parent alive across level loads.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class DebugAnimationScript : MonoBehaviour
{
    public string AutoPlayClip;
    public float Speed = 1;
    public float NormalizedInterval = 0.02f;

    AnimatorStateInfo _state;
    Animator _animator;
    float _nextTime = 0.01f;
    public bool CreateCheckPoints = false;
    public Transform PositionTracker;
    public GameObject Checkpoint;
    int i;

    public void Start()
    {
        _animator = GetComponent<Animator>();
        // Snapshot of layer 0's state taken once at start.
        _state = _animator.GetCurrentAnimatorStateInfo(0);

        if (!string.IsNullOrEmpty(AutoPlayClip))
        {
            _animator.Play(AutoPlayClip);
        }

        if (CreateCheckPoints)
        {
            // When enabled, this requires Checkpoint and its parent to be assigned.
            DontDestroyOnLoad(Checkpoint.transform.parent.gameObject);
        }
    }

    public void Update()
    {
        _animator.speed = Speed;
    }
}
