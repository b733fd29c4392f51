/*
 * Drives a racer along a spline pipe by advancing a progress value T from 0 to 1, with position
 * and rotation rebuilt from T, Angle and Radius each frame. Init wires parameters, the result
 * record, the pipe object container, the pursuing fail objects and the finish markers; StartMoving
 * then lets Update run. Each frame, Update reads steering, moves the fail objects, updates the
 * speed state machine, advances T and slides the window of active pipe objects. It then checks the
 * end zone and the time left before the fail object catches up. Trigger callbacks turn hits and
 * misses into speed changes, points and fail counts, all recorded on the shared RacingResult until
 * the Done event fires.
 */
using App.Controllers.Racing;
using App.Data;
using App.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using UnityEngine;
using Utils;
using Utils.Splines;
using Utils.Splines.Pipes;

namespace App.Controllers
{
    public class PipeRacer : ActiveComponent
    {
        private const string FINISH_OBJECT = "Racing/finish";
        private const string PIPE_END_OBJECT = "Racing/pipeEnd";
        /// <summary>
        /// ReadInput divides the frame time by this, so a frame of 0.0333 s steers about twice as
        /// far as a frame of 0.0167 s and turning speed does not depend on frame rate.
        /// </summary>
        private const float ETHALON_TIME = 0.016666668f;
        [NonSerialized, HideInInspector]
        public RacingGenerationParams GenerationParams;
        [NonSerialized, HideInInspector]
        public RacingParams DynamicParams;
        public RemoteTrigger BackTrigger;
        public Pipe Pipe;
        public Transform Head;
        [Tooltip("Диапазоны углов x и н (от -значение до +значение) в которых можно поворачивать головой")]
        public Vector2 ViewControlActiveZone = Vector2.zero;
        [Range(0, 180)]
        [Tooltip("Минимальный угол поворота при котором начинается осуществляться поворот. Не может быть меньше 0")]
        public float ViewControlMinAngle = 12;
        [Range(0, 180)]
        [Tooltip("Максимальный угол поворота при котором перестается увеличиваться скорость поворота. Не может быть больше 180")]
        public float ViewControlMaxAngle = 70;
        [Tooltip("Кривая (от 0 до 1 по горизонтальной оси) контролирующая силу поворота")]
        public AnimationCurve ViewControlImpact;
        public float InputControlSense = 0.25f;
        public float Radius = 2;
        public float Angle;
        [Tooltip("Кривая скейла времени (1 - время идет нормально, 0 - время стоит) для режима стрельбы (SlowMotion)")]
        public AnimationCurve TimeScaleForShootTime;
        /// <summary>
        /// Speed at or below this counts as stopped when Update decides whether a slowing racer has
        /// finished.
        /// </summary>
        private float STOP_SPEED = 1e-05f;
        private float _shootTime = 0;
        private bool _isShootTime = false;
        [Range(0, 1)]
        public float T;

        /// <summary>
        /// Degrees of steering summed over consecutive frames that change Angle; reset by any frame
        /// without steering, used to trigger the slide sound.
        /// </summary>
        private float _angleChange;
        private float _angleChangeTime;
        public float AngleChangeForSound = 50;
        public float TimeAngleChangeForSound = 3;
        [Range(-360, 360)]
        public float DebugViewControlAngle;
        public int _radiusState = 0;

        private Quaternion _rotation;
        private Vector3 _position;
        /// <summary>
        /// Stays at 1; the finish marker is placed at this value minus GetEndT.
        /// </summary>
        private float _endT = 1f;
        /// <summary>
        /// Makes sure the result's CriticalZoneTouched flag is written only on the first entry into
        /// the safe distance.
        /// </summary>
        private bool _criticalZoneTouched = false;

        /// <summary>
        /// Pursuer travelling behind the racer; the gap between its T and the racer's T, converted
        /// to seconds, becomes Resources.Time.
        /// </summary>
        private SinglePipeRacer _fail;
        /// <summary>
        /// Markers placed ahead of the fail object at fixed time offsets and moved at its speed so
        /// the offsets hold.
        /// </summary>
        private List<SinglePipeRacer> _failAlerts = new List<SinglePipeRacer>();
        private IAudioSourceController _engineSound;

        private bool _failIsActive = true;
        private bool _isMoving;
        private bool _isGameOver;
        /// <summary>
        /// Set once by OnRaceDone; stops input reading, repeated Done events and further time
        /// updates.
        /// </summary>
        private bool _wasDone;

        /// <summary>
        /// Speed state machine that decides how _speedDelta changes in UpdateSpeed.
        /// </summary>
        private SpeedState _state = SpeedState.None;
        private float _speedBonus;
        private float _normalFailSpeed;
        private float _normalFailSpeedBonus;
        private bool _alertsStarted = false;
        /// <summary>
        /// Offset added to the average speed; GetSpeed returns AverageSpeed + _speedBonus +
        /// _speedDelta, so every speed change goes through this value.
        /// </summary>
        private float _speedDelta = 0f;
        /// <summary>
        /// Realtime at which the current hold started; HoldOnValue ends when _holdOnLength seconds
        /// have passed since then.
        /// </summary>
        private float _holdOnStartTime;
        private float _holdOnLength;
        /// <summary>
        /// Hysteresis flag: set when the outrun grows past MaxOutrunForRetardZone and cleared only
        /// once it falls to MinOutrunForRetardZone.
        /// </summary>
        private bool _failIsInRetardZone = false;

