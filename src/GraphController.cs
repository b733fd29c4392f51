/*
 * Mirrors the children of this transform as a pathfinding graph. BuildGraph gives every child a
 * GraphNode and registers it. SyncConnections then turns each node's OutLinks into arcs in both
 * directions, and GetPath runs AStar over the result. The graph is built lazily and kept until
 * RebuildGraph discards it, so later scene changes are not seen until then.
 */
using System.Collections.Generic;
using Unity.Components.Logs;
using Unity.Components.Pathfinding;
using Unity.Components.Scene;
using UnityEngine;

public class GraphController : MonoBehaviour
{
    /// <summary>
    /// Null until first built; Nodes, ClearConnections, SyncConnections, ConnectLinear and
    /// GetRandomNode dereference it without building it.
    /// </summary>
    private Graph _graph;

    public void TryBuildGraph()
    {
        if (_graph == null)
        {
            Log.Debug("building graph");
            _graph = BuildGraph();
            SyncConnections();
            Log.Debug("building graph done with {0} nodes", _graph.Nodes.Count);
        }
    }

    public List<Node> Nodes
    {
        get
        {
            return _graph.Nodes;
        }
    }

    public void ClearDeadLinks()
    {
        var points = GetComponentsInChildren<GraphNode>();
        foreach (var p in points)
        {
            RemoveNulls(p.OutLinks);
        }
    }

    /// <summary>
    /// Compacts in place: b advances only past kept entries, because RemoveAt shifts the next item
    /// into slot b. For [x, null, y], x is kept, the null is removed, and y moves to slot 1. The
    /// check uses Unity's ==, so links to destroyed nodes are removed too.
    /// </summary>
    private void RemoveNulls(List<GraphNode> n)
    {
        int a = 0;
        int b = 0;
        int count = n.Count;

        for (; a < count; a++)
        {
            if (n[b] == null)
            {
                n.RemoveAt(b);
            }
            else
            {
                b++;
            }
        }
    }

    public void RebuildGraph()
    {
        _graph = null;
        TryBuildGraph();
    }

    public Graph BuildGraph()
    {
        Log.Debug("building graph");
        Graph graph = new Graph();

        int i = 0;
        foreach (Transform child in transform)
        {
            var node = child.gameObject.GetOrCreate<GraphNode>();
            // Children are renamed Node0, Node1 and so on, in hierarchy order, on every build.
            child.name = "Node" + i;

            node.Node = graph.AddNode(node);
            i++;
        }

        return graph;
    }

    public void GenerateSquareBoard(int size)
    {
        // Reads _graph, so a graph must already be built before a board is generated.
        ClearConnections();

        int n = size * size;

        int childCount = transform.childCount;
        // DestroyImmediate removes the child at once and the next one shifts to index 0, so index
        // 0 is destroyed childCount times.
        for (int i = 0; i < childCount; i++)
        {
            GameObject.DestroyImmediate(transform.GetChild(0).gameObject);
        }
        
        GraphNode[,] nodes = new GraphNode[size, size];
        float step = 100;

        for (int j = 0; j < size; j++)
        {
            for (int k = 0; k < size; k++)
            {
                var go = App.Controllers.SceneFactory.InstantiateOrPrimitive(string.Empty);
                go.transform.parent = transform;
                // Node (j, k) sits at (100j, 100k, 0); size 3 gives nine nodes from (0, 0) to
                // (200, 200).
                go.transform.position = new Vector3(step * j, step * k, 0);
                GraphNode node = go.gameObject.GetOrCreate<GraphNode>();
                nodes[j, k] = node;
            }
        }

        for (int j = 0; j < size; j++)
        {
            for (int k = 0; k < size; k++)
            {
                List<GraphNode> v = nodes[j, k].OutLinks;
                TryAdd(v, Get(nodes, j + 1, k));
                TryAdd(v, Get(nodes, j - 1, k));
                TryAdd(v, Get(nodes, j, k + 1));
                TryAdd(v, Get(nodes, j, k - 1));
            }
        }
        RebuildGraph();
    }

