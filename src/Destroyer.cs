/*
 * Destroys the assigned object when DestroyTarget is invoked; Unity removes it at the end of the
 * frame.
 */
using UnityEngine;

/// <summary>
/// Destroys the Target assigned
/// </summary>
public class Destroyer : MonoBehaviour
{
    public GameObject Target;

    public void DestroyTarget()
    {
        Destroy(Target);
    }
}
