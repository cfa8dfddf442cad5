/*
 * Drives the menu with command lines such as "path Click" and "type path text", then checks the
 * HUD and the ES2 saves each step wrote. Launch stands for a restart, so what shows after it was
 * read back from the saves. Cases that need a hero make one in a slot with CreateCharacter first.
 * The last case uses Program.Execute, whose reply string reports why a line could not reach a
 * control.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The menu: character slots, character create, the single-player start and the friends list.
public class MenuTests : SceneTest
{
    /// <summary>
    /// Appending the slot number gives that slot's character save, for example SlotPath + 1 for
    /// slot 1.
    /// </summary>
    const string SlotPath = Definitions.m_CharacterSavePath + "&tag=char_";

    /// <summary>
    /// Uses activeInHierarchy, so it is false when the control or any of its parents is hidden.
    /// </summary>
    static bool Shown(string path)
    {
        return Program.Find(path).activeInHierarchy;
    }

    static string Text(string path)
    {
        return Program.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    static string Message
    {
        get { return Game.hud.message.text.text; }
    }

    [Fact]
    public void SlotsOpenCreateShowSelectAndDeleteTheirCharacter()
    {
        // An empty slot opens character creation and records slot 1 as the player's slot.
        Input("HUD/Menu/Main/Slot1 Click");
        Assert.True(Shown("HUD/CharacterCreate"));
        Assert.Equal(1, Game.playerSlot);
        // The type line sets the nickname field's text.
        Input("type HUD/CharacterCreate/Nickname Bob");
        Input("HUD/CharacterCreate/Create Click");
        Input("HUD/Menu/Ready/Back Click");
        CreateCharacter(2, "Cleo");
        string equipSave = Definitions.m_CharacterSavePath + "&tag=equipSlot_0_pSlot1";
        // The traps slot 1 left in the world (the map's save).
        string trapsSave = Definitions.m_CharacterSavePath + "&tag=traps_pSlot1";
        // The traps save is written by hand as an empty list, so the delete below can be seen
        // removing it.
        ES2.Save(new List<int>(), trapsSave);

        Launch();
        // After the restart, the menu rows are filled from the saves: slot 1 shows Bob, the Human
        // race and a Delete button, while empty slot 0 shows neither.
        Assert.Equal("Bob", Text("HUD/Menu/Main/Slot1/Nickname"));
        Assert.Equal("Human", Program.Find("HUD/Menu/Main/Slot1/Race").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(Shown("HUD/Menu/Main/Slot1/Delete"));
        Assert.Equal(string.Empty, Text("HUD/Menu/Main/Slot0/Nickname"));
        Assert.False(Shown("HUD/Menu/Main/Slot0/Delete"));

        // A slot that holds a hero loads it and goes straight to the Ready screen.
        Input("HUD/Menu/Main/Slot1 Click");
        Assert.Equal("Bob", Game.hero.nickname);
        Assert.Equal(1, Game.playerSlot);
        Assert.True(Shown("HUD/Menu/Ready"));

        Input("HUD/Menu/Ready/Back Click");
        Input("HUD/Menu/Main/Slot1/Delete Click");
        // No leaves the save in place.
        Input("HUD/YesNo/Panel/No Click");
        Assert.True(ES2.Exists(SlotPath + 1));
        Input("HUD/Menu/Main/Slot1/Delete Click");
        Assert.Equal(Definitions.kDeleteSlotText, Game.hud.yesNoPrompt.text.text);
        Assert.True(ES2.Exists(equipSave));
        // Yes removes the character, equipment, inventory and traps saves keyed to slot 1 and
        // empties the row.
        Input("HUD/YesNo/Panel/Yes Click");
        Assert.False(ES2.Exists(SlotPath + 1));
        Assert.False(ES2.Exists(equipSave));
        Assert.False(ES2.Exists(Definitions.m_CharacterSavePath + "&tag=inventory_pSlot1"));
        Assert.False(ES2.Exists(trapsSave));
        Assert.Equal(string.Empty, Text("HUD/Menu/Main/Slot1/Nickname"));
        Assert.False(Shown("HUD/Menu/Main/Slot1/Delete"));
        // The other slot keeps its hero.
        Assert.True(ES2.Exists(SlotPath + 2));
        Assert.True(ES2.Exists(Definitions.m_CharacterSavePath + "&tag=inventory_pSlot2"));
    }

    [Fact]
    public void CreateSavesTheHeroInItsSlotWithTheRaceItems()
    {
        Input("HUD/Menu/Main/Slot0 Click");
        // Wood added before Create is not kept: creating resets the bag to the race's starting
        // items.
        Game.hud.inventory.AddToInventory(Catalogue.Wood, 5);
        Input("type HUD/CharacterCreate/Nickname Alice");
        Input("HUD/CharacterCreate/Create Click");

        // Race 0 and level 1 are what the create screen gives when left unchanged.
        Character saved = ES2.Load<Character>(SlotPath + 0);
        Assert.Equal("Alice", saved.nickname);
        Assert.Equal(0, saved.race);
        Assert.Equal(1, saved.level);
        Assert.Equal("Alice", Game.hero.nickname);
        Assert.True(Shown("HUD/Menu/Ready"));
        foreach (ItemAsset item in new[] { Catalogue.Sword, Catalogue.Axe, Catalogue.Pickaxe, Catalogue.Apple })
        {
            Assert.True(Game.hud.inventory.HaveItems(item.id, 1), item.name);
        }
        Assert.False(Game.hud.inventory.HaveItems(Catalogue.Wood.id, 1));
        // The bag is saved at create time, not at the next manual save.
        Assert.Contains(ES2.LoadList<InventoryItem>(Game.hud.inventory.SavePath), i => i.assetId == Catalogue.Sword.id);
    }

    [Fact]
    public void EmptyNicknameTakesTheGeneratedName()
    {
        Input("HUD/Menu/Main/Slot0 Click");
        // The field opens filled with a generated Player_ name.
        string generated = Program.Find("HUD/CharacterCreate/Nickname").GetComponent<UnityEngine.UI.InputField>().text;
        Assert.StartsWith("Player_", generated);
        // Nothing after the path types an empty nickname, which falls back to the generated one.
        Input("type HUD/CharacterCreate/Nickname ");
        Input("HUD/CharacterCreate/Create Click");
        Assert.Equal(generated, ES2.Load<Character>(SlotPath + 0).nickname);
    }

    [Fact]
    public void LockedRaceIsRefusedUntilBoughtWithEnoughGems()
    {
        Input("HUD/Menu/Main/Slot0 Click");
        // Next moves to race 1, the Elf, which starts locked.
        Input("HUD/CharacterCreate/Race/Next Click");
        Assert.Equal("Elf", Text("HUD/CharacterCreate/Race/Name"));
        Input("HUD/CharacterCreate/Create Click");
        Assert.Equal(Definitions.kCharacterLocked, Message);
        Assert.False(ES2.Exists(SlotPath + 0));

        // One gem short: Buy is refused, no gem is taken and the button stays.
        Game.goods.AddGem(Catalogue.Elf.gemValue - 1);
        Input("HUD/CharacterCreate/Race/Buy Click");
        Assert.Equal(Definitions.kNotEnoughtGems, Message);
        Assert.Equal(Catalogue.Elf.gemValue - 1, Game.goods.Gems);
        Assert.True(Shown("HUD/CharacterCreate/Race/Buy"));

        // With exactly gemValue, the purchase takes all of it, leaving 0, and hides Buy.
        Game.goods.AddGem(1);
        Input("HUD/CharacterCreate/Race/Buy Click");
        Assert.Equal(0, Game.goods.Gems);
        Assert.Equal("0", Program.Find("HUD/CharacterCreate/Gems").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.False(Shown("HUD/CharacterCreate/Race/Buy"));
        Input("HUD/CharacterCreate/Create Click");
        Assert.Equal(1, ES2.Load<Character>(SlotPath + 0).race);
        // The Elf's starting items include the Staff.
        Assert.True(Game.hud.inventory.HaveItems(Catalogue.Staff.id, 1));

        // The unlock is kept in the save.
        Launch();
        // Slot 1 is a new, empty slot, so the unlock is not tied to slot 0.
        Input("HUD/Menu/Main/Slot1 Click");
        Input("HUD/CharacterCreate/Race/Next Click");
        Assert.False(Shown("HUD/CharacterCreate/Race/Buy"));
    }

    [Fact]
    public void SingleplayerSpawnsInTownWithTheRaceStats()
    {
        CreateCharacter(0, "Alice");
        Launch();
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Singleplayer Click");
        Host.Run(1f);

        Assert.True(Game.Playing);
        Assert.NotNull(Game.player);
        // With no saved zone the hero is in town, where myCurrentZone reads -1, standing at the
        // town entry's x.
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.town.entry.position.x, Game.player.transform.position.x);
        Assert.False(Shown("HUD/Menu"));
        // Race 0 gives 100 hp, 20 mp and 50 stamina, each full at the start.
        Assert.Equal("100/100", Game.hud.hp.text.text);
        Assert.Equal("20/20", Game.hud.mp.text.text);
        Assert.Equal("50/50", Game.hud.stamina.text.text);
        Assert.True(Game.hud.inventory.HaveItems(Catalogue.Sword.id, 1));
    }

    [Fact]
    public void SavedZoneResumesInThatZone()
    {
        CreateCharacter(0, "Alice");
        // The zone is saved after create and before Singleplayer, so the start reads it.
        Game.SaveZone(Catalogue.Forest.zoneId);
        Input("HUD/Menu/Ready/Singleplayer Click");
        Host.Run(1f);
        Assert.Equal(Catalogue.Forest.zoneId, Game.map.myCurrentZone);
        // The hero spawns at that zone's entry instead of the town's.
        Assert.Equal(Game.map.Zone(Catalogue.Forest.zoneId).entry.position.x, Game.player.transform.position.x);
    }

    [Fact]
    public void FriendsAreAddedListedRemovedClearedAndKept()
    {
        CreateCharacter(0, "Alice");
        const string add = "HUD/Menu/Ready/AddFriend";
        Input("HUD/Menu/Ready/AddFriendButton Click");
        // Friends are kept by id, and the panel closes after a successful add.
        Input("type " + add + "/Input 77_1");
        Input(add + "/Add Click");
        Assert.True(Game.friends.IsFriend("77_1"));
        Assert.False(Shown(add));

        // An empty name is ignored, and the panel stays open.
        Input("HUD/Menu/Ready/AddFriendButton Click");
        Input(add + "/Add Click");
        Assert.True(Shown(add));
        // A duplicate keeps the nickname the friend's join gave it.
        Game.friends.UpdateFriend("77_1", "Bob");
        Input("type " + add + "/Input 77_1");
        Input(add + "/Add Click");
        Input("HUD/Menu/Ready/AddFriendButton Click");
        Input("type " + add + "/Input 88_2");
        Input(add + "/Add Click");
        // The duplicate add leaves a single 77_1, and ids are listed in the order they were added.
        Assert.Equal(new[] { "77_1", "88_2" }, Game.friends.Friends());

        // Online, the friends screen lists them by nickname; a row's Remove drops that friend.
        Input("HUD/Menu/Ready/Multiplayer Click");
        Host.Run(0.5f);
        Input("HUD/Menu/Ready/Friends Click");
        // Rows show nicknames: the first row, 77_1, shows Bob. Entry(Clone)#1 is the second row,
        // 88_2, so its Remove leaves only 77_1.
        Assert.Equal("Bob", Text("HUD/Menu/Ready/FriendsList/Entry(Clone)/Text"));
        Input("HUD/Menu/Ready/FriendsList/Entry(Clone)#1 Remove");
        Assert.Equal(new[] { "77_1" }, Game.friends.Friends());

        // Both the list and the nickname are read back after the restart.
        Launch();
        Assert.Equal(new[] { "77_1" }, Game.friends.Friends());
        Assert.Equal("Bob", Game.friends.Nickname("77_1"));
        Input("HUD/Menu/Main/Slot0 Click");
        // Clearing asks for confirmation; after Yes the list is empty, and it is still empty after
        // the next restart.
        Input("HUD/Menu/Ready/ClearFriends Click");
        Input("HUD/YesNo/Panel/Yes Click");
        Assert.False(Game.friends.HasFriends());
        Launch();
        Assert.False(Game.friends.HasFriends());
    }

    [Fact]
    public void ALineReachesOnlyTheScenesShownControls()
    {
        // Each bad line gets a reply naming the problem and does nothing: a path that is no
        // control, a hidden control, and an action the control lacks.
        Assert.Equal("no control at GameController/Goods", Program.Execute("GameController/Goods AddGem"));
        Assert.Equal("HUD/InGame/Jump is not shown", Program.Execute("HUD/InGame/Jump Click"));
        Assert.Equal("HUD/Menu/Main/Slot0 has no Select (it has Click)", Program.Execute("HUD/Menu/Main/Slot0 Select"));
        // Gems still at 0 show that the AddGem line ran nothing.
        Assert.Equal(0, Game.goods.Gems);
    }
}
