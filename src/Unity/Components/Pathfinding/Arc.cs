/*
 * A one-way link between two nodes. Its cost is its length times its weight.
 */
using UnityEngine;

namespace Unity.Components.Pathfinding
{
    public class Arc
    {
        public Node StartNode;
        public Node EndNode;
        public float Weight;

        public Arc(Node start, Node end, float weight)
        {
            StartNode = start;
            EndNode = end;
            Weight = weight;
        }

        public float Cost
        {
            get { return Vector3.Distance(StartNode.PositionV3, EndNode.PositionV3) * Weight; }
        }
    }
}
