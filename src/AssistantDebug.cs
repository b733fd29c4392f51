/*
 * A test harness for the assistant in a standalone scene. It builds a fresh model, view model and
 * static data at Easy complexity, initializes itself and the assistant, and draws an IMGUI list of
 * buttons.
 */
using System;
using App.Data;
using App.Models;
using Unity.Components;
using UnityEngine;

public class AssistantDebug : ActiveComponent
{
    [SceneBind] Assistant _assistant;

    bool _dialogsMode = false;

    Vector2 _pos = Vector2.zero;

    void Start()
    {
        SceneBindContainer.BindObjects(this);
        var staticData = Program.LoadStaticData();
        
        InitGeneralComponents(new Model(), null, null, new ViewModel(), staticData);

        _model.ComplexitySet = _staticData.GetSet(Complexity.Easy);

        Init();

        _assistant.Init();
    }

    void OnGUI()
    {
        _dialogsMode = GUILayout.Toggle(_dialogsMode, "Test Dialogs");

        _pos = GUILayout.BeginScrollView(_pos);

        // Dialogs mode calls ExecAction directly, which skips the queue and every frequency and
        // execution-type check. The other mode raises events through the view model, so they are
        // filtered and queued as in normal play.
        if (_dialogsMode)
        {
            foreach (var dg in _staticData.Assistant)
            {
                if (GUILayout.Button(dg.Event.ToString()))
                {
                    StartCoroutine(_assistant.ExecAction(dg));
                }
            }
        }
        else
        {
            var voices = Enum.GetValues(typeof(AssistantEvent)) as AssistantEvent[];
            foreach (var voice in voices)
            {
                if (GUILayout.Button(voice.ToString()))
                {
                    _viewModel.AssistantEvent.Invoke(voice);
                }
            }
        }

        GUILayout.EndScrollView();
    }
}
