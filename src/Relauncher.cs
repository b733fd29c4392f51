/*
 * Starts a new game in the running program, keeping the instance model (launch count and results)
 * of the one that ends. The game's components cannot be initialised twice, so everything the last
 * game kept that holds them goes: the persistent objects it brought with its levels, and the
 * components it made on the program's and the system object; they go at once, so that none of
 * them hears of the next level. The first level is then loaded again for its objects, and
 * Program.ReLaunch starts the new game once it is in.
 */
using System.Collections;
using UnityEngine;
using Utils;

public static class Relauncher
{
    public static void Relaunch()
    {
        var program = Program.Instance;
        var instanceModel = ActiveComponent.Model != null ? ActiveComponent.Model.InstanceModel : null;

        foreach (var go in SceneData.PersistentObjects)
        {
            if (go == program.gameObject || go == SceneData.SystemGObject)
            {
                foreach (var c in go.GetComponentsInChildren<ActiveComponent>(true))
                    Object.DestroyImmediate(c);
            }
            else if (go.GetComponentsInChildren<ActiveComponent>(true).Length > 0)
            {
                Object.DestroyImmediate(go);
            }
        }

        Application.LoadLevel(0);
        program.StartCoroutine(LaunchWhenLoaded(program, instanceModel));
    }

    static IEnumerator LaunchWhenLoaded(Program program, App.Models.InstanceModel instanceModel)
    {
        // the level loads at the end of this frame
        yield return new WaitForEndOfFrame();
        yield return null;

        program.ReLaunch(instanceModel);
    }
}
