/*
 * Drives crafting and combining through HUD command lines and checks the bag afterwards through
 * the ItemSceneTest helpers, with each case calling StartSinglePlayer first. Crafting cases pick a
 * tab and a recipe slot, either on the HUD crafting panel or on a placed workbench's own panel,
 * and then press Craft. Combine cases either open the recipe list by using the combo book from
 * hotkey 4, or fill the combine panel's two slots by dragging. Each roll is fixed by seeding
 * UnityEngine.Random just before Combine is clicked, and a second of game time is run before the
 * result is checked.
 */
using UnityEngine;
using Xunit;

public class CraftingTests : ItemSceneTest
{
    /// <summary>
    /// Path of the combine panel's recipe list, the list that using the combo book opens.
    /// </summary>
    const string RecipeBook = "HUD/InGame/Combine/RecipeList";

    /// <summary>
    /// Uses activeInHierarchy, so a control under a hidden panel counts as not shown even when its
    /// own flag is on.
    /// </summary>
    static bool Shown(string path)
    {
        return Program.Find(path).activeInHierarchy;
    }

    /// <summary>
    /// GetComponentsInChildren with true also returns inactive slots, so the array has one entry
    /// per recipe slot and each entry tells whether that slot is switched on.
    /// </summary>
    static bool[] RecipesShown(CraftingManager crafting)
    {
        return System.Array.ConvertAll(crafting.GetComponentsInChildren<UI_CraftSlot>(true), s => s.gameObject.activeSelf);
    }

    [Fact]
    public void CraftUsesTheMaterialsAndAddsTheProduct()
    {
        StartSinglePlayer();
        Input("HUD/InGame/CraftingButton Click");
        Input("HUD/InGame/Crafting/Panel/Others Click");
        Input("HUD/InGame/Crafting/Panel/List/CraftSlot(Clone) Click");
        Input("HUD/InGame/Crafting/Panel/Craft Click");
        // With no materials, Craft only posts the message; slot 4, the first bag slot after the
        // starter items, stays empty (-1).
        Assert.Equal(Definitions.kMissingMaterialsText, Message);
        Assert.Equal(-1, Id(4));

        // Wood lands in slot 4 and stone in slot 5. The recipe takes 2 wood and 1 stone: 3 - 2
        // leaves 1 wood in slot 4, and the axe takes slot 5, which the used stone freed.
        Bag.AddToInventory(Catalogue.Wood, 3);
        Bag.AddToInventory(Catalogue.Stone, 1);
        Input("HUD/InGame/Crafting/Panel/Craft Click");
        Assert.Equal(1, Qty(4));
        Assert.False(Bag.HaveItems(Catalogue.Stone.id, 1));
        Assert.Equal(Catalogue.Axe.id, Id(5));

        // The list's second recipe (#1), the spike trap.
        Bag.AddToInventory(Catalogue.Wood, 2);
        // Added to the 1 wood left over, this gives 3 wood for the trap.
        Input("HUD/InGame/Crafting/Panel/List/CraftSlot(Clone)#1 Click");
        Input("HUD/InGame/Crafting/Panel/Craft Click");
        Assert.True(Bag.HaveItems(Catalogue.SpikeTrap.id, 1));
    }

    [Fact]
    public void CraftRefusesAFullInventoryAndTheTabsShowTheirKindOnly()
    {
        StartSinglePlayer();
        // Held so that every recipe slot's state can be read after each tab click.
        CraftingManager crafting = Game.hud.crafting;
        Input("HUD/InGame/CraftingButton Click");
        Input("HUD/InGame/Crafting/Panel/Weapons Click");
        // No true in the array means the Weapons tab hides every recipe slot here; no false after
        // Others means that tab shows all of them.
        Assert.DoesNotContain(true, RecipesShown(crafting));
        Input("HUD/InGame/Crafting/Panel/Others Click");
        Assert.DoesNotContain(false, RecipesShown(crafting));

        Bag.AddToInventory(Catalogue.Wood, 2);
        // Stone fills every free slot after the wood, so the axe has nowhere to go.
        AddUntilFull(Catalogue.Stone);
        Input("HUD/InGame/Crafting/Panel/List/CraftSlot(Clone) Click");
        Input("HUD/InGame/Crafting/Panel/Craft Click");
        Assert.Equal(Definitions.kInventoryFullText, Message);
        Assert.True(Bag.HaveItems(Catalogue.Wood.id, 2));
        // HaveItems with 2 checks for a crafted axe beside the starter one.
        Assert.False(Bag.HaveItems(Catalogue.Axe.id, 2));
    }

