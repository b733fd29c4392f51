/*
 * Moves and rotates an object by each frame's change in a Parent's position and Euler angles, in
 * edit mode too, without reparenting.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TransformHardLink : MonoBehaviour
{
    public Transform Parent;

    UnityEngine.Vector3 _lastPos;
    UnityEngine.Vector3 _lastRot;

    void Update ()
	{
	    if (Parent == null) return;

        transform.position = transform.position - _lastPos + Parent.position;
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles - _lastRot + Parent.rotation.eulerAngles);
        _lastPos = Parent.position;
	    _lastRot = Parent.rotation.eulerAngles;
	}
}
