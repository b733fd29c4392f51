/*
 * Spawns targets from a container's children, using a Target on the container itself as a disabled
 * template. TryToSpawn gives each child whose name contains Target a Target copied from the
 * template if it lacks one. It then keeps them all, or keeps a random subset and destroys the
 * rest.
 */
using System;
using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;

public class TargetsContainer : MonoBehaviour 
{
    public int TargetsInitCount = 3;
    public bool InitAllTargets = true;
    public bool DebugMode;

	void Start () 
    {
        var target = GetComponent<Target>();
        if (target != null)
        {
            target.enabled = false;
        }
        if (DebugMode && Application.isEditor)
            TryToSpawn();
	}

    public List<Target> TryToSpawn()
    {
        var targetsList = new List<Target>();

        var template = GetComponent<Target>();
        if (template == null)
            Log.Debug("unable to spawn targets from container at '{0}', no template found.", name);
        foreach (Transform item in transform)
        {
            if (item.name.Contains("Target"))
            {
                var tt=item.GetComponent<Target>();
                if (tt == null && template != null)
                {
                    tt = item.gameObject.AddComponent<Target>();
                    tt.CopyFrom(template);
                }
            }
            var ct = item.GetComponent<Target>();
            if (ct != null)
                targetsList.Add(ct);
        }
        if (InitAllTargets)
            return targetsList;

        var current = new List<Target>(TargetsInitCount);

        // Picks distinct random targets. Bounding i by the list size keeps the retry loop from
        // spinning when fewer targets exist than requested.
        for (int i = 0; i < TargetsInitCount && i < targetsList.Count; i++)
        {
            var index = UnityEngine.Random.Range(0, targetsList.Count);
            var target = targetsList[index];
            while (current.Contains(target))
            {
                index = UnityEngine.Random.Range(0, targetsList.Count);
                target = targetsList[index];
            }
            current.Add(target);
        }
        Log.Debug("spawning {0}/{1} from {2}", current.Count, targetsList.Count, name);
        foreach (var item in targetsList)
        {
            // Children whose names contain Default are always kept, and each one displaces and
            // destroys a random pick, so 3 picks plus one unpicked Default still yield 3.
            if (item.name.Contains("Default") && current.Count > 0 && !current.Contains(item))
            {
                var index = UnityEngine.Random.Range(0, current.Count);
                GameObject.Destroy(current[index].gameObject);
                current[index] = item;
            }
            if (!current.Contains(item))
            {
                GameObject.Destroy(item.gameObject);
            }
        }

        return current;
    }
}
