/*
 * Exercises SphereCanvas. Start binds the scene objects and points the canvas at the main camera
 * and the helmet UI. Each Space press pins the single UI object on the look direction, at the
 * distance of the next entry in Objects.
 */
using Unity.Components.UI;
using UnityEngine;

public class SphereCanvasTest : MonoBehaviour
{
    [SceneBind(true)] private SphereCanvas _sphereCanvas;
    [SceneBind("OgranelleOvertip", true)] private Transform _uiObject;
    [SceneBind("HelmetUI")] private Transform _canvas;

    public Transform[] Objects;

    int index;
    Transform _object;

    void Start()
    {
        SceneBindContainer.BindObjects(this);
        _sphereCanvas.Center = Camera.main.transform;
        _sphereCanvas.FlatCanvas = _canvas;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (_object != null)
            {
                // From the second press on, the UI object's entry is removed before it is placed
                // again.
                _sphereCanvas.Remove(_uiObject);
            }
            // index cycles through Objects. With three entries, successive presses use 0, 1, 2, 0
            // and so on.
            _object = Objects[index % Objects.Length];
            _sphereCanvas.AddOnLookPointAndFix(_object, _uiObject);
            index++;
        }
    }
}
