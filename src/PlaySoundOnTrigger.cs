/*
 * Plays Clip on the channel chosen by Type each time its BBTrigger is entered. If no clip is set,
 * it logs a warning instead.
 */
using UnityEngine;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;


/// <summary>
/// воспроизведение звука при входе в триггер
/// </summary>
public class PlaySoundOnTrigger: MonoBehaviour {

    private BBTrigger _trigger;

    public SourceType Type;
    public AudioClip Clip;

    /// <summary>
    /// The trigger is fetched or added on first access and then cached.
    /// </summary>
    public BBTrigger Trigger
    {
        get
        {
            if (_trigger == null)
            {
                _trigger = Scene.GetOrCreate<BBTrigger>(gameObject);
            }
            return _trigger;
        }
    }

    void Start()
	{
        Trigger.OnEnter.AddListener(OnTrigger);
    }

    void OnTrigger(Trigger t)
    {
        if (Clip != null)
        {
            Log.Debug("PlaySoundOnTrigger: '{0}'->{1} from {2}", Clip.name, Type, name);
            // Passes null, 0 and Type to Sound.PlaySoundAtChannel along with the clip.
            Sound.PlaySoundAtChannel(Clip, null, 0, Type);
        }
        else
        {
            Log.Warning("PlaySoundOnTrigger: clip not found at {0}", name);
        }
    }
}
