/*
 * A Trigger whose collider reports to another object: OnTriggerEntered is raised with the collider
 * that entered (and the trigger activates), and leaving deactivates it.
 */
using System;
using UnityEngine;

public class RemoteTrigger : Trigger
{
    public event Action<Collider> OnTriggerEntered;

    void OnTriggerEnter(Collider other)
    {
        Activate();
        if (OnTriggerEntered != null)
            OnTriggerEntered(other);
    }

    void OnTriggerExit(Collider other)
    {
        Deactivate();
    }
}
