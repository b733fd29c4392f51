/*
 * A graph point opened by aiming at it. An AimTrigger on the same object starts activation on
 * OnEnter and stops it on OnExit. While activation runs, Update accumulates hold time and fills
 * the progress image. Once Progress reaches 1, the node hides its renderer, marks itself Open and
 * raises OnOpened.
 */
using System;
using System.Collections.Generic;
using Unity.Components.Logs;
using Unity.Components.Pathfinding;
using UnityEngine;

public class GraphNode : MonoBehaviour
{
    [NonSerialized]
    public Node Node;
    public List<GraphNode> OutLinks = new List<GraphNode>();

    public bool Open = true;
    public float ActivationDelay = 0.2f;
    public float ActivationDuration = 0.8f;

    private float _holdLength;
    private bool _isActivation;
    public int TypeIndex;
    public int Res;

    public event Action<GraphNode> OnOpened;

    void Start()
    {
        AimTrigger a = GetComponent<AimTrigger>();

        if (a != null)
        {
            a.OnEnter.AddListener(OnTriggerEnabled);
            a.OnExit.AddListener(OnTriggerDisabled);
        }
    }

    void TryToOpen()
    {
        // Open starts true, so only nodes set closed fire OnOpened, and each fires it at most
        // once.
        if (Open)
        {
            return;
        }
        GetComponent<Renderer>().enabled = false;
        Open = true;
        if (OnOpened != null)
        {
            OnOpened(this);
        }
    }

    private void OnTriggerEnabled(Trigger t)
    {
        StartActivation();
    }

    private void OnTriggerDisabled(Trigger t)
    {
        StopActivation();
    }

    private void StartActivation()
    {
        if (!_isActivation)
        {
            _isActivation = true;
            // Starting negative keeps Progress at 0 for ActivationDelay: with 0.2 and 0.8, the bar
            // starts filling after 0.2 s and is full after 1.0 s.
            _holdLength = -1 * ActivationDelay;
        }
    }

    public float Progress
    {
        get
        {
            return Mathf.Clamp01(_holdLength / ActivationDuration);
        }
    }

    private void StopActivation()
    {
        // Hold time is not kept, so a later enter starts again from the delay.
        _isActivation = false;
        UpdateView();
    }

    public UnityEngine.UI.Image _progress;

    private void UpdateView()
    {
        float progress = Progress;
        _progress.gameObject.SetActive(_isActivation);
        _progress.fillAmount = progress;
    }

    private void Update()
    {
        if (_isActivation)
        {
            _holdLength += Time.deltaTime;
            UpdateView();
            if (Progress >= 1)
            {
                TryToOpen();
                StopActivation();
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "graphnode");
    }
}
