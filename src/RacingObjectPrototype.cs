/*
 * Pairs an object type with the PipeObject prefab that RacingGenerator clones for it.
 */
using UnityEngine;
using Utils.Splines.Pipes;

public class RacingObjectPrototype : MonoBehaviour
{
    public App.Data.RacingObjectType Type;
    public PipeObject Object;

    public bool IsValid()
    {
        return Type != App.Data.RacingObjectType.None && Object != null;
    }
}
