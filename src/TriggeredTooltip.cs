/*
 * Shows a localized hint in a UI Text while an aim or BB trigger is entered and hides it on exit.
 * When neither trigger is assigned, a BBTrigger is added to this object, and without a Text the
 * component disables itself.
 */
using Unity.Components.Logs;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Компонент, позволяющий выводить в текст в UI подсказку по триггеру прицела (или текущей цели)
/// </summary>
public class TriggeredTooltip : MonoBehaviour
{
    public string TextID;
    public Text Text;
    public AimTrigger AimTrigger;
    public BBTrigger BBTrigger;

    private void Start()
    {
        if (Text == null)
        {
            Text = gameObject.GetComponent<Text>();
        }

        if (Text == null)
        {
            Log.Debug("text for TriggeredTooltip on '{0}' not found. disabled.", name);
            enabled = false;
            return;
        }

        // Hides the text before subscribing, so it stays hidden until the first enter.
        OnTriggerDisabled(null);

        if (BBTrigger == null && AimTrigger == null)
        {
            BBTrigger = gameObject.AddComponent<BBTrigger>();
        }

        if (AimTrigger != null)
        {
            AimTrigger.OnEnter.AddListener(OnTriggerEnabled);
            AimTrigger.OnExit.AddListener(OnTriggerDisabled);
        }

        if (BBTrigger != null)
        {
            BBTrigger.OnEnter.AddListener(OnTriggerEnabled);
            BBTrigger.OnExit.AddListener(OnTriggerDisabled);
        }
    }

    private void OnTriggerDisabled(Trigger t)
    {
        Text.enabled = false;
    }

    private void OnTriggerEnabled(Trigger t)
    {
        // The string is looked up again on every enter rather than cached at start.
        Text.text = Localization.TextResources.GetString(TextID);
        Text.enabled = true;
    }
}
