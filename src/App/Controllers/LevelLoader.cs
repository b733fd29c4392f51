/*
 * Coroutine that loads a scene by build index asynchronously and then invokes the callback. If
 * that scene is already loaded, it skips the load but still invokes the callback.
 */
using App.Models;
using Unity.Components.Events;
using Unity.Components.Logs;
using UnityEngine;

namespace App.Controllers
{
    public class LevelLoader : ActiveComponent
    {
        protected override void OnInit()
        {
            
        }

        System.Collections.IEnumerator LoadLevel(int id,System.Action callback)
        {
            if (id != Application.loadedLevel)
            {
                Log.Debug("loading level {0}", id);
                AsyncOperation async = Application.LoadLevelAsync(id);
                yield return async;
                Log.Debug("loading level done");
            }
            EventHelper.Invoke(callback);
        }
    }
}
