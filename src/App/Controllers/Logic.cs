/*
 * Rule checks and resource arithmetic for the game, all held in static methods that read or change
 * a shared Model. They select the difficulty set, size the rows of the meta tree, and decide which
 * tutorial applies from the difficulty and the number of gameplay steps. They also charge and
 * credit Resources, keep the item list and its per-type tally in step, and turn owned items into
 * bonuses. Per-racing results become a one-to-three score, and the mean of those scores gives the
 * final score. AddItem must run before the item-based getters, because those getters read m.Items
 * and m.ItemsCount.
 */
using System.Collections.Generic;

namespace App.Controllers
{
	using App.Data;
	using App.Models;
	using App.Controllers.Meta;
	using UnityEngine;
	using Log = Unity.Components.Logs.Log;
	using Resources = App.Models.Resources;
    using System.Text.RegularExpressions;

    public static class Logic
	{
        /// <summary>
        /// Picks one choice out of a bracketed, comma-separated list by how many
        /// IncreaseAverageSpeed items are owned, clamped to the last choice. For example, "Speed
        /// +[5,10,15]%" with one item gives index 1 and "Speed +10%", and five items give index 2
        /// and "15". Regex.Replace swaps every bracketed part for that one choice, and other item
        /// types get the description unchanged.
        /// </summary>
        public static string GetFormattedDescriptionGame(ItemData item, Model model)
        {
            string formattedString = item.DescriptionGame;
            if(item.Type == ItemType.IncreaseAverageSpeed)
            {
                int itemsCount = GetItemsCount(model, item.Type);

                string pattern = @"\[(.*?)\]";
                MatchCollection matches = Regex.Matches(item.DescriptionGame, pattern);
                List<string> substrings = new List<string>();
                if (matches.Count > 0)
                {
                    Capture capture = matches[0].Groups[1];
                    substrings.AddRange(capture.Value.Split(','));
                    int index = Mathf.Min(substrings.Count - 1, itemsCount);
                    formattedString = Regex.Replace(item.DescriptionGame, pattern, substrings[index]);
                }
            }
            return formattedString;
        }
        public static bool IsCarouselItemInteractible(CarouselItem item)
        {
            return !string.IsNullOrEmpty(item.ButtonText);
        }
		public static void FillModelWithInitialData(Model m)
		{
			m.MetaModel.Tree = MetaTreeGenerator.Generate();
		}
		
        public static bool IsFirstLaunchEver(Model m)
        {
            return m.PersistentModel.LaunchNumber < 2;
        }

        public static bool IsRestarted(Model m)
        {
            return m.InstanceModel.LaunchNumber > 1;
        }

        /// <summary>
        /// Takes effect only while no set is chosen, so later calls are ignored. The first call
        /// also sets the starting time and points and raises ComplexitySelectedEvent.
        /// </summary>
        public static void SelectComplexity(Model m, StaticData sd, Complexity c)
		{
			if (m.ComplexitySet == null)
			{
				m.ComplexitySet = sd.GetSet(c);
				m.Resources.Time = m.ComplexitySet.StartOutrunTimeValue;
				m.Resources.Points = m.ComplexitySet.StartPointsValue;
				Log.Debug("complexity selected {0}", c);
				m.ComplexitySelectedEvent.Invoke();
			}
        }

		/// <summary>
		/// A null model counts as active; only the first step of an Easy game turns the virus off.
		/// </summary>
		public static bool IsVirusActiveInRacing(Model m)
		{
			if(m == null)
				return true;
			return !(IsTutorial(m) && m.GameplaySteps.Count == 1);

		}

		public static Node GetNodeAfterRoot(Model m)
		{
			if (m.MetaModel.Tree == null)
				return null;
			else if (m.MetaModel.Tree.NextFromRootNodes != null && m.MetaModel.Tree.NextFromRootNodes.Count > 0)
				return m.MetaModel.Tree.NextFromRootNodes[0];
			else
				return null;
		}

