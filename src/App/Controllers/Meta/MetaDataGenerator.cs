/*
 * Assigns meta objects, fog, virus flags and branch values to the rows of a meta tree.
 * FillMetaData(tree, param) stores both arguments. It first draws the tree-wide row sequences for
 * special objects, double fog and double virus into tree.Data, then fills every existing row in
 * order. Later calls to FillMetaData(rowIndex) continue from the row after _currentRowIndex, so
 * the first overload must run before them. Rows are dispatched by index: the final row, rows 0 to
 * 3, and the rest each get their own filling. FillPaths scores every root-to-leaf path and writes
 * adjustments chosen by AverageValues into each path's last branch.
 */
using App.Data;
using App.Models;
using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;

namespace App.Controllers.Meta
{
    public class MetaDataGenerator : ActiveComponent
    {
        TreeGenerationParams _p;
        MetaTree _tree;
        /// <summary>
        /// Index of the row filled most recently; FillMetaData(rowIndex) resumes after it, and
        /// FillRow, GenerateFog and GenerateVirus use it to look up this row in tree.Data.
        /// </summary>
        int _currentRowIndex;
        /// <summary>
        /// These three stay at -1 until UpdateIndices sets them for one random draw range.
        /// </summary>
        int _startIndex = -1;
        int _endIndex = -1;
        int _availableRows = -1;

        /// <summary>
        /// Random.Range with ints excludes its upper bound, so draws land in [startIndex, max - 2).
        /// For example, startIndex 4 and max 10 give _endIndex 8, _availableRows 4, and rows 4 to
        /// 7. If startIndex is past max - 2, _endIndex is clamped to startIndex, _availableRows
        /// becomes 0 and the callers' loops do not run.
        /// </summary>
        void UpdateIndices(int startIndex, int max)
        {
            _startIndex = startIndex;
            _endIndex = max - 2;
            _endIndex = Mathf.Max(_startIndex, _endIndex);

            _availableRows = Mathf.Max(_endIndex - _startIndex, 0);
        }

        /// <summary>
        /// Each loop keeps drawing rows until its collection reaches the requested count. That
        /// count is capped by _availableRows, the number of distinct rows in the draw range.
        /// </summary>
        public void FillMetaTreeData
            (TreeGenerationParams p,
            MetaTreeData m)
        {
            m.TotalRows = p.MaxRows;

            // 1. Prepare special objects sequence
            UpdateIndices(p.SpecialObjectsStartIndex, p.MaxRows);
            // Special types are taken in list order and keyed by row, so a row holds at most one
            // special object, and a repeated row draw does not raise the count.
            while (m.SpecialObjects.Count < p.SpecialTypes.Count && m.SpecialObjects.Count < _availableRows)
            {
                var type = p.SpecialTypes[m.SpecialObjects.Count];
                m.SpecialObjects.TryAdd(Random.Range(_startIndex, _endIndex), type);
            }

            foreach (var obj in m.SpecialObjects)
            {
                "special objects: {0} {1}".DebugS(obj.Key, obj.Value);
            }

            // 2. Prepare double fog rows sequence
            UpdateIndices(p.FogStartIndex, p.MaxRows);
            while (m.RowsWithDoubleFog.Count < p.RowsWithDoubleFog && m.RowsWithDoubleFog.Count < _availableRows)
            {
                m.RowsWithDoubleFog.TryAdd(Random.Range(_startIndex, _endIndex));
            }

            foreach (var row in m.RowsWithDoubleFog)
            {
                "double fog: {0}".DebugS(row);
            }

            // 3. Prepare double virus rows sequence
            UpdateIndices(p.VirusStartIndex, p.MaxRows);
            while (m.RowsWithDoubleVirus.Count < p.RowsWithDoubleVirus && m.RowsWithDoubleVirus.Count < _availableRows)
            {
                m.RowsWithDoubleVirus.TryAdd(Random.Range(_startIndex, _endIndex));
            }

            foreach (var row in m.RowsWithDoubleVirus)
            {
                "double virus: {0}".DebugS(row);
            }
        }

