using UnityEngine;
using Unity.Components.Events;
using Unity.Components.Logs;
using System.Collections;

/// <summary>
/// Простейший вариант триггера, срабатывающего по входу в коллайдер.
/// По входу устанавливается на Enabled
/// По выходу устанавливается на Disabled
/// Гарантируется что состояние всегда свежее
/// Место ему непосредственно на объекте с коллайдером.
/// Subscribe: на интересующие вас события
/// </summary>
public class Trigger : MonoBehaviour
{
    private bool _active = false;

    public WeakEvent<Trigger> OnEnter = new WeakEvent<Trigger>();
    public WeakEvent<Trigger> OnExit = new WeakEvent<Trigger>();

    /// <summary>
    /// В случае перехода в состояние 'и так активен' - событие OnEnter не вызывается.
    /// </summary>
    public bool Active { get { return _active; } }
    public Collider Collider { get { return GetComponent<Collider>(); } }

    public static T CreateTrigger<T>(GameObject obj) where T : Trigger
    {
        if(obj.GetComponent<Collider>() == null)
        {
            var bx = obj.AddComponent<BoxCollider>();
            bx.size = UnityUtils.GetBounds(obj);
        }

        return obj.AddComponent<T>();
    }

    private void Start()
    {
        var c = GetComponent<Collider>();
        if (c == null)
            c = gameObject.AddComponent<BoxCollider>();

        c.isTrigger = true;

        OnStart();
    }

  
    protected virtual void OnStart() { }

    public void Activate()
    {
        if (_active)
            return;

        _active = true;
        OnEnter.Invoke(this);
    }

    public void Deactivate()
    {
        if (!_active)
            return;

        _active = false;
        OnExit.Invoke(this);
    }

    public IEnumerator WaitForEnter()
    {
        do
        {
            yield return null;
        }
        while (!_active);
    }
}
