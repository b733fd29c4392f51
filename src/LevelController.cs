/*
 * Spawns enemy prefabs on a circle around the spline of the attached SplineWidget and tracks them
 * until they are removed. Update spawns one enemy whenever none are alive and SpawnTimeout seconds
 * have passed, and it refreshes an optional elapsed-time label. CreateEnemy lets an existing enemy
 * spawn a child SplitDistance further along the spline, and RemoveEnemy drops and destroys one.
 * All spawned objects are parented under one shared scene object, which is destroyed along with
 * this controller.
 */
using System.Collections.Generic;
using Unity.Components.Logs;
using Utils.Splines;
using UnityEngine;
using UnityEngine.UI;

public class LevelController : MonoBehaviour
{
    public Vector2[] KeyPoints;
    public int KeyPointsCount = 20;
    public GameObject[] Enemies;
    public float ActiveZoneRadius = 8;
    public float SpawnTimeout = 15;
    [Range(0, 1)]
    public float SplitDistance = 0.1f;
    public Vector2 SpawnRange = new Vector2(0.25f, 0.5f);
    public Text TimerLabel;
    public int EnemiesLimit = 20;

    Spline _spline;
    float _lastSpawnTime;
    List<EnemyController> _enemies = new List<EnemyController>();
    int _counter;
    GameObject _base;

    public GameObject Base
    {
        get
        {
            if (_base == null)
            {
                var baseName = "__Enemies__";
                _base = GameObject.Find(baseName);
                if (_base == null)
                    _base = new GameObject(baseName);
            }
            return _base;
        }
    }

    public Spline Spline
    {
        get { return _spline ?? (_spline = GetComponent<SplineWidget>().Spline); }
    }

    void Update()
    {
        if (_enemies.Count == 0 && Time.realtimeSinceStartup > _lastSpawnTime + SpawnTimeout)
        {
            // Calls this class's own overload with no parent, not Object.Instantiate.
            Instantiate(null);
            _lastSpawnTime = Time.realtimeSinceStartup;
        }

        if (TimerLabel != null)
        {
            var a = Time.realtimeSinceStartup;
            // Shows minutes, seconds and hundredths since startup; for example, 75.43 s shows
            // 01:15:43.
            var t = string.Format("{0:00}:{1:00}:{2:00}", (int)(a / 60), Mathf.FloorToInt(a % 60), (int)((a - (int)a) * 100));
            TimerLabel.text = t;
        }
    }


    EnemyController Instantiate(EnemyController parent)
    {
        if (_enemies.Count >= EnemiesLimit)
            return null;

        var pos = Vector3.zero;
        var rot = Quaternion.identity;

        var offset = 0f;

        if (parent == null)
        {
            // Picks a random spline position between the two SpawnRange values in either order,
            // for example between 0.25 and 0.5.
            offset = Mathf.Min(SpawnRange.x, SpawnRange.y) + Random.value * Mathf.Abs(SpawnRange.x - SpawnRange.y);
        }
        else
        {
            offset = parent.T + SplitDistance;
        }


        var p = Spline.GetPositionAt(offset);
        var n = Spline.GetNormalAt(offset, Vector3.up).normalized;

        // Rotating the normal by a random angle about the tangent places the enemy at a random
        // point on a circle of radius ActiveZoneRadius around the spline, facing away from it.
        var tmp = Quaternion.AngleAxis(360f * Random.value, Spline.GetTangentAt(offset).normalized);
        pos = p + (ActiveZoneRadius * (tmp * n));

        rot = Quaternion.LookRotation(pos - p);

        // Prefabs are used in turn by a running counter. With three arguments, this call resolves
        // to Object.Instantiate rather than the overload above.
        var go = Instantiate(Enemies[_counter++ % Enemies.Length], pos, rot) as GameObject;
        go.transform.parent = Base.transform;
        var ec = go.GetComponent<EnemyController>();
        if (ec == null)
        {
            Log.Debug("Unable to get EnemyController from '{0}', creating blank.", go.name);
            ec = go.AddComponent<EnemyController>();
        }
        ec.Init(Time.realtimeSinceStartup, offset, this, parent);
        _enemies.Add(ec);
        return ec;
    }

    public EnemyController CreateEnemy(EnemyController parent)
    {
        return Instantiate(parent);
    }

    public void RemoveEnemy(EnemyController sender)
    {
        _enemies.Remove(sender);
        Destroy(sender.gameObject);
    }

    private void OnDestroy()
    {
        Destroy(_base);
    }
}
