using System;
using App.Data;

namespace App.Views
{
  /// <summary>
  /// Plays the win cut scene and passes the stored callback straight to it as completion.
  /// </summary>
  public class WinCutSceneComplexEffect : ComplexEffect
  {
    public override void Play(Action<bool> callback)
    {
      base.Play(callback);
      _cutScene.Play(CutScene.Win, _callback);
    }
  }
}