        /// <summary>
        /// Runs the base initialisation and then generates data for all rows already present in the
        /// tree.
        /// </summary>
        public void Init(MetaTree tree, TreeGenerationParams param)
        {
            base.Init();

            FillMetaData(tree, param);
        }

        /// <summary>
        /// Generates meta data for all existing rows
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="param"></param>
        public void FillMetaData(MetaTree tree, TreeGenerationParams param)
        {
            _p = param;
            _tree = tree;

            "meta data generator: params {0} maxrows {1}".Debug(_p.Name, _p.MaxRows);

            FillMetaTreeData(_p, _tree.Data);

            // Filling in index order leaves _currentRowIndex on the last existing row.
            for (int i = 0; i < _tree.Rows.Count; i++)
            {
                FillRowData(i);
            }
        }

        /// <summary>
        /// Builds a branch with no source node into zeroNode, with P1 set to 0.
        /// </summary>
        public static Branch CreateZeroBranch(Node zeroNode)
        {
            var branch = new Branch(null, zeroNode);
            branch.Data = new BranchData();
            branch.Data.P1 = 0;

            return branch;
        }

        /// <summary>
        /// Fills nodes and connections with meta objects data
        /// </summary>
        /// <param name="index"></param>
        void FillRowData(int index)
        {
            _currentRowIndex = index;
            List<Node> nodes = null;
            // An index outside the tree's rows throws instead of filling anything.
            if (_currentRowIndex >= 0 && _currentRowIndex < _tree.Rows.Count)
            {
                nodes = _tree.Rows[_currentRowIndex];
            }
            else
            {
                throw new System.Exception("invalid row index in tree");
            }

            // The final-row check comes first, so in short trees it wins over the fixed rows. With
            // MaxRows 3, row 2 gets nucleus objects, not FillRow2.
            if (IsFinal(_currentRowIndex, _p.MaxRows))
            {
                FillFinal(nodes);
            }
            else if (_currentRowIndex == 0)
            {
                FillRow0(nodes);
            }
            else if (_currentRowIndex == 1)
            {
                FillRow1(nodes);
            }
            else if (_currentRowIndex == 2)
            {
                FillRow2(nodes);
            }
            else if (_currentRowIndex == 3)
            {
                FillRow3(nodes);
            }
            else
            {
                FillRow(nodes);
            }
        }

        /// <summary>
        /// With maxRows 10, rows 9 and above count as final.
        /// </summary>
        static bool IsFinal(int index, int maxRows)
        {
            return index >= maxRows - 1;
        }

        /// <summary>
        /// Path values are recomputed for every non-final row when maxRows is 3 or less, and
        /// otherwise only for rows 3 and up. With maxRows 10, that means rows 3 to 8.
        /// </summary>
        bool IsPathsAutoGenerationRequired(int index, int maxRows)
        {
            if (IsFinal(index, maxRows)) return false;
            return maxRows <= 3 || (maxRows > 3 && index > 2);
        }

        /// <summary>
        /// Fills next-index row data
        /// </summary>
        /// <param name="rowIndex"></param>
        public void FillMetaData(int rowIndex)
        {
            // If rowIndex is not past _currentRowIndex, no row is filled, but paths may still be
            // recomputed.
            for (int i = _currentRowIndex + 1; i <= rowIndex; i++)
            {
                FillRowData(i);
            }

            if (IsPathsAutoGenerationRequired(rowIndex, _p.MaxRows))
            {
                FillPaths(_tree);
            }
        }

        /// <summary>
        /// Fills nodes and connections with meta objects data: row 1
        /// </summary>
        /// <param name="nodes"></param>
        void FillRow1(List<Node> nodes)
        {
            // Every node in row 1 gets FirstObjectType, and every branch arriving at it gets P1 0.
            foreach (var node in nodes)
            {
                node.MetaObject = CreateMetaObject(_p.FirstObjectType);
                foreach (var branch in node.FromOthers)
                {
                    branch.Data.P1 = 0;
                }
            }
        }

