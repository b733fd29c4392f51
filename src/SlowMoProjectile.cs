/*
 * After Fire, flies toward the target at a speed set so the starting distance is covered in _time
 * seconds. Once it is within the target's sphere-collider radius, it spawns an explosion at its
 * own position and destroys itself.
 */
using UnityEngine;

public class SlowMoProjectile : MonoBehaviour
{
    private Transform _target;

    private float _distance;
    private float _radius;
    public float _time = 0.5f;

    Vector3 GetTargetPos()
    {
        return transform.InverseTransformPoint(_target.position);
    }

    public void Fire(Transform target)
    {
        _target = target;
        // The target must carry a SphereCollider; its local radius is used without scaling.
        _radius = target.GetComponent<SphereCollider>().radius;

        _distance = Vector3.Distance(_target.transform.position, transform.position);
    }
    // Update is called once per frame
    void Update()
    {
        if (_target != null)
        {
            // The step is starting distance × deltaTime / _time. E.g. 10 units with _time 0.5
            // moves 20 units per second and arrives in about 0.5 s.
            transform.position = Vector3.MoveTowards(
                transform.position,
                _target.transform.position,
                _distance * Time.deltaTime / _time);

            if (Vector3.Distance(_target.transform.position, transform.position) < _radius)
            {
                var explosion = App.Controllers.SceneFactory.Instantiate("racing/explosion");
                explosion.transform.position = transform.position;
                explosion.GetComponent<Animator>().Play("explosion");
                // The explosion object is removed 0.9 seconds after it is spawned.
                Destroy(explosion, 0.9f);
                
                Destroy(gameObject);
            }
        }
    }
}
