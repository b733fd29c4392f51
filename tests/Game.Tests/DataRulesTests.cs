// The game's data and rules: static data loaded as Program loads it, the meta tree grown as
// MetaTreeController grows it, Logic's purchase, item, score and complexity rules, and saves.
using System;
using System.IO;
using System.Linq;
using App.Controllers;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it, pass or fail; with the
/// assembly's DisableTestParallelization, tests run one at a time, so the engine and
/// ActiveComponent state they share is not used by two at once.
/// </summary>
public class DataRulesTests : IDisposable
{
    // NewGame sets the shared model and data of ActiveComponent; later tests start without them.
    public void Dispose() { ActiveComponent.ResetGeneralComponents(); }

    /// <summary>
    /// Engine.Reset comes before the load because the load also reads the scene, as the StaticData
    /// test shows with a holder that supplies tree params.
    /// </summary>
    static StaticData LoadData()
    {
        Engine.Reset();
        return Program.LoadStaticData(); // config, Resources "data", LoadDataFromScene, UpdateDataFormat
    }

    // What Program.Launch and MetaTreeController.OnInit/TryApplyTreeParams do for a new game.
    static Model NewGame(StaticData sd, Complexity c, out MetaDataGenerator generator)
    {
        var m = new Model();
        Logic.FillModelWithInitialData(m);
        ActiveComponent.InitGeneralComponents(m, null, null, null, sd);
        // Also sets m.ComplexitySet and the starting points and time (20 and 60 on Easy, per the
        // purchase test); the generator's Init below reads the set's TreeParams, so this call must
        // come first.
        Logic.SelectComplexity(m, sd, c);
        generator = new GameObject("meta").AddComponent<MetaDataGenerator>();
        // Init gets the model's tree and the chosen tree parameters; the tests then call
        // FillMetaData for each row they add.
        generator.Init(m.MetaModel.Tree, m.ComplexitySet.TreeParams);
        return m;
    }

    // MetaTreeController.UpdateRootAndBuildNextStep on each visit, taking the first way on until
    // no row is left; returns the rows added.
    static int PlayToTheNucleus(Model m, MetaDataGenerator generator)
    {
        var tree = m.MetaModel.Tree;
        var root = tree.RootNode;
        // Counts only the rows this walk adds, not the root row and row 1 that NewGame leaves:
        // with MaxRows 6 the result is 4, the MaxRows - 2 the complexity test expects.
        int added = 0;
        // Twenty steps bound the walk, so a tree that never reaches a node without ways on fails
        // the test instead of hanging it.
        for (int guard = 0; guard < 20; guard++)
        {
            // Each step first drops nodes the current root can no longer reach, then asks for the
            // size of the row at index Rows.Count, the next one to add.
            MetaTreeGenerator.ClearUnreachableNodes(tree, root);
            int size = Logic.GetRowSize(m, tree, tree.Rows.Count);
            // A size of 0 adds no row this step; the walk still moves down.
            if (size > 0)
            {
                MetaTreeGenerator.AddRow(tree, size);
                // The new row is the last one, index Count - 1; each of its nodes must get data
                // and at least one branch leading into it.
                generator.FillMetaData(tree.Rows.Count - 1);
                added++;
                Assert.All(tree.Rows.Last(), n => Assert.NotNull(n.MetaObject.Data));
                Assert.All(tree.Rows.Last(), n => Assert.NotEmpty(n.FromOthers));
            }
            MetaTreeGenerator.UpdateRootNode(tree, root);
            // A root with no ways on is the last node, and the walk stops there.
            if (root.Next.Count == 0)
                return added;
            // The first way is always taken, so the walk follows one fixed path.
            root = root.Next[0].Destination;
        }
        throw new Exception("the tree never ends");
    }