    /// <summary>
    /// Out-of-range indices clamp to the border, so an edge node asking for a missing neighbour
    /// gets itself; for example, (0, k) asking for (-1, k) gets (0, k). Such self-links stay in
    /// OutLinks, and Connect skips them.
    /// </summary>
    private GraphNode Get(GraphNode[,] ar, int i, int j)
    {
        int itemX = Mathf.Clamp(i, 0, ar.GetLength(0) - 1);
        int itemY = Mathf.Clamp(j, 0, ar.GetLength(1) - 1);

        return ar[itemX, itemY];
    }
    
    private void TryAdd(List<GraphNode> l, GraphNode n)
    {
        if (n == null || l.Contains(n))
        {
            return;
        }
        l.Add(n);
    }

    public void SyncConnections()
    {
        for (int i = 0; i < _graph.Nodes.Count; i++)
        {
            var n = _graph.Nodes[i];

            // Connect only appends to the child's list here, since the child is already in n's
            // list and self-links return early, so the list being enumerated is not changed.
            foreach (var childs in n.DataNode.OutLinks)
            {
                //check for null links
                if (childs != null)
                {
                    Connect(n, childs.Node);
                }
            }
        }
    }

    public void ClearConnections()
    {
        for (int i = 0; i < _graph.Nodes.Count; i++)
        {
            _graph.Nodes[i].IncomingArcs.Clear();
            _graph.Nodes[i].OutgoingArcs.Clear();
            _graph.Nodes[i].DataNode.OutLinks.Clear();
        }
        _graph.Arcs.Clear();
    }

    void Connect(Node a, Node b)
    {
        // Compared as objects, so only the very same Node is skipped.
        if ((object)a == (object)b)
        {
            return;
        }
        _graph.Add2Arcs(a, b, 1.0f);

        if (!a.DataNode.OutLinks.Contains(b.DataNode))
        {
            a.DataNode.OutLinks.Add(b.DataNode);
        }

        if (!b.DataNode.OutLinks.Contains(a.DataNode))
        {
            b.DataNode.OutLinks.Add(a.DataNode);
        }
    }

    public void ConnectLinear()
    {
        // Chains the nodes in list order: n nodes give n-1 two-way links.
        for (int i = 1; i < _graph.Nodes.Count; i++)
        {
            var a = _graph.Nodes[i - 1];
            var b = _graph.Nodes[i];

            Connect(a, b);
        }
    }

    public GraphNode GetRandomNode()
    {
        GraphNode result = null;
        if (_graph.Nodes.Count > 0)
        {
            // The int overload of Random.Range excludes its maximum, so any index from 0 to
            // Count-1 can be chosen; an empty graph gives null.
            result = _graph.Nodes[Random.Range(0, _graph.Nodes.Count)].DataNode;
        }

        return result;
    }

    public GraphNode AddPoint()
    {
        var go = new GameObject();
        var n = go.AddComponent<GraphNode>();
        go.transform.parent = transform;

        // Builds only when no graph exists yet, so the new point joins an existing graph only
        // after RebuildGraph.
        TryBuildGraph();

        return n;
    }

    public Node[] GetPath(Node from, Node to)
    {
        TryBuildGraph();

        if (_graph == null)
        {
            return null;
        }

        AStar p = new AStar(_graph);
        p.SearchPath(from, to);

        return p.PathByNodes;
    }

    public Node[] GetPath(GraphNode from, GraphNode to)
    {
        TryBuildGraph();
        if (from != null && to != null)
        {
            return GetPath(from.Node, to.Node);
        }
        return null;
    }

    void OnDrawGizmos()
    {
        TryBuildGraph();

        foreach (var n in _graph.Nodes)
        {
            //draw circle
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(n.PositionV3, 2);

            Gizmos.color = Color.white;
            foreach (var arc in n.OutgoingArcs)
            {
                Gizmos.DrawLine(arc.StartNode.PositionV3, arc.EndNode.PositionV3);
            }
        }
    }
}
