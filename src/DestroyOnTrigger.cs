/*
 * Destroys its game object when the TargetedUI on it reports activation.
 */
using UnityEngine;
using Unity.Components.Scene;

[RequireComponent(typeof(TargetedUI))]
public class DestroyOnTrigger : MonoBehaviour
{
    /// <summary>
    /// Set only once Start has subscribed, so OnDestroy removes the listener only if it was added.
    /// </summary>
    private bool _subscribed;

    private TargetedUI _ttarget;

	void Start ()
	{
	    _ttarget = Scene.GetOrCreate<TargetedUI>(gameObject);
        _ttarget.OnActivated.AddListener(OnActivated);
	    _subscribed = true;
	}

    void OnActivated(TargetedUI sender)
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        TryToUnsubscribe();
    }

    /// <summary>
    /// Clearing the flag makes a repeated call do nothing.
    /// </summary>
    void TryToUnsubscribe()
    {
        if (_subscribed)
        {
            _ttarget.OnActivated.RemoveListener(OnActivated);
            _subscribed = false;
        }
    }
}
