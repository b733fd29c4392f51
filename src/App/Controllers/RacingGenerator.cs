/*
 * Turns a pipe's spline into a sequence of typed racing objects and then into scene objects.
 * GenerateObjects first walks the spline from the start zone to the end zone. It drops an untyped
 * slot at random spacing, on flat parts only. Distribute then assigns types by planned share,
 * ApplyPermutations and PlaceShootableElements reshape the mix by difficulty, and
 * UpdateObjectsParams chains angles and speeds from each object to the next. FindPrototypes maps
 * types to prefab components on this GameObject, and BuildRacing clones them under a new root
 * container. The pipe, spline and params live in fields set by Generate, which GenerateCopy also
 * relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;
using Utils.Splines.Pipes;

namespace App.Controllers
{
    public class RacingGenerator : MonoBehaviour
    {
        private App.Data.RacingGenerationParams _params;
        private App.Models.RacingParams _dynParams;
        private App.Data.RacingObjectDistribution _distr;

        private CachedSpline _spline;
        private Pipe _pipe;

        /// <summary>
        /// Group index per type, read by GetAngle. When an object is in the same group as the one
        /// before it, such as two bonuses or a gate after a shootable gate, it gets the
        /// second-object angle range; otherwise it gets the first-object range. Every type that can
        /// occur must be a key here, because GetAngle uses the indexer.
        /// </summary>
        private Dictionary<Data.RacingObjectType, int> _groups = new Dictionary<Data.RacingObjectType, int>()
        {
             {Data.RacingObjectType.LinearBonus, 0 }
            ,{Data.RacingObjectType.RadialBonus, 0 }
            ,{Data.RacingObjectType.SpeedBonus, 0 }
            ,{Data.RacingObjectType.VirusGates, 1 }
            ,{Data.RacingObjectType.VirusShootableGates, 1 }
            ,{Data.RacingObjectType.None, 2 }
            ,{Data.RacingObjectType.EmptySpace, 3 }
            ,{Data.RacingObjectType.Projectiles, 4 }
        };

        /// <summary>
        /// Logic records of the current track, in increasing T order; GenerateObjects replaces the
        /// list on each run.
        /// </summary>
        private List<App.Models.RacingObject> _objects = new List<Models.RacingObject>();
        private Dictionary<Data.RacingObjectType, PipeObject> _prototypes = new Dictionary<Data.RacingObjectType, PipeObject>();

        public RacingGenerator()
        {
            
        }

        /// <summary>
        /// Stores the inputs in fields for the helpers, then generates, resolves prototypes and
        /// builds, in that order, because BuildRacing needs both the typed list and the prototype
        /// map. Returns null when the generation params or the distribution are missing. pipe is
        /// read before that check, so it must not be null. A null dynP skips ApplyPermutations;
        /// UpdateObjectsParams reads dynP for gates and speed pads.
        /// </summary>
        public Controllers.Racing.RacingContainer Generate(Data.RacingGenerationParams p, Models.RacingParams dynP, Data.RacingObjectDistribution distr, Pipe pipe)
        {
            _params = p;
            _dynParams = dynP;
            _distr = distr;
            _pipe = pipe;
            _spline = _pipe.Spline;

            if (_params == null || _distr == null)
            {
                Log.Warning("unable to generate racing with empty params or distr");
                return null;
            }

            Log.Debug("generating with params {0} and distr {1} on {2}", _params.Name, _distr.Name, _spline.name);
            GenerateObjects();
            
            FindPrototypes();
            var container = BuildRacing(_objects);
            Log.Debug("racing container generated with {0} objects", container.Items.Count);
            return container;
        }

        /// <summary>
        /// Rebuilds scene objects from an existing container's logic records, using the pipe and
        /// spline left in the fields by an earlier Generate. Settings are copied pairwise by index,
        /// which works because BuildRacing adds exactly one item per record, in list order.
        /// </summary>
        public void GenerateCopy(Controllers.Racing.RacingContainer c)
        {
            FindPrototypes();
            var container = BuildRacing(c.LogicItems);

            for (int i = 0; i < container.Items.Count; i++)
            {
                var item = container.Items[i];
                PipeObject o = item.GetComponent<PipeObject>();
                if (o != null)
                {
                    PipeObject originalObject = c.Items[i].GetComponent<PipeObject>(); 
                    o.CopySettings(originalObject);
                }
            }
        }

        /// <summary>
        /// Reads the RacingObjectPrototype components on this same GameObject and skips invalid
        /// ones. Two valid ones with the same type make Dictionary.Add throw. Clearing first lets
        /// this run before every build.
        /// </summary>
        private void FindPrototypes()
        {
            RacingObjectPrototype[] protoObjs = this.GetComponents<RacingObjectPrototype>();
            _prototypes.Clear();
            foreach (var o in protoObjs)
            {
                if (o.IsValid())
                {
                    _prototypes.Add(o.Type, o.Object);
                }
            }
        }

        /// <summary>
        /// Creates a fresh root named from the current UTC time and the spline name, with a
        /// RacingContainer that collects every built item in input order. TotalBonuses counts one
        /// per radial bonus and one per child of a linear bonus.
        /// </summary>
        private App.Controllers.Racing.RacingContainer BuildRacing(List<Models.RacingObject> obj)
        {
            GameObject root = new GameObject("Racing_" + DateTime.UtcNow + "_" + _spline.name);
            Racing.RacingContainer cont = root.AddComponent<Racing.RacingContainer>();
            
            List<float> angles = new List<float>();
            cont.TotalBonuses = 0;
            foreach (var o in obj)
            {
                
                var pipeObj = CreateObject(o);
                pipeObj.transform.parent = root.transform;
                pipeObj.PipeObject.UpdateTransform();
                cont.Items.Add(pipeObj);
                if (o.Type == Data.RacingObjectType.RadialBonus)
                {
                    cont.TotalBonuses++;
                }
                else if (o.Type == Data.RacingObjectType.LinearBonus)
                {
                    cont.TotalBonuses += PipeObject.GetChildObjects(pipeObj.PipeObject).Count;
                }
            }

            return cont;
        }

        /// <summary>
        /// Clones the prototype for the record's type, or falls back to a cube named after the
        /// record with a bare PipeObject added, so a missing prefab still yields a placeholder at
        /// the right T and angle. For a positive SegmentsToDelete it destroys that many children
        /// from the end of the list, stopping early if none are left. DestroyImmediate makes the
        /// removal take effect before BuildRacing counts children.
        /// </summary>
        private RacingGameObject CreateObject(Models.RacingObject obj)
        {
            PipeObject po = null;
            PipeObject prot;
            if (_prototypes.TryGetValue(obj.Type, out prot))
            {
                po = prot;
                GameObject go = Instantiate(po.gameObject);
                // po is rebound to the clone's own component, so the prototype itself is not
                // modified below; if the clone has no PipeObject, the cube fallback runs.
                po = go.GetComponent<PipeObject>();
            }
            
            if (po == null) 
            {
                GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
                go.name = obj.ToString();
                po = go.AddComponent<PipeObject>();
            }


            po.Pipe = _pipe;
            po.T = obj.T;
            po.RotationSpeed = obj.RotationSpeed;
            po.Angle = obj.Angle;

            if (po is PipeLinearGroup)
            {
                (po as PipeLinearGroup).AngleRange = obj.LinearAngleRange;
            }

            if (obj.SegmentsToDelete > 0)
            {
                List<PipeObject> childs = PipeObject.GetChildObjects(po);
                for (int i = obj.SegmentsToDelete; childs.Count > 0 && i > 0; i--)
                {
                    PipeObject childToDestroy = childs.LastItem();
                    childs.Remove(childToDestroy);
                    DestroyImmediate(childToDestroy.gameObject);
                }
            }

            var racingGameObject = Scene.GetOrCreate<RacingGameObject>(po.gameObject);
            racingGameObject.RacingObject = obj;
            racingGameObject.PipeObject = po;
            return racingGameObject;
        }

        /// <summary>
        /// Example: spline length 1000, both zones 50, distances 20 to 40. Slots start at 50 and
        /// follow 20 to 40 apart while the point is below 950. tick is a tenth of the spread (2
        /// here), or the spline step when min equals max.
        /// </summary>
        private void GenerateObjects()
        {
            _objects = new List<Models.RacingObject>();
            float spLength = _spline.Length;
            float spDistMin = _params.DistanceMin;
            float spDistMax = _params.DistanceMax;
            spDistMin = Mathf.Min(spDistMin, spDistMax);
            float zoneStartLen = _params.StartZoneLength;
            float zoneEndLen = _params.EndZoneLength;

            float spawnPoint = zoneStartLen;
            
            float tick = (spDistMax - spDistMin) / 10;
            if (tick == 0)
            {
                tick = _spline.Step;
            }

            int skipCount = 0;
            while (spawnPoint < spLength - zoneEndLen)
            {
                float t = spawnPoint / spLength;
                var pos = _spline.GetPointFromCache(t);
                // A slot off a flat part is nudged forward by tick until it lands on one, or
                // reaches the end zone, where no slot is placed; skipCount counts the nudges for
                // the debug log.
                while (!_spline.IsFlatPart(pos.Angle) && spawnPoint < spLength - zoneEndLen)
                {
                    skipCount++;
                    spawnPoint += tick;
                    t = spawnPoint / spLength;
                    pos = _spline.GetPointFromCache(t);
                }
                if (spawnPoint >= spLength - zoneEndLen)
                    break;

                
                var o = new Models.RacingObject();
                o.Type = Data.RacingObjectType.None;
                o.T = t;
                _objects.Add(o);

                float randDist = spDistMin + UnityEngine.Random.value * (spDistMax - spDistMin);
                spawnPoint += randDist;
            }

            // distr holds the planned count per type, and the later steps use it rather than a
            // recount of the list.
            var distr = Distribute(ref _objects, _distr);
            if (_dynParams != null)
            {
                ApplyPermutations(ref _objects, _dynParams, _params, distr);
            }

            if (_params.SpawnProjectiles)
            {
                PlaceShootableElements(ref _objects, _dynParams, _params, distr);
            }
            
            Models.RacingObject prev = null;
            
            // Each angle is an offset from the previous object's, so this pass runs last, in list
            // order, after all type changes and the sort.
            for (int i = 0; i < _objects.Count; i++)
            {
                Models.RacingObject obj = _objects[i];
                UpdateObjectsParams(ref obj, prev);
                prev = obj;
            }
            Log.Debug("racing generator: done {0} objects added, skip ticks {1}", _objects.Count, skipCount);
        }

        /// <summary>
        /// Turns some gates into shootable gates and puts projectiles in the gaps before each one.
        /// The target is the planned gate count times GatesToShootableGatesPercent, rounded: 7
        /// gates at 0.3 give 2. The target is capped by the number of candidate gates. Projectiles
        /// are collected first and appended only after all indexes are read, then the list is
        /// re-sorted by T so they fall between their neighbours.
        /// </summary>
        private void PlaceShootableElements(ref List<Models.RacingObject> objects, Models.RacingParams p, Data.RacingGenerationParams genP
            , Dictionary<Data.RacingObjectType, int> distr)
        {
            int shootableGatesCount = 0;
            int gatesCount = 0;
            distr.TryGetValue(Data.RacingObjectType.VirusGates, out gatesCount);

            shootableGatesCount = Mathf.RoundToInt(gatesCount * genP.GatesToShootableGatesPercent);
            if (shootableGatesCount <= 0)
            {
                return;
            }

            List<int> gateTicks = new List<int>();
            // Candidates start at index 2. After a hit the index jumps by 2 plus the loop step, so
            // candidates are at least three slots apart and their projectile gaps do not overlap.
            for (int i = 2; i < objects.Count; i++)
            {
                if (objects[i].Type == Data.RacingObjectType.VirusGates)
                {
                    gateTicks.Add(i);
                    i = i + 2;
                }
            }

            List<int> shootableTicks = new List<int>();
            shootableGatesCount = Mathf.Min(shootableGatesCount, gateTicks.Count);
            for (int i = shootableGatesCount; i > 0; i--)
            {
                int sg = gateTicks.GetRandomItem();
                gateTicks.Remove(sg);
                shootableTicks.Add(sg);
                objects[sg].Type = Data.RacingObjectType.VirusShootableGates;
            }

            List<Models.RacingObject> toAdd = new List<Models.RacingObject>();
            foreach (int x in shootableTicks)
            {
                // These are the neighbours one, two and three slots back, clamped at 0. A
                // projectile goes midway between each distinct pair, so a gate at index 2 gets one
                // and later gates get two. Example: T values 0.20, 0.25 and 0.30 at indexes 2 to
                // 4, before a gate at 5, give projectiles at 0.275 and 0.225.
                int x0 = Mathf.Max(x - 1, 0);
                int x1 = Mathf.Max(x - 2, 0);
                int x2 = Mathf.Max(x - 3, 0);

                //free place next to gate
                List<float> emptyTs = new List<float>();
                if (x1 >= 0 && x0 > x1)
                {
                    emptyTs.Add((objects[x0].T + objects[x1].T) * 0.5f);
                }

                if (x2 >= 0 && x1 > x2)
                {
                    emptyTs.Add((objects[x1].T + objects[x2].T) * 0.5f);
                }

                foreach (var emptyT in emptyTs)
                {
                    Models.RacingObject v = new Models.RacingObject();
                    v.Type = Data.RacingObjectType.Projectiles;
                    toAdd.Add(v);
                    v.T = emptyT;
                }
            }

            foreach (var a in toAdd)
            {
                _objects.Add(a);
            }
            _objects.Sort((a, b) => a.T > b.T ? 1 : -1);
        }


        /// <summary>
        /// In a final, every linear and radial bonus is replaced. FinalBonuses2VirusGatesPercent of
        /// the planned bonus count (rounded, and capped by the bonuses present) become gates, and
        /// the rest become speed pads. Example: 10 bonuses at 0.3 give 3 gates and 7 pads. For
        /// complexity 30 or 60, from index 2 on, up to the medium or hard count of bonuses, and as
        /// many empty spaces, are then turned into gates.
        /// </summary>
        public static void ApplyPermutations(ref List<Models.RacingObject> objects, Models.RacingParams p, Data.RacingGenerationParams genP, Dictionary<Data.RacingObjectType, int> distr)
        {
            if (p.IsFinal)
            {
                int linear = 0;
                int radial = 0;
                distr.TryGetValue(Data.RacingObjectType.LinearBonus, out linear);
                distr.TryGetValue(Data.RacingObjectType.RadialBonus, out radial);
                
                int toDelete = linear + radial;
                toDelete = Mathf.RoundToInt(genP.FinalBonuses2VirusGatesPercent * (toDelete));


                List<int> linearTicks = new List<int>();

                for (int i = 0; i < objects.Count; i++)
                {
                    Models.RacingObject obj = objects[i];

                    if (obj.Type == Data.RacingObjectType.LinearBonus || obj.Type == Data.RacingObjectType.RadialBonus)
                    {
                        linearTicks.Add(i);
                    }
                }

                // toDelete now holds how many bonus slots become speed pads; the indexes left in
                // linearTicks become gates below.
                toDelete = Mathf.Min(linearTicks.Count, toDelete);
                toDelete = linearTicks.Count - toDelete;

                for (; toDelete > 0; toDelete--)
                {
                    int nextTick = linearTicks.GetRandomItem();
                    objects[nextTick].Type = Data.RacingObjectType.SpeedBonus;
                    linearTicks.Remove(nextTick);
                }

                //set virus gates after first prog bonus item, or another pad
                for (int i = 0; i < linearTicks.Count; i++)
                {
                    int t = linearTicks[i];
                    // Indexes 0 and 1 never take gates, matching SetGates, so they get pads
                    // instead.
                    if (t < 2)
                    {
                        objects[t].Type = Data.RacingObjectType.SpeedBonus;
                    }
                    else
                    {
                        objects[t].Type = Data.RacingObjectType.VirusGates;
                    }
                }
            }

            if (p.PathComplexity == Data.TreeGenerationParams.PATH_HARD || p.PathComplexity == Data.TreeGenerationParams.PATH_MEDIUM)
            {
                List<int> bonuses = new List<int>();
                List<int> emptys = new List<int>();
                for (int i = 2; i < objects.Count; i++)
                {
                    Data.RacingObjectType type = objects[i].Type;
                    if (p.IsFinal)
                    {
                        if (type == Data.RacingObjectType.SpeedBonus)
                        {
                            bonuses.Add(i);
                        }
                    }
                    else
                    {
                        if (type == Data.RacingObjectType.LinearBonus || type == Data.RacingObjectType.RadialBonus)
                        {
                            bonuses.Add(i);
                        }
                    }

                    if (type == Data.RacingObjectType.EmptySpace)
                    {
                        emptys.Add(i);
                    }

                }

                int upCount = 0;
                if (p.PathComplexity == Data.TreeGenerationParams.PATH_MEDIUM)
                {
                    upCount = genP.BonusesPermutationsMedium;
                }
                else if (p.PathComplexity == Data.TreeGenerationParams.PATH_HARD)
                {
                    upCount = genP.BonusesPermutationsHard;
                }

                int i2 = upCount;
                for (; i2 > 0 && bonuses.Count > 0; i2--)
                {
                    int n = bonuses.GetRandomItem();
                    objects[n].Type = Data.RacingObjectType.VirusGates;
                    bonuses.Remove(n);
                }

                i2 = upCount;
                for (; i2 > 0 && emptys.Count > 0; i2--)
                {
                    int n = emptys.GetRandomItem();
                    objects[n].Type = Data.RacingObjectType.VirusGates;
                    emptys.Remove(n);
                }

            }
        }          
        
        /// <summary>
        /// Turns the shares into whole counts, lays them out as a type array and copies it onto the
        /// records by index. Returns the planned counts, not a recount.
        /// </summary>
        public static Dictionary<Data.RacingObjectType, int> Distribute(ref List<Models.RacingObject> objects, Data.RacingObjectDistribution distr)
        {
            int length = objects.Count;
            
            Dictionary<Data.RacingObjectType, int> factDestr = GetFactDistriburion(length, distr);

            var res = GetDistributionByTypeRules(length, factDestr);
            
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Type = res[i];
            }
            return factDestr;
        }

        /// <summary>
        /// Each type gets the ceiling of size times its share, capped by the slots still
        /// unassigned, in the order distr.Values yields the types. Earlier entries win when the
        /// shares overfill. Example: size 10 with shares 0.25, 0.3 and 0.5 gives 3, 3 and 4 instead
        /// of 5. Types absent from distr get no key.
        /// </summary>
        public static Dictionary<Data.RacingObjectType, int> GetFactDistriburion(int size, Data.RacingObjectDistribution distr)
        {
            Dictionary<Data.RacingObjectType, int> factDestr = new Dictionary<Data.RacingObjectType, int>();
            int distCount = 0;
            foreach (KeyValuePair<Data.RacingObjectType, float> pair in distr.Values)
            {
                float count = size * pair.Value;
                int planElementsCount = Mathf.CeilToInt(count);
                Data.RacingObjectType rt = pair.Key;
                
                planElementsCount = Mathf.Min(size - distCount, planElementsCount);
                factDestr.Add(rt, planElementsCount);

                distCount += planElementsCount;
            }
            return factDestr;
        }

        /// <summary>
        /// Speed pads go in first at evenly spaced indexes; gates and then the other types take
        /// only slots that are still None. SpeedBonus and VirusGates must be keys, because the
        /// first two passes use the indexer.
        /// </summary>
        public static Data.RacingObjectType[] GetDistributionByTypeRules(int size, Dictionary<Data.RacingObjectType, int> distribution)
        {
            Data.RacingObjectType[] result = new Data.RacingObjectType[size];
            
            //at first set speed pads, cause they set pairwise
            SetSpeedPads(ref result, distribution);
            SetGates(ref result, distribution);
            SetOtherObjects(ref result, distribution);
            return result;
        }
        /// <summary>
        /// Tallies each type in the array and logs the tally next to the planned count.
        /// </summary>
        private static void Print(ref Data.RacingObjectType[] result, Dictionary<Data.RacingObjectType, int> distribution, string s)
        {
            var nn = 0;
            var l = 0;
            Log.Debug(s);
            Dictionary<Data.RacingObjectType, int> resulted = new Dictionary<Data.RacingObjectType, int>();
            foreach (var rt in result)
            {
                resulted.TryAdd(rt, 0);
                resulted[rt]++;
            }

            foreach(var pair in distribution)
            {
                int c = 0;
                resulted.TryGetValue(pair.Key, out c);
                Log.Debug("{0}: fact={1} plan={2}", pair.Key, c, pair.Value);
            }
        }

        /// <summary>
        /// Fills every slot still None, left to right, with types other than gates and speed pads.
        /// Each slot draws at random from the types whose planned count is not used up, and a type
        /// leaves the pool when its count reaches zero. So the counts fix how often each type
        /// appears, and only the order is random.
        /// </summary>
        private static void SetOtherObjects(ref Data.RacingObjectType[] result, Dictionary<Data.RacingObjectType, int> distribution)
        {
            int hMinaCount = 0;
            Dictionary<Data.RacingObjectType, int> tempDict = new Dictionary<Data.RacingObjectType, int>();
            foreach (var pair in distribution)
            {
                if (pair.Key != Data.RacingObjectType.VirusGates && pair.Key != Data.RacingObjectType.SpeedBonus)
                {
                    hMinaCount += pair.Value;
                    if (pair.Value > 0)
                    {
                        tempDict.Add(pair.Key, pair.Value);
                    }
                }
            }
            
            List<int> indexes = new List<int>();
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i] == Data.RacingObjectType.None)
                {
                    indexes.Add(i);
                }
            }

            Data.RacingObjectType[] mines = new Data.RacingObjectType[indexes.Count];
            
            var previousElement = Data.RacingObjectType.None;

            for (int i = 0; i < mines.Length; i++)
            {
                List<Data.RacingObjectType> rands = tempDict.Keys.ToList();
                var rand = rands.GetRandomItem();
                if (rand == Data.RacingObjectType.EmptySpace && previousElement == Data.RacingObjectType.EmptySpace) //if previous is empty space - dont use more 
                {
                    // Redraws until a non-empty type comes up; when EmptySpace is the only type
                    // left the loop is skipped and a second gap is accepted.
                    while (rands.Count > 1 && rand == Data.RacingObjectType.EmptySpace)
                    {
                        rand = rands.GetRandomItem();
                    }
                }

                mines[i] = rand;
                previousElement = rand;

                if (tempDict[rand] <= 1)
                {
                    tempDict.Remove(rand);
                }
                else
                {
                    tempDict[rand] -= 1;
                }
            }

            for (int i = 0; i < mines.Length; i++)
            {
                result[indexes[i]] = mines[i];
            }
        }

        /// <summary>
        /// Places the planned gates among the free slots from index 2 on, working in ticks that
        /// index the free list, so adjacent ticks are adjacent free slots. Gates split like pads:
        /// 10 gives 3 and 7, evened to 4 singles and 6 paired. That makes 7 anchors spread evenly,
        /// plus up to 3 partners next to random anchors. Any shortfall is filled from random free
        /// ticks. It throws when the free ticks cannot cover the plan, or when the placed count
        /// differs from it.
        /// </summary>
        private static void SetGates(ref Data.RacingObjectType[] result, Dictionary<Data.RacingObjectType, int> distribution)
        {
            int planGates = distribution[Data.RacingObjectType.VirusGates];
            
            int gates1 = Mathf.FloorToInt(planGates * 0.33f); //generate one-sided gates not more then third of generated
            int gates2 = planGates - gates1;
            if (gates2 % 2 != 0)
            {
                gates1++;
                gates2--;
            }

            List<int> tickToResultIndex = new List<int>();
            List<int> available = new List<int>();
            for (int i = 2; i < result.Length; i++) //skip first elements, cause they always none (hardcoded)
            {
                if (result[i] == Data.RacingObjectType.None)
                {
                    available.Add(tickToResultIndex.Count);
                    tickToResultIndex.Add(i);
                }
            }

            Data.RacingObjectType[] processedGates = new Data.RacingObjectType[tickToResultIndex.Count];
            
            int gates1_2 = gates1 + gates2/2;
            // Anchor spacing is at least one tick: 20 free ticks and 7 anchors give 2.86, so the
            // anchors fall at ticks 0, 3, 6, 9, 11, 14 and 17.
            float step = processedGates.Length / (float)gates1_2;
            step = Mathf.Max(1, step);
            List<int> firstGenerated = new List<int>();

            for (int i = 0; i < gates1_2; i++)
            {
                int anchorTick = Mathf.RoundToInt(step * i);
                firstGenerated.Add(anchorTick);
                available.Remove(anchorTick);
            }

            List<int> secondGenerated = new List<int>();
            
            List<int> secondSelected = new List<int>(firstGenerated);
            for (int i = 0, a = Mathf.Min(gates2 / 2, secondSelected.Count); i < a; i++)
            {
                int selectedIndex = secondSelected.GetRandomItem();
                secondSelected.Remove(selectedIndex);
                // The partner goes right after the anchor if that tick is free, otherwise right
                // before it. If neither is free, no partner is placed and the fill loop below
                // makes up the count.
                int add = selectedIndex+1;
                
                bool contains = available.Contains(add);
                
                if (!contains)
                {
                    add = selectedIndex - 1;
                    contains = available.Contains(add);
                }

                if (contains)
                {
                    secondGenerated.Add(add);
                    available.Remove(add);
                }
            }

            int fg = secondGenerated.Count + firstGenerated.Count;
            if (available.Count < planGates - fg || fg > planGates)
            {
                throw new InvalidOperationException("distribution failed after second check");
            }

            for (; fg < planGates && available.Count > 0; fg++)
            {
                int fgRand = available.GetRandomItem();
                available.Remove(fgRand);
                secondGenerated.Add(fgRand);
            }


            foreach(var tick in firstGenerated)
            {
                processedGates[tick] = Data.RacingObjectType.VirusGates;
            }

            

            foreach (var tick2 in secondGenerated)
            {
                processedGates[tick2] = Data.RacingObjectType.VirusGates;
            }

            int gateCount = 0;
            for (int i = 0; i < processedGates.Length; i++)
            {
                result[tickToResultIndex[i]] = processedGates[i];
                if (processedGates[i] == Data.RacingObjectType.VirusGates)
                {
                    gateCount++;
                }
            }
            if (planGates != gateCount)
            {
                throw new InvalidOperationException(string.Format("plan {0} fact {1}", planGates, gateCount));
            }
        }

        //result should be not empty and contains none
        private static void SetSpeedPads(ref Data.RacingObjectType[] result, Dictionary<Data.RacingObjectType, int> distribution)
        {
            int planPads = distribution[Data.RacingObjectType.SpeedBonus];

            int pads1 = Mathf.FloorToInt(planPads * 0.33f); //generate one-sided pads not more then third of generated
            int pads2 = planPads - pads1;

            if (pads2 % 2 != 0)
            {
                pads1++;
                pads2--;
            }

            int pads1_2 = pads1 + pads2 / 2;

            float step = result.Length / (float)pads1_2;
            float start = UnityEngine.Random.value < 0.5 ? 0 : 1;

            for (int i = 0; i < pads1_2; i++)
            {
                int index = Mathf.RoundToInt(start);
                index = Mathf.Min(index, result.Length - 1);
                bool isDouble = false; 
                if (pads1 > 0 && pads2 > 0)
                {
                    isDouble = UnityEngine.Random.value < 0.5f;
                }
                else if (pads1 > 0)
                {
                    isDouble = false;
                }
                else if (pads2 > 0)
                {
                    isDouble = true;
                }

                if (isDouble)
                {
                    if (index + 1 >= result.Length) //  skip last elements
                    {
                        index--;
                    }
                    result[index] = Data.RacingObjectType.SpeedBonus;
                    result[index + 1] = Data.RacingObjectType.SpeedBonus;
                    pads2 -= 2;
                }
                else
                {
                    result[index] = Data.RacingObjectType.SpeedBonus;
                    pads1--;
                }

                start += step;
            }
        }

        /// <summary>
        /// Runs after the types are final. It sets a chained angle, a random signed angle spread
        /// for linear bonuses, and a random signed rotation speed for gates; the final bonus is
        /// added before the sign flip, so it grows the magnitude either way. For speed pads it sets
        /// how many segments CreateObject removes, but only at complexity 30 or 60.
        /// </summary>
        private void UpdateObjectsParams(ref Models.RacingObject obj, Models.RacingObject prevObj)
        {
            Data.RacingObjectType type = obj.Type;
            Data.RacingObjectType prevType = prevObj == null ? Data.RacingObjectType.None : prevObj.Type;
            float lastAngle = prevObj == null ? 0 : prevObj.Angle;
            obj.Angle = GetAngle(type, prevType, lastAngle);

            if (type == Data.RacingObjectType.LinearBonus)
            {
                obj.LinearAngleRange = _params.MinLinearPointsAngleRange + UnityEngine.Random.value * (_params.MaxLinearPointsAngleRange - _params.MinLinearPointsAngleRange);
                if (UnityEngine.Random.value > 0.5f)
                {
                    obj.LinearAngleRange *= -1;
                }
            }

            if (type == Data.RacingObjectType.VirusGates || type == Data.RacingObjectType.VirusShootableGates)
            {
                obj.RotationSpeed = _params.MinGatesRotationSpeed + UnityEngine.Random.value * (_params.MaxGatesRotationSpeed - _params.MinGatesRotationSpeed);
                if (_dynParams.IsFinal)
                {
                    obj.RotationSpeed += _params.GatesRotationSpeedBonusOnFinal;
                }

                if (UnityEngine.Random.value > 0.5f)
                {
                    obj.RotationSpeed *= -1;
                }
            }

            if (type == Data.RacingObjectType.SpeedBonus)
            {
                if (_dynParams.PathComplexity == Data.TreeGenerationParams.PATH_HARD)
                {
                    obj.SegmentsToDelete = _params.SpeedBonusRemovedSegmentsCountHard;
                }
                else if (_dynParams.PathComplexity == Data.TreeGenerationParams.PATH_MEDIUM)
                {
                    obj.SegmentsToDelete = _params.SpeedBonusRemovedSegmentsCountMedium;
                }

            }
        }

        /// <summary>
        /// With no previous type (the first object, or a previous None) the angle is uniform within
        /// half of AngleRange either side of zero. Otherwise it moves from the last angle by a
        /// random amount in a random direction. The amount comes from the second-object range when
        /// both types share a group, and from the first-object range otherwise. Example: last angle
        /// 10 with 30 drawn and a minus sign gives -20. Angles are never wrapped.
        /// </summary>
        private float GetAngle(Data.RacingObjectType type, Data.RacingObjectType prevType, float lastAngle)
        {
            float newAngle = 0;
            if (prevType == Data.RacingObjectType.None)
            {
                newAngle = _params.AngleRange * UnityEngine.Random.value - _params.AngleRange / 2;
            }
            else
            {
                int g1 = _groups[type];
                int g2 = _groups[prevType];
                bool isSame = g1 == g2;

                float randA = 0;
                if (isSame)
                {
                    randA = UnityEngine.Random.Range(_params.AngleMinForSecondObject, _params.AngleMaxForSecondObject);
                }
                else
                {
                    randA = UnityEngine.Random.Range(_params.AngleMinForFirstObject, _params.AngleMaxForFirstObject);
                }

                int rand = UnityEngine.Random.value >= 0.5 ? 1 : -1;
                newAngle = lastAngle + rand * randA;
            }

            return newAngle;
        }
    }
}