    [Fact]
    public void StaticData_falls_back_to_defaults_and_binds_sets_to_params_by_name_from_json_and_scene()
    {
        Engine.Reset();
        StaticData empty;
        // An empty text fails to load but still gives a StaticData that both later steps accept
        // and that has no set for Easy.
        Assert.False(Program.LoadStaticData("", out empty));
        empty.LoadDataFromScene();
        empty.UpdateDataFormat();
        Assert.Null(empty.GetSet(Complexity.Easy));

        var holder = new GameObject("tree params").AddComponent<TreeGenerationParamsHolder>();
        holder.Params = new TreeGenerationParams { Name = "SceneTree", MaxRows = 3 };
        StaticData sd;
        // The set names its tree params SceneTree, which only the holder in the scene provides; R
        // and D are defined in the JSON itself.
        Assert.True(Program.LoadStaticData(
            "{\"ComplexitySets\":[{\"Complexity\":\"Easy\",\"TreeParamsName\":\"SceneTree\",\"RacingParamsName\":\"R\"," +
            "\"RacingObjectDistributionName\":\"D\"}],\"RacingParams\":[{\"Name\":\"R\"}],\"RacingDistributions\":[{\"Name\":\"D\",\"VirusGates\":40}]}",
            out sd));
        sd.LoadDataFromScene();
        sd.UpdateDataFormat();

        var set = sd.GetSet(Complexity.Easy);
        // Same, not Equal: the set holds the holder's own object.
        Assert.Same(holder.Params, set.TreeParams);
        Assert.Equal("R", set.RacingParams.Name);
        // VirusGates is 40 in the JSON and is expected to read as 0.4, a hundredth, after loading.
        Assert.Equal(0.4f, set.RacingObjectDistribution.Values[RacingObjectType.VirusGates], 4);
    }

    [Fact]
    public void Meta_tree_grows_from_the_data_to_a_single_nucleus_for_every_complexity()
    {
        var sd = LoadData();
        // One StaticData serves all four games; each gets its own model and generator.
        foreach (var c in new[] { Complexity.Easy, Complexity.Medium, Complexity.Hard, Complexity.Extreme })
        {
            MetaDataGenerator generator;
            var m = NewGame(sd, c, out generator);
            var tree = m.MetaModel.Tree;
            var p = m.ComplexitySet.TreeParams;
            // Row 1's first node holds the set's first object type before any play.
            Assert.Equal(p.FirstObjectType, tree.Rows[1][0].MetaObject.Data.Type);

            Assert.Equal(p.MaxRows - 2, PlayToTheNucleus(m, generator));

            Assert.Equal(p.MaxRows, tree.Rows.Count);
            var nucleus = Logic.GetFinalNode(tree);
            Assert.NotNull(nucleus);
            Assert.Single(tree.Rows.Last());
            // Every branch into the nucleus carries the set's FinalPathValue as P1.
            Assert.All(nucleus.FromOthers, b => Assert.Equal(p.FinalPathValue, b.Data.P1));
        }
    }

    [Fact]
    public void A_double_fog_and_virus_row_gets_two_different_nodes_each()
    {
        var sd = LoadData();
        var p = sd.GetSet(Complexity.Extreme).TreeParams;
        // Chained assignment sets all four fog and virus chances to 1.
        p.FogChanceOnStandardObject = p.FogChanceOnSpecialObject = p.VirusNoFogChance = p.VirusWithFogChance = 1;
        p.SecondFogChance = p.SecondVirusChance = .05f;
        p.VirusStartIndex = p.FogStartIndex; // row 3 draws two fogs and two viruses
        // Placement is drawn at random, so twenty fresh games must each give the same two-and-two
        // result.
        for (int i = 0; i < 20; i++)
        {
            MetaDataGenerator generator;
            var m = NewGame(sd, Complexity.Extreme, out generator);
            var tree = m.MetaModel.Tree;
            // Rows are added without metadata until row 3 exists; only row 3 is then filled.
            while (tree.Rows.Count < 4)
                MetaTreeGenerator.AddRow(tree, Logic.GetRowSize(m, tree, tree.Rows.Count));
            generator.FillMetaData(3);
            // Nodes are counted, not draws: the two fogs must land on two different nodes, and so
            // must the two viruses.
            Assert.Equal(2, tree.Rows[3].Count(n => n.MetaObject.WithFog));
            Assert.Equal(2, tree.Rows[3].Count(n => n.MetaObject.WithVirus));
        }
    }