        /// <summary>
        /// Fills nodes and connections with meta objects data: row 0
        /// </summary>
        /// <param name="nodes"></param>
        void FillRow0(List<Node> nodes)
        {
            // Each node draws a type that differs from FirstObjectType when
            // NextMetaObjectType(except) finds one.
            foreach (var node in nodes)
            {
                node.MetaObject = CreateMetaObject(NextMetaObjectType(_p.FirstObjectType));
            }
        }

        /// <summary>
        /// Takes the static data for the type and copies its K1 onto the new object.
        /// </summary>
        MetaObject CreateMetaObject(MetaObjectType type)
        {
            var metaObject = new MetaObject();
            metaObject.Data = _staticData.GetMetaObjectData(type);
            metaObject.K1 = metaObject.Data.K1;
            return metaObject;
        }

        /// <summary>
        /// Once the objects are placed, every incoming branch of row 2 gets FirstLineBranches as
        /// its P1.
        /// </summary>
        void FillRow2(List<Node> nodes)
        {
            if (Logic.IsMetaGameTutorialRow(_model, _currentRowIndex))
            {
                FillMetaGameTutorialRow(nodes);
            }
            else
            {
                FillWithStandart(nodes);
            }

            foreach (var node in nodes)
            {
                foreach (var branch in node.FromOthers)
                {
                    branch.Data.P1 = _p.FirstLineBranches;
                }
            }
        }

        /// <summary>
        /// Nodes beyond the tutorial sequence's length get ordinary pool draws.
        /// </summary>
        void FillMetaGameTutorialRow(List<Node> nodes)
        {
            var tutorial = Logic.GetMetaGameTutorialRow();
            for (int i = 0; i < nodes.Count; i++)
            {
                if (i < tutorial.Length)
                    nodes[i].MetaObject = CreateMetaObject(tutorial[i]);
                else
                    nodes[i].MetaObject = CreateMetaObject(NextMetaObjectType());
            }
        }

        /// <summary>
        /// Tries at most three draws to avoid except. Each draw consumes a pool entry, and if all
        /// three match except, except is returned.
        /// </summary>
        MetaObjectType NextMetaObjectType(MetaObjectType except)
        {
            var type = except;
            for (int i = 0; i < 3; i++)
            {
                type = NextMetaObjectType();
                if (type != except)
                    break;
            }

            return type;
        }

        MetaObjectType NextMetaObjectType()
        {
            // The pool lives in the model, so draws happen without replacement across rows and
            // calls. It is refilled from the static roll pool only once it is empty.
            var indecies = _model.MetaModel.MetaObjectsRollPoolIndecies;
            if (indecies.Count == 0)
            {
                foreach (var i in _staticData.MetaObjectsRollPool)
                {
                    indecies.Add(i);
                }
            }

            var randomItem = indecies.GetRandomItem();
            indecies.Remove(randomItem);
            return randomItem.Type;
        }

        /// <summary>
        /// Generates nucleus at final row
        /// </summary>
        /// <param name="nodes"></param>
        void FillFinal(List<Node> nodes)
        {
            // Every final-row node becomes a nucleus, and then all branches into the final node
            // get the final path value.
            foreach (var node in nodes)
            {
                node.MetaObject = CreateMetaObject(MetaObjectType.Nucleus);
            }
            SetFinalRoads(_model, _p);
        }

        /// <summary>
        /// Fills nodes and connections with meta objects data: row 3
        /// </summary>
        /// <param name="nodes"></param>
        void FillRow3(List<Node> nodes)
        {
            // After a normal fill, the loop picks positions until halfBranchesSize are held. That
            // is half the incoming branches, rounded down, so 5 branches give 2. Each picked
            // branch gets a medium value with probability ChanceFor2ndLineMedPaths and an easy
            // value otherwise.
            FillRow(nodes);
            var branches = GetBranches(nodes);
            var halfBranchesSize = branches.Count / 2;
            var blanksList = new List<int>();

            while (blanksList.Count < halfBranchesSize)
            {
                blanksList.TryAdd(Random.Range(0, branches.Count));
            }

            foreach (var blank in blanksList)
            {
                if (Random.value < _p.ChanceFor2ndLineMedPaths)
                    branches[blank].P1 = TreeGenerationParams.PATH_MEDIUM;
                else
                    branches[blank].P1 = TreeGenerationParams.PATH_EASY;
            }
        }

