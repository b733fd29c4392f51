/*
 * Moves an object along a pipe: T is its place from 0 to 1 along the spline and Angle its place
 * around the tube. After StartMoving, UpdatePosition adds time times Speed over the spline length
 * to T, so length 200, speed 10 and 0.02 s add 0.001. Self-driven racers update in Update; the
 * rest need an outside call.
 */
using System;
using Utils.Splines.Pipes;
using UnityEngine;
namespace App.Controllers
{
    public class SinglePipeRacer : MonoBehaviour
    {
        public Pipe Pipe;
        public float Speed = 1;
        public float Radius = 1;
        public float Angle;
        public float RotationSpeed;
        public bool IsSelfDriven;

        [Range(0, 1)]
        public float T;

        Quaternion _rotation;
        Vector3 _position;
        protected bool _isMoving;
        protected float _startTime;


        public bool IsMoving
        {
            get
            {
                return _isMoving;
            }
        }
        public void StartMoving()
        {
            _isMoving = true;
            _startTime = Time.time;
        }
        protected virtual void OnUpdated()
        {

        }
        void Update()
        {
            if (IsSelfDriven)
            {
                UpdatePosition(Time.smoothDeltaTime);
            }
            OnUpdated();
        }

        public void UpdateTransform()
        {
            if (RotationSpeed != 0)
            {
                Angle += Time.deltaTime * RotationSpeed;
            }

            PipeObject.CalculateTransform(Pipe.Spline, T, Angle, Radius, out _position, out _rotation);

            transform.position = _position;
            transform.rotation = _rotation;

            // Outside the open range the object is parked far away rather than clamped, and T
            // keeps growing past 1, so it stays hidden.
            if (T<= 0 || T >= 1)
            {
                transform.position = new Vector3(-100000, -100000, -100000);
            }
        }

        public void UpdatePosition(float time)
        {
            if (_isMoving)
            {
                float speed = Speed;
                if (speed != 0)
                {
                    T += time * speed / Pipe.Spline.Length;
                }
                UpdateTransform();
            }
        }

    }    
}