    [Fact]
    public void Purchase_takes_the_price_only_when_it_can_be_paid()
    {
        var sd = LoadData();
        MetaDataGenerator generator;
        var r = NewGame(sd, Complexity.Easy, out generator).Resources;
        // Easy starts with 20 points and 60 seconds.
        Assert.Equal(20, r.Points);
        Assert.Equal(60, r.Time);

        // 30 points against 20 fails and takes nothing.
        Assert.False(Logic.Purchase(r, sd.GetItemData(ItemType.EasyFinal), "shop")); // 30 points
        Assert.Equal(20, r.Points);
        Assert.True(Logic.Purchase(r, sd.GetItemData(ItemType.Acceleration), "shop")); // 15 points
        Assert.True(Logic.Purchase(r, sd.GetItemData(ItemType.Points), "shop")); // 5 s
        // 20 - 15 leaves 5 points; the Points item cost 5 of the 60 seconds.
        Assert.Equal(5, r.Points);
        Assert.Equal(55, r.Time);
        // The overload taking plain numbers refuses -10 and leaves the 5 points.
        Assert.False(Logic.Purchase(r, -10, 0));
        Assert.Equal(5, r.Points);
    }

    [Fact]
    public void Items_apply_once_and_change_resources_fog_and_the_final_road()
    {
        var sd = LoadData();
        MetaDataGenerator generator;
        var m = NewGame(sd, Complexity.Easy, out generator);
        // The full tree is needed for EasyFinal, which changes the branches into the nucleus.
        PlayToTheNucleus(m, generator);
        var vm = new ViewModel();
        // Each call makes a new Item from the data, adds it to the model and returns it for
        // ApplyItem.
        Func<ItemType, Item> add = t => { var i = new Item { Data = sd.GetItemData(t) }; Logic.AddItem(m, i); return i; };

        var protein = add(ItemType.Points); // +30 points
        Assert.True(Logic.ApplyItem(m, vm, protein, sd));
        // A second apply of the same item is refused, so the points stay at 20 + 30 = 50.
        Assert.False(Logic.ApplyItem(m, vm, protein, sd));
        Assert.Equal(50, m.Resources.Points);
        Logic.ApplyItem(m, vm, add(ItemType.Time), sd); // +10 s
        Assert.Equal(70, m.Resources.Time);
        // 50 plus 5 to 15 gives 55 to 65.
        Logic.ApplyItem(m, vm, add(ItemType.FreeRandomPoints), sd); // 5..15 points
        Assert.InRange(m.Resources.Points, 55, 65);

        add(ItemType.IncreaseAverageSpeed);
        add(ItemType.IncreaseAverageSpeed);
        Assert.Equal(2, Logic.GetItemsCount(m, ItemType.IncreaseAverageSpeed));
        // Two of the same item give 3.5, not 4: the second adds 1.5 to the first's 2.
        Assert.Equal(3.5f, Logic.GetAverageSpeedBonus(m), 4); // 2 + 1.5

        var tree = m.MetaModel.Tree;
        // Marks the root with fog and virus so the reveal has something to clear; afterwards no
        // node in any row has either, and new fog is turned off.
        tree.RootNode.MetaObject.WithFog = tree.RootNode.MetaObject.WithVirus = true;
        Logic.ApplyItem(m, vm, add(ItemType.FogReveal), sd);
        Assert.All(tree.Rows.SelectMany(row => row), n => Assert.False(n.MetaObject.WithFog || n.MetaObject.WithVirus));
        Assert.True(Logic.IsFogGenerationDisabled(m));

        Logic.ApplyItem(m, vm, add(ItemType.EasyFinal), sd);
        Assert.All(Logic.GetFinalNode(tree).FromOthers, b => Assert.Equal(0, b.Data.P1));
    }