		public static bool IsTutorial(Model m)
		{
			if (m.ComplexitySet == null)
				return false;
			return m.ComplexitySet.Complexity == Complexity.Easy;
		}
		public static bool IsMedium(Model m)
		{
			if (m.ComplexitySet == null)
				return false;
			return m.ComplexitySet.Complexity == Complexity.Medium;
		}
		public static bool IsHard(Model m)
		{
			if (m.ComplexitySet == null)
				return false;
			return m.ComplexitySet.Complexity == Complexity.Hard;
		}

		public static bool IsFinalRacing(Model model)
		{
			bool isAnyStep = model.GameplaySteps.Count > 0;
			if(isAnyStep)
			{
				return model.GameplaySteps.Peek().RacingParams.IsFinal;
			}
			return false;
		}
		/// <summary>
		/// True when every row has been built and the root sits on the row just before the final
		/// one.
		/// </summary>
		public static bool IsOnLastStep(MetaTree tree)
		{
			return tree.Rows.Count == tree.Data.TotalRows && 
				   tree.RootNodeLineIndex == tree.Data.TotalRows - 2;
		}

		/// <summary>
		/// Returns the first node of the last row, but only after all rows exist and only if that
		/// node is the Nucleus; otherwise it returns null.
		/// </summary>
		public static Node GetFinalNode(MetaTree tree)
		{
			if (tree.Rows.Count != tree.Data.TotalRows)
				return null;

			List<Node> row = tree.Rows.LastItem();
			if (row.Count == 0)
				return null;

			Node n = row[0];

			if(IsFinal(n.MetaObject))
			{
				return n;
			}
			return null;
		}

		public static bool IsSmallTree(MetaTree tree)
		{
			return tree.Data.TotalRows <= 3;
		}
        public static MetaObjectType[] GetMetaGameTutorialRow()
        {
            return new MetaObjectType[] {
                MetaObjectType.Lysosome,
                MetaObjectType.Mitochondrion,
                MetaObjectType.Vesicle
            };
        }
        public static bool IsMetaGameTutorial(Model m)
        {
            return IsMedium(m) && m.GameplaySteps.Count == 1;
        }

        public static bool IsShootingTutorial(Model m)
        {
            return IsHard(m) && m.GameplaySteps.Count == 1;
        }
		
        public static bool IsRacingTutorial(Model m)
        {
            return IsTutorial(m) && m.GameplaySteps.Count == 2;
        }
        public static bool IsRacingControlTutorial(Model m)
        {
            return IsTutorial(m) && m.GameplaySteps.Count == 1;
        }
        /// <summary>
        /// GetRowSize gives this row 3 slots, matching the three types from GetMetaGameTutorialRow.
        /// </summary>
        public static bool IsMetaGameTutorialRow(Model m, int lineIndex)
        {
            return lineIndex == 2 &&
                   m.ComplexitySet != null &&
                   m.ComplexitySet.Complexity == Complexity.Medium;
        }
        public static bool IsBasicNode(Model m, int row) { return !m.MetaModel.Tree.Data.SpecialObjects.ContainsKey(row); } // a row that holds no special object

		/// <summary>
		/// The checks run in a fixed order: the Medium tutorial row (index 2) first, then an index
		/// past the tree (0), then the last row (1 slot). After that, small trees use {1,1,1} and
		/// others use {1,1,2..3,4..5}, and deeper rows get 3 to 5 slots. The integer Random.Range
		/// excludes its upper bound, and all three random values are drawn on every call, even when
		/// none is used.
		/// </summary>
		public static int GetRowSize(Model m, MetaTree tree, int lineIndex)
		{
			if (IsMetaGameTutorialRow(m, lineIndex))
			{
				return 3;
			}
			int[] sizeArray1 = new int[]
			{
				1, 1, 1
			};
			int[] sizeArray2 = new int[]
			{
				1, 1, Random.Range(2, 4), Random.Range(4,6)
			};
			int lastRowSize = Random.Range(3, 6);
			int finalNodeSize = 1;
			if (lineIndex >= tree.Data.TotalRows)
				return 0;

			bool isLastRow = tree.Data.TotalRows - 1 == lineIndex;
			if (isLastRow)
				return finalNodeSize;
			var sizeArray = sizeArray2;
			if (IsSmallTree(tree))
				sizeArray = sizeArray1;

			if (lineIndex < sizeArray.Length)
				return sizeArray[lineIndex];
			else
				return lastRowSize;
		}
		public static bool IsShopHidden(Model m)
		{
			return m.GameplaySteps.Count == 0;
		}