        /// <summary>
        /// Gap between the delta at slow-down start and the target delta, covered at a constant
        /// rate over _slowDownTime seconds.
        /// </summary>
        private float _slowDownPDistance;
        private float _slowDownTime;
        private float _slowDownTarget;

        public bool DebugInfo = true;

        public Unity.Components.Events.WeakEvent Done = new Unity.Components.Events.WeakEvent();
        private RacingResult _result;
        private int _initialFailsCount;

        /// <summary>
        /// Objects already hit by the front trigger or missed by the back trigger; the back trigger
        /// checks it so an object already handled is not also counted as a miss.
        /// </summary>
        private HashSet<RacingGameObject> _colliders = new HashSet<RacingGameObject>();

        private RacingContainer _container;
        /// <summary>
        /// T of the next pipe object the racer must pass to slide the active window; 10 lies beyond
        /// any reachable T, so it means nothing is left.
        /// </summary>
        private float _nextPipeObjectT;
        /// <summary>
        /// Index into the T-sorted _pipeObjects of the last passed object; -1 before the first.
        /// </summary>
        private int _lastPassedObject = -1;
        /// <summary>
        /// Size of the window of pipe objects kept active ahead of the racer.
        /// </summary>
        private int _openObjectsCount = 4;
        private List<PipeObject> _pipeObjects;
        public bool IsPaused { get; set; }

        public CachedSpline CachedSpline { get { return Pipe.Spline; } }

        /// <summary>
        /// Returns 0 when no fail object was created because the fail mechanic is off.
        /// </summary>
        public float FailT { get { return _fail == null ? 0f : _fail.T; } }

        public float EndT { get { return _endT; } }

        private bool IsViewControlEnabled { get { return _model.PersistentModel.IsViewControlEnabled; } }

        public bool IsMoving { get { return _isMoving; } }

        /// <summary>
        /// Standalone start used when IsGeneralInited is false: missing parameters come from the
        /// scene holder, and a fresh model and a result with 1000 seconds of time and outrun are
        /// built before Init and StartMoving.
        /// </summary>
        public void Start()
        {
            if (!IsGeneralInited)
            {
                if (GenerationParams == null)
                    GenerationParams = Scene.Find<RacingGenerationParamsHolder>().Params;
                if (DynamicParams == null)
                    DynamicParams = Scene.Find<RacingGenerationParamsHolder>().DynamicParams;
                if (Pipe == null)
                    Pipe = Scene.Find<Pipe>();
                RacingResult res = new RacingResult();
                res.Resources = new Models.Resources();
                res.Resources.Time = 1000;
                // A start outrun of 1000 places the fail object 1000 seconds of its travel behind
                // the start, see SetupFailObjects.
                res.StartOutrunTime = 1000;
                _model = new Model();
                if (_viewModel == null)
                    _viewModel = new Models.ViewModel();
                Init(Pipe, GenerationParams, DynamicParams, ref res, null);
                StartMoving();
            }
        }

        /// <summary>
        /// Order matters: _result must be stored before SetupFailObjects, which reads
        /// StartOutrunTime, and before UpdateEngineSound, which reads Realtime; T must be 0 before
        /// the first transform is calculated.
        /// </summary>
        public void Init(Pipe pipe, RacingGenerationParams p, RacingParams dynParams, ref RacingResult result, RacingContainer container)
        {
            Pipe = pipe;
            DynamicParams = dynParams;
            GenerationParams = p;
            Head = OVRSwitcher.GetHead();

            _container = container;
            // Runs while T still holds its previous value, and its final TryShiftPipeObject uses
            // that value.
            InitContainer();

            _result = result;

            _failIsActive = Logic.IsVirusActiveInRacing(_model);
            // A critical previous race starts this one with one fail, which counts against
            // SafeFailuresCount in UpdateFailObjects.
            if (dynParams.LastRacingWasCritical)
                _initialFailsCount = 1;
            else
                _initialFailsCount = 0;
            _result.FailsCount = _initialFailsCount;
            _speedBonus = Logic.GetAverageSpeedBonus(_model);
            // Misses are reported by the separate back trigger, while hits arrive through this
            // component's own OnTriggerEnter.
            BackTrigger.OnTriggerEntered += OnBackTriggerEnter;
            T = 0;
            if (_failIsActive)
                SetupFailObjects();

            // Places the racer at T = 0 on the pipe at the current Angle before the first frame.
            PipeObject.CalculateTransform(this.CachedSpline, T, Angle, GetRadius(), out _position, out _rotation);
            SetupFinishObject();
            transform.position = _position;
            transform.rotation = _rotation;
            _engineSound = Sound.PlayUILoop("UI/InCell_Engine");
            UpdateEngineSound(0);
            Init();
        }

        /// <summary>
        /// Index 0 is used for the main fail object and indices 1 onward for the alerts; alerts
        /// past the end of the array reuse the last entry.
        /// </summary>
        private string[] FAIL_OBJECTS = new string[] { "Racing/virusWaveFull", "Racing/virusWaveFull", "Racing/virusWaveMid", "Racing/virusWaveLight" };

