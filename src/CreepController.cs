/*
 * Moves an object along a spline from its current T to 1, offset from the curve and spinning, and
 * destroys it at the end. Init randomizes its speed, fixed offset, orbit angle and orbit radius.
 */
using Utils.Splines;
using UnityEngine;

public class CreepController : MonoBehaviour
{
    public Spline Spline;
    [Range(0, 100)]
    public float Deviations = 3;
    [Range(0, 100)]
    public float Speed = 10;

    [Range(0, 1)]
    public float T;

    Vector3 _offset;
    float _angle;
    float _angleOffset;
    float _dOffset;

    public void Init(Spline spline, float dev, float speed)
    {
        Spline = spline;
        Deviations = dev;
        // Example: speed 10, dev 3 and Random.value 0.5 give 10 + 10 * 0.5 * 3 / 10 = 11.5.
        Speed = speed + speed * Random.value * Deviations / 10;
        // Fixed offset of up to ±5 on each axis.
        _offset = GetRandomVector3(10);
        _angleOffset = 360 * Random.value;
        _dOffset = 10 + Random.value * 5;
    }

    Vector3 GetRandomVector3(float range)
    {
        return new Vector3((Random.value - 0.5f) * range,
            (Random.value - 0.5f) * range,
            (Random.value - 0.5f) * range);
    }

    void Update()
    {
        // The step is per frame and not scaled by time; at Speed 10 it is 0.001, so about 1000
        // frames reach the end.
        T = Mathf.Clamp01(Mathf.MoveTowards(T, 1, Speed / 10000f));
        var direction = Spline.GetNormalAt(T, Vector3.up).normalized;
        var q = Quaternion.AngleAxis(_angleOffset, Spline.GetTangentAt(T).normalized);
        // The spline point, plus the fixed offset, plus the normal turned about the tangent by
        // _angleOffset and scaled by a radius of 10 to 15.
        transform.position = Spline.GetPositionAt(T) + _offset + (_dOffset * (q * direction));

        transform.Rotate(Vector3.forward, Mathf.MoveTowards(_angle, 360, Time.deltaTime * 30 * Random.value));
        if (_angle >= 360)
        {
            _angle = 0;
        }

        // Exact comparison works because MoveTowards and Clamp01 land exactly on 1.
        if (T == 1)
        {
            Destroy(gameObject);
        }
    }
}
