/*
 * When its BBTrigger is entered, eases Time.timeScale toward TimeValue at Speed per real second
 * and stops once it gets there.
 */
using UnityEngine;

public class ChangeTimeOnTrigger : MonoBehaviour
{
    public BBTrigger Trigger;
    public float TimeValue = 0f;
    public float Speed = 1f;

    bool _switching;

    // Use this for initialization
    void Start()
    {
        if (Trigger == null)
            Trigger = gameObject.AddComponent<BBTrigger>();

        if (Trigger != null)
        {
            Trigger.OnEnter.AddListener(OnTrigger);
        }
    }

    void OnTrigger(Trigger t)
    {
        _switching = true;
    }

    void Update()
    {
        if (_switching)
        {
            // Unscaled delta keeps the rate steady while timeScale drops. E.g. Speed 1 takes
            // timeScale from 1 to 0 in one real second.
            Time.timeScale = Mathf.MoveTowards(Time.timeScale, TimeValue, Time.unscaledDeltaTime*Speed);
            if (Time.timeScale == TimeValue)
            {
                _switching = false;
            }
        }
    }
}
