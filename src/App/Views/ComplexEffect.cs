/*
 * Base class for sequenced effects that drive the shared carousel and cut-scene views. Init
 * subscribes the virtual hooks to the carousel's interruption and cycle-done events, and Play
 * stores the completion callback for subclasses to start their sequence. Init must run before
 * Play, and OnDestroy unsubscribes the same hooks from the carousel set in Init.
 */
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Scene = Unity.Components.Scene.Scene;

namespace App.Views
{
  public class ComplexEffect : ActiveComponent
  {
    protected CarouselView _carousel;
    protected CutSceneView _cutScene;

    /// <summary>
    /// Completion callback passed to subclasses' finish paths; they pass true when they end through
    /// the carousel.
    /// </summary>
    protected System.Action<bool> _callback;

    public void Init(CarouselView carousel, CutSceneView cutScene)
    {
      base.Init();
      _carousel = carousel;
      _cutScene = cutScene;
      _carousel.OnInterrupted.AddListener(OnCarouselDone);
      _carousel.OnCycleDone.AddListener(OnCarouselCycleDone);
    }

    public virtual void Play(System.Action<bool> callback)
    {
      _callback = callback;
    }

    protected virtual void OnCarouselCycleDone()
    {
    }

    protected virtual void OnCarouselDone()
    {
    }

    protected virtual void OnDestroy()
    {
      _carousel.OnInterrupted.RemoveListener(OnCarouselDone);
      _carousel.OnCycleDone.RemoveListener(OnCarouselCycleDone);
    }
  }
}
