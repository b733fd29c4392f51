/*
 * Each frame, casts a ray along this object's forward axis and keeps _currentTarget pointing at
 * the AimTrigger it hits. It activates a newly hit target and deactivates the one it held before.
 * A hit on an object tagged BlockTag counts as no target.
 */
using UnityEngine;

public class AimWatcher : MonoBehaviour
{
    public LayerMask Mask;
    public bool ShowDebugRay;
    public float MaxDistance = 500;
    public float MinDistance = 100;

    public string BlockTag = "BlockTargets";

    /// <summary>
    /// Holds the last activated target; no branch in Update clears it.
    /// </summary>
    public AimTrigger _currentTarget;

    // Update is called once per frame
    void Update()
    {
        var ray = new Ray(transform.position, transform.forward);

        // A MaxDistance of 0 means the ray has unlimited range.
        var distance = float.PositiveInfinity;
        if (MaxDistance != 0)
            distance = MaxDistance;
        if (ShowDebugRay)
        {
            Debug.DrawRay(ray.origin, ray.direction * distance, Color.red);
        }

        RaycastHit hit;

        bool targetExist = false;

        if (Physics.Raycast(ray, out hit, distance, Mask) && (hit.collider != null))
        {
            // A blocker leaves targetExist false, so the current target is deactivated below.
            if (hit.collider.transform.gameObject.tag == BlockTag)
            {
            }
            else
            {
                targetExist = true;;
                // This measures to the hit collider's transform origin, not to the ray's hit
                // point.
                var d = Vector3.Distance(transform.position, hit.collider.transform.position);
                var aptarget = hit.collider.gameObject.GetComponent<AimTrigger>();

                // The old target is switched off as soon as a different object is hit, even if the
                // new hit is later rejected by MinDistance.
                if (aptarget != _currentTarget && _currentTarget != null)
                {
                    _currentTarget.Deactivate();
                }

                if (aptarget != null)
                {
                    // такая цель уже была деактивирована
                    if (!aptarget.enabled)
                        aptarget = null;
                }

                // A target is taken only if it is farther than MinDistance, and 0 turns the check
                // off. E.g. with MinDistance 100 and a hit at 80, the old target has been
                // deactivated but _currentTarget still refers to it.
                if (d > MinDistance || MinDistance == 0)
                {
                    _currentTarget = aptarget;
                    if (_currentTarget != null)
                    {
                        _currentTarget.Activate();
                    }
                }
            }
        }
        // When nothing is hit, Deactivate is called again on every frame while the reference is
        // kept.
        if (!targetExist && _currentTarget != null)
        {
            _currentTarget.Deactivate();
        }
    }
}
