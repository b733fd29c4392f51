using System;
using App.Data;
using Unity.Components.Events;

namespace App.Views
{
  /// <summary>
  /// Pauses racing while the ShootingHowTo carousel plays; at the end of its first cycle it hides
  /// the carousel, resumes racing and reports true.
  /// </summary>
  public class ShootingHowToComplexEffect : ComplexEffect
  {
    public override void Play(Action<bool> callback)
    {
      base.Play(callback);
      _carousel.Enable();
      _carousel.Play(CarouselType.ShootingHowTo);
      _viewModel.RacingPauseRequest.Invoke(true);
    }

    protected override void OnCarouselCycleDone()
    {
      _carousel.Disable();
      _viewModel.RacingPauseRequest.Invoke(false);
      EventHelper.Invoke(_callback, true);
    }
  }
}
