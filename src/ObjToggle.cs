/*
 * Lets the F9 to F12 keys each show or hide its own list of objects. Each key keeps a separate
 * flag that starts true and flips on every press, and the new flag value is written to every
 * object in that key's list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjToggle : MonoBehaviour
{
    public List<GameObject> objectsF9;
    public List<GameObject> objectsF10;
    public List<GameObject> objectsF11;
    public List<GameObject> objectsF12;

    bool _stateF9 = true;
    bool _stateF10 = true;
    bool _stateF11 = true;
    bool _stateF12 = true;

    /// <summary>
    /// The flag is passed by ref so the stored field itself flips. Objects are set to the flag
    /// rather than flipped one by one, so any toggled elsewhere are brought back in line.
    /// </summary>
    void _Toggle(List<GameObject> objs, ref bool state)
    {
        state = !state;
        foreach (var icon in objs)
        {
            icon.SetActive(state);
        }
    }

    void Start()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F9))
        {
            _Toggle(objectsF9, ref _stateF9);
        }
        if (Input.GetKeyDown(KeyCode.F10))
        {
            _Toggle(objectsF10, ref _stateF10);
        }
        if (Input.GetKeyDown(KeyCode.F11))
        {
            _Toggle(objectsF11, ref _stateF11);
        }

        if (Input.GetKeyDown(KeyCode.F12))
        {
            _Toggle(objectsF12, ref _stateF12);
        }
    }
}
