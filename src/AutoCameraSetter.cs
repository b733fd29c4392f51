/*
 * Assigns the main camera to the attached Canvas at start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Canvas))]
public class AutoCameraSetter : MonoBehaviour
{
    void Start()
    {
        var canvas = GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;
    }
}
