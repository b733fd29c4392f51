/*
 * On entry into its BBTrigger, instantiates each non-null prefab in Objects once and then destroys
 * this component.
 */
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;

[RequireComponent(typeof(BBTrigger))]
public class InstantiateOnTrigger : MonoBehaviour
{
    private BBTrigger _trigger;

    public GameObject[] Objects;

    /// <summary>
    /// The trigger is fetched or added on first access, so OnDrawGizmos can use it even before
    /// Start has run.
    /// </summary>
    public BBTrigger Trigger
    {
        get
        {
            if (_trigger == null)
            {
                _trigger = Scene.GetOrCreate<BBTrigger>(gameObject);
            }
            return _trigger;
        }
    }

    void Start()
    {
        Trigger.OnEnter.AddListener(OnTrigger);
    }

    void OnTrigger(Trigger t)
    {
        if (Objects != null)
        {
            foreach (var o in Objects)
            {
                if (o != null)
                {
                    var g = Instantiate(o);
                    Log.Debug("'{0}' created by trigger", g.name);
                }
            }

        }
        // Destroying this component, not the game object, ends the spawning while the BBTrigger
        // stays.
        Destroy(this);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // The gizmo is a cube sized by the box's world X extent only.
        var scale = Trigger.WorldSize.x;
        Vector3 size = new Vector3(scale, scale, scale);
        Gizmos.DrawCube(Trigger.WorldCenter, size);
    }
}