        /// <summary>
        /// Each tier unlocks once the tier below has a positive star count, while Easy is always
        /// open.
        /// </summary>
        public static bool IsComplexityAvailable(Model m, Complexity c, StaticData sd)
        {
            var history = m.PersistentModel.StarsHistory;
            if(c == Complexity.Easy)
            {
                return true;
            }
            if (c == Complexity.Medium)
            {
                return history[Complexity.Easy] > 0;
            }
            if (c == Complexity.Hard)
            {
                return history[Complexity.Medium] > 0;
            }
            if (c == Complexity.Extreme)
            {
                return history[Complexity.Hard] > 0;
            }
            return false;
        }
		public static void ApplyRacingResults(Model m, RacingResult r)
		{
			if (r == null || r.WasApplied)
				return;
			r.WasApplied = true;
		}


		public static float GetFailObjectSpeed(RacingParams dynParams, RacingGenerationParams genParams)
		{
			return genParams.FailObjectSpeed + dynParams.StepNumber * genParams.FailObjectSpeedIncreasePerStep;
		}

		public static float GetOutrunTime(Model model)
		{
			return model.Resources.Time;
		}

		public static bool IsPurchasePossible(Resources r, ItemData item)
		{
			return IsPurchasePossible(r, item.PointsCost, item.TimeCost);
		}
		/// <summary>
		/// Negative costs and null resources are refused. For example, 10 points against a balance
		/// of 10 passes, and 11 fails.
		/// </summary>
		public static bool IsPurchasePossible(Resources r, float points, float time)
		{
			bool areParamsValid = points >= 0 && time >= 0;

			return areParamsValid && 
				   r != null && 
				   points <= r.Points && 
				   time <= r.Time;
		}

		public static bool Purchase(Resources r, ItemData item, string reason)
		{
			return Purchase(r, item.PointsCost, item.TimeCost, reason);
		}
		/// <summary>
		/// Resources change only when the whole cost can be paid, and the cost is subtracted by
		/// adding negated values.
		/// </summary>
		public static bool Purchase(Resources r, float points, float time, string reason)
		{
			bool result = false;
			if(IsPurchasePossible(r, points, time))
			{
				r.Add(-points, -time, reason);
				result = true;
			}
			return result;
		}
		public static bool Purchase(Resources r, float points, float time)
		{
			return Purchase(r, points, time, string.Empty);
		}
		/// <summary>
		/// Credits rather than charges, and reports only whether resources were present.
		/// </summary>
		public static bool Withdraw(Resources r, float points, float time, string reason)
		{
			if(r != null)
				r.Add(points, time, reason);
			return r != null;
		}
		public static int GetItemsCount(Model m, ItemType type)
		{
			int count = 0;
			// A missing type leaves count at 0.
			m.ItemsCount.TryGetValue(type, out count);
			return count;
		}

        /// <summary>
        /// Adding items to the model will have an effect
        /// after changing the racing (ResourcesController will use it to modify resources)
        /// </summary>
		public static void AddItem(Model m, Item i)
		{
			// Items and ItemsCount must stay in step, since some getters scan the list and others
			// read the tally. Null items or models are ignored.
			if(i != null && m != null)
			{
				m.Items.Add(i);
				if(m.ItemsCount.ContainsKey(i.Data.Type))
				{
					m.ItemsCount[i.Data.Type]++;
				}
				else
				{
					m.ItemsCount.Add(i.Data.Type, 1);
				}
			}
		}