        /// <summary>
        /// Gives every node a standard pool object.
        /// </summary>
        public void FillWithStandart(List<Node> nodes)
        {
            var indexes = new List<int>();
            for (int i = 0; i < nodes.Count; i++)
            {
                indexes.Add(i);
            }
            FillWithStandart(nodes, indexes);
        }

        public void FillWithStandart(List<Node> nodes, List<int> objectIndexes)
        {
            foreach (var index in objectIndexes)
            {
                nodes[index].MetaObject = CreateMetaObject(NextMetaObjectType());
            }
        }

        /// <summary>
        /// If this row was chosen for a special object, one random node gets it, and the remaining
        /// nodes get pool objects. Fog is generated before virus because virus chances read each
        /// node's WithFog.
        /// </summary>
        public void FillRow(List<Node> nodes)
        {
            var availableIndexes = new List<int>();
            for (int i = 0; i < nodes.Count; i++)
            {
                availableIndexes.Add(i);
            }

            if (_tree.Data.SpecialObjects.TryGetValue(
                _currentRowIndex, out MetaObjectType specialObjectType))
            {
                var indexOfSpecialObject = availableIndexes.GetRandomItem();
                availableIndexes.Remove(indexOfSpecialObject);
                nodes[indexOfSpecialObject].MetaObject = CreateMetaObject(specialObjectType);
            }

            FillWithStandart(nodes, availableIndexes);

            if (!Logic.IsFogGenerationDisabled(_model))
            {
                GenerateFog(nodes);
            }

            if (!Logic.IsVirusGenerationDisabled(_model, _staticData))
            {
                GenerateVirus(nodes);
            }
        }

        /// <summary>
        /// Rows before VirusStartIndex get no virus. While no virus has been placed, each node's
        /// chance depends on whether it has fog; after that, SecondVirusChance applies.
        /// </summary>
        void GenerateVirus(List<Node> nodes)
        {
            if (_currentRowIndex < _p.VirusStartIndex)
                return;

            var doubleVirusChance = false;
            var requiredObjects = 1;
            if (_tree.Data.RowsWithDoubleVirus.Contains(_currentRowIndex))
            {
                requiredObjects = 2;
                doubleVirusChance = true;
            }

            var virusCounter = 0;

            // In a normal row, a single pass places at most one virus, possibly none. In a
            // double-virus row, passes repeat until two nodes carry one.
            do
            {
                foreach (var node in nodes)
                {
                    var chance = _p.SecondVirusChance;
                    if (virusCounter == 0)
                    {
                        if (node.MetaObject.WithFog)
                        {
                            chance = _p.VirusWithFogChance;
                        }
                        else
                        {
                            chance = _p.VirusNoFogChance;
                        }
                    }
                    var proceed = Random.value < chance;

                    if (proceed && !node.MetaObject.WithVirus)
                    {
                        node.MetaObject.WithVirus = true;
                        virusCounter += 1;
                        if (requiredObjects == virusCounter)
                            return;
                    }
                }
            } while (doubleVirusChance);
        }

