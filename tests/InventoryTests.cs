/*
 * Checks the bag, equipment, sell screen, chest and saves through HUD command lines and direct
 * InventoryManager calls, with each case starting a single-player game first. ItemSceneTest wraps
 * the HUD paths and the manager so cases read slots by index. An empty slot reads id -1, and new
 * items take the first free slot from 4 on. A drag is a press on the source, an Enter on the
 * target and a release on the source. Saving cases relaunch with Launch and reopen the character
 * slot, so only what the game wrote to ES2 comes back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Helpers for the bag, chest, crafting and combine tests: the hero starts with Sword, Axe, Pickaxe
// and Apple in bag slots 0 to 3 (slots 0 to 4 are also the hotkeys).
public abstract class ItemSceneTest : SceneTest
{
    /// <summary>
    /// Read from Game.hud on each call, so after a Launch it reaches the new scene's inventory.
    /// </summary>
    protected static InventoryManager Bag
    {
        get { return Game.hud.inventory; }
    }

    /// <summary>
    /// Text of the HUD message line, where refusals such as a full bag or missing materials are
    /// posted.
    /// </summary>
    protected static string Message
    {
        get { return Game.hud.message.text.text; }
    }

    protected static string Slot(int i)
    {
        return "HUD/InGame/Inventory/Bag/Slot_" + i;
    }

    /// <summary>
    /// Item id in the slot; an empty slot reads -1.
    /// </summary>
    protected static int Id(int slot)
    {
        return Bag.InventorySlotItemId(slot);
    }

    protected static int Qty(int slot)
    {
        return Bag.InventorySlotItemQty(slot);
    }

    /// <summary>
    /// The release goes to the source, as a pointer's does, so the target is known only from the
    /// Enter sent before it.
    /// </summary>
    protected static void Drag(string from, string to)
    {
        Input(from + " Down");
        Input(to + " Enter");
        Input(from + " Up");
    }

    /// <summary>
    /// A press and release on the same slot selects it; the split and drop buttons act on the
    /// selected slot.
    /// </summary>
    protected static void Select(int slot)
    {
        Input(Slot(slot) + " Down");
        Input(Slot(slot) + " Up");
    }

    // Takes the hotkey's item in hand, lets the switch delay pass and presses attack once.
    protected static void UseHotkey(int slot)
    {
        Input("HUD/InGame/Inventory/Hotkeys/Slot_" + slot + " Down");
        Host.Run(0.5f);
        Input("HUD/InGame/Attack Down");
        Input("HUD/InGame/Attack Up");
    }

    protected static void AddUntilFull(ItemAsset item)
    {
        // Each call asks for one full stack with the third argument true; the loop stops at the
        // first refusal, which the tests take as the bag being full.
        while (Bag.AddToInventory(item, item.stackSize, true))
        {
        }
    }
}

public class InventoryTests : ItemSceneTest
{
    [Fact]
    public void AddStacksUpToTheStackSizeThenTakesAnEmptySlotUntilFull()
    {
        StartSinglePlayer();
        // Wood stacks to 20: the 15 and the 5 fill slot 4, so the next 1 opens slot 5.
        Assert.True(Bag.AddToInventory(Catalogue.Wood, 15));
        Assert.True(Bag.AddToInventory(Catalogue.Wood, 5));
        Assert.True(Bag.AddToInventory(Catalogue.Wood, 1));
        Assert.Equal(20, Qty(4));
        Assert.Equal(1, Qty(5));
        Assert.Equal("20", Program.Find(Slot(4) + "/Quantity").GetComponent<UnityEngine.UI.Text>().text);
        // The sword does not stack with the starter sword, so it takes slot 6, the next free slot.
        Assert.True(Bag.AddToInventory(Catalogue.Sword, 1));
        Assert.Equal(Catalogue.Sword.id, Id(6));

        // A stack with room wins over an earlier empty slot.
        Bag.RemoveItems(Catalogue.Axe.id, 1);
        // The 1 starter apple plus these 2 gives 3 in slot 3, and slot 1 stays empty (-1).
        Assert.True(Bag.AddToInventory(Catalogue.Apple, 2));
        Assert.Equal(3, Qty(3));
        Assert.Equal(-1, Id(1));

        // A zero amount and a null item are both refused.
        Assert.False(Bag.AddToInventory(Catalogue.Apple, 0));
        Assert.False(Bag.AddToInventory(null, 1));
        // Gems go to the wallet, not to a slot.
        Assert.True(Bag.AddToInventory(Catalogue.Gem, 3));
        Assert.Equal("3", Game.hud.uiGems.inGameGemCount.text);
        Assert.False(Bag.HaveItems(Catalogue.Gem.id, 1));

        // Stone fills every free slot, so meat has nowhere to go. The 19 wood still fits onto the
        // 1 in slot 5 (1 + 19 = 20), after which even 1 more wood is refused.
        AddUntilFull(Catalogue.Stone);
        Assert.False(Bag.AddToInventory(Catalogue.Meat, 1));
        Assert.True(Bag.AddToInventory(Catalogue.Wood, 19));
        Assert.Equal(20, Qty(5));
        Assert.False(Bag.AddToInventory(Catalogue.Wood, 1));
    }

    [Fact]
    public void AnAmountOverTheStackSizeTakesAWholeSlotAndTheFifthTimeFlagsThePlayer()
    {
        StartSinglePlayer();
        // With the third argument true, 21 wood, one over the stack size, is put whole into a new
        // slot: slots 4, 5, 6 and 7 on the four passes.
        for (int i = 0; i < 4; i++)
        {
            Assert.True(Bag.AddToInventory(Catalogue.Wood, 21, true));
            Assert.Equal(21, Qty(4 + i));
        }
        Assert.False(GameController.fingHacker);
        // The fifth such add still succeeds, but it sets fingHacker and writes the confirmhack
        // mark to ES2, which LaunchTests shows a later launch reads back.
        Assert.True(Bag.AddToInventory(Catalogue.Wood, 21, true));
        Assert.True(GameController.fingHacker);
        Assert.True(ES2.Exists(Definitions.m_CharacterSavePath + "&tag=confirmhack"));
    }

    [Fact]
    public void RemoveItemsDrainsTheLastStacksFirst()
    {
        StartSinglePlayer();
        // Three stacks: 20 in slot 4, 20 in slot 5 and 5 in slot 6.
        Bag.AddToInventory(Catalogue.Wood, 20);
        Bag.AddToInventory(Catalogue.Wood, 20);
        Bag.AddToInventory(Catalogue.Wood, 5);

        // The 8 is taken from the end: all 5 of slot 6, then 3 from slot 5, leaving 20, 17 and 0.
        Assert.True(Bag.RemoveItems(Catalogue.Wood.id, 8));
        Assert.Equal(new[] { 20, 17, 0 }, new[] { Qty(4), Qty(5), Qty(6) });
        // Taking exactly the last stack works but answers false.
        Assert.False(Bag.RemoveItems(Catalogue.Wood.id, 17));
        // Slot 5 is now empty, so only the 20 wood in slot 4 is left.
        Assert.Equal(-1, Id(5));
        // Short of the amount: the stacks are emptied all the same.
        Assert.False(Bag.RemoveItems(Catalogue.Wood.id, 30));
        Assert.False(Bag.HaveItems(Catalogue.Wood.id, 1));

        // Not stackable: the answer is whether another copy is left.
        Bag.AddToInventory(Catalogue.Sword, 1);
        // The later copy, in slot 4, is the one removed; slot 0 keeps the starter sword.
        Assert.True(Bag.RemoveItems(Catalogue.Sword.id, 1));
        Assert.Equal(Catalogue.Sword.id, Id(0));
        Assert.Equal(-1, Id(4));
        Assert.False(Bag.RemoveItems(Catalogue.Sword.id, 1));
    }

    [Fact]
    public void SplitButtonsTakeOneTenHundredOrThousandIntoAnEmptySlot()
    {
        StartSinglePlayer();
        // With no slot selected, a split only posts a hint.
        Input("HUD/InGame/Inventory/SplitOne Click");
        Assert.Equal(Definitions.kSelectToSplit, Message);

        // The third argument true puts all 1500 coins into slot 4.
        Bag.AddToInventory(Catalogue.Coin, 1500, true);
        Select(4);
        // Each button moves its amount from the selected slot 4 into the next empty slot. 1500 -
        // 1000 - 100 - 10 - 1 = 389 stays, and slots 5 to 8 hold 1000, 100, 10 and 1.
        Input("HUD/InGame/Inventory/SplitThousand Click");
        Input("HUD/InGame/Inventory/SplitHundred Click");
        Input("HUD/InGame/Inventory/SplitTen Click");
        Input("HUD/InGame/Inventory/SplitOne Click");
        Assert.Equal(new[] { 389, 1000, 100, 10, 1 }, new[] { Qty(4), Qty(5), Qty(6), Qty(7), Qty(8) });
        Assert.Equal(Catalogue.Coin.id, Id(8));

        // The source keeps at least one.
        Select(7);
        // Slot 7 holds exactly 10 and slot 8 exactly 1, so each split would empty its source and
        // is refused; slot 9 stays empty.
        Input("HUD/InGame/Inventory/SplitTen Click");
        Select(8);
        Input("HUD/InGame/Inventory/SplitOne Click");
        Assert.Equal(new[] { 10, 1, 0 }, new[] { Qty(7), Qty(8), Qty(9) });

        // With the bag full, a split has no slot to go to, and slot 4 keeps its 389.
        AddUntilFull(Catalogue.Stone);
        Select(4);
        Input("HUD/InGame/Inventory/SplitOne Click");
        Assert.Equal(Definitions.kInventoryFullText, Message);
        Assert.Equal(389, Qty(4));
    }

    [Fact]
    public void DraggingMergesAStackThatFitsAndSwapsOtherwise()
    {
        StartSinglePlayer();
        // The 15 does not fit whole onto the 10 in slot 4 (25 > 20), so it takes slot 5.
        Bag.AddToInventory(Catalogue.Wood, 10);
        Bag.AddToInventory(Catalogue.Wood, 15);
        // 10 + 15 is over 20, so the drag swaps the two stacks.
        Drag(Slot(4), Slot(5));
        Assert.Equal(new[] { 15, 10 }, new[] { Qty(4), Qty(5) });

        // The 6 come from the last stack, slot 5: 10 - 6 = 4. Then 15 + 4 = 19 fits, so the drag
        // merges and empties slot 5.
        Bag.RemoveItems(Catalogue.Wood.id, 6);
        Drag(Slot(5), Slot(4));
        Assert.Equal(19, Qty(4));
        Assert.Equal(-1, Id(5));

        // Different items swap: the apple moves to slot 4 and the wood to slot 3.
        Drag(Slot(3), Slot(4));
        Assert.Equal(Catalogue.Wood.id, Id(3));
        Assert.Equal(Catalogue.Apple.id, Id(4));
        // Bag slots 0 to 4 are the hotkey bar too.
        Assert.Equal("19", Program.Find("HUD/InGame/Inventory/Hotkeys/Slot_3/Quantity").GetComponent<UnityEngine.UI.Text>().text);

        // The weapon in hand, dragged onto another hotkey, stays in hand there.
        Input("HUD/InGame/Inventory/Hotkeys/Slot_0 Down");
        Drag(Slot(0), Slot(1));
        Assert.Equal(Catalogue.Sword.id, Id(1));
        Assert.Equal(Catalogue.Sword, Game.player.EquippedWeapon);
    }

    [Fact]
    public void WearingArmourRaisesMaxHpUntilTakenOffOrTrashed()
    {
        StartSinglePlayer();
        const string body = "HUD/InGame/Inventory/Equipment/Body";
        Bag.AddToInventory(Catalogue.Armour, 1);
        // The shield slot refuses armour, which stays in slot 4.
        Drag(Slot(4), "HUD/InGame/Inventory/Equipment/Shield");
        Assert.Equal(Catalogue.Armour.id, Id(4));

        // On the body, the armour raises max hp from 100 to 110 and adds 3 defence.
        Drag(Slot(4), body);
        Assert.Equal(-1, Id(4));
        Assert.Equal("100/110", Game.hud.hp.text.text);
        Assert.Equal(3, Game.player.Stats.ExtraDefenseValue);

        // Taken off only into an empty slot or onto an item of its own type.
        Drag(body, Slot(0));
        Assert.Equal(Catalogue.Sword.id, Id(0));
        // Dragged into the empty slot 4, it comes off and max hp drops back.
        Drag(body, Slot(4));
        Assert.Equal(Catalogue.Armour.id, Id(4));
        Assert.Equal("100/100", Game.hud.hp.text.text);

        Drag(Slot(4), body);
        // Trashed straight from the body slot, it leaves neither an item in the bag nor its bonus.
        Drag(body, "HUD/InGame/Inventory/Trash");
        Assert.Equal("100/100", Game.hud.hp.text.text);
        Assert.False(Bag.HaveItems(Catalogue.Armour.id, 1));
        Assert.Equal(0, Game.player.Stats.ExtraDefenseValue);
    }

    [Fact]
    public void EatingFoodHealsAndUsesOneFromTheStack()
    {
        StartSinglePlayer();
        // With the starter apple, slot 3 holds 3.
        Bag.AddToInventory(Catalogue.Apple, 2);
        // Damage first leaves room under max hp, so the whole Apple.hp gain shows on the slider.
        Game.player.TakeDamage(30);
        int hp = (int)Game.hud.hp.slider.value;

        UseHotkey(3);
        Assert.Equal(hp + Catalogue.Apple.hp, (int)Game.hud.hp.slider.value);
        // Eating uses one apple: 3 - 1 = 2.
        Assert.Equal(2, Qty(3));
    }

    [Fact]
    public void SellingAStackPaysItsPriceInCoinsAndTrashEmptiesASlot()
    {
        StartSinglePlayer();
        Bag.AddToInventory(Catalogue.Wood, 12);
        Input("HUD/InGame/SellButton Click");
        // Pressing the slot shows the stack's price before the stack is dropped on the sell box.
        Input(Slot(4) + " Down");
        Assert.Equal("12", Game.hud.sellScreen.priceText.text);
        // The Enter on the sell box, followed by the release on the slot, sells the whole stack.
        Input("HUD/InGame/SellScreen/Panel/SellBox Enter");
        Input(Slot(4) + " Up");
        Assert.False(Bag.HaveItems(Catalogue.Wood.id, 1));
        Assert.Equal(Catalogue.Coin.id, Id(5));
        Assert.Equal(12, Qty(5));
        // Saved at once.
        Assert.Contains(ES2.LoadList<InventoryItem>(Bag.SavePath), i => i.assetId == Catalogue.Coin.id && i.quantity == 12);

        // Bolts cannot be sold: dropping them on the sell box posts the refusal and the stack
        // stays.
        Bag.AddToInventory(Catalogue.Bolt, 5);
        Drag(Slot(4), "HUD/InGame/SellScreen/Panel/SellBox");
        Assert.Equal(Definitions.kCantSellText, Message);
        Assert.Equal(5, Qty(4));

        // Trash takes the whole stack.
        Drag(Slot(4), "HUD/InGame/Inventory/Trash");
        Assert.Equal(-1, Id(4));

        // With the bag full and no coin stack to take the price, the sale is refused and the stack kept.
        Bag.RemoveItems(Catalogue.Coin.id, 12);
        Bag.AddToInventory(Catalogue.Wood, 12);
        AddUntilFull(Catalogue.Stone);
        Drag(Slot(4), "HUD/InGame/SellScreen/Panel/SellBox");
        Assert.Equal(Definitions.kInventoryFullText, Message);
        Assert.Equal(12, Qty(4));
    }

    [Fact]
    public void DropIsRefusedWhileTheLicenceCheckFails()
    {
        StartSinglePlayer();
        Assert.True(GameController.UFO);
        Select(3);
        Input("HUD/InGame/Inventory/Drop Click");
        Assert.Equal(Definitions.kCantDropText, Message);
        Assert.Equal(Catalogue.Apple.id, Id(3));
        // Besides the message and the apple staying in slot 3, no ItemDrop object exists anywhere
        // in the scene.
        Assert.Empty(Object.FindObjectsOfType<ItemDrop>());
    }

    [Fact]
    public void EachCharacterSlotSavesAndLoadsItsOwnInventoryAndEquipment()
    {
        StartSinglePlayer();
        // Slot 4 gets 7 wood and slot 5 gets 50 stone, and the armour in slot 6 is worn before the
        // save.
        Bag.AddToInventory(Catalogue.Wood, 7);
        Bag.AddToInventory(Catalogue.Stone, 50);
        Bag.AddToInventory(Catalogue.Armour, 1);
        Drag(Slot(6), "HUD/InGame/Inventory/Equipment/Body");
        Input("HUD/InGame/Save Click");

        // A new hero in character slot 1 starts with none of slot 0's items and no armour bonus.
        Launch();
        CreateCharacter(1, "Bob");
        Input("HUD/Menu/Ready/Singleplayer Click");
        Host.Run(1f);
        Assert.Equal(-1, Id(4));
        Assert.Equal("100/100", Game.hud.hp.text.text);

        // Back in slot 0, the wood, the stone and the worn armour (110 max hp) are loaded from
        // slot 0's own saves.
        Launch();
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Singleplayer Click");
        Host.Run(1f);
        Assert.Equal(Catalogue.Wood.id, Id(4));
        Assert.Equal(7, Qty(4));
        // A loaded stack over its stack size comes back as one.
        Assert.Equal(Catalogue.Stone.id, Id(5));
        Assert.Equal(1, Qty(5));
        Assert.Equal("110/110", Game.hud.hp.text.text);
    }

    [Fact]
    public void ChestTakesStacksAndSwapsWithTheBagAndItself()
    {
        StartSinglePlayer();
        UI_Storage chest = Game.hud.storage;
        // Path of chest slot i.
        System.Func<int, string> at = i => "HUD/InGame/Chest/Slots/Chest_" + i;
        Bag.AddToInventory(Catalogue.Wood, 4);
        // 4 wood go into chest slot 0 and then 5 into slot 1, each drag emptying bag slot 4.
        Drag(Slot(4), at(0));
        Bag.AddToInventory(Catalogue.Wood, 5);
        Drag(Slot(4), at(1));
        Assert.Equal(-1, Id(4));
        // Chest to chest merges: 4 + 5 = 9 in slot 0, and slot 1 is emptied.
        Drag(at(1), at(0));
        Assert.Equal(9, chest.Items(0).Quantity);
        Assert.Null(chest.Items(1).asset);
        // Held, then released over its own slot: the stack stays.
        Input(at(0) + " Down");
        Host.Run(0.5f);
        Input(at(0) + " Enter");
        Input(at(0) + " Up");
        Assert.Equal(9, chest.Items(0).Quantity);

        Bag.AddToInventory(Catalogue.Wood, 6);
        // 9 + 6 = 15 fits, so this drag merges.
        Drag(Slot(4), at(0));
        Assert.Equal(15, chest.Items(0).Quantity);
        // An apple dropped onto wood swaps: the apple goes into the chest and the 15 wood go to
        // bag slot 3.
        Drag(Slot(3), at(0));
        Assert.Equal(Catalogue.Apple, chest.Items(0).asset);
        Assert.Equal(15, Qty(3));
        // Onto an empty bag slot, the apple simply moves and leaves chest slot 0 empty.
        Drag(at(0), Slot(4));
        Assert.Equal(Catalogue.Apple.id, Id(4));
        Assert.Null(chest.Items(0).asset);

        // Over the stack size the two swap.
        Bag.AddToInventory(Catalogue.Wood, 10);
        // The 10 wood took slot 5 because 15 + 10 in slot 3 would pass 20. They go to chest slot
        // 1, and the 15 dropped on them swap because 15 + 10 = 25.
        Drag(Slot(5), at(1));
        Drag(Slot(3), at(1));
        Assert.Equal(15, chest.Items(1).Quantity);
        Assert.Equal(10, Qty(3));
    }

    [Fact]
    public void AMoveBetweenBagAndChestIsSavedForBoth()
    {
        StartSinglePlayer();
        Bag.AddToInventory(Catalogue.Wood, 4);
        Input("HUD/InGame/Save Click");
        // The move happens after the save, and nothing saves between it and the Launch below.
        Drag(Slot(4), "HUD/InGame/Chest/Slots/Chest_0");
        // A new launch, with no save since the move: the wood is in the chest only.
        Launch();
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Singleplayer Click");
        Assert.Equal(-1, Id(4));
        Assert.Equal(4, Game.hud.storage.Items(0).Quantity);
    }
}
