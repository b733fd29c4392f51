// Stands in for the engine's UI: canvases, graphics (Image, Text), selectables (Button, Slider)
// holding their state, and the screen-point test on a RectTransform.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>Whether the screen point falls in the rectangle: the camera's ray through the
        /// point meets the rectangle's plane inside it (no camera: the rectangle is in pixels).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 local;
            if (cam == null) local = rect.InverseTransformPoint(screenPoint);
            else
            {
                float f = Screen.height * 0.5f / (float)Math.Tan(cam.fieldOfView * Math.PI / 360.0);
                var t = cam.transform;
                var dir = t.rotation * new Vector3((screenPoint.x - Screen.width * 0.5f) / f, (screenPoint.y - Screen.height * 0.5f) / f, 1f);
                var normal = rect.rotation * Vector3.forward;
                float den = Vector3.Dot(dir, normal);
                if (Mathf.Abs(den) < 1e-6f) return false;
                float dist = Vector3.Dot(rect.position - t.position, normal) / den;
                if (dist < 0f) return false;
                local = rect.InverseTransformPoint(t.position + dir * dist);
            }
            return rect.rect.Contains(local);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return gameObject.GetComponent<RectTransform>() ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform)); }
        }

        // the fades end at once
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // These stub fades write Graphic.color itself at once; Unity's tween the
            // CanvasRenderer's colour over the duration and leave Graphic.color as it was.
            var c = color; c.a = alpha; color = c;
        }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            if (!useAlpha) targetColor.a = color.a;
            color = targetColor;
        }
    }

    public class Image : Graphic
    {
        float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>
        /// Only the flag counts here; Unity also returns false when an enclosing CanvasGroup does
        /// not allow interaction.
        /// </summary>
        public bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here; Unity's Button returns at once unless the click
            // comes from the left button.
            if (isActiveAndEnabled && IsInteractable()) _onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }
}
