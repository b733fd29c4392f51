using System;
using App.Data;
using Unity.Components.Events;

namespace App.Views
{
  /// <summary>
  /// Shows the MetaGameHowTo carousel and finishes at the end of its first cycle by disabling it
  /// and reporting true.
  /// </summary>
  public class MetaGameHowToComplexEffect : ComplexEffect
  {
    public override void Play(Action<bool> callback)
    {
      base.Play(callback);
      _carousel.Enable();
      _carousel.Play(CarouselType.MetaGameHowTo);
    }

    protected override void OnCarouselCycleDone()
    {
      _carousel.Disable();
      EventHelper.Invoke(_callback, true);
    }
  }
}
