/*
 * Base of the game's components. The model, view, controller, view model and static data of the
 * running game are shared by every component through protected statics, set once per launch by
 * InitGeneralComponents. Init runs OnInit once and leaves the component enabled; Enable and
 * Disable switch IsEnabled and call OnACEnabled and OnACDisabled, which subclasses override; a
 * component already disabled is not disabled again.
 */
using App.Controllers;
using App.Data;
using App.Models;
using App.Views;
using UnityEngine;

public class ActiveComponent : MonoBehaviour
{
    protected static Model _model;
    protected static View _view;
    protected static Controller _controller;
    protected static ViewModel _viewModel;
    protected static StaticData _staticData;

    public static Model Model { get { return _model; } }

    public static bool IsGeneralInited { get; private set; }

    public bool IsInited { get; private set; }

    public bool IsEnabled { get; private set; }

    /// <summary>
    /// Drops the last launch's model, view, controller, view model and static data.
    /// </summary>
    public static void ResetGeneralComponents()
    {
        _model = null;
        _view = null;
        _controller = null;
        _viewModel = null;
        _staticData = null;
        IsGeneralInited = false;
    }

    public static void InitGeneralComponents(Model model, View view, Controller controller, ViewModel viewModel, StaticData staticData)
    {
        _model = model;
        _view = view;
        _controller = controller;
        _viewModel = viewModel;
        _staticData = staticData;
        IsGeneralInited = true;
    }

    /// <summary>
    /// Runs OnInit the first time only; later calls do nothing. An inited component is enabled.
    /// </summary>
    public virtual void Init()
    {
        if (IsInited)
            return;

        IsInited = true;
        IsEnabled = true;
        OnInit();
    }

    public virtual void Enable()
    {
        IsEnabled = true;
        OnACEnabled();
    }

    public virtual void Disable()
    {
        if (!IsEnabled)
            return;

        IsEnabled = false;
        OnACDisabled();
    }

    protected virtual void OnInit() { }

    protected virtual void OnACEnabled() { }

    protected virtual void OnACDisabled() { }
}
