/*
 * Turns its object about the axis `direction`, at RandomBase degrees a second plus the random part
 * `Random`. Both random values are drawn when the component wakes (a zero direction gets a random
 * axis), so another Rotater given the same three values turns in step with this one.
 */
using UnityEngine;

public class Rotater : MonoBehaviour
{
    public float RandomBase = 10f;
    public float Random;
    public Vector3 direction;

    void Awake()
    {
        Random = UnityEngine.Random.Range(0f, RandomBase);
        if (direction == Vector3.zero)
            direction = UnityEngine.Random.onUnitSphere;
    }

    void Update()
    {
        transform.Rotate(direction, (RandomBase + Random) * Time.deltaTime);
    }
}
