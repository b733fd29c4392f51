/*
 * A* search over a Graph: the open node with the least cost so far plus heuristic estimate is
 * expanded first, until the target is reached. The heuristic is the straight distance, which never
 * exceeds an arc's cost at weight 1, so the path found is a shortest one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Components.Pathfinding
{
    public class AStar
    {
        readonly Graph _graph;
        Node[] _path;

        readonly Heuristic _heuristic = Distance;

        public AStar(Graph graph)
        {
            _graph = graph;
        }

        static float Distance(Node nodeToEvaluate, Node targetNode)
        {
            return Vector3.Distance(nodeToEvaluate.PositionV3, targetNode.PositionV3);
        }

        /// <summary>
        /// The nodes of the last path found, from start to end; null when none was found.
        /// </summary>
        public Node[] PathByNodes
        {
            get { return _path; }
        }

        /// <summary>
        /// Looks for a path from start to end; says whether one was found.
        /// </summary>
        public bool SearchPath(Node start, Node end)
        {
            _path = null;
            if (start == null || end == null)
                return false;

            var cost = new Dictionary<Node, float> { { start, 0f } };
            var cameFrom = new Dictionary<Node, Node>();
            var open = new List<Node> { start };
            var closed = new HashSet<Node>();

            while (open.Count > 0)
            {
                var current = open[0];
                float best = cost[current] + _heuristic(current, end);
                for (int i = 1; i < open.Count; i++)
                {
                    float f = cost[open[i]] + _heuristic(open[i], end);
                    if (f < best)
                    {
                        best = f;
                        current = open[i];
                    }
                }

                if (current == end)
                {
                    var path = new List<Node> { end };
                    while (cameFrom.TryGetValue(path[path.Count - 1], out var previous))
                        path.Add(previous);
                    path.Reverse();
                    _path = path.ToArray();
                    return true;
                }

                open.Remove(current);
                closed.Add(current);

                foreach (var arc in current.OutgoingArcs)
                {
                    var next = arc.EndNode;
                    if (closed.Contains(next))
                        continue;

                    float c = cost[current] + arc.Cost;
                    float known;
                    if (cost.TryGetValue(next, out known) && known <= c)
                        continue;

                    cost[next] = c;
                    cameFrom[next] = current;
                    if (!open.Contains(next))
                        open.Add(next);
                }
            }

            return false;
        }
    }
}
