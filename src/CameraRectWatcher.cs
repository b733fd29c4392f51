/*
 * Each frame, maps every registered trigger's position into CameraRect's canvas coordinates. A
 * trigger is activated when that point falls inside ActiveRect and deactivated otherwise.
 */
using System.Collections.Generic;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;

public class CameraRectWatcher : MonoBehaviour
{
    [SceneBind("CameraUI")]
    public RectTransform CameraRect;

    [SceneBind("AimActiveRect")]
    public RectTransform ActiveRect;

    public List<CameraRectTrigger> Targets = new List<CameraRectTrigger>();

	// Use this for initialization
	void Start ()
	{
	    SceneBindContainer.BindObjects(this);
	    // IsIntersects needs both rects, so the component disables itself, which also stops
	    // Update.
	    if (CameraRect == null || ActiveRect == null)
	    {
            Log.Error("unable to init CameraRectWatcher, no CameraRect or ActiveRect provided");
	        enabled = false;
	        return;
	    }
	}

    public void RegisterTrigger(CameraRectTrigger t)
    {
        Targets.Add(t);
    }

    // Update is called once per frame
    void Update()
    {
        foreach (var target in Targets)
        {
            // Destroyed triggers stay in the list and are skipped.
            if (target == null)
                continue;

            var t = target.transform;

            if (IsIntersects(t.position))
            {
                target.Activate();
            }
            else 
            {
                target.Deactivate();
            }
        }
    }

    /// <summary>
    /// Takes the world position to a point in CameraRect's space and tests it against ActiveRect's
    /// local rect.
    /// </summary>
    bool IsIntersects(Vector3 position)
    {
        var p = UnityUtils.GetCanvasCoordinated(CameraRect, position, false);
        return ActiveRect.rect.Contains(p);
    }
}
