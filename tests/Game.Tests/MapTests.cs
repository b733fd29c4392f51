// The start menu's difficulty choice, the strategy map and its shop, played through the player.
using System;
using System.Linq;
using App.Controllers;
using App.Data;
using App.Models;
using UnityEngine;
using Xunit;

public class MapTests
{
    static Model M { get { return GameRun.Model; } }

    // A new game up to the difficulty screen; with `unlocked` the save holds a won Easy game.
    static GameRun ToDifficulty(bool unlocked = false)
    {
        if (unlocked)
        {
            new GameRun(); // a first run, whose save the next one reads
            var saved = new PersistentModel { LaunchNumber = 1 };
            saved.StarsHistory[Complexity.Easy] = 1;
            ClientDataController.Save(saved);
        }
        var run = new GameRun(keepSaves: unlocked);
        Assert.True(run.RunUntil(() => M != null && M.State == ScenarioState.StartMenu));
        run.Do("wait 2", "click Carousel/StartButton", "wait 3");
        return run;
    }

    // Until the new root is drawn and the nodes take clicks.
    static void WaitForMap(GameRun run)
    {
        Assert.True(run.RunUntil(() => M.State == ScenarioState.MetaStrategy));
        Assert.True(run.RunUntil(() => ClickableObject.IsActive, 20));
    }

    // Go to the next row's first node and play its race to the end.
    static void Race(GameRun run)
    {
        run.Do("click Ribosome_row1index0", "click OgranelleOvertip/GoButtonSelect");
        Assert.True(run.RunUntil(() => M.State == ScenarioState.Racing, 10));
        Assert.True(run.RunUntil(() => M.GameplaySteps.Peek().RacingResult != null && M.GameplaySteps.Peek().RacingResult.WasApplied, 150));
    }

    static bool Shown(string name) { return GameObject.Find(name) != null; }

    [Fact]
    public void A_difficulty_chosen_by_gaze_sets_its_resources_and_opens_the_map_and_a_locked_one_does_not_react()
    {
        var run = ToDifficulty();
        run.Do("click DifficultyScreen/NormalButton", "wait 2"); // locked: Easy has no stars yet
        OVRSwitcher.Switch(OVRSwitcher.OVRMode.OVR); // the headset: buttons are pressed by looking at them
        var locked = run.Do("gaze DifficultyScreen/NormalButton", "wait 2", "show");
        Assert.DoesNotContain("RadialProgress", locked);
        Assert.Null(M.ComplexitySet);
        Assert.Equal(ScenarioState.StartMenu, M.State);

        var dwell = run.Do("gaze DifficultyScreen/EasyButton", "wait 0.5", "show");
        Assert.Contains("CameraUI/RadialProgress [image] fill 0.5", dwell);
        Assert.Null(M.ComplexitySet);
        WaitForMap(run);
        Assert.Equal("metagame", Application.loadedLevelName);
        Assert.Equal(Complexity.Easy, M.ComplexitySet.Complexity);
        Assert.Equal(60, M.Resources.Time);
        Assert.Equal(20, M.Resources.Points);

        // on the map a node is chosen by looking at it too, once the aim has faded back in
        var overtip = run.Do("wait 2", "gaze Ribosome_row1index0", "wait 1.5", "show");
        Assert.Contains("OgranelleOvertip/Name: \"Ribosome\"", overtip);
        Assert.Contains("OgranelleOvertip/GoButtonSelect [button]", overtip);
        Assert.Contains("CameraUI/Aim", overtip); // the aim stays for the Go button
        run.Do("gaze OgranelleOvertip/GoButtonSelect", "wait 1.5");
        Assert.True(run.RunUntil(() => M.State == ScenarioState.Racing, 10));
    }

    [Fact]
    public void A_next_row_node_chosen_on_the_map_pushes_its_game_step_and_starts_the_race()
    {
        var run = ToDifficulty(unlocked: true);
        run.Do("click DifficultyScreen/NormalButton");
        WaitForMap(run);
        var tree = M.MetaModel.Tree;
        Assert.Equal(Logic.GetMetaGameTutorialRow(), tree.Rows[2].Select(n => n.MetaObject.Data.Type).ToArray());
        var map = run.Screen();
        Assert.Contains("LeftCounter/Counter: \"50.0\"", map);
        Assert.Contains("RightCounter/Counter: \"15\"", map);

        // a node beyond the next row shows what it is, without Go; fog hides it; a virus is told
        var far = run.Do("click Lysosome_row2index0", "wait 1", "show");
        Assert.Contains("OgranelleOvertip/Name: \"Lysosome\"", far);
        Assert.Contains(": \"+10 s lead over the virus\"", far);
        Assert.DoesNotContain("GoButtonSelect", far);
        Assert.DoesNotContain("OgranelleOvertip/Virus", far);
        tree.Rows[2][2].MetaObject.WithFog = true;
        var fog = run.Do("click Vesicle_row2index2", "wait 1", "show");
        Assert.Contains("OgranelleOvertip/Name: \"Unknown\"", fog);
        Assert.Contains("OgranelleOvertip/Desc: \"Fog hides this organelle.\"", fog);
        Assert.Contains("OgranelleOvertip/ItemDesc1: \"Upgrades unknown\"", fog);
        var ribosome = tree.Rows[1][0];
        ribosome.MetaObject.WithVirus = true;
        Assert.Contains("OgranelleOvertip/Virus", run.Do("click Ribosome_row1index0", "wait 1", "show"));

        run.Do("click OgranelleOvertip/GoButtonSelect");
        Assert.True(run.RunUntil(() => M.State == ScenarioState.Racing, 10));
        Assert.Equal("racing", Application.loadedLevelName);
        var step = M.GameplaySteps.Single();
        Assert.Same(ribosome, step.Node);
        Assert.Same(tree.Rows[0][0].Next.Single(), step.Branch);
        Assert.True(step.NodeWithVirus);
        Assert.Equal(step.Branch.Data.P1, step.RacingParams.PathComplexity);
        Assert.Equal(0, step.RacingParams.StepNumber);
        Assert.False(step.RacingParams.IsFinal);
    }

