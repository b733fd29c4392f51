/*
 * Switches the app between single-camera viewing and Cardboard stereo viewing. ToOVR and ToCamera
 * both reset the camera and head pose, toggle the Cardboard head, stereo controller and SDK, and
 * set the field of view. They then move every TransformsAdapter to its placement for the new mode,
 * record the state, and raise the view model's change event. Update runs the long-press toggle,
 * which works only while the scenario is in the start menu or loading. The mode, head and last
 * state are static, so they are shared by every instance and by the static calls.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Components.Logs;

/// <summary>
/// Переключает режим между обычным и VR
/// </summary>
public class OVRSwitcher : ActiveComponent
{
       
    /// <summary>
    /// Состояния VR
    /// </summary>
    public enum VRSwitchState
    {
        NoVR,
        VR,
        NotSwitched
    }

    /// <summary>
    /// Режимы VR
    /// </summary>
    public enum OVRMode
    {
        /// <summary>
        /// автоопределение
        /// </summary>
        Auto,
        OVR,
        NoOVR
    }
    //  автоопределение
    private static OVRMode _mode = OVRMode.Auto;


    /// <summary>
    /// Filled by SceneBindContainer.BindObjects in OnInit; Update relies on IsInited to avoid
    /// touching these before they are bound.
    /// </summary>
    [SceneBind("VRSwitchText")]
    private Text _vrSwitchText;

    [SceneBind("VRSwitch")]
    private Image _vrSwitch;

    // задержка перед переключением
    private float _vrSwitchTime = 2f;
    // опрос свайпов
    private float _vrSwitchDelay = 0.3f;
    // таймер для свайпов
    private float _time = 0;

    /// <summary>
    /// Stays NotSwitched until ToOVR or ToCamera runs for the first time.
    /// </summary>
    public static VRSwitchState LastSwitchedState = VRSwitchState.NotSwitched;

    // торчит у стереожесткой головы или у моносцены
    private static Transform _head;

    protected override void OnInit()
    {
        base.OnInit();
        SceneBindContainer.BindObjects(this);

        Cursor.visible = false;

        // Hides the pointer in two ways: it sets Cursor.visible and also installs a one-pixel
        // fully transparent cursor texture.
        var texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, Color.clear);
        Cursor.SetCursor(texture, Vector2.zero, CursorMode.Auto);
    }

    /// <summary>
    /// Обычный режим или VR
    /// </summary>
    /// <returns></returns>
    public static bool IsOVR()
    {
        // пользователь запретил OVR
        if (_mode == OVRMode.NoOVR)
        {
            return false;
        }
        // IsDevicePresent always returns true, so this is false only when the mode is NoOVR.
        return IsDevicePresent();
    }

    public static bool IsDevicePresent()
    {
        return true;
    }

    public static bool IsVRModeEnabled()
    {
        return Cardboard.SDK.VRModeEnabled;
    }

    public static bool IsCardboard()
    {
        return true;
    }

    public static Transform GetHead()
    {
        // Looked up once by scene object name and then cached in a static field. IsCardboard
        // always returns true, so the object used is always the one named "Head".
        if (_head == null)
        {
            if (IsCardboard())
            {
                _head = Unity.Components.Scene.Scene.FindByName("Head").transform;
            }
            else
            {
                _head = Unity.Components.Scene.Scene.FindByName("CenterEyeAnchor").transform;
            }
        }
        return _head;
    }

    /// <summary>
    /// Сброс гироскопа Cardboard
    /// </summary>
    public static void Recenter()
    {
        Cardboard.SDK.Recenter();
    }

    public static void Switch(VRSwitchState state)
    {
        // NotSwitched matches neither branch and changes nothing.
        if (state == VRSwitchState.NoVR)
        {
            Switch(OVRMode.NoOVR);
        }
        else if (state == VRSwitchState.VR)
        {
            Switch(OVRMode.OVR);
        }
    }

    /// <summary>
    /// Переключение в тот или иной режим (Auto, OVR, NoOVR)
    /// </summary>
    /// <param name="Mode"></param>
    public static void Switch(OVRMode Mode)
    {
        _mode = Mode;
        // IsDevicePresent always returns true, so Auto always ends in ToOVR.
        if (Mode == OVRMode.Auto)
        {
            // переключение на обычный вид, если OVR недоступен
            if (!IsDevicePresent())
            {
                ToCamera();
            }
            // переключение на VR
            else
            {
                ToOVR();
            }

        }
        // переключение на обычный вид
        else if (Mode == OVRMode.NoOVR)
        {
            ToCamera();

        }
        // переключение на VR
        else if (Mode == OVRMode.OVR)
        {
            ToOVR();

        }
    }

    /// <summary>
    /// переключение на VR
    /// </summary>
    public static void ToOVR()
    {
        Log.Debug("swithcing to OVR...");
        // The camera and head are reset to the identity pose before tracking is re-enabled, and
        // Recenter then resets the gyroscope from that neutral pose.
        Camera.main.transform.localRotation = Quaternion.identity;
        Camera.main.transform.localPosition = Vector3.zero;
        GetHead().localPosition = Vector3.zero;
        GetHead().localRotation = Quaternion.identity;
        Object.FindObjectOfType<CardboardHead>().enabled = true;
        Object.FindObjectOfType<StereoController>().enabled = true;
        Cardboard.SDK.enabled = true;
        Cardboard.SDK.VRModeEnabled = true;

        Recenter();
        Unity.Components.Transforms.TransformsAdapter.SwitchAll(true);

        // The stereo view uses a 106-degree field of view; ToCamera sets 80.
        Camera.main.fieldOfView = 106;

        LastSwitchedState = VRSwitchState.VR;
        if (_viewModel != null)
            _viewModel.VRModeChanged.Invoke();
    }

    /// <summary>
    /// переключение на обычный вид
    /// </summary>
    public static void ToCamera()
    {
        Log.Debug("swithcing to single camera...");
        // The Cardboard parts are turned off first, so head tracking cannot overwrite the pose
        // reset that follows.
        Cardboard.SDK.VRModeEnabled = false;
        Cardboard.SDK.enabled = false;
        Object.FindObjectOfType<CardboardHead>().enabled = false;
        Object.FindObjectOfType<StereoController>().enabled = false;
        Camera.main.transform.localRotation = Quaternion.identity;
        Camera.main.transform.localPosition = Vector3.zero;
        GetHead().localPosition = Vector3.zero;
        GetHead().localRotation = Quaternion.identity;
        Camera.main.fieldOfView = 80;
        Unity.Components.Transforms.TransformsAdapter.SwitchAll(false);

        LastSwitchedState = VRSwitchState.NoVR;
        if (_viewModel != null)
            _viewModel.VRModeChanged.Invoke();
    }

    /// <summary>
    /// Сенсорное переключение режима VR
    /// </summary>
    void Update()
    {
        if (!IsInited)
            return;

        if (Input.touchCount > 0 && _model != null &&
            (_model.State == App.Data.ScenarioState.StartMenu ||
            _model.State == App.Data.ScenarioState.Loading))
        {
            // Unscaled time keeps the press timer running even when Time.timeScale is zero.
            _time += Time.unscaledDeltaTime;

            if (_time > _vrSwitchDelay)
            {
                // The fill shows progress after the 0.3 s delay. For example, at _time 1.3 the
                // fill is (1.3 - 0.3) / 2 = 0.5, and it reaches full at 2.3 s.
                _vrSwitch.fillAmount = (_time - _vrSwitchDelay) / _vrSwitchTime;
                _vrSwitch.enabled = true;
                _vrSwitchText.enabled = true;
            }

            if (_time > _vrSwitchTime + _vrSwitchDelay)
            {
                // Toggles based on the SDK's current flag, not on _mode or LastSwitchedState.
                if (Cardboard.SDK.VRModeEnabled)
                {
                    ToCamera();
                }
                else
                {
                    ToOVR();
                }

                // Restarts the timer, so a finger that stays down toggles the mode again after
                // another 2.3 s.
                _time = 0;
            }
        }
        else
        {
            // Lifting every finger, or leaving the start and loading states, cancels the press and
            // hides the indicator.
            _time = 0;
            _vrSwitch.enabled = false;
            _vrSwitchText.enabled = false;
        }
    }
}
