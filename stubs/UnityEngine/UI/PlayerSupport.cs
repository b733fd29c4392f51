// Stands in for the engine's UI input and drawing, for the player program: a pointer click on an
// object, and the lines the UI would show on screen.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PlayerPointer
    {
        /// <summary>Pointer enter and click through the event system, then OnMouseDown to the
        /// object's scripts; returns whether anything handled it.</summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            var data = new PointerEventData(EventSystem.current);
            bool handled = ExecuteEvents.Execute(target, data, ExecuteEvents.pointerEnterHandler);
            handled |= ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
            foreach (var mb in target.GetComponents<MonoBehaviour>())
            {
                if (!mb.enabled || Engine.FindMethod(mb.GetType(), "OnMouseDown") == null) continue;
                handled = true;
                Engine.Send(mb, "OnMouseDown");
            }
            return handled;
        }

        /// <summary>One line per active object under the UI roots that shows text, a button, an
        /// image or a slider.</summary>
        public static IEnumerable<string> Describe()
        {
            foreach (var root in Engine.AllSceneObjects().Where(g => g.transform.parent == null).ToList())
                if (root.activeInHierarchy && root.GetComponentsInChildren(typeof(Canvas), true).Length > 0)
                    foreach (var line in Walk(root, root.name)) yield return line;
        }

        static IEnumerable<string> Walk(GameObject go, string path)
        {
            var canvas = go.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) yield break;
            var shown = Show(go);
            if (shown != null) yield return path + shown;
            foreach (Transform c in go.transform)
                if (c.gameObject.activeSelf)
                    foreach (var line in Walk(c.gameObject, path + "/" + c.gameObject.name)) yield return line;
        }

        static string Show(GameObject go)
        {
            var text = Live<Text>(go);
            var button = Live<Button>(go);
            var image = Live<Image>(go);
            var slider = Live<Slider>(go);
            string s = "";
            if (text != null) s += ": \"" + (text.text ?? "").Replace("\n", "\\n") + "\"";
            if (button != null) s += " [button]" + (button.IsInteractable() ? "" : " (disabled)");
            if (image != null && (image.sprite != null || text == null && button == null))
            {
                s += image.sprite != null ? " [image " + image.sprite.name + "]" : " [image]";
                if (image.fillAmount < 1f) s += " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
            }
            if (slider != null) s += " [slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]";
            return s.Length > 0 ? s : null;
        }

        static T Live<T>(GameObject go) where T : Behaviour
        {
            // a graphic faded out to nothing is not seen
            return go.GetComponents<T>().FirstOrDefault(c => c.enabled && !(c is Graphic g && g.color.a <= 0f));
        }
    }
}
