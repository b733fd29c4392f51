/*
 * Times a hold on an aimed-at target: when its AimTrigger enters, the target accumulates unscaled
 * time, reports progress every frame, and raises completion when progress reaches 1, or raises
 * interruption if aim leaves first. The static Current points to the target that most recently
 * started, so TryToInterrupt can cancel it from anywhere. Init runs once, lazily, from Start,
 * Enable or Disable.
 */
using UnityEngine;
using System;
using Unity.Components.Logs;
using Unity.Components.Events;
using Unity.Components.Scene;

/// <summary>
/// Компонент для выделяемой активной цели, отслеживающий прицел и срабатывающий по активации (клик/тап/через время)
//  Навешивается на цель
//  Выводит событие ActivationCompleted когда цель активирована.
//  AimTrigger навешивает сам.
/// </summary>
public class TriggeredTarget : MonoBehaviour
{
    /// <summary>
    /// Set when an activation starts and not cleared by this class, so it can still point at a
    /// target that has since finished.
    /// </summary>
    public static TriggeredTarget Current;

    public float ActivationDuration = 1;
    public float ActivationDelay = 0;
    public AimTrigger AimTrigger;

    private float _holdLength = 0;

    public WeakEvent<TriggeredTarget> ActivationStarted = new WeakEvent<TriggeredTarget>();
    public WeakEvent<TriggeredTarget> ActivationUpdated = new WeakEvent<TriggeredTarget>();
    public WeakEvent<TriggeredTarget> ActivationCompleted = new WeakEvent<TriggeredTarget>();
    public WeakEvent<TriggeredTarget> ActivationInterrupted = new WeakEvent<TriggeredTarget>();

    /// <summary>
    /// Clamped to 0..1, and during the delay _holdLength is negative, so progress stays at 0; with
    /// a delay of 0.5 and a duration of 1, it reads 0 for the first 0.5 s and completes 1.5 s after
    /// the start.
    /// </summary>
    public float Progress { get { return Mathf.Clamp01(_holdLength / ActivationDuration); } }

    public bool _isCamActivated = false;
    public bool _isAimActivated = false;
    private bool _subscribed;
    private bool _activation;

    /// <summary>
    /// Optional predicate; when set and it returns false, aim entry does not start an activation.
    /// </summary>
    public Func<TriggeredTarget, bool> IsActivatable;

    public static void TryToInterrupt()
    {
        if(Current != null)
        {
            Current.StopActivation();
        }
    }

    private bool _isInited;

    private void Start()
    {
        TryToInit();
    }

    public void TryToInit()
    {
        if (!_isInited)
            Init();
    }

    private void Init()
    {
        if (AimTrigger == null)
        {
            AimTrigger = Scene.GetOrCreate<AimTrigger>(gameObject);
        }

		AimTrigger.OnEnter.AddListener(OnAimTriggerEnabled);
		AimTrigger.OnExit.AddListener(OnAimTriggerDisabled);
        _subscribed = true;

        _isInited = true;
    }

    private void Update()
    {
        if (_activation)
        {
            // Unscaled time keeps the hold advancing even while Time.timeScale is 0.
            _holdLength += Time.unscaledDeltaTime;

            if (Progress >= 1f)
            {
                // Completion is raised before StopActivation, and because progress is then at 1,
                // stopping raises no interruption.
                ActivationCompleted.Invoke(this);
                StopActivation();
            }
            else
            {
                ActivationUpdated.Invoke(this);
            }
        }
    }

    private void StartActivation()
    {
        if (IsActivatable != null && !IsActivatable.Invoke(this))
        {
            return;
        }

        // A target outside the camera view cannot start an activation, even while aimed at.
        if (!Utils.SceneData.CameraController.IsPointVisible(transform.position))
        {
            return;
        }

        // Repeated enters during an activation do not restart the timer.
        if (!_activation)
        {
            Current = this;
            _holdLength = -1f * ActivationDelay;
            _activation = true;
            ActivationStarted.Invoke(this);
        }
    }

    private void StopActivation()
    {
        if (_activation)
        {
            _activation = false;

            if (Progress < 1f)
            {
                // Set to -1 so that Progress reads 0 in the ActivationUpdated raised next, letting
                // listeners reset their progress display.
                _holdLength = -1f;
                ActivationUpdated.Invoke(this);
                ActivationInterrupted.Invoke(this);
            }
        }
    }

    private void OnDestroy()
    {
        TryToUnsubscribe();
    }

    private void TryToUnsubscribe()
    {
        if (_subscribed)
        {
            _subscribed = false;
        }
    }

    public void Enable()
    {
        TryToInit();

        AimTrigger.enabled = true;
        this.enabled = true;
    }

    public void Disable()
    {
        TryToInit();

		AimTrigger.enabled = false;
		this.enabled = false;
	}

    private void TryToggle()
    {
        // Either flag keeps the activation going; it stops only when both are false.
        if (_isCamActivated || _isAimActivated)
        {
            StartActivation();
        }
        else
        {
            StopActivation();
        }
    }

    private void OnAimTriggerEnabled(Trigger t)
    {
        _isAimActivated = true;
        TryToggle();
    }

    private void OnAimTriggerDisabled(Trigger t)
    {
        _isAimActivated = false;
        TryToggle();
    }
}
