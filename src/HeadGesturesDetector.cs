/*
 * Detects a downward nod of the head by sampling its pitch at a fixed real-time interval into a
 * sliding window and comparing the oldest, middle and newest samples. StartDetection begins
 * sampling and StopDetection ends it; both clear the window. Update adds a snapshot every 0.1 s
 * and reruns CheckGestures, which sets the gesture flags that WaitForGesture polls from a
 * coroutine. The head is the first active entry of Heads, or this object if none qualifies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;

public class HeadGesturesDetector:MonoBehaviour
{
    [Flags]
    public enum HeadGesture
    {
        None = 0x00,
        Nod = 1,
        Hit = 2
    }

    class Snapshot
    {
        public float Time;
        public float Angle;
        public float HAngle;
        public Vector3 Position;

        public Snapshot(float angle,float t,Vector3 pos,float hangle)
        {
            Angle = angle;
            Time = t;
            Position = pos;
            HAngle = hangle;
        }
    }

    public float Duration=1;
    [Range(0,90)]
    public float NodAmplitude = 10;
    [Range(0,90)]
    public float HitAmplitude = 10;
    public AimTrigger NodZoneTrigger;
    [Range(0,45)]
    public float MaxHAngle = 10;
    public List<Transform> Heads;
    Transform _head;
    public Transform Head
    {
        get
        {
            // The found head is cached, and the search reruns only when the cache is null,
            // including after the cached object is destroyed.
            if (_head == null && Heads != null)
            {
                foreach (var item in Heads)
                {
                    if(item!=null && item.gameObject.activeSelf && item.gameObject.activeInHierarchy)
                    {
                        _head = item;
                        Log.Debug("gesture head found on object '{0}'", _head.name);
                        break;
                    }
                }
            }

            if (_head == null)
            {
                Log.Debug("gesture head not found, using object '{0}'", name);
                _head = transform;
            }

            return _head;
        }

    }
    public bool TestMode;
    List<Snapshot> _keys = new List<Snapshot>();
    bool _gestureDetected;
    int _limit;
    float _lastSnapshotTime;
    float _freq = 0.1f;
    bool _isRecording;
    HeadGesture _lastGestures;

	void Start ()
    {
        if (!Application.isEditor)
            TestMode = false;
        // Window size in samples; for example, Duration 1 with the 0.1 s interval gives 10.
        _limit = Mathf.CeilToInt(Duration/_freq);
        if (TestMode)
            StartDetection();
	}

    public void StartDetection()
    {
        Log.Debug("detector: enabled");
        _keys.Clear();
        _gestureDetected = false;
        _isRecording = true;
    }

    public void StopDetection()
    {
        Log.Debug("detector: disabled");
        _isRecording = false;
        _keys.Clear();
    }

	void Update () 
    {
        if (!_isRecording)
            return;

        if (Time.realtimeSinceStartup - _lastSnapshotTime > _freq)
        {
            _keys.Add(TakeSnapshot());
            // Trimming after adding keeps at most _limit-1 snapshots (9 for a limit of 10), which
            // is exactly the count CheckGestures waits for.
            if (_keys.Count >= _limit)
            {
                _keys.RemoveAt(0);
            }
            _lastSnapshotTime = Time.realtimeSinceStartup;
            CheckGestures(_keys);
        }
	}

    void CheckGestures(List<Snapshot> keys)
    {
        if (keys.Count < (_limit-1))
            return;
        // A snapshot is null when the head turned too far sideways, and a null at any of the three
        // sampled points skips the check.
        if (keys[0] == null || keys[keys.Count - 1] == null || keys[keys.Count / 2] == null)
            return;
        _lastGestures = HeadGesture.None;
        _gestureDetected = false;
        var a = (float)Math.Round(keys[0].Angle, 2);
        var b = (float)Math.Round(keys[keys.Count / 2].Angle, 2);
        var c = (float)Math.Round(keys[keys.Count - 1].Angle, 2);

        var ah = keys[0].HAngle;
        var bh = keys[keys.Count / 2].HAngle;
        var ch = keys[keys.Count - 1].HAngle;
        var mh = Mathf.Max(ch, Mathf.Max(ah, bh));


        // Angles are measured from straight down, so a smaller middle value means the head dipped.
        // For example, a=90, b=75, c=88 gives a height of 89-75 = 14, above both default
        // amplitudes of 10, so Hit and Nod are both set.
        if (a > b && c > b && MaxHAngle> mh)
        {
            var height = (a + c) / 2-b;
            if (height > HitAmplitude)
            {
                _lastGestures = HeadGesture.Hit;
                _gestureDetected = true;
            }
            if (height > NodAmplitude)
            {
                _lastGestures |= HeadGesture.Nod;
                _gestureDetected = true;
            }

            if (_gestureDetected)
                Log.Debug("detector: '{0}' gesture detected", _lastGestures);
        }
    }
    
    public IEnumerator WaitForGesture(HeadGesture g, float timeout)
    {
        var endTime = Time.realtimeSinceStartup + timeout;
        do
        {
            if (timeout != 0)
            {
                if (Time.realtimeSinceStartup > endTime)
                {
                    Log.Debug("detector: timeouted, emulating that gesture received");
                    yield break;
                }
            }
            yield return null;
        }
        while (!_gestureDetected || (_lastGestures & g)!=g);
    }

    Snapshot TakeSnapshot()
    {
        // Dropping the x component leaves the head's pitch in the world Y-Z plane. The dot product
        // with the real forward is the cosine of the sideways turn, so a turn beyond 60 degrees
        // yields a null snapshot.
        Vector3 dir = Vector3.ProjectOnPlane(Head.forward,  Vector3.right).normalized;

        var s = Vector3.Dot(dir, Head.forward);

        if (s < 0.5)
            return null;
        return new Snapshot(Vector3.Angle(dir, -1 * Vector3.up), Time.realtimeSinceStartup, Head.position + dir * 20, Vector3.Angle(dir, Head.forward));
    }
}
