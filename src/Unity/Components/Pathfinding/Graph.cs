/*
 * Nodes and the arcs between them. Each arc is listed in the graph and in the outgoing and
 * incoming lists of its two nodes.
 */
using System.Collections.Generic;

namespace Unity.Components.Pathfinding
{
    public class Graph
    {
        public List<Node> Nodes = new List<Node>();
        public List<Arc> Arcs = new List<Arc>();

        public Node AddNode(GraphNode dataNode)
        {
            var node = new Node(dataNode);
            Nodes.Add(node);
            return node;
        }

        public Arc AddArc(Node start, Node end, float weight)
        {
            var arc = new Arc(start, end, weight);
            Arcs.Add(arc);
            start.OutgoingArcs.Add(arc);
            end.IncomingArcs.Add(arc);
            return arc;
        }

        /// <summary>
        /// Links a and b both ways with arcs of the same weight.
        /// </summary>
        public void Add2Arcs(Node a, Node b, float weight)
        {
            AddArc(a, b, weight);
            AddArc(b, a, weight);
        }
    }
}
