/*
 * Moves this transform in a straight line from a start point to a destination over a given time.
 * When it arrives, it invokes the callback once with the transform.
 */
using System;
using Unity.Components.Events;
using UnityEngine;
using Unity.Components.Scene;

public class TransformMover : MonoBehaviour
{
    private Action<Transform> _callback;
    private float _time;
    private Vector3 _dest;
    private float _dist;

    private bool _moving;

    public void Move(Vector3 from, Vector3 dest, float time, Action<Transform> callback)
    {
        transform.position = from;
        _dest = dest;
        _time = time;
        _callback = callback;
        _dist = Vector3.Distance(transform.position, dest);
        _moving = true;
    }


    // Update is called once per frame
    void Update()
    {
        if (_moving)
        {
            // Speed is distance / time; e.g. 6 units in 2 s moves 3 units per second, and a zero
            // time jumps straight to the destination.
            transform.position = Vector3.MoveTowards(transform.position, _dest, _dist / _time * Time.deltaTime);
            // Clearing _moving before the callback lets the callback start a new Move.
            if (Vector3.Distance(transform.position, _dest) < 1e-07f)
            {
                _moving = false;
                EventHelper.Invoke(_callback, transform);
            }  
        }
    }
}