        /// <summary>
        /// Mirrors GenerateVirus. The first fog's chance depends on whether the node's type is in
        /// SpecialTypes, later ones use SecondFogChance, and double-fog rows repeat passes until
        /// two nodes have fog.
        /// </summary>
        void GenerateFog(List<Node> nodes)
        {
            if (_currentRowIndex < _p.FogStartIndex)
                return;

            var doubleFogChance = false;
            var requiredObjects = 1;
            if (_tree.Data.RowsWithDoubleFog.Contains(_currentRowIndex))
            {
                requiredObjects = 2;
                doubleFogChance = true;
            }

            var fogCounter = 0;

            do
            {
                foreach (var node in nodes)
                {
                    var chance = _p.SecondFogChance;
                    if (fogCounter == 0)
                    {
                        if (_p.SpecialTypes.Contains(node.MetaObject.Data.Type))
                        {
                            chance = _p.FogChanceOnSpecialObject;
                        }
                        else
                        {
                            chance = _p.FogChanceOnStandardObject;
                        }
                    }
                    var proceed = Random.value < chance;

                    if (proceed && !node.MetaObject.WithFog)
                    {
                        node.MetaObject.WithFog = true;
                        fogCounter += 1;
                        if (requiredObjects == fogCounter)
                            return;
                    }
                }
            } while (doubleFogChance);
        }

        /// <summary>
        /// Counts the nodes carrying fog, virus or both.
        /// </summary>
        int CalculateSpecialCases(List<Node> nodes)
        {
            int result = 0;
            foreach (var item in nodes)
            {
                if (item.MetaObject.WithFog || item.MetaObject.WithVirus)
                    result++;
            }

            return result;
        }

        /// <summary>
        /// Paths are listed from the current root and each is scored into Stats.X. AverageValues
        /// then picks one P2_VALUES entry per path, which becomes that path's P2. A tree with no
        /// path leaves all branches unchanged.
        /// </summary>
        List<Path> FillPaths(MetaTree tree)
        {
            var paths = GetPaths(tree.RootNode);

            if (paths.Count == 0)
                return paths;

			float averageMetaOutrunTime = 0;
			foreach (var p in paths)
            {
                p.FillStats();
                averageMetaOutrunTime += p.Stats.X;
            }
			averageMetaOutrunTime /= paths.Count;

            float[] values = new float[paths.Count];
            for (int i = 0; i < paths.Count; i++)
            {
                var path = paths[i];
                values[i] = path.Stats.X;
            }

            var averagingResult = AverageValues(values, _p.P2_VALUES);

            for (int i = 0; i < paths.Count; i++)
            {
                paths[i].Stats.P2 = averagingResult[i];
            }

            foreach (var path in paths)
            {
                // P2 becomes the P1 of the path's last branch. If several paths end on the same
                // branch, the path written last decides its value.
                path.Branches.LastItem().Data.P1 = path.Stats.P2;
            }

            return paths;
        }

        /// <summary>
        /// Clears the chosen flags on every node of the model's tree, leaving the objects
        /// themselves in place.
        /// </summary>
        public static void ClearMetaObjects(Model m, 
            TreeGenerationParams p, bool removeFog, bool removeVirus)
        {
            foreach (var row in m.MetaModel.Tree.Rows)
            {
                foreach (var node in row)
                {
                    if (removeVirus)
                        node.MetaObject.WithVirus = false;
                    if (removeFog)
                        node.MetaObject.WithFog = false;
                }
            }
        }

        /// <summary>
        /// Applies only when a final node is found, and then gives each of its incoming branches
        /// the same value.
        /// </summary>
        public static void SetFinalRoads(Model m, TreeGenerationParams p)
        {
            var finalNode = Logic.GetFinalNode(m.MetaModel.Tree);
            if (finalNode != null)
            {
                foreach (var inBranch in finalNode.FromOthers)
                {
                    inBranch.Data.P1 = Logic.GetFinalPathValue(m, p);
                }
            }
        }

        /// <summary>
        /// Returns the increase that makes value equal the new average once value itself has
        /// changed. For example, average 10, value 6 and count 3 give 3 * 4 / 2 = 6; the value
        /// becomes 12 and the average 10 + 6 / 3 = 12. count must exceed 1.
        /// </summary>
        public static float GetSafeAveragingZone(float value, float average, int count)
        {
            var d = average - value;

            return (count * d) / (count - 1);
        }

