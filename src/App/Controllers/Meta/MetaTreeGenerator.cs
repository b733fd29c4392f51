/*
 * Builds and prunes a layered graph of Nodes kept row by row in a MetaTree, where each Branch
 * links a node to one in the next row. Generate creates a root and one child. AddRow appends a row
 * and links it to the previous last row through MakeBranches. MakeBranches takes a contiguous
 * index split from Ditribute, biased toward bottom nodes with a single incoming branch, and then
 * adjusts it with ApplyLimitations. UpdateRootNode moves the root and caches its row index and
 * reachable nodes. ClearUnreachableNodes relies on that cached row index to empty earlier rows and
 * drop nodes the root cannot reach.
 */
using App.Data;
using App.Models;
using Unity.Components;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace App.Controllers.Meta
{
    public static class MetaTreeGenerator
    {
        public static MetaTree Generate()
        {
            var tree = new MetaTree();
            Generate(ref tree);
            return tree;
        }

        /// <summary>
        /// Rows[0] and Rows[1] are indexed directly, so the tree's Rows must start empty.
        /// </summary>
        public static void Generate(ref MetaTree tree)
        {
            tree.RootNode = new Node();
            tree.Rows.Add(new List<Node>());
            tree.Rows[0].Add(tree.RootNode);

            tree.Rows.Add(new List<Node>());
            tree.Rows[1].Add(new Node());

            MakeBranches(tree, tree.Rows[0], tree.Rows[1]);
        }

        private static void MakeBranches(
            MetaTree tree,
            List<Node> bot,
            List<Node> top)
        {
            int bc = bot.Count;
            int tc = top.Count;

            var limitations = new List<BranchLimit>();
            // Holds the indices of bottom nodes with exactly one incoming branch. The distribution
            // callback pops these first, so such nodes get the extra top nodes before any random
            // pick.
            var oneIndecies = new Stack<int>();
            for (int i = 0; i < bot.Count; i++)
            {
                Node node = bot[i];
                if (node.FromOthers.Count == 1)
                {
                    limitations.Add(BranchLimit.MoreThanOneRequired);
                    oneIndecies.Push(i);
                }
                else limitations.Add(BranchLimit.None);
            }

            List<List<int>> distribution = Ditribute(
                bc,
                tc,
                (a, b) => oneIndecies.Count > 0
                    ? oneIndecies.Pop()
                    : GetRandomIndex(a, b));

            ApplyLimitations(distribution, limitations);

            // Turns the index lists into Branch objects: distribution[i] lists the top indices
            // linked from bot[i].
            for (int i = 0; i < distribution.Count; i++)
            {
                List<int> sublist = distribution[i];
                Node bnode = bot[i];
                foreach (int index in sublist)
                {
                    Node tnode = top[index];
                    AddBranch(bnode, tnode);
                }
            }

            tree.LastDistribution = distribution;
            tree.LastLimits = limitations;
        }

        public static void ClearUnreachableNodes(
            MetaTree tree,
            Node fromNode)
        {
            tree.RecentlyRemoved.Clear();

            // Collects the descendants of fromNode through every branch. fromNode itself is kept
            // by the check below.
            var fromThrough = GetChildNodes(fromNode);

            for (int i = 0; i < tree.Rows.Count; i++)
            {
                var toRemove = new List<Node>();
                List<Node> row = tree.Rows[i];

                // Needs RootNodeLineIndex set by UpdateRootNode. Rows before it are emptied,
                // though the row lists stay. Later rows keep only fromNode and its descendants.
                // Branch objects are not touched.
                if (i < tree.RootNodeLineIndex)
                    toRemove.AddRange(row);
                else if (i >= tree.RootNodeLineIndex)
                    foreach (Node n in row)
                        if (n != fromNode && !fromThrough.Contains(n))
                            toRemove.Add(n);

                foreach (Node r in toRemove)
                    row.Remove(r);
                tree.RecentlyRemoved.AddRange(toRemove);
            }
        }

        public static void UpdateRootNode(
            MetaTree tree,
            Node newRoot)
        {
            tree.RootNode = newRoot;
            for (int i = 0; i < tree.Rows.Count; i++)
            {
                // The first row holding the new root sets RootNodeLineIndex. If no row holds it,
                // the old index stays.
                if (tree.Rows[i].Contains(tree.RootNode))
                {
                    tree.RootNodeLineIndex = i;
                    break;
                }
            }
            tree.AccessibleFromRoot = GetChildNodes(tree.RootNode);

            tree.NextFromRootNodes.Clear();
            foreach (Branch next in tree.RootNode.Next)
                tree.NextFromRootNodes.Add(next.Destination);
        }

        /// <summary>
        /// Walks depth-first over Next. A node reachable by several paths, as shared top nodes are,
        /// appears once per path, and the start node is not included.
        /// </summary>
        private static List<Node> GetChildNodes(Node node)
        {
            var nodes = new List<Node>();
            foreach (Branch next in node.Next)
            {
                nodes.Add(next.Destination);
                nodes.AddRange(GetChildNodes(next.Destination));
            }
            return nodes;
        }

        public static void AddRow(
            MetaTree tree,
            int count)
        {
            // The current last row becomes the bottom side of the new branches.
            var bot = tree.Rows[tree.Rows.Count - 1];
            tree.Rows.Add(GenerateRow(count));
            var top = tree.Rows[tree.Rows.Count - 1];

            MakeBranches(tree, bot, top);
        }

        private static void AddBranch(Node from, Node to)
        {
            var branch = new Branch(from, to);
            from.Next.Add(branch);
            to.FromOthers.Add(branch);
        }

        private static void AddBranches(Node from, List<Node> to)
        {
            foreach (Node t in to)
                AddBranch(from, t);
        }

        private static List<Node> GenerateRow(int count)
        {
            var result = new List<Node>();
            for (int i = 0; i < count; i++)
            {
                var node = new Node();
                result.Add(node);
            }
            return result;
        }

        public static int GetOverIndex(int iter, int maxValue)
        {
            return iter % maxValue;
        }

        /// <summary>
        /// Unity's integer Range excludes the upper bound, so the result is 0..maxValue-1. iter is
        /// not used.
        /// </summary>
        public static int GetRandomIndex(int iter, int maxValue)
        {
            return UnityEngine.Random.Range(0, maxValue);
        }

        /// <summary>
        /// Splits topCount top indices into bottomCount ordered, contiguous runs. Neighbouring runs
        /// share one boundary index, so every top index is covered. Each run gets iper =
        /// ceil(tc/bc) items, and each bottom index placed in lot by getOverIndex gets one more.
        /// </summary>
        public static List<List<int>> Ditribute(
            int bottomCount,
            int topCount,
            Func<int, int, int> getOverIndex)
        {
            var list = new List<List<int>>();

            var tc = topCount;
            var bc = bottomCount;

            float iper_j = ((float)tc) / bc;
            int iper = (int)Math.Ceiling(iper_j);
            int indexOffset = 0;
            // Runs of iper items sharing bc-1 boundaries cover iper*bc-(bc-1) indices, and overs
            // is the remainder. Example bc 2, tc 4: iper 2, 3 covered, overs 1, and lot {1} gives
            // [0,1] and [1,2,3]. Example bc 3, tc 2: iper 1, 1 covered, overs 1, and lot {1} gives
            // [0], [0,1], [1].
            int overs = tc - (iper * (bc) - (bc-1));
            var lot = new List<int>();
            if (overs > 0)
                while (lot.Count < overs)
                    lot.TryAdd(getOverIndex.Invoke(lot.Count, bc));

            for (int b = 0; b < bc; b++)
            {
                var sublist = new List<int>();
                int tdm = 0;
                if (lot.Contains(b))
                {
                    tdm++;
                    lot.Remove(b);
                }

                int add = iper + tdm;
                for (int t = 0; t < add; t++)
                    sublist.Add(indexOffset + t);
                list.Add(sublist);
                // Stepping by add-1 makes the next run start on this run's last index, which is
                // the shared boundary.
                indexOffset += add - 1;
            }
            
            return list;
        }

        /// <summary>
        /// Inverts the mapping, so copy[v] lists every outer index whose sublist holds v. copy has
        /// bottomCount lists, so every value in list must be below bottomCount.
        /// </summary>
        public static List<List<int>> Reverse(List<List<int>> list, int bottomCount)
        {
            var copy = new List<List<int>>();
            for (int i = 0; i < bottomCount; i++)
                copy.Add(new List<int>());

            for (int i = 0; i < list.Count; i++)
            {
                List<int> sublist = list[i];
                for (int j = 0; j < sublist.Count; j++)
                copy[sublist[j]].TryAdd(i);
            }

            return copy;
        }

        public static void ApplyLimitations(
            List<List<int>> list,
            List<BranchLimit> limits)
        {
            for (int i = 0; i < list.Count; i++)
            {
                BranchLimit bl = limits[i];
                if (bl == BranchLimit.None)
                    continue;

                List<int> sublist = list[i];
                // A node needing more than one branch but holding a single target gives up the
                // shared index and takes the next run's first item. For example, [[0],[0,1,2]]
                // becomes [[0,1],[1,2]]. Nothing changes if the next run has only one item or this
                // is the last run.
                if (bl == BranchLimit.MoreThanOneRequired &&
                    sublist.Count == 1)
                {
                    int f = sublist[0];
                    var prev = i > 0 ? list[i - 1] : null;
                    var next = i < list.Count - 1 ? list[i + 1] : null;

                    if (next != null && next.Count > 1)
                    {
                        next.TryRemove(f);
                        sublist.Add(next.FirstItem());
                        continue;
                    }
                }
            }
        }

        public static void RandomPermutations(
            List<List<int>> list,
            float threshold)
        {
            // Each neighbouring pair is shifted with probability threshold, moving one boundary
            // item either way. The Count > 1 checks keep every run non-empty.
            for (int i = 0; i < list.Count - 1; i++)
            {
                List<int> nd1 = list[i];
                List<int> nd2 = list[i + 1];

                bool shift = UnityEngine.Random.value <= threshold;
                if (shift)
                {
                    if (UnityEngine.Random.value > 0.5f)
                    {
                        if (nd1.Count > 1 && nd2.TryAdd(nd1.LastItem()))
                            nd1.RemoveAt(nd1.Count - 1);
                    }
                    else
                    {
                        if (nd2.Count > 1 && nd1.TryAdd(nd2.FirstItem()))
                            nd2.RemoveAt(0);
                    }
                }
            }
        }
    }
}