		//should be applied on step is ready
		public static float GetK1(Model m, StaticData sd, MetaObject obj)
		{
			// The boosts give 1.3 only when their strict threshold is met. A Mitochondrion also
			// needs at least two IncreaseAverageSpeed items, and every other case falls back to
			// the object's own K1.
			if(m != null && sd != null)
			{
				if(obj.Data.Type == MetaObjectType.Ribosome)
				{
					if (m.Resources.Points > sd.Settings.RibosomeK1BoostPointsValue)
						return 1.3f;
				}
				else if(obj.Data.Type == MetaObjectType.Mitochondrion)
				{
					int count;
					if(m.ItemsCount.TryGetValue(ItemType.IncreaseAverageSpeed, out count))
					{
						if (count >= 2)
							return 1.3f;
					}

				}
				else if(obj.Data.Type == MetaObjectType.Lysosome)
				{
					if (m.Resources.Time > sd.Settings.LysosomeK1BoostTimeValue)
						return 1.3f;
				}
			}
			return obj.Data.K1;
		}

		public static bool ApplyItem(Model m, ViewModel vm, Item item, StaticData sd)
		{
			// Each item applies once, and types not handled below are just marked applied and
			// return true.
			if (item.WasApplied)
				return false;
            string bonusReason = string.Format("item {0} bonus", item.Data.Type);

			if (item.Data.Type == ItemType.Points)
			{
				m.Resources.Add(item.Data.Value1, 0, bonusReason);
			}
			else if (item.Data.Type == ItemType.Time)
			{
				m.Resources.Add(0, item.Data.Value1, bonusReason);
			}
			else if (item.Data.Type == ItemType.FreeRandomPoints)
			{
				float random = UnityEngine.Random.value;
				// Maps a random value in [0,1] onto Value1..Value2. For example, with 10, 20 and
				// 0.25 it gives 12.5.
				random = item.Data.Value1 + random * (item.Data.Value2 - item.Data.Value1);
				m.Resources.Add(random, 0, bonusReason);
			}
			else if (item.Data.Type == ItemType.FreeRandomTime)
			{
				float random = UnityEngine.Random.value;
				random = item.Data.Value1 + random * (item.Data.Value2 - item.Data.Value1);
				m.Resources.Add(0, random, bonusReason);
			}
			else if (item.Data.Type == ItemType.FreePoints)
			{
				m.Resources.Add(item.Data.Value1, 0, bonusReason);
			}
			else if (item.Data.Type == ItemType.FreeTime)
			{
				m.Resources.Add(0, item.Data.Value1, bonusReason);
			}
			else if (item.Data.Type == ItemType.FogReveal)
			{

				// Fog clearing also touches viruses when the setting allows it, and both view
				// events fire so the view redraws.
				MetaDataGenerator.ClearMetaObjects(m, m.ComplexitySet.TreeParams, true, sd.Settings.IsFogRevealAffectVirus);
				vm.RedrawMetaObjectRequest.Invoke();
				vm.FogCleared.Invoke();
			}
			else if (item.Data.Type == ItemType.EasyFinal)
			{
				MetaDataGenerator.SetFinalRoads(m, m.ComplexitySet.TreeParams);
				vm.RedrawFinalRoadsRequest.Invoke();
			}
			Log.Debug("applying {0} done", item.Data.Type);
			item.WasApplied = true;
			return true;


		}

		public static bool IsFogVisible(Model m, Node node)
		{
			return node.MetaObject.WithFog;
		}

		public static bool IsVirusGenerationDisabled(Model m, StaticData sd)
		{
			// Virus generation stops only when fog generation is off and the fog reveal setting
			// also covers viruses.
			return IsFogGenerationDisabled(m) &&
				sd.Settings.IsFogRevealAffectVirus;
		}

		public static bool IsFogGenerationDisabled(Model m)
		{
			if (m != null)
				return m.ItemsCount.ContainsKey(ItemType.FogReveal);
			return false;
		}

		public static int GetFinalPathValue(Model m, TreeGenerationParams p)
		{
			// Owning EasyFinal drops the final path value to 0.
			if (m != null && m.ItemsCount.ContainsKey(ItemType.EasyFinal))
				return 0;
			return p.FinalPathValue;
		}

