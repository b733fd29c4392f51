/*
 * Animated info panel. On start it types out a caption and then a formatted line, one character at
 * a time. It then shows an image playing "search" and counts two numbers up to their targets.
 * Start runs once as a coroutine; Update does nothing until Start sets _active.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InfoWidgetView : MonoBehaviour
{
    public int FirstValue = 50;
    public long SecondValue = 86000000000;
    public float CharLength = 0.1f;
    public float CountersFillingTime = 3;

    public Text Text;
    public Text FormattedText;
    public Image Image;
    private string _pattern;

    private long _sv;
    private float _fv;
    private bool _active;
    
    private IEnumerator Start()
    {
        // Raises SecondValue by a random amount of up to one hundredth of itself, for example up
        // to 860000000 for the default 86000000000.
        SecondValue += (long)(UnityEngine.Random.value * (SecondValue / 100));
        Image.enabled = false;
        var s = Text.text;
        _pattern = FormattedText.text;
        // The formatted text as authored serves as a composite format pattern, and it is typed out
        // with both counters at zero.
        string t = String.Format(_pattern, _fv, _sv);

        FormattedText.text = String.Empty;
        Text.text = String.Empty;

        foreach (var ch in s)
        {
            Text.text += ch;
            yield return new WaitForSeconds(CharLength);
        }

        foreach (var ch in t)
        {
            FormattedText.text += ch;
            yield return new WaitForSeconds(CharLength);
        }

        Text.text = String.Empty;

        Image.enabled = true;
        Image.GetComponent<Animator>().Play("search");

        _active = true;
    }

    private void Update()
    {
        if (_active)
        {
            // Each counter steps by its target / CountersFillingTime per second, so both reach
            // their targets in about that many seconds. Then "idle" plays and the updates stop.
            _sv = UnityUtils.MoveTowards(_sv, SecondValue, Mathf.RoundToInt(Time.deltaTime * SecondValue / CountersFillingTime));
            _fv = Mathf.MoveTowards(_fv, FirstValue, Time.deltaTime * FirstValue / CountersFillingTime);
            
            FormattedText.text = String.Format(_pattern, Mathf.RoundToInt(_fv), _sv);
            if (_sv == SecondValue && Mathf.RoundToInt(_fv) == FirstValue)
            {
                _active = false;
                Image.GetComponent<Animator>().Play("idle");
            }
        }
    }
}
