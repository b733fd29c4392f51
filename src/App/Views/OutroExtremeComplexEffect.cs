using System;
using App.Data;
using Unity.Components.Events;

namespace App.Views
{
  /// <summary>
  /// Shows the OutroGood carousel and finishes only when the start button interrupts it, then
  /// disables it and reports true.
  /// </summary>
  public class OutroExtremeComplexEffect : ComplexEffect
  {
    public override void Play(Action<bool> callback)
    {
      base.Play(callback);
      _carousel.Enable();
      _carousel.Play(CarouselType.OutroGood);
    }

    protected override void OnCarouselDone()
    {
      _carousel.Disable();
      EventHelper.Invoke(_callback, true);
    }
  }
}