    [Fact]
    public void An_item_bought_in_the_shop_after_a_race_takes_its_price_and_is_kept_for_the_race()
    {
        var run = ToDifficulty();
        run.Do("click DifficultyScreen/EasyButton");
        WaitForMap(run);
        Race(run);
        Assert.True(run.RunUntil(() => Shown("ShopScreen")));
        // the tutorial's shop: the engine upgrade only, and no way out but buying
        var shop = run.Screen();
        Assert.Contains("ShopScreen/Item2/Name: \"Engine upgrade\"", shop);
        Assert.Contains("ShopScreen/Item2/PriceCounter: \"10\"", shop);
        Assert.DoesNotContain("ShopScreen/Item1", shop);
        Assert.DoesNotContain("CloseButton", shop);
        var points = M.Resources.Points;

        var after = run.Do("click ShopScreen/Item2/BuyButtonSelect", "wait 1", "show");
        Assert.Equal(points - 10, M.Resources.Points);
        Assert.Equal(ItemType.IncreaseAverageSpeed, M.Items.Single().Data.Type);
        Assert.Equal(1, Logic.GetItemsCount(M, ItemType.IncreaseAverageSpeed));
        Assert.Equal(2, Logic.GetAverageSpeedBonus(M));
        Assert.Contains("RightCounter/Counter: \"" + (points - 10) + "\"", after);
        Assert.DoesNotContain("ShopScreen", after);
        Assert.Contains("BottomButton/Button [button] (disabled)", after);
    }

    [Fact]
    public void With_too_few_resources_a_purchase_is_refused_and_a_closeable_shop_closes_and_reopens()
    {
        var run = ToDifficulty(unlocked: true);
        run.Do("click DifficultyScreen/NormalButton");
        WaitForMap(run);
        M.MetaModel.Tree.Rows[1][0].MetaObject.WithVirus = true;
        Race(run);
        M.Resources.Time = 8; // 8 s left after the race; landing on the virus takes 5 more
        Assert.True(run.RunUntil(() => Shown("MetaStatus"))); // the steps of the way, once back
        Assert.True(run.RunUntil(() => run.Screen().Contains("MetaStatus/Status: \"2/4\""), 5)); // the row reached
        Assert.True(run.RunUntil(() => Shown("ShopScreen")));
        Assert.Contains("meta object with virus", run.Log);
        Assert.Equal(3, M.Resources.Time);
        var points = M.Resources.Points;

        var shop = run.Screen();
        Assert.Contains("ShopScreen/Item1/Name: \"Protein pack\"", shop);
        Assert.Contains("ShopScreen/Item1/BuyButtonSelect [button] (disabled)", shop); // costs 5 s
        Assert.Contains("ShopScreen/Item2/BuyButtonSelect [button]" + Environment.NewLine, shop);
        run.Do("click ShopScreen/Item1/BuyButtonSelect", "wait 1");
        Assert.Equal(3, M.Resources.Time);
        Assert.Equal(points, M.Resources.Points);
        Assert.Empty(M.Items);
        Assert.True(Shown("ShopScreen"));

        Assert.DoesNotContain("ShopScreen", run.Do("click ShopScreen/Item2/CloseButton", "wait 1", "show"));
        Assert.True(run.RunUntil(() => App.Views.SingleView.Locked == null, 30)); // the map's how-to may play first
        Assert.Contains("ShopScreen/Item2/Name: \"Lucky find\"", run.Do("click BottomButton/Button", "wait 1", "show"));

        // a root with three items offers two of any of them
        var tree = M.MetaModel.Tree;
        var items = tree.RootNode.MetaObject.Data.Items;
        items.Add(tree.Rows.SelectMany(row => row).SelectMany(n => n.MetaObject.Data.Items).First(i => !items.Contains(i)));
        var offered = new System.Collections.Generic.List<ItemData>();
        for (int i = 0; i < 10; i++)
        {
            tree.OnRootUpdated.Invoke(); // as the map does on each new root
            offered.AddRange(M.MetaModel.AvailableItems.Select(a => a.Data));
        }
        Assert.Contains(items[2], offered);
    }
}
