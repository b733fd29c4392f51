/*
 * Shows or hides a set of scene objects once, when something enters the BBTrigger on the same
 * GameObject. Start subscribes OnTrigger to the trigger's enter event. In Acitvate mode, Start
 * also hides Object and every non-null entry of Objects, so the first entry can reveal them.
 * OnTrigger applies the mode to each target and then destroys this component.
 */
using System;
using UnityEngine;
using Unity.Components;
using Unity.Components.Logs;
using Unity.Components.Scene;

[RequireComponent(typeof(BBTrigger))]
public class ActivityTrigger : MonoBehaviour
{
    public enum TriggerType
    {
        Acitvate = 0,
        Deactivate,
    }
    public TriggerType Type;
    public GameObject Object;
    public GameObject[] Objects;

    BBTrigger _trigger;

    public BBTrigger Trigger
    {
        get
        {
            // The BBTrigger is looked up lazily and cached, so Start and OnDrawGizmos reach the
            // same instance whichever of them runs first.
            if (_trigger == null)
            {
                _trigger = Unity.Components.Scene.Scene.GetOrCreate<BBTrigger>(gameObject);
            }
            return _trigger;
        }
    }

    void Start()
    {
        Trigger.OnEnter.AddListener(OnTrigger);
        
        if (Type == TriggerType.Acitvate)
        {
            if (Object != null)
            {
                Object.SetActive(false);
            }
            if (Objects != null)
            {
                foreach (var o in Objects)
                {
                    if (o != null)
                    {
                        o.SetActive(false);
                    }
                }
            }
        }
    }

    void OnTrigger(Trigger t)
    {
        TryToChangeActivity(Object, t);
        if (Objects != null)
        {
            foreach (var o in Objects)
            {
                TryToChangeActivity(o, t);
            }
        }
        // This removes only this component, not its GameObject, which keeps later entries from
        // applying the change again.
        Destroy(this);
    }

    void TryToChangeActivity(GameObject obj, Trigger t)
    {
        if (obj != null)
        {
            bool isActive = false;
            if (Type == TriggerType.Acitvate)
            {
                isActive = true;
            }
            else if (Type == TriggerType.Deactivate)
            {
                isActive = false;
            }

            // SetActive is skipped when the object is already in the wanted state, but the debug
            // line below is still logged.
            if (obj.activeSelf != isActive)
            {
                obj.SetActive(isActive);
            }

            Log.Debug("activity trigger: '{0}' {1} by trigger '{2}'", obj.name, isActive ? "enabled" : "disabled", t.name);

        }
    }

    void OnDrawGizmos()
    {

        if (Type == TriggerType.Acitvate)
        {
            Gizmos.color = Color.green;
        }
        else if (Type == TriggerType.Deactivate)
        {
            Gizmos.color = Color.red;
        }
        // Only the x extent is used, so the gizmo is drawn as a cube of that width even when the
        // trigger's other sides differ.
        var size = Trigger.WorldSize.x;
        var s = new Vector3(size, size, size);
        Gizmos.DrawWireCube(Trigger.WorldCenter, s);
    }
}
