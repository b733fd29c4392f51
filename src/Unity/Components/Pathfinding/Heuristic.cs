namespace Unity.Components.Pathfinding
{
    /// <summary>
    /// Эвристика оценки узла относительно целевого
    /// </summary>
    public delegate float Heuristic(Node NodeToEvaluate, Node TargetNode);
}
