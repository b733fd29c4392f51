/*
 * Plays one-shot effect sequences chosen by type, each at most once per view instance. A repeated
 * type skips playback and calls its callback immediately. Otherwise any running effect is
 * destroyed, a component for the type is created on this object, recorded as played, given the
 * shared carousel and cut-scene views, and started with OnPlayerDone as its completion.
 * OnPlayerDone destroys the effect, disables the carousel and then calls the stored caller
 * callback. Disabling this view also destroys the running effect and disables the carousel.
 */
using System;
using System.Collections.Generic;
using App.Models;
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;

namespace App.Views
{
  public class ComplexEffectsView : ActiveComponent
  {
    [SceneBind("Carousel", true)]
    private CarouselView _carousel;
    [SceneBind]
    private CutSceneView _cutScene;

    private ComplexEffect _player;

    private Action _callback;

    /// <summary>
    /// Types are recorded when playback starts, so a second request for a type that is still
    /// running is also answered at once.
    /// </summary>
    private HashSet<ComplexEffectType> _played = new HashSet<ComplexEffectType>();

    protected override void OnInit()
    {
      SceneBindContainer.BindObjects(this);

      // The child views are initialised here, and the carousel stays disabled until an effect
      // enables it.
      _cutScene.Init();
      _carousel.Init();
      _carousel.Disable();
    }

    private void DestroyPlayerIfExist()
    {
      if (_player != null)
      {
        Destroy(_player);
        _player = null;
      }
    }

    public void PlayEffect(ComplexEffectType ce, Action callback)
    {
      if (_played.Contains(ce))
      {
        EventHelper.Invoke(callback);
        return;
      }

      // A request made while another effect runs overwrites this callback, so only the newest
      // caller is notified on completion.
      _callback = callback;

      DestroyPlayerIfExist();

      switch (ce)
      {
        case ComplexEffectType.Intro:
        {
          _player = gameObject.Create<IntroComplexEffect>();
          break;
        }
        case ComplexEffectType.RacingHowTo:
        {
          _player = gameObject.Create<RacingHowToComplexEffect>();
          break;
        }
        case ComplexEffectType.MetaGameGowTo:
        {
          _player = gameObject.Create<MetaGameHowToComplexEffect>();
          break;
        }
        case ComplexEffectType.WinCutScene:
        {
          _player = gameObject.Create<WinCutSceneComplexEffect>();
          break;
        }
        case ComplexEffectType.OutroComics:
        {
          _player = gameObject.Create<OutroComplexEffect>();
          break;
        }
        case ComplexEffectType.OutroComicsExtremeHard:
        {
          _player = gameObject.Create<OutroExtremeComplexEffect>();
          break;
        }
        case ComplexEffectType.DefeatCutScene:
        {
          _player = gameObject.Create<DefeatCutSceneComplexEffect>();
          break;
        }
        case ComplexEffectType.ShootingHowTo:
        {
          _player = gameObject.Create<ShootingHowToComplexEffect>();
          break;
        }
        case ComplexEffectType.RacingControlHowTo:
        {
          _player = gameObject.Create<RacingControlHowToComplexEffect>();
          break;
        }
      }
      // Marked before Play so a synchronous finish inside Play still finds the type recorded.
      _played.Add(ce);
      _player.Init(_carousel, _cutScene);
      _player.Play(OnPlayerDone);
    }

    /// <summary>
    /// The interrupted flag does not change anything; cleanup and notification are the same either
    /// way.
    /// </summary>
    private void OnPlayerDone(bool interrupted)
    {
      DestroyPlayerIfExist();
      _carousel.Disable();
      EventHelper.Invoke(_callback);
    }

    protected override void OnACDisabled()
    {
      DestroyPlayerIfExist();
      _carousel.Disable();
    }
  }
}