    [Fact]
    public void APlacedWorkbenchOpensItsOwnRecipes()
    {
        StartSinglePlayer();
        // Using the workbench from hotkey 4 places it and empties that slot.
        Bag.AddToInventory(Catalogue.Workbench, 1);
        UseHotkey(4);
        Assert.Equal(-1, Id(4));

        // A tool's swing at the bench opens it.
        Input("HUD/InGame/Inventory/Hotkeys/Slot_1 Down");
        // Half a second lets the switch to the starter axe in hotkey 1 finish before the swing.
        Host.Run(0.5f);
        Input("HUD/InGame/Attack Down");
        Input("HUD/InGame/Attack Up");
        const string bench = "HUD/InGame/WorkbenchCrafting(Clone)";
        // The bench opens its own cloned panel, not the HUD's crafting panel.
        Assert.True(Shown(bench + "/Panel"));
        Assert.False(Shown("HUD/InGame/Crafting/Panel"));

        // 1 wood goes to slot 4 and 3 stone to slot 5. The bench's Others tab has no recipe and
        // its Weapons tab has the sword, which uses all of both, so the sword takes slot 4.
        Bag.AddToInventory(Catalogue.Wood, 1);
        Bag.AddToInventory(Catalogue.Stone, 3);
        Input(bench + "/Panel/Others Click");
        Assert.False(Shown(bench + "/Panel/List/CraftSlot(Clone)"));
        Input(bench + "/Panel/Weapons Click");
        Input(bench + "/Panel/List/CraftSlot(Clone) Click");
        Input(bench + "/Panel/Craft Click");
        Assert.Equal(Catalogue.Sword.id, Id(4));
        Assert.False(Bag.HaveItems(Catalogue.Stone.id, 1));
    }

    // The combo book in hotkey 4, then its list's only (Basic) recipe chosen: Sword + Stone.
    static void ChooseFromTheBook()
    {
        Bag.AddToInventory(Catalogue.ComboBook, 1);
        Bag.AddToInventory(Catalogue.Stone, 2);
        UseHotkey(4);
        // Clicking the row loads the recipe's pair into the combine panel, whose title then names
        // the product.
        Input(RecipeBook + "/List/CombineRow(Clone) Click");
    }

    [Fact]
    public void CombiningWithTheBookGivesTheProductAndTakesTheItems()
    {
        StartSinglePlayer();
        Bag.AddToInventory(Catalogue.ComboBook, 1);
        UseHotkey(4);
        Assert.True(Shown(RecipeBook + "/List/CombineRow(Clone)"));
        Assert.Equal("ComboBook", Game.hud.combine.combineListTitle.text);
        // Asking for the Advanced tier hides the row, so the one listed recipe is not Advanced.
        Game.hud.ShowComboBook(CombineTier.Advanced);
        Assert.False(Shown(RecipeBook + "/List/CombineRow(Clone)"));

        // The stones go to slot 5, after the book in slot 4.
        Bag.AddToInventory(Catalogue.Stone, 2);
        UseHotkey(4);
        Input(RecipeBook + "/List/CombineRow(Clone) Click");
        Assert.Equal("GreatSword", Game.hud.combine.title.text);
        Assert.Equal("Success chance: 40% (+50%)", Game.hud.combine.success.text);

        // Rolls 73: under 40 + 50 for the book.
        Random.InitState(0);
        // Combine is clicked right after the seed, and a second of game time passes before the bag
        // is checked.
        Input("HUD/InGame/Combine/Panel/Combine Click");
        Host.Run(1f);
        Assert.True(Bag.HaveItems(Catalogue.GreatSword.id, 1));
        Assert.False(Bag.HaveItems(Catalogue.Sword.id, 1));
        // 1 of the 2 stones in slot 5 is used, along with the sword.
        Assert.Equal(1, Qty(5));
    }