		// метод возвращает лучшую комбинацию вариаций с минимальным разбросом и отклонением
        public static int[] AverageValues(float[] values, int[] possibleChanges)
        {
            int count = values.Length;

            // анализ
            float minRange = float.MaxValue;
            int[] bestResult = new int[count];
            for (int i = 0; i < possibleChanges.Length; i++)
            {
                int[] results = new int[values.Length];

                results[0] = possibleChanges[i];
                // Other paths start with change 0 and are compared against path 0's adjusted
                // value.
                var firstObdAT = values[0] + results[0];

                // средняя продолжительность траектории
                float average = 0;
                for (int p = 0; p < count; p++)
                {
                    average += (values[p] + results[p]);
                }
                average /= count;

                // поиск наиболее подходящих изменений
                for (int p = 1; p < count; p++)
                {
                    var change = results[p];
                    var datum = firstObdAT - (values[p] + change);
                    // A path already at least as long as path 0 keeps change 0.
                    if (datum < 0)
                        continue;

                    var minDeviation = float.MaxValue;
                    for (int v = 0; v < possibleChanges.Length; v++)
                    {
                        var deviation = Mathf.Abs(datum - possibleChanges[v]);
                        if (deviation < minDeviation)
                        {
                            minDeviation = deviation;
                            results[p] = possibleChanges[v];
                        }
                    }

                    // Updates the average by swapping this path's old term for its new one,
                    // instead of summing again.
                    average -= ((values[p] + change) / count);
                    average += ((values[p] + results[p]) / count);
                }

                // заранее сохраняем резултат
                var bestLocalAverage = average;

                // Zones use the average fixed after the first pass, while bestLocalAverage tracks
                // the changes made here. A change can only rise in this pass, never fall.
                for (int p = 1; p < values.Length; p++)
                {
                    var safetyZoneValue = GetSafeAveragingZone(
                        values[p] + results[p],
                        average,
                        count
                        );

                    if (safetyZoneValue < 0) continue;

                    var minDeviation = float.MaxValue;
                    for (int v = 0; v < possibleChanges.Length; v++)
                    {
                        var deviation = Mathf.Abs(safetyZoneValue - possibleChanges[v]);
                        if (deviation <= minDeviation)
                        {
                            minDeviation = deviation;

                            if (results[p] < possibleChanges[v])
                            {
                                bestLocalAverage -= ((values[p] + results[p]) / count);
                                results[p] = possibleChanges[v];
                                bestLocalAverage += ((values[p] + results[p]) / count);
                            }
                        }
                    }
                }
                average = bestLocalAverage;

                // разбросанность значений пути
                var range = 0f;
                // The spread is the sum of absolute distances from the adjusted average; the best
                // candidate has the smallest.
                for (int p = 0; p < count; p++)
                {
                    range += Mathf.Abs(average - (values[p] + results[p]));
                }

                if (range < minRange)
                {
                    minRange = range;
                    bestResult = results;
                }
            }

            return bestResult;
        }

        /// <summary>
        /// Collects the data of all branches arriving at the given nodes, node by node.
        /// </summary>
        List<BranchData> GetBranches(List<Node> nodes)
        {
            var result = new List<BranchData>();
            foreach (var node in nodes)
            {
                foreach (var branch in node.FromOthers)
                {
                    result.Add(branch.Data);
                }
            }
            return result;
        }

        /// <summary>
        /// If the root has no outgoing branch, the list stays empty and FillPaths returns without
        /// changes.
        /// </summary>
        static List<Path> GetPaths(Node root)
        {
            var paths = new List<Path>();
            if (root.Next.Count > 0)
            {
                var path = new Path();
                path.Nodes.Add(root);
                paths.Add(path);
                FillPathsRecursively(path, ref paths);
            }
            return paths;
        }

