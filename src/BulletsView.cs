/*
 * Draws bursts of bullets or charges that fly toward a target transform, then orbit it briefly
 * before being destroyed. DrawShot and DrawCharge each clone a template a set number of times,
 * scatter the clones around a start point, turn them toward the target, parent them under a shared
 * base object and queue them. Only the first clone of each burst carries the finish callback, so a
 * caller is notified once per burst. Update moves every queued object toward its target each
 * frame. On arrival it attaches a TargetMover to orbit the target, schedules destruction after the
 * lifetime, removes the entry and then invokes its callback. Start must run before any Draw call
 * because it creates the base object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Components.Events;

public class BulletsView: MonoBehaviour
{
    public GameObject Bullet;
    public GameObject Charge;

    /// <summary>
    /// Units per second, multiplied by Time.smoothDeltaTime each frame, e.g. 200 at 0.016 s moves
    /// 3.2 units.
    /// </summary>
    public float BulletsSpeed = 200f;
    public float ChargesSpeed = 200f;
    public float ChargeLifetime = 2f;
    public float BulletLifetime = 2f;

    /// <summary>
    /// Clones per call; with 0 nothing is spawned and the callback is never invoked.
    /// </summary>
    public int MinBulletsPerShot = 5;
    public int MinChargesPerShot = 5;

    public Transform SpawnPoint;

    public Transform TestTarget;

    /// <summary>
    /// Base orbit speed; each arriving object gets a random factor from 0.5 to 1.5, so 200 gives
    /// 100 to 300.
    /// </summary>
    public float RotationSpeed = 200f;
    public float RotationRadius = 100f;

    private Transform _base;

    private List<MovingObject> _bullets = new List<MovingObject>();
    private List<MovingObject> _charges = new List<MovingObject>();

    /// <summary>
    /// Stored by value in the lists; List.Remove matches an entry by comparing all three fields.
    /// </summary>
    private struct MovingObject
    {
        public Transform Object;
        public Transform Target;
        public Action<Transform> MovingFinished;
    }

    private void Start()
    {
        if (SpawnPoint == null)
        {
            SpawnPoint = transform;
        }

        // Without a template, an invisible cube at the origin is used, so shots still fly and
        // report arrival with nothing drawn.
        if (Bullet == null)
        {
            Bullet = GameObject.CreatePrimitive(PrimitiveType.Cube);
            Bullet.transform.position = Vector3.zero;
            Bullet.GetComponent<Renderer>().enabled = false;
        }

        // Shared parent for every spawned clone, keeping them out of this object's hierarchy.
        _base = new GameObject("__BulletsBase__").transform;
    }

    public void DrawShot(Transform target, Action<Transform> OnFxFinished)
    {
        for (var i = 0; i < MinBulletsPerShot; i++)
        {
            var bullet = Instantiate(Bullet);
            // The clone's offset from the spawn point comes from UnityUtils.GetRandomVector3, and
            // it is then rotated to face the target from that offset position.
            bullet.transform.position = SpawnPoint.transform.position + UnityUtils.GetRandomVector3(10f, new Vector3(1, 1, 0));
            bullet.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(target.position - bullet.transform.position));
            bullet.transform.parent = _base;
            MovingObject mo = new MovingObject
            {
                Object = bullet.transform, Target = target
            };
            // Only the first clone gets the callback, so one burst of 5 produces one notification.
            if (i == 0)
            {
                mo.MovingFinished = OnFxFinished;
            }
            _bullets.Add(mo);
        }
    }
    public void DrawCharge(Transform from, Transform to, Action<Transform> OnFxFinished)
    {
        for (var i = 0; i < MinChargesPerShot; i++)
        {
            var charge = Instantiate(Charge);
            charge.transform.position = from.position + UnityUtils.GetRandomVector3(30f, new Vector3(1, 1, 0));
            charge.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(to.position - charge.transform.position));
            charge.transform.parent = _base;
            MovingObject mo = new MovingObject
            {
                Object = charge.transform,
                Target = to
            };
            if (i == 0)
            {
                mo.MovingFinished = OnFxFinished;
            }
            _charges.Add(mo);
        }
    }

    private void Update()
    {
        // Finished entries are collected and removed after the loop because a List cannot change
        // while foreach walks it.
        var toDelete = new List<MovingObject>();
        foreach (var mo in _bullets)
        {
            var t = mo.Object;
            var target = mo.Target;
            // A destroyed target compares equal to null in Unity; the clone is destroyed and its
            // callback still runs in the removal loop below.
            if (target == null)
            {
                Destroy(t.gameObject);
                toDelete.Add(mo);
            }
            else if (t.position == target.position)
            {
                if (mo.MovingFinished != null)
                {
                    DrawBulletArrived(target);
                }
                var mover = t.gameObject.AddComponent<TargetMover>();
                mover.SetCenter(target);
                mover.RotationSpeed = (UnityEngine.Random.value + 0.5f) * RotationSpeed;
                Destroy(t.gameObject, BulletLifetime);

                toDelete.Add(mo);
            }
            else
            {
                t.position = Vector3.MoveTowards(t.position, target.position, Time.smoothDeltaTime * BulletsSpeed);
            }
        }

        // Callbacks fire after removal and receive the moving object's transform, which may
        // already be destroyed.
        foreach (var mo in toDelete)
        {
            _bullets.Remove(mo);
            EventHelper.Invoke(mo.MovingFinished, mo.Object);
        }
        toDelete.Clear();

        foreach (var mo in _charges)
        {
            var c = mo.Object;
            var target = mo.Target;
            if (target == null)
            {
                Destroy(c.gameObject);
                toDelete.Add(mo);
                continue;
            }
            // There is no else here, so the move below also runs on the arrival frame, where it
            // leaves the position on the target.
            if (c.position == target.position)
            {
                if (mo.MovingFinished != null)
                {
                    DrawChargeArrived(target);
                }
                var mover = c.gameObject.AddComponent<TargetMover>();
                mover.SetCenter(target);
                mover.RotationSpeed = (UnityEngine.Random.value + 0.5f) * RotationSpeed;
                Destroy(c.gameObject, ChargeLifetime);
                toDelete.Add(mo);
            }
            c.position = Vector3.MoveTowards(c.position, target.position, Time.smoothDeltaTime * ChargesSpeed);
        }

        foreach (var mo in toDelete)
        {
            _charges.Remove(mo);
            EventHelper.Invoke(mo.MovingFinished, mo.Object);
        }
    }

    /// <summary>
    /// Called on arrival only for an object that carries a callback, which is the first of each
    /// burst.
    /// </summary>
    private void DrawBulletArrived(Transform t)
    {
    }

    private void DrawChargeArrived(Transform t)
    {
    }
}
