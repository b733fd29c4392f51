using App.Data;
using Unity.Components.Events;

namespace App.Views
{
  /// <summary>
  /// Plays the defeat cut scene and passes the stored callback straight to it, so the cut scene's
  /// completion finishes the effect.
  /// </summary>
  public class DefeatCutSceneComplexEffect : ComplexEffect
  {
    public override void Play(System.Action<bool> callback)
    {
      base.Play(callback);
      _cutScene.Play(CutScene.Defeat, _callback);
    }
  }
}
