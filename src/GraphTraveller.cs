/*
 * Walks this object along the AStar path from From to To. StartMoving snaps it to the first node.
 * Each Move steps toward the current node by Speed times delta and moves on once IsCloserTo
 * reports arrival. After the last node, the next Move restarts from the first.
 */
using Unity.Components.Pathfinding;
using UnityEngine;

public class GraphTraveller : MonoBehaviour
{
    public GraphController Graph;
    public GraphNode From;
    public GraphNode To;

    public float Speed = 10;

    private Node[] _path;
    private int _currentNodeIndex;
    private bool _isMoving;

    public bool IsMoving
    {
        get
        {
            return _isMoving;
        }
    }

    public void RebuildPath()
    {
        _path = Graph.GetPath(From, To);
    }

    public void StartMoving()
    {
        RebuildPath();
        _currentNodeIndex = 0;
        // Requires a non-empty path, since index 0 is read directly.
        transform.position = _path[0].PositionV3;
        _isMoving = true;
    }

    public bool Move(float delta)
    {
        if (_path == null)
        {
            return false;
        }

        if (_currentNodeIndex >= _path.Length)
        {
            StartMoving();
        }

        var n = _path[_currentNodeIndex];
        transform.position = Vector3.MoveTowards(transform.position, n.PositionV3, delta * Speed);

        if (n.PositionV3.IsCloserTo(transform.position))
        {
            _currentNodeIndex++;
            // Capped at the path length, so the check at the top of Move triggers the restart.
            _currentNodeIndex = Mathf.Min(_currentNodeIndex, _path.Length);
        }

        return true;
    }

    void OnDrawGizmos()
    {
        if (_path == null)
        {
            return;
        }

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, 2);

        for (int i = 0; i < _path.Length - 1; i++)
        {
            Gizmos.DrawLine(_path[i].PositionV3, _path[i + 1].PositionV3);
        }
    }
}