        /// <summary>
        /// k is speed divided by MaxSpeed, so pitch runs from 0.5 at rest to 2 at maximum speed.
        /// After 6 seconds of race time the loop fades out over 3 seconds and the reference is
        /// cleared, so later calls return early.
        /// </summary>
        private void UpdateEngineSound(float k)
        {
            if (_engineSound == null || _engineSound.Player == null)
                return;
            if (_result.Realtime > 6)
            {
                _engineSound.Stop(false, 3);
                _engineSound = null;
            }
            else
            {
                _engineSound.Player.pitch = 0.5f + 1.5f * k;
            }
        }

        /// <summary>
        /// Setting the delta to StartSpeed - AverageSpeed makes GetSpeed begin at StartSpeed +
        /// _speedBonus; Averaging then eases the delta back to 0. Example: start 30, average 20
        /// gives a delta of 10.
        /// </summary>
        public void StartMoving()
        {
            _speedDelta = GenerationParams.StartSpeed - GenerationParams.AverageSpeed;
            T = 0f;
            _isMoving = true;
            StartAveraging();
        }

        private float GetRadius()
        {
            return Radius;
        }

        /// <summary>
        /// Maps Euler angles from 0..360 to -180..180 using integer division: 350 gives 350/180 =
        /// 1, so 350 - 360 = -10, while 90 gives 0 and stays 90.
        /// </summary>
        private Vector3 GetZeroBasedEuler(Vector3 original)
        {
            float x = original.x - 360 * Mathf.Clamp01((int)original.x / 180);
            float y = original.y - 360 * Mathf.Clamp01((int)original.y / 180);
            float z = original.z - 360 * Mathf.Clamp01((int)original.z / 180);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// The first non-zero source wins: keyboard axis, then numpad axis, then touch. Head tilt
        /// steers only when none of these changed Angle this frame.
        /// </summary>
        private void ReadInput(float time)
        {
            float input = Input.GetAxis("Horizontal");
            if (input == 0)
                input = Input.GetAxis("Horizontal_Numpad");
            if (input == 0)
                input = InputController.GetTouchInput();
            float change = input * InputControlSense * GenerationParams.RotationSpeed * time / ETHALON_TIME;
            Angle += change;
            if (IsViewControlEnabled)
            {
                if (change == 0f && Head != null)
                {
                    Vector3 playerLocalRotation = Head.transform.localRotation.eulerAngles;
                    playerLocalRotation = GetZeroBasedEuler(playerLocalRotation);
                    // A zero ViewControlActiveZone disables the zone check; otherwise the head's
                    // pitch and yaw must both lie within the given limits.
                    bool isInZone = ViewControlActiveZone == Vector2.zero ||
                        (Mathf.Abs(playerLocalRotation.x) <= ViewControlActiveZone.x &&
                        Mathf.Abs(playerLocalRotation.y) <= ViewControlActiveZone.y);
                    float angle = Mathf.Abs(playerLocalRotation.z);

                    if (isInZone && angle >= ViewControlMinAngle)
                    {
                        angle = Mathf.Min(angle, ViewControlMaxAngle);
                        int sign = playerLocalRotation.z > 0 ? 1 : -1;
                        // Maps the roll between the min and max angles onto 0..1 for the curve;
                        // with min 12 and max 70, a roll of 41 gives 0.5. Rolls past the max are
                        // clamped to 1.
                        float value = (angle - ViewControlMinAngle) / (ViewControlMaxAngle - ViewControlMinAngle);
                        value = InputControlSense * ViewControlImpact.Evaluate(value);
                        // Subtracted, so positive roll turns the racer the opposite way to
                        // positive axis input.
                        Angle -= sign * value * GenerationParams.RotationSpeed * (time / ETHALON_TIME);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a projectile pickup into a moving projectile: the hit object's collider and meshes
        /// are hidden, and a projectile is spawned just ahead of that object's T. It turns toward
        /// where the object lay relative to the trigger's forward direction.
        /// </summary>
        public void Fire(Collider collider, RacingObject robj, Transform trigger)
        {
            collider.enabled = false;
            var meshes = collider.GetComponentsInChildren<MeshRenderer>();
            foreach (var mesh in meshes)
                mesh.enabled = false;
            var obj = SceneFactory.InstantiateOrPrimitive("Racing/projectile");
            obj.name = Projectile.SPAWNED_ROJECTILE_NAME;
            Projectile proj = Scene.GetOrCreate<Projectile>(obj);
            proj.ParentHashCode = robj.GetHashCode();
            proj.Pipe = Pipe;
            proj.Radius = Radius;
            proj.Angle = Angle;
            var pipeObj = collider.GetComponent<PipeObject>();
            if (pipeObj != null)
                proj.Angle = pipeObj.Angle;
            // Limits the launch sound to once per half second when several pickups are hit
            // together.
            if (Time.time - _lastProjectileSoundTime > 0.5f)
            {
                Sound.Play3DUISoundRandom(SoundConfig.ProjectileLaunch, trigger.position);
                _lastProjectileSoundTime = Time.time;
            }
            var vectCol = collider.bounds.center;
            var pos = vectCol - trigger.position;
            var forward = trigger.forward;
            // Flattens the direction onto the trigger's horizontal plane; Angle gives the unsigned
            // angle and the sign of the cross product's y picks the side.
            pos = Vector3.ProjectOnPlane(pos, trigger.up).normalized;
            var angleShot = Vector3.Angle(forward, pos);
            var side = Vector3.Cross(forward, pos).y > 0 ? 1 : -1;
            proj.RotationSpeed = side * angleShot / GenerationParams.ProjectileAngleDecrease;
            proj.LifeTime = GenerationParams.ProjectileLifetime;
            proj.Speed = GetSpeed() + GenerationParams.ProjectileSpeedAdd;
            // Starts the projectile 0.1 * Speed distance units past the object; with speed 50 on a
            // 1000-unit spline that is T + 0.005.
            proj.T = robj.T + 0.1f * proj.Speed / Pipe.Spline.Length;
            proj.IsSelfDriven = true;
            proj.PipeRacer = this;
            proj.StartMoving();
        }

        private float _lastProjectileSoundTime;

        /// <summary>
        /// Per-frame order: steering, slide sound, fail objects, speed, advancing T and the object
        /// window, end-zone and finish checks, the transform, then the time left and the game-over
        /// check.
        /// </summary>
        private void Update()
        {
            if (IsPaused)
                return;
            if (_isMoving)
            {
                // Motion uses the smoothed frame time, while race time in Realtime accumulates the
                // raw deltaTime.
                float smoothTime = Time.smoothDeltaTime;
                var prevAngle = Angle;
                if(!_wasDone)
                    ReadInput(smoothTime);
                if (Angle != prevAngle)
                {
                    _angleChange += Mathf.Abs(prevAngle - Angle);
                    _angleChangeTime += smoothTime;
                    // Plays the slide sound when at least AngleChangeForSound degrees are steered
                    // within TimeAngleChangeForSound seconds, e.g. 50 degrees within 3 s. Pushing
                    // the time past the limit blocks repeats until a frame without steering resets
                    // both counters.
                    if (_angleChange >= AngleChangeForSound && _angleChangeTime <= TimeAngleChangeForSound)
                    {
                        Sound.PlayUIRandom(SoundConfig.RacingSlide);
                        _angleChangeTime = TimeAngleChangeForSound + 1;
                        _angleChange = 0;
                    }
                }
                else
                {
                    _angleChangeTime = 0;
                    _angleChange = 0;
                }
                _result.Realtime += Time.deltaTime;
                UpdateFailObjects(smoothTime);
                UpdateSpeed(smoothTime);
                float speed = GetSpeed();

                if (speed != 0)
                {
                    // Converts the distance covered this frame into a T step: speed 20, frame 0.02
                    // s and length 1000 add 0.0004.
                    T += smoothTime * speed / this.CachedSpline.Length;
                    TryShiftPipeObject();
                }

                if (T >= 1f)
                {
                    OnRaceDone();
                }

                // Inside the last half of the end zone the racer slows to a stop over the time the
                // remaining distance would take at current speed, finishing once stopped.
                if (1 - T < GetEndT())
                {
                    StartSlowDown(0);
                    if (speed <= STOP_SPEED)
                        OnRaceDone();
                }

                PipeObject.CalculateTransform(this.CachedSpline, T, Angle, GetRadius(), out _position, out _rotation);
                transform.position = _position;
                transform.rotation = _rotation;
                UpdateTime();
                // Running out of time forces game over, slowing to a stop over 3 seconds;
                // _isGameOver stays set so later frames repeat this path.
                if (_result.Resources.Time <= 0 || _isGameOver)
                {
                    _isGameOver = true;
                    StartSlowDown(3);
                    if (speed <= STOP_SPEED)
                        OnRaceDone();
                }
            }
        }

        /// <summary>
        /// UpdateTime runs before _wasDone is set because it skips updates once the race is done,
        /// so this freezes the final time.
        /// </summary>
        private void OnRaceDone()
        {
            if (_wasDone)
                return;
            UpdateTime();
            _wasDone = true;
            Done.Invoke();
        }

        /// <summary>
        /// Fades the engine loop out over 0.8 s if it is still playing.
        /// </summary>
        private void OnDestroy()
        {
            if (_engineSound != null && _engineSound.Player != null)
            {
                _engineSound.Stop(true, 0.8f);
            }
        }

        /// <summary>
        /// Half of the end zone as a fraction of the spline: EndZoneLength 100 on a 2000-unit
        /// spline gives 0.025.
        /// </summary>
        public float GetEndT()
        {
            return GenerationParams.EndZoneLength/ 2 / this.CachedSpline.Length;
        }

        /// <summary>
        /// Only the first call in SlowDown takes effect. With time 0 the duration is the remaining
        /// end-zone distance divided by current speed. A linear fall to zero over that time covers
        /// half the distance, so the racer stops about a quarter of EndZoneLength before the pipe
        /// end.
        /// </summary>
        private void StartSlowDown(float time)
        {
            if (_state != SpeedState.SlowDown)
            {
                Sound.PlayUI(SoundConfig.ArrivingToOrgannelle);
                if (time <= 0)
                {
                    float distance = GetEndT();
                    _slowDownTime = (distance * this.CachedSpline.Length) / GetSpeed();
                }
                else
                {
                    _slowDownTime = time;
                }
                // The target delta is -(AverageSpeed + _speedBonus), which makes GetSpeed zero;
                // the gap to it equals the current speed. Example: speed 20 over 3 s gives a
                // change of about 6.67 per second.
                float target = (GetSpeed() - _speedDelta)* -1;
                _slowDownPDistance = Mathf.Abs(_speedDelta - target);
                _slowDownTarget = target;
                _state = SpeedState.SlowDown;
            }
        }

        /// <summary>
        /// Leaves SlowDown untouched, so an expiring hold cannot end a slow-down through this
        /// method.
        /// </summary>
        private void StartAveraging()
        {
            if (_state != SpeedState.SlowDown)
            {
                _state = SpeedState.Averaging;
            }
        }

        /// <summary>
        /// None keeps the delta at 0, Averaging eases it to 0 and then returns to None, HoldOnValue
        /// keeps it for a set time, and SlowDown drives it to the stopping target.
        /// </summary>
        private enum SpeedState
        {
            None,
            Averaging,
            HoldOnValue,
            SlowDown
        }

        /// <summary>
        /// Applies one hit: gates cost speed unless the shield absorbs them, speed bonuses add a
        /// fixed delta, and point bonuses add a delta from Logic when positive. Any applied type
        /// clamps the delta, picks a hold length and enters HoldOnValue.
        /// </summary>
        private void ProcessObject(RacingObjectType type)
        {
            var annType = RacingObjectType.None;
            float delta = 0f;
            if (type == RacingObjectType.VirusGates ||
                type == RacingObjectType.VirusShootableGates)
            {
                var destroyed = Logic.TryToHandleCollisionWithShield(_model, DynamicParams);
                if (!destroyed)
                {
                    annType = type;
                    // Min with 0 keeps a discount larger than the penalty from turning a gate into
                    // a speed gain.
                    delta = Mathf.Min(0f, GenerationParams.ObstacleSpeedDelta + Logic.GetObstacleDecreaseDiscount(_model));
                    Sound.PlayUIRandom(SoundConfig.Obstacle);
                }
                // A shield-absorbed gate still counts as a fail when
                // IncreaseFailsPaidByFinalShield is set.
                if (!destroyed || (destroyed && GenerationParams.IncreaseFailsPaidByFinalShield))
                {
                    _result.FailsCount++;
                    _result.ObstacleHitCount++;
                }
                _viewModel.AssistantEvent.Invoke(AssistantEvent.Obstacle);
            }
            else if (type == RacingObjectType.SpeedBonus)
            {
                annType = type;
                delta = GenerationParams.SpeedBonusDelta;
                Sound.PlayUIRandom(SoundConfig.Speed);
            }
            else if (type == RacingObjectType.LinearBonus || type == RacingObjectType.RadialBonus)
            {
                var increase = Logic.GetSpeedIncreaseOnPoints(_model);
                if (increase > 0f)
                {
                    annType = type;
                    delta = increase;
                }
                _viewModel.FeedbackRequest.Invoke(ScreenFeedback.Neutral);
                _result.BonusesGathered++;
                Sound.PlayUIRandom(SoundConfig.Bonus);
            }
            if (annType != RacingObjectType.None)
            {
                if (delta != 0)
                    _viewModel.FeedbackRequest.Invoke(delta > 0 ? ScreenFeedback.Positive : ScreenFeedback.Negative);
                _speedDelta += delta;
                ClampSpeedDelta();
                float speed = GetSpeed();
                if (Mathf.Abs(speed - GenerationParams.MaxSpeed) < 1f)
                {
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.MaximumSpeed);
                }
                _holdOnStartTime = _result.Realtime;
                _holdOnLength = GenerationParams.HoldOnTimeOnIncrease;
                // The hold length follows the sign of the total delta after the change, not of
                // this hit: a -5 hit that leaves the delta at +3 still uses the increase hold
                // time.
                if (_speedDelta < 0)
                {
                    _holdOnLength = GenerationParams.HoldOnTimeOnDecrease;
                }
                if (annType == RacingObjectType.LinearBonus || annType == RacingObjectType.RadialBonus )
                {
                    if (_speedDelta > 0)
                    {
                        _holdOnLength = GenerationParams.HoldOnTimeOnIncreaseByPointsBonus;
                    }
                }
                _state = SpeedState.HoldOnValue;
            }
        }

        private float GetSpeed()
        {
            return GenerationParams.AverageSpeed + _speedBonus + _speedDelta;
        }

        /// <summary>
        /// Keeps speed between 0 and MaxSpeed: with average 20, bonus 5 and max 40, the delta stays
        /// within -25..15.
        /// </summary>
        private void ClampSpeedDelta()
        {
            _speedDelta = Mathf.Clamp(_speedDelta, -(GenerationParams.AverageSpeed + _speedBonus),
                                                        GenerationParams.MaxSpeed - (GenerationParams.AverageSpeed + _speedBonus));
        }

        private void UpdateSpeed(float time)
        {
            if (_state == SpeedState.None)
            {
                _speedDelta = 0f;
            }
            else if (_state == SpeedState.Averaging)
            {
                ClampSpeedDelta();
                // A positive delta means speed above average and falls at the decrease rate; a
                // negative delta climbs at the increase rate.
                float change = GenerationParams.AveragingChangePerSecondOnIncrease;
                if (_speedDelta > 0f)
                {
                    change = GenerationParams.AveragingChangePerSecondOnDecrease;
                }
                _speedDelta = Mathf.MoveTowards(_speedDelta, 0f, time * change);
                if (_speedDelta == 0)
                {
                    _state = SpeedState.None;
                }
            }
            else if (_state == SpeedState.HoldOnValue)
            {
                if ((_result.Realtime - _holdOnStartTime) >= _holdOnLength)
                {
                    StartAveraging();
                }
            }
            else if (_state == SpeedState.SlowDown)
            {
                // Constant rate chosen in StartSlowDown so the delta reaches its target in
                // _slowDownTime seconds.
                _speedDelta = Mathf.MoveTowards(_speedDelta, _slowDownTarget, _slowDownPDistance * time / _slowDownTime);
            }
            UpdateEngineSound(GetSpeed() / GenerationParams.MaxSpeed);
        }

        /// <summary>
        /// Objects reaching the back trigger were passed without being hit. The parent's
        /// RacingGameObject is preferred, the collider is disabled, and each object is reported
        /// once through _colliders.
        /// </summary>
        private void OnBackTriggerEnter(Collider other)
        {
            if (other != null && other.gameObject != null)
            {
                var col = other.gameObject.GetComponent<RacingGameObject>();
                RacingGameObject colparent = null;
                if (other.transform.parent != null)
                {
                    colparent = other.transform.parent.GetComponent<RacingGameObject>();
                }
                if(colparent != null || col != null)
                    other.enabled = false;
                if (colparent != null && !_colliders.Contains(colparent))
                {
                    HandleMiss(colparent);
                    _colliders.TryAdd(colparent);
                }
                else if (col != null && !_colliders.Contains(col))
                {
                    HandleMiss(col);
                    _colliders.TryAdd(col);
                }
            }
        }

        /// <summary>
        /// Front hits: projectile pickups launch a projectile, and other objects are processed and
        /// recorded so the back trigger skips them.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            
            if (other != null && other.gameObject != null)
            {
                var col = other.gameObject.GetComponent<RacingGameObject>();
                RacingGameObject colparent = null;
                if (other.transform.parent != null)
                {
                    colparent = other.transform.parent.GetComponent<RacingGameObject>();
                }
                var cur = colparent;
                if(cur == null)
                    cur = col;
                if(cur != null)
                {
                    other.enabled = false;
                    if (cur.RacingObject.Type == RacingObjectType.Projectiles)
                    {
                        Fire(other, cur.RacingObject, transform);
                    }
                    else
                    {
                        HandleCollision(cur);
                        _colliders.TryAdd(cur);
                    }
                }
            }
        }

        /// <summary>
        /// Missing a speed bonus counts as a fail; missing a gate only plays a sound. Linear
        /// bonuses stay active so their other colliders can still be hit.
        /// </summary>
        private void HandleMiss(RacingGameObject other)
        {
            if (_isGameOver)
                return;
            if (!other.Active)
                return;
            if(other.RacingObject.Type != RacingObjectType.LinearBonus)
                other.Active = false;
            if(other.RacingObject.Type == RacingObjectType.SpeedBonus)
            {
                _result.FailsCount++;
                _result.SpeedMissCount++;
                Sound.PlayUI(SoundConfig.SpeedBack);
            }
            else if(other.RacingObject.Type == RacingObjectType.VirusGates ||
                other.RacingObject.Type == RacingObjectType.VirusShootableGates)
            {
                Sound.PlayUI(SoundConfig.ObstacleBack);
            }
        }

        /// <summary>
        /// Linear bonuses stay active, so each of their colliders entered adds speed handling and
        /// points again; other types count once.
        /// </summary>
        private void HandleCollision(RacingGameObject other)
        {
            if (_isGameOver)
                return;
            if (!other.Active)
                return;
            if (other.RacingObject.Type != RacingObjectType.LinearBonus)
                other.Active = false;
            ProcessObject(other.RacingObject.Type);
            AddPoints(other);

        }

        private void AddPoints(RacingGameObject obj)
        {
            var type = obj.RacingObject.Type;
            if(type == RacingObjectType.RadialBonus)
            {
                _result.Resources.Points += GenerationParams.PointsPerObjectRadial;
            }
            else if(type == RacingObjectType.LinearBonus)
            {
                _result.Resources.Points += GenerationParams.PointsPerObjectLinear;
            }
        }

        /// <summary>
        /// Ratio of elapsed time to the time the spline takes at average speed: length 1000,
        /// average 20 and 60 s elapsed give 60 / 50 = 1.2.
        /// </summary>
        private float GetScore()
        {
            float idealRidingTime = this.CachedSpline.Length / GenerationParams.AverageSpeed;
            return _result.Realtime / idealRidingTime;
        }

        private float GetInitialOutrunTime()
        {
            return _result.StartOutrunTime;
        }

        /// <summary>
        /// While the fail object is active and the race is running, the time left is the current
        /// outrun; without a fail object it keeps its initial value, and game over forces 0.
        /// </summary>
        private float UpdateTime()
        {
            if (_isGameOver)
            {
                _result.Resources.Time = 0;
            }
            else
            {
                if(_failIsActive && !_wasDone)
                    _result.Resources.Time = GetOutrun(T, _fail.T);
            }
            return _result.Resources.Time;
        }

        /// <summary>
        /// Seconds the fail object needs at normal speed to cover the gap: T 0.5 and 0.4 on a
        /// 1000-unit spline at speed 20 give 5.
        /// </summary>
        private float GetOutrun( float T1, float T2)
        {
            return (T1 - T2)*this.CachedSpline.Length / _normalFailSpeed;
        }

        private void SetupFinishObject()
        {
            var obj = SceneFactory.InstantiateOrPrimitive(FINISH_OBJECT);
            PipeObject pipe = Scene.GetOrCreate<PipeObject>(obj);
            pipe.Pipe = Pipe;
            // The finish sits where the end-zone slow-down begins.
            pipe.T = _endT - GetEndT();
            pipe.UpdateTransform();
            obj.transform.parent = Pipe.transform;
            // Pipe end plane
            obj = SceneFactory.InstantiateOrPrimitive(PIPE_END_OBJECT);
            pipe = Scene.GetOrCreate<PipeObject>(obj);
            pipe.Pipe = Pipe;
            // A zero radius multiplier puts the end plane on the spline's axis at T = 1.
            pipe.RadiusMultiplier = 0x0;
            pipe.T = 1;
            pipe.UpdateTransform();
            obj.transform.parent = Pipe.transform;
        }

        /// <summary>
        /// Spawns the fail object far behind the camera, 1000 units, until its first position
        /// update. Its negative T puts it StartOutrunTime seconds of travel behind the start. Each
        /// alert i sits FailAlertOffsetTime * (i + 1) seconds ahead of it, and those offsets are
        /// published to the view model.
        /// </summary>
        private void SetupFailObjects()
        {
            var camTransform = Camera.main.transform;
            var obj = SceneFactory.InstantiateOrPrimitive(FAIL_OBJECTS[0]);
            obj.transform.position = camTransform.position + -1000 * camTransform.forward;
            _fail = Scene.GetOrCreate<SinglePipeRacer>(obj);
            _normalFailSpeed = GetFailNormalSpeed();
            _fail.Pipe = Pipe;
            _fail.Speed = _normalFailSpeed;
            _fail.Radius = 0;
            _fail.Angle = Angle;
            _fail.name = "fail";
            _fail.T = -1 * _normalFailSpeed * GetInitialOutrunTime() / this.CachedSpline.Length;
            _viewModel.RacingFailAlertsOutruns = new float[GenerationParams.FailAlertsCount];
            for (int i = 0; i < GenerationParams.FailAlertsCount; i++)
            {
                string obstacle;
                if (i + 1 >= FAIL_OBJECTS.Length)
                {
                    obstacle = FAIL_OBJECTS[FAIL_OBJECTS.Length - 1];
                }
                else
                {
                    obstacle = FAIL_OBJECTS[i + 1];
                }
                obj = SceneFactory.InstantiateOrPrimitive(obstacle);
                SinglePipeRacer alert = Scene.GetOrCreate<SinglePipeRacer>(obj);
                alert.Pipe = Pipe;
                alert.Radius = 0;
                alert.Angle = Angle;
                float outrun = GenerationParams.FailAlertOffsetTime * (i + 1);
                _viewModel.RacingFailAlertsOutruns[i] = outrun;
                // With offset 2, speed 20 and length 1000, the first alert sits 2 * 20 / 1000 =
                // 0.04 ahead of the fail object.
                float d = _normalFailSpeed * outrun / this.CachedSpline.Length;
                alert.name = "fail_alert" + outrun;
                alert.Speed = _normalFailSpeed;
                alert.T = _fail.T + d;
                alert.UpdateTransform();
                _failAlerts.Add(alert);
            }
        }

        private float GetFailNormalSpeed()
        {
            return Logic.GetFailObjectSpeed(DynamicParams, GenerationParams);
        }

        /// <summary>
        /// Negative speeds become 0, and alerts always take the same speed so their time offsets
        /// stay fixed.
        /// </summary>
        private void SetFailSpeed(float speed)
        {
            float newSpeed = Mathf.Max(speed, 0);
            if (_fail.Speed != newSpeed)
            {
                _fail.Speed = newSpeed;
                foreach (var alert in _failAlerts)
                {
                    alert.Speed = newSpeed;
                }
            }
        }

        /// <summary>
        /// Starts the alerts once, together with the first start of the fail object.
        /// </summary>
        private void TryToStartAlerts()
        {
            if (_alertsStarted)
                return;
            foreach (var alert in _failAlerts)
            {
                alert.StartMoving();
            }
            _alertsStarted = true;
        }

        /// <summary>
        /// Extra catch-up time for the fail objects, spent at half the frame time per frame: a
        /// bonus of 1 with a 0.02 s frame adds 0.01 s and leaves 0.99.
        /// </summary>
        private float _failTBonus;
        private float _failTBonusAveragingTimeScale = 0.5f;
        /// <summary>
        /// Sets the fail objects' speed from the race situation and then advances them with the
        /// same time step.
        /// </summary>
        private void UpdateFailObjects(float time)
        {
            if (!_failIsActive)
                return;
            // During the end-zone slow-down the fail objects stop, and the early return also skips
            // their position update.
            if (!_isGameOver && _state == SpeedState.SlowDown)
            {
                SetFailSpeed(0);
                return;
            }
            else
            {
                if (!_fail.IsMoving)
                {
                    // Until FailObjectOffsetTime has passed, the fail object is held at its
                    // starting T and only starts moving after that.
                    if (_result.Realtime < GenerationParams.FailObjectOffsetTime)
                    {
                        _fail.T = -1 * _normalFailSpeed * GetInitialOutrunTime() / this.CachedSpline.Length;
                    }
                    else
                    {
                        _fail.StartMoving();
                        Log.Debug("racing: fail start at {0}", _result.Realtime);
                        TryToStartAlerts();
                    }
                }
                else
                {
                    float outrun = GetOutrun(T, _fail.T);
                    // While fewer fails than SafeFailuresCount have happened, a fail object inside
                    // SafeDistance is capped at the racer's speed so it cannot close the gap
                    // further.
                    bool inFailsSafeArea = _result.FailsCount < GenerationParams.SafeFailuresCount;
                    if (!_failIsInRetardZone)
                    {
                        // A MaxOutrunForRetardZone of 0 turns the retard zone off.
                        _failIsInRetardZone = GenerationParams.MaxOutrunForRetardZone != 0 && outrun >= GenerationParams.MaxOutrunForRetardZone;
                    }
                    else if (outrun <= GenerationParams.MinOutrunForRetardZone)
                    {
                        _failIsInRetardZone = false;
                    }
                    float speed = GetSpeed();
                    if (inFailsSafeArea && outrun < GenerationParams.SafeDistance)
                    {
                        if (!_criticalZoneTouched)
                        {
                            _result.CriticalZoneTouched = true;
                        }
                        _criticalZoneTouched = true;
                        // Uses the bonus left from the last frame outside the safe area, since
                        // this branch does not update it.
                        SetFailSpeed(Mathf.Min(speed, _normalFailSpeed + _normalFailSpeedBonus));
                    }
                    else
                    {
                        if (_failIsInRetardZone)
                        {
                            _normalFailSpeedBonus = GenerationParams.SpeedDecreaseInRetardZone;
                        }
                        else
                        {
                            _normalFailSpeedBonus = 0;
                        }
                        SetFailSpeed(_normalFailSpeed + _normalFailSpeedBonus);
                    }
                }
            }
            float failTBonusTime = 0f;
            if ( _failTBonus > 0)
            {
                failTBonusTime = time * _failTBonusAveragingTimeScale;
                failTBonusTime = Mathf.Min(failTBonusTime, _failTBonus);
                _failTBonus -= failTBonusTime;
            }
            _fail.UpdatePosition(time + failTBonusTime);
            foreach (var alert in _failAlerts)
            {
                alert.UpdatePosition(time + failTBonusTime);
            }
        }

        /// <summary>
        /// Collects the container's pipe objects, keeps the first _openObjectsCount by container
        /// order active and hides the rest. It then sorts them by T, checks the order and sets the
        /// first T to pass; an empty list gets 10, so no shift happens.
        /// </summary>
        private void InitContainer()
        {
            if (_container == null)
                return;
            _pipeObjects = new List<PipeObject>();
            for (int i = 0; i < _container.Items.Count; i++)
            {
                var racingObj = _container.Items[i];
                _pipeObjects.Add(racingObj.PipeObject);
                if (i >= _openObjectsCount)
                {
                    racingObj.PipeObject.gameObject.SetActive(false);
                }
            }
            // Manual comparison avoids casting the float difference to int, which would turn gaps
            // under 1 into 0.
            _pipeObjects.Sort((a,b)=> {
                var diff = a.T - b.T;
                if (diff > 0)
                    return 1;
                else if (diff < 0)
                    return -1;
                return 0;
            });
            if (_pipeObjects.Count > 0)
                _nextPipeObjectT = _pipeObjects.FirstOrDefault().T;
            else
                _nextPipeObjectT = 10;
            _lastPassedObject = -1;
            float prevT = -1;
            bool fail = false;
            foreach (var obj in _pipeObjects)
            {
                if (obj.T < prevT)
                {
                    Log.Error("sort accident current={0} prev={1}", obj.T, prevT);
                    fail = true;
                }
                prevT = obj.T;
            }
            if (fail)
                Log.Error("sort failed");
            TryShiftPipeObject();
        }

        /// <summary>
        /// Slides the active window by one object per call: passing index i hides index i - 1 and
        /// shows index i + _openObjectsCount - 1. Example: window 4, passing index 2 hides 1 and
        /// shows 5. After the last object the next T becomes 10.
        /// </summary>
        private void TryShiftPipeObject()
        {
            if (T >= _nextPipeObjectT && _pipeObjects != null)
            {
                _lastPassedObject++;
                _lastPassedObject = Mathf.Clamp(_lastPassedObject, 0, _pipeObjects.Count - 1);
                if(_lastPassedObject > 0)
                {
                    _pipeObjects[_lastPassedObject-1].gameObject.SetActive(false);
                }
                int nextObject = _lastPassedObject + 1;
                if (nextObject > _pipeObjects.Count - 1)
                    _nextPipeObjectT = 10;
                else
                {
                    int nextObject2 = Mathf.Max(nextObject, 0);
                    _nextPipeObjectT = _pipeObjects[nextObject2].T;
                    int newCurObjInd = Mathf.Clamp(_lastPassedObject + _openObjectsCount -1,0, _pipeObjects.Count - 1);
                    var newCurObj = _pipeObjects[newCurObjInd];
                    newCurObj.gameObject.SetActive(true);
                    Log.Debug("pipe objects shift {0}- {1}+ [{2} {3}] ", _lastPassedObject-1, newCurObjInd, newCurObj.name, newCurObj.T);
                }
            }
        }
    }
}
