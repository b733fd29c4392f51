/*
 * Copies the bound player animator's current time into the model's PlayerTime during FixedUpdate.
 * A copy only happens once the time passes _lastTime, and each copy moves the threshold 0.5 ahead.
 */
using Unity.Components.Scene;
using UnityEngine;

public class PlayerTimeReporter : ActiveComponent
{
    private const float FREQUENCY = 0.5f;

    [SceneBind("__Player__")]
    private Animator _anim;

    private float _time;
    /// <summary>
    /// Starting at FREQUENCY, the first report waits until the animator time exceeds 0.5.
    /// </summary>
    private float _lastTime = FREQUENCY; 

    protected override void OnInit ()
    {
        SceneBindContainer.BindObjects(this);
    }
  
    void FixedUpdate()
    {
        if(_anim == null) 
            return;

        _time = _anim.GetCurrentTime();
        if (_time > _lastTime)
        {
            _lastTime = _time + FREQUENCY;

            _model.PlayerTime = _time;
        }
    }
}