        /// <summary>
        /// Every branch but the first starts a copy that is listed and extended on its own, while
        /// start itself follows the first branch. Every listed path is thus extended until it
        /// reaches a node with no outgoing branch. For a root with leaf branches A and B, the
        /// result is root-A and root-B.
        /// </summary>
        static void FillPathsRecursively(Path start, ref List<Path> allPaths)
        {
            var lastNode = start.Nodes.LastItem();
            for (int i = 1; i < lastNode.Next.Count; i++)
            {
                var branch = lastNode.Next[i];
                var copy = start.CreateCopy();
                copy.AddBranch(branch);
                allPaths.Add(copy);
                FillPathsRecursively(copy, ref allPaths);
            }

            if (lastNode.Next.Count > 0)
            {
                start.AddBranch(lastNode.Next[0]);
                FillPathsRecursively(start, ref allPaths);
            }
        }

        /// <summary>
        /// Nodes always holds one more entry than Branches: the start node, then each branch's
        /// destination.
        /// </summary>
        class Path
        {
            public List<Node> Nodes = new List<Node>();
            public List<Branch> Branches = new List<Branch>();
			public PathStats Stats = new PathStats();

            /// <summary>
            /// The copy gets new lists and fresh Stats, but the Node and Branch objects are shared.
            /// </summary>
            public Path CreateCopy()
            {
                var path = new Path();
                path.Nodes.AddRange(Nodes);
                path.Branches.AddRange(Branches);
                return path;
            }

            public void AddBranch(Branch b)
            {
                Branches.Add(b);
                Nodes.Add(b.Destination);
            }

			/// <summary>
			/// A path with fewer than three nodes gets X = -1. Otherwise X = Y1 + Y2 + P1 + W +
			/// RND, built from the first two objects after the root and the first branch. Y is a
			/// fixed value for fog, and otherwise cost times K1, plus a fixed add-on for virus. W
			/// depends on the first object's outgoing branch count. RND lies in 0 to 20 inclusive.
			/// For example, cost 5, K1 2, no flags gives Y1 10; a fogged second object gives Y2 70;
			/// P1 3, one branch (W 20) and RND 7 give X 110.
			/// </summary>
			public void FillStats()
			{
				if (Nodes.Count < 3)
				{
					Stats.X = -1;
					return;
				}

				var amountOfArsFromFirstMO = Nodes[1].Next.Count;

				var firstMetaObject = Nodes[1].MetaObject;
				Stats.C1 = firstMetaObject.Data.Cost;
				Stats.K1_1 = Logic.GetK1(_model, _staticData, firstMetaObject);
				if (firstMetaObject.WithVirus)
					Stats.K2_1 = 30;
				if (firstMetaObject.WithFog)
					Stats.K3_1 = 70;

				var secondMetaObject = Nodes[2].MetaObject;
				Stats.C2 = secondMetaObject.Data.Cost;
				Stats.K1_2 = Logic.GetK1(_model, _staticData, secondMetaObject);
				if (secondMetaObject.WithVirus)
					Stats.K2_2 = 30;
				if (secondMetaObject.WithFog)
					Stats.K3_2 = 70;

				var firstBranchData = Branches[0].Data;
				Stats.P1 = firstBranchData.P1;
				if (amountOfArsFromFirstMO == 1)
					Stats.W = 20;
				else if (amountOfArsFromFirstMO == 2)
					Stats.W = 10;
				else
					Stats.W = 0;

				if (firstMetaObject.WithFog)
					Stats.Y1 = Stats.K3_1;
				else
					Stats.Y1 = Stats.C1 * Stats.K1_1 + Stats.K2_1;

				if (secondMetaObject.WithFog)
					Stats.Y2 = Stats.K3_2;
				else
					Stats.Y2 = Stats.C2 * Stats.K1_2 + Stats.K2_2;

				Stats.RND = Random.Range(0, 21);

				Stats.X = Stats.Y1 + Stats.Y2 + Stats.P1 + Stats.W + Stats.RND;
			}

			/// <summary>
			/// Joins each node as "-&gt;Type.Id" in path order.
			/// </summary>
			public override string ToString()
            {
                var result = string.Empty;
                for (int i = 0; i < Nodes.Count; i++)
                {
                    result += "->" + Nodes[i].MetaObject.Data.Type + "." + Nodes[i].Id.ToString();
                }
                return result;
            }
        }
    }
}
