/*
 * Box-collider trigger that calls Activate when a matching collider enters and Deactivate when it
 * leaves. It also gives the box's centre and size in world space.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider))]
public class BBTrigger : Trigger
{
    public string ActivatorTag = string.Empty;

    public BoxCollider Box
    {
        get { return GetComponent<Collider>() as BoxCollider; }
    }


    public Vector3 WorldCenter
    {
        get { return transform.TransformPoint(Box.center); }
    }

    /// <summary>
    /// Multiplies the box size by the lossy scale on each axis, ignoring rotation. E.g. size
    /// (2,1,1) under scale (3,3,3) gives (6,3,3).
    /// </summary>
    public Vector3 WorldSize
    {
        get
        {
            return new Vector3(transform.lossyScale.x * Box.size.x,
                transform.lossyScale.y * Box.size.y,
                transform.lossyScale.z * Box.size.z);
        }
    }

    private bool IsActivator(Collider other)
    {
        // An empty ActivatorTag accepts every collider; otherwise tags are compared without regard
        // to case.
        if (string.IsNullOrEmpty(ActivatorTag))
            return true;

        return other != null && other.gameObject != null && string.Equals(other.gameObject.tag, ActivatorTag,
                                                                           StringComparison.InvariantCultureIgnoreCase);
    }


    void OnTriggerEnter(Collider other)
    {
        if (IsActivator(other))
            Activate();
    }

    void OnTriggerExit(Collider other)
    {
        if (IsActivator(other))
            Deactivate();
    }
}