    [Fact]
    public void AFailedRollGivesTheFailItemAndAScrollRaisesTheChance()
    {
        StartSinglePlayer();
        ChooseFromTheBook();
        // Rolls 91: over 40 + 50.
        Random.InitState(8);
        // The same seed is used again for the retry below, so only the changed chance differs
        // between the two combines.
        Input("HUD/InGame/Combine/Panel/Combine Click");
        Host.Run(1f);
        Assert.Equal(Definitions.kCombineFailed, Message);
        Assert.True(Bag.HaveItems(Catalogue.FailItem.id, 1));
        Assert.False(Bag.HaveItems(Catalogue.Sword.id, 1));
        // Even the failed roll uses the sword and one stone.
        Assert.Equal(1, Qty(5));

        Bag.AddToInventory(Catalogue.Sword, 1);
        Bag.AddToInventory(Catalogue.CombineScroll, 1);
        UseHotkey(4);
        Input(RecipeBook + "/List/CombineRow(Clone) Click");
        // The scroll's slot depends on which slots the failed combine freed, so it is looked up
        // rather than fixed.
        int scroll = Bag.SlotIndexWithItemQuantity(Catalogue.CombineScroll.id, 1);
        Drag(Slot(scroll), "HUD/InGame/Combine/Panel/Scroll");
        // The scroll adds 35 on top of the book's 50, giving 85.
        Assert.Equal("Success chance: 40% (+85%)", Game.hud.combine.success.text);
        // The seed that failed above now succeeds with the larger bonus; the scroll and the last
        // stone are used.
        Random.InitState(8);
        Input("HUD/InGame/Combine/Panel/Combine Click");
        Host.Run(1f);
        Assert.True(Bag.HaveItems(Catalogue.GreatSword.id, 1));
        Assert.False(Bag.HaveItems(Catalogue.CombineScroll.id, 1));
        Assert.False(Bag.HaveItems(Catalogue.Stone.id, 1));
    }

    [Fact]
    public void ABookRecipeWithoutTheBookIsRefusedAndAnUnknownPairTurnsToTheFailItem()
    {
        StartSinglePlayer();
        Bag.AddToInventory(Catalogue.Stone, 1);
        Bag.AddToInventory(Catalogue.Wood, 1);
        Input("HUD/InGame/CombineButton Click");
        // Without the book, the panel is filled by hand: slot 0 holds the starter sword and slot 4
        // the stone.
        Drag(Slot(0), "HUD/InGame/Combine/Panel/Slot1");
        Drag(Slot(4), "HUD/InGame/Combine/Panel/Slot2");
        Assert.Equal("GreatSword", Game.hud.combine.title.text);
        Input("HUD/InGame/Combine/Panel/Combine Click");
        // The pair is known as a book recipe, but with no combo book the combine is refused and
        // the sword stays.
        Assert.Equal("Missing ComboBook", Message);
        Assert.True(Bag.HaveItems(Catalogue.Sword.id, 1));

        // Wood from slot 5 replaces the sword in Slot1; stone and wood match no recipe, so no
        // chance is shown.
        Drag(Slot(5), "HUD/InGame/Combine/Panel/Slot1");
        Assert.Equal(Definitions.kCombineUnknown, Game.hud.combine.title.text);
        Assert.Equal("???", Game.hud.combine.success.text);
        // An unknown pair needs no book: both items are used and the fail item is given.
        Input("HUD/InGame/Combine/Panel/Combine Click");
        Host.Run(1f);
        Assert.True(Bag.HaveItems(Catalogue.FailItem.id, 1));
        Assert.False(Bag.HaveItems(Catalogue.Stone.id, 1));
        Assert.False(Bag.HaveItems(Catalogue.Wood.id, 1));
    }
}
