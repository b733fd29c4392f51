/*
 * Spawns a wave of CreepsPerWave creeps every Timeout seconds of real time along the spline of a
 * SplineWidget on the same object. Each wave uses one prefab, chosen in turn from Creeps. All
 * creeps are parented under a container found or created by name, and that container is destroyed
 * with this component.
 */
using Unity.Components.Logs;
using Utils.Splines;
using UnityEngine;

public class CreepWavesController : MonoBehaviour
{
    public float Timeout = 15;
    public GameObject[] Creeps;
    public int CreepsPerWave = 10;

    [Range(0, 100)]
    public float Speed = 10;
    [Range(0, 100)]
    public float Deviations = 3;

    Spline _spline;
    float _lastWaveTime;
    int _counter;

    GameObject _base;

    public GameObject Base
    {
        get
        {
            // The container is looked up by name first, so several spawners can share one
            // container.
            if (_base == null)
            {
                var name = "__Creeps__";
                _base = GameObject.Find(name);
                if (_base == null)
                {
                    _base = new GameObject(name);
                }
            }
            return _base;
        }
    }

    void Start()
    {
        if (_spline == null && GetComponent<SplineWidget>() != null)
            _spline = GetComponent<SplineWidget>().Spline;
        if (_spline == null)
        {
            Log.DataAssert("Unable to init creeps without sprite");
            // Removes only this component; the GameObject stays.
            Destroy(this);
        }
    }

    void FixedUpdate()
    {
        // _lastWaveTime starts at 0, so the first wave comes Timeout seconds after startup; real
        // time ignores timeScale.
        if (Time.realtimeSinceStartup > _lastWaveTime + Timeout)
        {
            for (int i = 0; i < CreepsPerWave; i++)
            {
                // Wave n uses Creeps[n % Length]; for example, with 3 prefabs, wave 4 uses index
                // 1.
                var g = Instantiate(Creeps[_counter % Creeps.Length]);
                var c = g.AddComponent<CreepController>();
                g.transform.parent = Base.transform;
                c.Init(_spline, Deviations, Speed);
            }
            _counter++;
            _lastWaveTime = Time.realtimeSinceStartup;
        }
    }

    void OnDestroy()
    {
        // Destroys the shared container, taking every spawned creep under it along.
        Destroy(_base);
    }
}
