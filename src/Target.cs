/*
 * Makes an object into a target whose activation is timed by a TriggeredTarget on a child
 * collider. Start creates that child if needed and subscribes to its start, progress, interrupt
 * and completion events. These events move State to InActivation and back to Active, and on
 * completion to Activated. After that, the TriggeredTarget is disabled and OnActivated is raised.
 * IsEnabled decides whether the TriggeredTarget may activate at all.
 */
using System;
using Unity;
using Unity.Components;
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Tools;
using UnityEngine;

public class Target:MonoBehaviour
{
    public enum TargetState
    {
        None,
        Active,
        InActivation,
        Activated
    };

    public event Action<Target> OnActivated;
    
    private const string COLLIDER_CHILD_NAME = "__collider__";
    private const string COLLIDER_MASK_LAYER = "Targets";
    public TargetState State;
    public float ActivationDuration = 1f;
    public float ColliderRadius = 35f;
    public Target[] TargetsToEnable;
    public bool IsEnabled = true;
    public float ActivationDelay;


    bool _subscribed;
    float _progress;
    TriggeredTarget _ttarget;

    public bool IsActivated
    {
        get
        {
            return State==TargetState.Activated;
        }
    }

    void TurnOnActivation(TriggeredTarget sender)
    {
        if (State != TargetState.InActivation)
            ChangeState(Target.TargetState.InActivation);
    }

    void TurnOffActivation(TriggeredTarget sender)
    {
        ChangeState(Target.TargetState.Active);
        UpdateProgressView();
    }

    void ChangeState(TargetState state)
    {
        State = state;
    }

    private void Start()
    {
        // An existing child named __collider__ is reused as it is, so ColliderRadius and the layer
        // apply only when the child is created here.
        var colliderInstance = transform.FindChild(COLLIDER_CHILD_NAME);
        if (colliderInstance == null)
        {
            colliderInstance = new GameObject(COLLIDER_CHILD_NAME).transform;
            var sphereCollider = colliderInstance.gameObject.AddComponent<SphereCollider>();
            colliderInstance.gameObject.layer = LayerMask.NameToLayer(COLLIDER_MASK_LAYER);
            sphereCollider.radius = ColliderRadius;
            colliderInstance.parent = transform;
            colliderInstance.localPosition = Vector3.zero;
        }

        _ttarget = Scene.GetOrCreate<TriggeredTarget>(colliderInstance.gameObject);
        _ttarget.ActivationUpdated.AddListener(OnProgressUpdated);
        _ttarget.ActivationStarted.AddListener(TurnOnActivation);
        _ttarget.ActivationInterrupted.AddListener(TurnOffActivation);
        _ttarget.ActivationCompleted.AddListener(OnActivationComplete);
        // Reads IsEnabled on each call, so a later change, for example through EnableTarget, takes
        // effect without resubscribing.
        _ttarget.IsActivatable = IsEnabledTarget;
        _subscribed = true;
    }

    bool IsEnabledTarget(TriggeredTarget tt)
    {
        return IsEnabled;
    }

    private void OnDestroy()
    {
        TryToUnsubscribe();
    }

    void TryToUnsubscribe()
    {
        if (_subscribed)
        {
            // Disables the TriggeredTarget component rather than removing listeners; the flag
            // keeps this from running twice.
            if (_ttarget != null)
                _ttarget.enabled = false;
            _subscribed = false;
        }
    }

    void UpdateProgressView()
    {

    }

    void OnProgressUpdated(TriggeredTarget sender)
    {
        _progress = _ttarget.Progress;
        UpdateProgressView();
    }

    void OnActivationComplete(TriggeredTarget sender)
    {
        // Completion counts only while InActivation, so a completion that arrives after an
        // interruption or after activation is ignored.
        if (State != TargetState.InActivation)
            return;

        ChangeState(TargetState.Activated);
        TryToUnsubscribe();
        EventHelper.Invoke(OnActivated, this);
    }

    public void EnableTarget(Target sender)
    {
        Log.Debug("target '{0}' enabled by '{1}'", name, (sender==null)?"auto":sender.name);
        IsEnabled = true;
    }

    public void CopyFrom(Target other)
    {
        ActivationDelay = other.ActivationDelay;
        ActivationDuration = other.ActivationDuration;
        // The values are pushed to the TriggeredTarget only if Start has already created it.
        if (_ttarget != null)
        {
            _ttarget.ActivationDelay = ActivationDelay;
            _ttarget.ActivationDuration = ActivationDuration;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, ColliderRadius);
        foreach (var item in TargetsToEnable)
        {
            if(item != null)
                Gizmos.DrawLine(transform.position, item.transform.position);
        }
    }
}
