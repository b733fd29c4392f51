/*
 * Lets a TriggeredTarget on the same object drive a Unity UI Selectable by replaying its
 * activation start, interruption and completion as pointer enter, exit and click events, then
 * raising OnActivated. Components are looked up and subscribed once, lazily, from whichever of
 * Start, TryToInit, EnableUI or DisableUI runs first. Update keeps the target enabled only while
 * the Selectable is interactable, and OnDestroy removes the button listener and disables the
 * target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Unity.Components.Logs;
using Unity.Components.Events;
using Unity.Components.Scene;

/// <summary>
/// Компонент, связывающий любой активный из TriggeredTarget с каким либо IActivatableElement
/// Activatable element = Button, Toggle, Dropdown, InputField? Slider,
/// </summary>
[RequireComponent(typeof(TriggeredTarget))]
public class TargetedUI : ActiveComponent
{
    private TriggeredTarget _ttarget;
    private Selectable _element;
    private Button _button;
    private bool _subscribed = false;
    /// <summary>
    /// Created once at lookup, bound to the event system that is current at that moment, and reused
    /// for every synthesized event.
    /// </summary>
    private PointerEventData _pointer;

    public WeakEvent<TargetedUI> OnActivated = new WeakEvent<TargetedUI>();

    /// <summary>
    /// Активная цель
    /// </summary>
    public TriggeredTarget Target { get { return _ttarget; } }

    #region Start/Subscribe/Unsubscribe


    /// <summary>
    /// Unity.Start
    /// </summary>
    private void Start()
    {
        TryToFindComponents();
    }

    public void TryToInit()
    {
        TryToFindComponents();
    }

    private void TryToFindComponents()
    {
        // _ttarget doubles as the "already found" flag, so listeners are added only once even
        // though several entry points call this.
        if (_ttarget == null)
            FindComponents();
    }

    private void FindComponents()
    {
        _element = GetComponent<Selectable>();
        _ttarget = Scene.GetOrCreate<TriggeredTarget>(gameObject);
        _ttarget.TryToInit();
        _ttarget.ActivationStarted.AddListener(OnActivationStarted);
        _ttarget.ActivationUpdated.AddListener(OnProgressUpdated);
        _ttarget.ActivationCompleted.AddListener(OnTargetActivated);
        _ttarget.ActivationInterrupted.AddListener(OnActivationInterrupted);

        _pointer = new PointerEventData(EventSystem.current);

        _button = GetComponent<Button>();

        if (_button != null)
        {
            // Real clicks also reach OnActivated through this listener, not only target
            // activations.
            _button.onClick.AddListener(OnButtonClicked);
        }

        _subscribed = true;
    }

    private void OnButtonClicked()
    {
        OnActivated.Invoke(this);
    }

    /// <summary>
    /// Unity.OnDestroy
    /// </summary>
    private void OnDestroy()
    {
        TryToUnsubscribe();
    }

    #endregion

    private void TryToUnsubscribe()
    {
        if (_subscribed)
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(OnButtonClicked);
            }

            // Switches off the target's per-frame progress along with removing the button
            // listener.
            _ttarget.enabled = false;

            _subscribed = false;
        }
    }

    #region Handlers

    // Unity.Update
    private void Update()
    {
        // The target is changed only when it disagrees with interactability, so Enable and Disable
        // run once per change, not every frame.
        if(_element != null)
        {
            if (!_element.IsInteractable() && _ttarget.enabled)
            {
                _ttarget.Disable();
            }
            else if (_element.IsInteractable() && !_ttarget.enabled)
            {
                _ttarget.Enable();
            }
        }
    }

    private void OnActivationInterrupted(TriggeredTarget sender)
    {
        if (_element != null)
        {
            ExecuteEvents.Execute(gameObject, _pointer, ExecuteEvents.pointerExitHandler);
        }
    }

    private void OnActivationStarted(TriggeredTarget sender)
    {
        if (_element != null)
        {
            ExecuteEvents.Execute(gameObject, _pointer, ExecuteEvents.pointerEnterHandler);
        }
    }

    private void OnTargetActivated(TriggeredTarget sender)
    {
        if (_element != null)
        {
            // The click goes first, then exit and deselect clear the hover and selection left by
            // the earlier enter.
            ExecuteEvents.Execute(gameObject, _pointer, ExecuteEvents.pointerClickHandler);
            ExecuteEvents.Execute(gameObject, _pointer, ExecuteEvents.pointerExitHandler);
            ExecuteEvents.Execute(gameObject, _pointer, ExecuteEvents.deselectHandler);
        }

        // Without a Button, no onClick listener calls OnButtonClicked, so OnActivated is raised
        // directly here.
        if(_button == null)
        {
            OnButtonClicked();
        }
    }

    private void OnProgressUpdated(TriggeredTarget sender)
    {
        if (_viewModel != null)
        {
            _viewModel.Progress = sender.Progress;
        }
    }


    #endregion

    #region SwitchUI

    public void SwitchUI(bool enabled)
    {
        if (enabled)
        {
            EnableUI();
        }
        else
        {
            DisableUI();
        }
    }

    public void EnableUI()
    {
        // Lookup comes first so this works even when called before Start.
        TryToFindComponents();

        if(_element != null)
        {
            // Update picks up the change on the next frame and enables or disables the target to
            // match.
            _element.interactable = true;
        }
    }

    public void DisableUI()
    {
        TryToFindComponents();

        if (_element != null)
        {
            _element.interactable = false;
        }
    }

    #endregion
}
