/*
 * Chains level segments. Entering LoadNextTrigger, which is created on this object if not
 * assigned, raises NextTriggered. With AutoSpawn it also instantiates NextEpisode at SpawnPoint,
 * or at the prefab's own pose, and can destroy this episode afterward.
 */
using System;
using Unity.Components.Logs;
using UnityEngine;

public class Episode : MonoBehaviour
{
    public BBTrigger LoadNextTrigger;
    public Transform SpawnPoint;
    public Episode NextEpisode;

	public bool AutoDestroy;
	public bool AutoSpawn = true;

	public event Action NextTriggered;

    void Start()
    {
        if (LoadNextTrigger == null)
        {
            LoadNextTrigger = Trigger.CreateTrigger<BBTrigger>(gameObject);
        }
        // CreateTrigger's result is checked again, so listeners are added only when a trigger
        // exists.
        if (LoadNextTrigger != null)
        {
            LoadNextTrigger.OnEnter.AddListener(OnLoadNextEnter);
            LoadNextTrigger.OnExit.AddListener(OnLoadNextExit);
        }
    }

    void OnLoadNextEnter(Trigger t)
    {
        Log.Debug("load next triggered at '{0}'", name);
		// Subscribers are notified before the next episode is spawned.
		if (NextTriggered != null)
		{
			NextTriggered();
		}

	    if (AutoSpawn)
    	{
			SpawnNextEpisode();
		}
    }

    protected void Init(){}

	public Episode SpawnNextEpisode()
	{
		if (NextEpisode != null)
		{
			// The prefab's own pose is the default; SpawnPoint overrides it when set.
			var rot = NextEpisode.transform.rotation;
			var pos = NextEpisode.transform.position;
			if (SpawnPoint != null)
			{
				rot = SpawnPoint.transform.rotation;
				pos = SpawnPoint.transform.position;
			}
			// Instantiating the component clones its whole GameObject and returns the copy's
			// Episode.
			var ep = Instantiate(NextEpisode, pos, rot) as Episode;
			ep.Init();
			if (AutoDestroy)
			{
				// The new episode already exists when this one is destroyed.
				Destroy(gameObject);
			}

			return ep;
		}
		// Null means no NextEpisode is assigned.
		return null;
	}

    void OnLoadNextExit(Trigger t)
    {
    }

    void Update()
    {

    }

    void OnDrawGizmos()
    {
        if (LoadNextTrigger != null)
        {
            Gizmos.color = Color.green;
            // Outlines the trigger's world bounds in the editor.
            Gizmos.DrawWireCube(LoadNextTrigger.WorldCenter, LoadNextTrigger.WorldSize);
        }
    }
}
