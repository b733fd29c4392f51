/*
 * A Trigger that registers itself on start with the scene's CameraRectWatcher, if the scene has
 * one.
 */
using Unity.Components.Scene;
using Utils;

public class CameraRectTrigger : Trigger
{
    protected override void OnStart()
    {
        base.OnStart();
        if(SceneData.CameraRectWatcher != null)
            SceneData.CameraRectWatcher.RegisterTrigger(this);
    }
}