		public static bool TryToHandleCollisionWithShield(Model m, RacingParams p)
		{
			if (m == null)
				return false;
			// Only final racing uses the first FinalShield found, charging its Value1 in points.
			// The method returns false when that cost can't be paid.
			if (p.IsFinal)
			{
				foreach (var i in m.Items)
				{
					if (i.Data.Type == ItemType.FinalShield)
					{
						return Purchase(m.Resources, i.Data.Value1, 0, "FinalShield protection in final racing");
					}
				}
			}
			return false;
		}

		public static float GetObstacleDecreaseDiscount(Model m)
		{
			if (m == null)
				return 0;
			float res = 0;
			// Discounts from every Shield item add up.
			foreach (var i in m.Items)
			{
				if (i.Data.Type == ItemType.Shield)
				{
					res += i.Data.Value1;
				}
			}
			return res;
		}

		public static float GetAverageSpeedBonus(Model m)
		{
			if (m == null)
				return 0;
			// The values come from the last matching item in the list. For example, with Value1=5,
			// Value2=3, Value3=2 and four items: 5+3+2*2=12.
			int count = 0;
			ItemData first = null;
			foreach (var i in m.Items)
			{
				if (i.Data.Type == ItemType.IncreaseAverageSpeed)
				{
					count++;
					first = i.Data;
				}
			}
			if (count == 0)
				return 0;
			if (count == 1)
				return first.Value1;
			else
				return first.Value1 + first.Value2 + first.Value3 * (count - 2);
		}

		public static float GetSpeedIncreaseOnPoints(Model m)
		{
			if (m == null)
				return 0;
			float res = 0;
			foreach (var i in m.Items)
			{
				if (i.Data.Type == ItemType.Acceleration)
				{
					res += i.Data.Value1;
				}
			}
			return res;
		}

		public static int CalculateFinalScore(Model m)
		{
			if (m == null)
				return 0;
			int total = 0;
			// The mean of the per-step scores is rounded. For example, 3, 2 and 2 give 7/3≈2.33,
			// which rounds to 2.
			foreach (var i in m.GameplaySteps)
			{
				total += i.RacingResult.Score;
			}
			return Mathf.RoundToInt((float)total / m.GameplaySteps.Count);
		}

		/// <summary>
		/// fits [1, 3]
		/// </summary>
		public static int CalculateRacingScore(int failsCount, int bonusesGathered, int bonusesTotal, RacingGenerationParams p)
		{
			int S = bonusesTotal;
			int B = bonusesGathered;
			// With no bonuses placed, the gathered ratio counts as full (100).
			if(S == 0)
			{
				B = 1;
				S = 1;
			}

			// Example: 8 of 10 bonuses, 2 fails and RacingScoreFailsK=10 give 80-20=60. With S1=40
			// and S2=70 that scores 2. A score equal to S1 scores 1, because S1 must be strictly
			// exceeded.
			float score = ((float)B / (float)S) * 100 - failsCount * p.RacingScoreFailsK;
			float S1 = p.RacingScoreS1;
			float S2 = p.RacingScoreS2;

			if (score >= S2)
				return 3;
			else if (score < S2 && score > S1)
				return 2;

			return 1;

		}
		public static bool IsGameEnded(Model m)
		{
			if (m.GameplaySteps.Count > 0)
			{
				GameStep step = m.GameplaySteps.Peek();
				bool isFinalRacing = IsFinal(step.Branch);
				// The game ends when the newest step leads to the Nucleus, its result has been
				// applied and time is still above zero.
				return !IsGameFailed(m.Resources) && isFinalRacing && step.RacingResult.WasApplied;
			}
			return false;
		}
		public static bool IsGameFailed(Resources res)
		{
			return res.Time <= 0;
		}
		public static bool IsFinal(Branch b)
		{
			return b.Destination.MetaObject.Data.Type == MetaObjectType.Nucleus;
		}
		public static bool IsFinal(MetaObject mo)
		{
			return mo.Data.Type == MetaObjectType.Nucleus;
		}

	}
}
