/*
 * A graph node standing for a GraphNode of the scene; its position is that object's position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Components.Pathfinding
{
    public class Node
    {
        public GraphNode DataNode;
        public List<Arc> IncomingArcs = new List<Arc>();
        public List<Arc> OutgoingArcs = new List<Arc>();

        public Node(GraphNode dataNode)
        {
            DataNode = dataNode;
        }

        public Vector3 PositionV3
        {
            get { return DataNode.transform.position; }
        }
    }
}
