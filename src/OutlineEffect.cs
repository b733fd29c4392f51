/*
 * Draws an outline around one chosen object as an image effect on the host camera. Each frame it
 * moves the target's whole hierarchy onto a dedicated layer. A hidden copy of the host camera
 * renders only that layer into a temporary texture, and the screen image is then blitted through a
 * material that receives that texture. The original layers are restored afterwards. Normal and
 * alarm settings pick the color and width, and in alarm mode the color dims and snaps back in a
 * repeating ramp. Start must run before SetNormalParams, SetAlarmParams or UpdateParams, because
 * they write to the material Start creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutlineEffect : MonoBehaviour
{
    public string LayerName = "Outlined";
    /// <summary>
    /// While true, assignments to OutlinedObject are ignored, so the current target stays fixed.
    /// </summary>
    public bool Blocked;

    public GameObject OutlinedObject
    {
        get
        {
            return _object;
        }
        set
        {
            if (!Blocked) {
                _object = value;
            }
        }
    }

    private GameObject _object;
    private int _layer;
    /// <summary>
    /// Maps each GameObject in the outlined hierarchy to its layer before the swap. It is cleared
    /// and refilled every frame by SetLayerRecursively and read back by RestoreLayerRecursively.
    /// </summary>
    private Dictionary<GameObject, int> _layerMap = new Dictionary<GameObject, int>();

    private bool _alarm;
    /// <summary>
    /// Alarm fade progress: it grows from 0 and wraps back to 0 once it passes 0.3.
    /// </summary>
    private float _intens;

    private Color _color;
    private int _width;
    public int NormalOutlineWidth = 2;
    public Color NormalOutlineColor = Color.white;
    public int AlarmOutlineWidth = 3;
    public Color AlarmOutlineColor = Color.white;
    public float AlarmPingTime = 5.0f;

    private GameObject _effectObject;
    private Camera _effectCamera;
    private Material _applyMat;

    /// <summary>
    /// Depth first, this stores each object's current layer before overwriting it, so
    /// RestoreLayerRecursively can put every child back individually.
    /// </summary>
    void SetLayerRecursively(Transform transform, int layer)
    {
        if (_layerMap.ContainsKey(transform.gameObject)) {
            _layerMap[transform.gameObject] = transform.gameObject.layer;
        }
        else {
            _layerMap.Add(transform.gameObject, transform.gameObject.layer);
        }
        transform.gameObject.layer = layer;

        foreach (Transform x in transform) {
            SetLayerRecursively(x, layer);
        }
    }

    /// <summary>
    /// Objects absent from the map, such as children added after the swap, keep whatever layer they
    /// have.
    /// </summary>
    void RestoreLayerRecursively(Transform transform)
    {
        if (_layerMap.ContainsKey(transform.gameObject)) {
            transform.gameObject.layer = _layerMap[transform.gameObject];
        }
        foreach (Transform x in transform) {
            RestoreLayerRecursively(x);
        }
    }

    void Start()
    {
        // if this script is lived with own clone, we should not create new another clone.
        if (_effectObject == null) {
            _applyMat = new Material(Shader.Find("Outline/Apply"));


            _effectObject = new GameObject("__OUTLINE_EFFECT__");
            _effectCamera = _effectObject.AddComponent<Camera>();

            _effectCamera.useOcclusionCulling = false;
            _effectCamera.enabled = false;
            // CopyFrom needs a Camera on this object. The clear flags and background set after it
            // override the copied ones, so the render holds only the outlined layer over
            // transparency.
            _effectCamera.CopyFrom(GetComponent<Camera>());
            _effectCamera.clearFlags = CameraClearFlags.SolidColor;
            _effectCamera.backgroundColor = Color.clear;

            _layer = LayerMask.NameToLayer(LayerName);

            // Parenting to this camera plus DontDestroyOnLoad keeps the effect camera alongside
            // its host across scene loads.
            _effectObject.transform.parent = transform;
            DontDestroyOnLoad(_effectObject);

            SetNormalParams();
        }
    }

    public void SetNormalParams()
    {
        _alarm = false;
        _color = NormalOutlineColor;
        _width = NormalOutlineWidth;

        UpdateParams();
    }

    public void SetAlarmParams()
    {
        _alarm = true;
        _color = AlarmOutlineColor;
        _width = AlarmOutlineWidth;

        UpdateParams();
    }

    public void UpdateParams()
    {
        _applyMat.SetFloat("_OutlineWidth", _width);
        _applyMat.color = _color;
    }

    void OnDestroy()
    {
        Destroy(_effectObject);
        Destroy(_applyMat);
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (OutlinedObject != null && _effectObject != null) {
            if (_alarm) {
                // Example: with AlarmPingTime 5 at 60 fps, each frame adds about 0.0033, so after
                // about 90 frames (1.5 s) the color has dimmed to 70% and jumps back to full.
                _intens += Time.deltaTime / AlarmPingTime;
                if (_intens > 0.3) {
                    _intens = 0;
                }
                _color = AlarmOutlineColor * (1.0f - _intens);
                _applyMat.color = _color;
            }

            _effectObject.transform.position = transform.position;
            _effectObject.transform.rotation = transform.rotation;
            // The effect camera follows the host's pose and sees only the outline layer.
            _effectCamera.cullingMask = 1 << _layer;

            var rfd = RenderTexture.GetTemporary(Screen.width, Screen.height, 16);

            _layerMap.Clear();
            SetLayerRecursively(OutlinedObject.transform, _layer);

            try {
                _effectCamera.targetTexture = rfd;
                _effectCamera.Render();

                _applyMat.SetTexture("_AlphaTex", rfd);
                // The image goes to destination through the material with the outline texture
                // bound.
                Graphics.Blit(source, destination, _applyMat);
            }
            finally {
                // Runs even if rendering throws, so the target's layers are never left on the
                // outline layer.
                if (OutlinedObject != null) {
                    RestoreLayerRecursively(OutlinedObject.transform);
                }
            }

            RenderTexture.ReleaseTemporary(rfd);
        }
        else {
            // With no target, the image passes through unchanged.
            Graphics.Blit(source, destination);
        }
    }
}
