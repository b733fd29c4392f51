/*
 * Moves an object around a center point on a sphere, letting its rotation drift continuously. Each
 * frame it places the object Radius units behind the center along that rotation's forward, so it
 * faces the center when rotated. Radius comes from a SphereCollider on or under Center. Update is
 * paused while no camera renders the object.
 */
using Unity;
using Unity.Components;
using Unity.Components.Logs;
using Unity.Tools;
using UnityEngine;

public class TargetMover:MonoBehaviour
{
    public Transform Center;
    public float Radius = 20;
    public float RotationSpeed = 50;
    Vector3 _lastRotation;

	void Start ()
    {
        _lastRotation = UnityUtils.GetRandomVector3(360);
        FillRadius();
	}

    private void OnBecameInvisible()
    {
        enabled = false;
    }

    private void OnBecameVisible()
    {
        enabled = true;
    }

    void FillRadius()
    {
        if (Center != null)
        {
            var collider = Center.GetComponent<SphereCollider>();
            if (collider == null)
                collider = Center.GetComponentInChildren<SphereCollider>();

            if (collider != null)
                Radius = collider.radius+2;
        }
    }

    public void SetCenter(Transform center)
    {
        Center = center;
        FillRadius();
    }

    private void Update()
    {
        MoveOnSphere(Center.position, Time.deltaTime, true);
    }

    public void MoveOnSphere(Vector3 center, float delta, bool rotate)
    {
        // Each axis turns at a different rate; for example, a speed of 50 over 0.02 s adds (1,
        // 0.1, 0.3) degrees.
        _lastRotation += new Vector3(1, 0.1f, 0.3f) * RotationSpeed * delta;
        // When any axis exceeds 360, all three axes are wrapped together.
        if (_lastRotation.x > 360 || _lastRotation.y > 360 || _lastRotation.z > 360)
        {
            _lastRotation = new Vector3(_lastRotation.x % 360, _lastRotation.y % 360, _lastRotation.z % 360);
        }
        var rotation = Quaternion.Euler(_lastRotation);

        if (rotate)
        {
            transform.rotation = rotation;
        }
        var direction = rotation * new Vector3(0, 0, -Radius) + center;
        transform.position = direction;
    }
}
