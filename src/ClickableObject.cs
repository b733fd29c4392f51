/*
 * Makes an object answer the pointer: a click on it raises OnClick, the pointer coming onto it and
 * leaving it raise OnEnter and OnExit. While IsActive is false (for all objects at once) clicks
 * and entries are ignored.
 */
using Unity.Components.Events;
using UnityEngine;

public class ClickableObject : MonoBehaviour
{
    public static bool IsActive = true;

    public WeakEvent<ClickableObject> OnClick = new WeakEvent<ClickableObject>();
    public WeakEvent<ClickableObject> OnEnter = new WeakEvent<ClickableObject>();
    public WeakEvent<ClickableObject> OnExit = new WeakEvent<ClickableObject>();

    void OnMouseDown()
    {
        if (IsActive)
            OnClick.Invoke(this);
    }

    void OnMouseEnter()
    {
        if (IsActive)
            OnEnter.Invoke(this);
    }

    void OnMouseExit()
    {
        OnExit.Invoke(this);
    }
}