    [Fact]
    public void Racing_score_is_three_two_or_one_stars_at_the_S2_and_S1_thresholds()
    {
        var p = new RacingGenerationParams(); // S1 30, S2 60, 10 per fail
        // Score is 100 times collected over all bonuses minus 10 per fail: 100 - 40 = 60 reaches
        // S2 exactly and gives three stars.
        Assert.Equal(3, Logic.CalculateRacingScore(4, 10, 10, p)); // 60
        Assert.Equal(2, Logic.CalculateRacingScore(5, 10, 10, p)); // 50
        Assert.Equal(1, Logic.CalculateRacingScore(7, 10, 10, p)); // 30 is not above S1
        Assert.Equal(2, Logic.CalculateRacingScore(0, 5, 10, p)); // half the bonuses: 50
        Assert.Equal(2, Logic.CalculateRacingScore(5, 0, 0, p)); // no bonuses counts as all: 100 - 50
    }

    [Fact]
    public void Complexity_opens_with_stars_of_the_one_before_and_is_chosen_once()
    {
        var sd = LoadData();
        var m = new Model();
        Logic.FillModelWithInitialData(m);
        // A fresh model opens only Easy; Medium opens once Easy has stars (2 here), and Hard still
        // waits on stars for Medium.
        Assert.True(Logic.IsComplexityAvailable(m, Complexity.Easy, sd));
        Assert.False(Logic.IsComplexityAvailable(m, Complexity.Medium, sd));
        m.PersistentModel.StarsHistory[Complexity.Easy] = 2;
        Assert.True(Logic.IsComplexityAvailable(m, Complexity.Medium, sd));
        Assert.False(Logic.IsComplexityAvailable(m, Complexity.Hard, sd));

        Logic.SelectComplexity(m, sd, Complexity.Medium);
        // Only the first selection counts: Hard is ignored and the resources stay Medium's 15
        // points and 50 seconds.
        Logic.SelectComplexity(m, sd, Complexity.Hard);
        Assert.Equal(Complexity.Medium, m.ComplexitySet.Complexity);
        Assert.Equal(15, m.Resources.Points);
        Assert.Equal(50, m.Resources.Time);
    }

    [Fact]
    public void Saves_outlast_a_run_and_a_missing_or_broken_save_reads_as_none()
    {
        // A unique temp file, so the test never reads a save left by another run.
        var file = Path.Combine(Path.GetTempPath(), "game-prefs-" + Guid.NewGuid().ToString("N") + ".json");
        var before = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
        // GAME_PREFS_FILE points PlayerPrefs at that file; the old value is kept for the finally
        // block.
        Environment.SetEnvironmentVariable("GAME_PREFS_FILE", file);
        try
        {
            PlayerPrefs.Reload();
            // No file yet, so Load returns null.
            Assert.Null(ClientDataController.Load());

            var saved = new PersistentModel { LaunchNumber = 3 };
            saved.StarsHistory[Complexity.Medium] = 2;
            saved.PlayedAssistantEvents.Add(AssistantEvent.BeginRacing);
            ClientDataController.Save(saved);
            PlayerPrefs.Reload(); // a new run reads the file again

            var loaded = ClientDataController.Load();
            Assert.Equal(3, loaded.LaunchNumber);
            Assert.Equal(2, loaded.StarsHistory[Complexity.Medium]);
            // A complexity never saved reads as 0, and IsViewControlEnabled, never set, comes back
            // true.
            Assert.Equal(0, loaded.StarsHistory[Complexity.Hard]);
            Assert.True(loaded.IsViewControlEnabled);
            Assert.Equal(new[] { AssistantEvent.BeginRacing }, loaded.PlayedAssistantEvents);

            // Text that is not JSON under the save's key makes Load return null, the same as no
            // save.
            PlayerPrefs.SetString("NIVALVR_R2_KEY", "{not json");
            Assert.Null(ClientDataController.Load());
        }
        finally
        {
            // Restoring the variable (null removes it) and reloading return PlayerPrefs to its
            // earlier file before the temp file is deleted.
            Environment.SetEnvironmentVariable("GAME_PREFS_FILE", before);
            PlayerPrefs.Reload();
            File.Delete(file);
        }
    }
}
