using UnityEngine;
using Xunit;

public class TradeTests : SceneTest
{
    const string Stand = "World/Town/Trade/Mine/";

    static string StandText(string part)
    {
        return Program.Find(Stand + part).GetComponent<TextMesh>().text;
    }

    // A tap on a bag slot (the trade panel takes the item when it is open).
    static void Tap(int slot)
    {
        string path = "HUD/InGame/Inventory/Bag/Slot_" + slot;
        Input(path + " Down");
        Input(path + " Enter");
        Input(path + " Up");
    }

    static void PostApple(string price)
    {
        Input("HUD ShowTrade");
        Tap(3);
        Input("type HUD/InGame/Trade/Panel/Price " + price);
        Input("HUD/InGame/Trade Post");
    }

    [Fact]
    public void PostingPutsTheItemOnTheOwnStandAndTheLicenceFlagBlocksLooting()
    {
        StartSinglePlayer();
        Assert.True(Game.hud.inventory.HaveItems(Catalogue.Apple.id, 1));

        PostApple("5");

        Assert.False(Game.hud.inventory.HaveItems(Catalogue.Apple.id, 1));
        Assert.False(Game.hud.trade.Active);
        Assert.Equal("Apple", StandText("ItemName"));
        Assert.Equal("5", StandText("Cost"));
        Assert.Equal("x 1", StandText("Qty"));
        Assert.Equal(new[] { 1, Catalogue.Apple.id, 5 }, ES2.LoadArray<int>(Definitions.m_CharacterSavePath + "&tag=tradeNode"));

        // The bare hand reaches the own stand at the town entry; the unsigned build (ufo) may not loot it.
        Assert.True(GameController.UFO);
        Input("HUD/InGame/Attack Down");
        Input("Player(Clone)/Weapon Swing");
        Input("HUD/InGame/Attack Up");
        Assert.False(Game.hud.inventory.HaveItems(Catalogue.Apple.id, 1));
        Assert.False(Game.myTradeNode.Empty);

        // The stand keeps its offer across a restart.
        Launch();
        Assert.Equal("Apple", StandText("ItemName"));
        Assert.Equal("5", StandText("Cost"));
        Assert.False(Game.myTradeNode.Empty);
    }

    [Fact]
    public void PostRefusesABadPriceAnUntradeableItemAndAnItemNoLongerInTheBag()
    {
        StartSinglePlayer();
        InventoryManager bag = Game.hud.inventory;

        foreach (string price in new[] { "0", "-3", "ten" })
        {
            PostApple(price);
            Assert.True(Game.hud.trade.Active);
            Assert.True(bag.HaveItems(Catalogue.Apple.id, 1));
            Assert.True(Game.myTradeNode.Empty);
        }

        bag.AddToInventory(Catalogue.CharacterCard, 1, false);
        Tap(4);
        Assert.Equal(Definitions.kCantSellText, Program.Find("HUD/Message/Panel/Text").GetComponent<UnityEngine.UI.Text>().text);

        // The apple chosen, then eaten before posting.
        Input("HUD ShowTrade");
        Tap(3);
        bag.RemoveItems(Catalogue.Apple.id, 1);
        Input("type HUD/InGame/Trade/Panel/Price 5");
        Input("HUD/InGame/Trade Post");
        Assert.Equal("Missing Apple", Program.Find("HUD/Message/Panel/Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Game.myTradeNode.Empty);
    }
}
