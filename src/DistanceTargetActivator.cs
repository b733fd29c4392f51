/*
 * Every physics step, raises OnActivated for each target closer than MinDistance to this object. A
 * target is reported again on each step while it stays in range.
 */
using System;
using System.Collections.Generic;
using Unity.Components.Events;
using UnityEngine;

public class DistanceTargetActivator : MonoBehaviour
{
    public Action<Target> OnActivated;
    public float MinDistance = 100;

    List<Target> _targets = new List<Target>();

    public void SetTargets(List<Target> targets)
    {
        // Stores the caller's list itself, so the caller's later changes to it are seen here.
        _targets = targets;
    }

    void FixedUpdate()
    {
        // Matches are collected first, so handlers may remove targets from _targets while
        // callbacks run.
        var activated = new List<Target>();
        foreach (var target in _targets)
        {
            var d = Vector3.Distance(target.transform.position, transform.position);
            if (d < MinDistance)
            {
                activated.Add(target);
            }
        }
        // you can't change collection
        foreach (var target in activated)
        {
            EventHelper.Invoke(OnActivated, target);
        }
    }
}
