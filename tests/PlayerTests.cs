/*
 * Plays the game through the same HUD input lines a player would send, on top of SceneTest's
 * launch and input delivery. InGameTest adds helpers that read the hero's state from the shared
 * GameController statics, put items in the bag, and press, drag or hold HUD buttons for a measured
 * time. PlayerTests calls StartSinglePlayer first in each test, since Player and Hp read
 * Game.player and would fail before a hero exists. Every Input call also advances the game by 0.1
 * seconds, so the wait times below are counted together with that step.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A game in progress: the hero of slot 0 and what the player does with the HUD's buttons.
public abstract class InGameTest : SceneTest
{
    protected static PlayerController Player
    {
        get { return Game.player; }
    }

    protected static int Hp
    {
        get { return Player.Stats.currentHP; }
    }

    protected static string Shown(string path)
    {
        GameObject go = Program.Find(path);
        Text text = go.GetComponent<Text>();
        // Reads a legacy Text label when the object has one, otherwise the TextMeshPro label on
        // the same object.
        return text != null ? text.text : go.GetComponent<TMP_Text>().text;
    }

    protected static bool Active(string path)
    {
        return Program.Find(path).activeInHierarchy;
    }

    // Puts items in the bag as loot does; returns the first slot holding them.
    protected static int Give(ItemAsset item, int quantity = 1)
    {
        // The assert makes the following search finite: a successful add leaves the item's id in
        // some slot.
        Assert.True(Game.hud.inventory.AddToInventory(item, quantity));
        // The loop has no upper bound and returns the lowest slot holding the id, which can be an
        // earlier stack of the same item rather than the one just added.
        for (int i = 0; ; i++)
        {
            if (Game.hud.inventory.InventorySlotItemId(i) == item.id)
            {
                return i;
            }
        }
    }

    protected static int Count(ItemAsset item)
    {
        int count = 0;
        // Sums quantities over slots 0 to 24, so stacks of 2 and 1 of the same item count as 3.
        for (int i = 0; i < 25; i++)
        {
            if (Game.hud.inventory.InventorySlotItemId(i) == item.id)
            {
                count += Game.hud.inventory.InventorySlotItemQty(i);
            }
        }
        return count;
    }

    // Takes the item of a hotkey in hand and waits until it is drawn.
    protected static void Hold(int hotkey)
    {
        Input("HUD/InGame/Inventory/Hotkeys/Slot_" + hotkey + " Down");
        // Only Down is sent, so the hotkey is never released; with Input's own 0.1 seconds, 0.7
        // seconds pass in all.
        Host.Run(0.6f);
    }

    // Drags a bag item onto an equipment slot.
    protected static void Wear(ItemAsset item, string slot)
    {
        int bag = Give(item);
        // The order makes a drag: press on the bag slot, move over the equipment slot, release on
        // the bag slot.
        Input("HUD/InGame/Inventory/Bag/Slot_" + bag + " Down");
        Input("HUD/InGame/Inventory/Equipment/" + slot + " Enter");
        Input("HUD/InGame/Inventory/Bag/Slot_" + bag + " Up");
    }

    // The attack button: its animation's swing hits what the weapon reaches; then the weapon's cool-down passes.
    protected static void Swing()
    {
        Input("HUD/InGame/Attack Down");
        Input("HUD/InGame/Attack Up");
        // With the two Input steps this lets 0.7 seconds pass after the press.
        Host.Run(0.5f);
    }

    // Holds a move button until the player, walking 3 units a second, is at that x.
    protected static void WalkTo(float x)
    {
        float distance = x - Player.Position.x;
        string button = distance < 0f ? "HUD/InGame/Left" : "HUD/InGame/Right";
        Input(button + " Down");
        // Input already ran 0.1 seconds after Down, so the run is shortened by that much; from x 0
        // to -3, the run is 3/3 - 0.1 = 0.9 s, for 1 s and 3 units in all.
        Host.Run(System.Math.Abs(distance) / 3f - 0.1f);
        Input(button + " Up");
    }

    // Walks into the town's forest portal (4 to the right of the entry) and swings at it.
    protected static void EnterForest()
    {
        WalkTo(4f);
        Swing();
        // Fails the test if the swing at the portal did not change the zone.
        Assert.Equal(Catalogue.Forest.zoneId, Game.map.myCurrentZone);
    }

    // A monster or a trap is put somewhere, and a frame runs.
    protected static void MoveTo(Component thing, Vector3 position)
    {
        thing.transform.position = position;
        // The frame lets the game's update see the new position before the test goes on.
        Host.Frame();
    }
}

public class PlayerTests : InGameTest
{
    static Rigidbody2D Body
    {
        get { return Player.GetComponent<Rigidbody2D>(); }
    }

    static Animator Anim
    {
        get { return Player.GetComponentInChildren<Animator>(); }
    }

    [Fact]
    public void WalkingTurnsThePlayerAndHisWeaponAndStopsWhenLetGo()
    {
        StartSinglePlayer();
        Hold(0);
        Transform weapon = Player.transform.Find("Weapon");

        Input("HUD/InGame/Left Down");
        Assert.True(Player.Left);
        Assert.True(Player.Position.x < 0f);
        Assert.True(Anim.GetBool("Moving"));
        Assert.Equal(0f, Anim.GetFloat("Direction"));
        // Hotkey 0 is expected to draw the sword: its offset is mirrored to the left and kept as
        // is to the right.
        Assert.Equal(-Catalogue.Sword.transPos.x, weapon.localPosition.x);
        Host.Run(0.9f);
        Input("HUD/InGame/Left Up");
        // 0.1 s from Input plus 0.9 s at 3 units a second gives -3, compared to one decimal place.
        Assert.Equal(-3f, Player.Position.x, 1);
        Assert.False(Anim.GetBool("Moving"));
        Assert.Equal(Vector2.zero, Body.velocity);

        Input("HUD/InGame/Right Down");
        Assert.False(Player.Left);
        Assert.True(Player.Position.x > -3f);
        Assert.Equal(1f, Anim.GetFloat("Direction"));
        Assert.Equal(Catalogue.Sword.transPos.x, weapon.localPosition.x);
        Input("HUD/InGame/Right Up");
        // He walks on the ground.
        Assert.Equal(0f, Player.Position.y);
    }

    [Fact]
    public void JumpingIsFreeFromTheGroundAndCostsStaminaInTheAir()
    {
        StartSinglePlayer();
        Input("HUD/InGame/Jump Click");
        Assert.True(Body.velocity.y > 0f);
        Assert.True(Player.Position.y > 0f);
        Assert.True(Anim.GetBool("Jump"));
        Assert.Equal("50/50", Shown("HUD/InGame/Stamina/Text"));

        Input("HUD/InGame/Jump Click");
        // The first jump left the ground and cost nothing; this one, in the air, costs 1.
        Assert.Equal("49/50", Shown("HUD/InGame/Stamina/Text"));

        // He lands on the ground, and from there a jump is free again.
        Host.Run(3f);
        Assert.Equal(0f, Player.Position.y);
        Assert.Equal(0f, Body.velocity.y);
        int stamina = Player.Stats.currentStamina;
        Input("HUD/InGame/Jump Click");
        Assert.True(Body.velocity.y > 0f);
        Assert.Equal(stamina, Player.Stats.currentStamina);

        // Out of stamina in the air, a jump does nothing.
        while (Player.Stats.currentStamina > 0)
        {
            Input("HUD/InGame/Jump Click");
        }
        float rising = Body.velocity.y;
        Input("HUD/InGame/Jump Click");
        // With no stamina the jump adds nothing, so gravity over Input's 0.1 seconds lowers the
        // rising speed.
        Assert.True(Body.velocity.y < rising);
    }

    [Fact]
    public void HeldAttackSwingsOncePerWeaponSpeed()
    {
        StartSinglePlayer();
        Hold(0);
        Input("HUD/InGame/Attack Down");
        Assert.True(Anim.GetBool("Attack"));

        // The stand-in's animator keeps a trigger set; the clip would consume it.
        Anim.ResetTrigger("Attack");
        Host.Run(0.25f);
        // 0.35 s after the press no new swing has come; by 0.5 s the held button swings again.
        Assert.False(Anim.GetBool("Attack"));
        Host.Run(0.15f);
        Assert.True(Anim.GetBool("Attack"));

        Input("HUD/InGame/Attack Up");
        Anim.ResetTrigger("Attack");
        Host.Run(1f);
        // Once the button is up, a full second passes without another swing.
        Assert.False(Anim.GetBool("Attack"));
    }

    [Fact]
    public void DeathEndsTheGameAndItsScreenLeadsBackToTheMenu()
    {
        StartSinglePlayer();
        EnterForest();
        Player.TakeDamage(150);
        Assert.True(Player.dead);
        // 150 damage against 100 max HP shows 0, not a negative value.
        Assert.Equal("0/100", Shown("HUD/InGame/Hp/Text"));
        Input("HUD/InGame/Jump Click");
        // A dead hero's jump leaves him still.
        Assert.Equal(Vector2.zero, Body.velocity);

        Host.Run(2f);
        Assert.True(Active("HUD/Gameover/Panel"));
        Assert.Equal("Forest", Shown("HUD/Gameover/Panel/Info"));
        // Zone -1 is the town: after death the hero is moved back to the town entry.
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.map.townEntry.position, Player.Position);
        Assert.True(Player.dead);

        Input("HUD/Gameover/Panel/Continue Click");
        Assert.True(Active("HUD/Menu/Main"));
        Assert.False(Active("HUD/Gameover/Panel"));
        Assert.True(Game.player == null);
    }

    [Fact]
    public void SuicideAsksFirstAndOnlyOutsideTown()
    {
        StartSinglePlayer();
        Input("HUD/InGame/Suicide Click");
        // In town the button shows no question and does nothing.
        Assert.False(Active("HUD/YesNo/Panel"));
        Assert.False(Player.dead);

        EnterForest();
        Input("HUD/InGame/Suicide Click");
        Assert.Equal("Suicide?", Shown("HUD/YesNo/Panel/Text"));
        Input("HUD/YesNo/Panel/No Click");
        Assert.False(Player.dead);

        Input("HUD/InGame/Suicide Click");
        Input("HUD/YesNo/Panel/Yes Click");
        Assert.True(Player.dead);
        Host.Run(2f);
        Assert.True(Active("HUD/Gameover/Panel"));
        Assert.Equal(-1, Game.map.myCurrentZone);
    }

    [Fact]
    public void BackToTownSavesAndHealsInTown()
    {
        StartSinglePlayer();
        EnterForest();
        Give(Catalogue.Wood, 3);
        Player.TakeDamage(40);
        Input("HUD/InGame/BackToTown Click");
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.map.townEntry.position, Player.Position);
        // The 40 damage is healed on arrival in town.
        Assert.Equal("100/100", Shown("HUD/InGame/Hp/Text"));

        // The bag was saved: a new launch loads the wood back.
        Launch();
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Singleplayer Click");
        Assert.Equal(3, Count(Catalogue.Wood));
    }

    [Fact]
    public void APetItemSwungSummonsItsPetBesideHim()
    {
        StartSinglePlayer();
        Hold(Give(Catalogue.PetItem));
        Swing();
        Pet pet = Object.FindObjectOfType<Pet>();
        Assert.True(pet.alive);
        // The pet appears at exactly the hero's position.
        Assert.Equal(Player.Position, pet.transform.position);
    }

    [Fact]
    public void ALootedCharacterCardUnlocksItsRaceForNewCharacters()
    {
        StartSinglePlayer();
        Give(Catalogue.CharacterCard);
        Assert.Equal("CharacterCard unlocked!", Shown("HUD/Message/Panel/Text"));

        Launch();
        Input("HUD/Menu/Main/Slot1 Click");
        Input("HUD/CharacterCreate/Race/Next Click");
        // With the race unlocked, the next race offers no Buy button.
        Assert.False(Active("HUD/CharacterCreate/Race/Buy"));
    }
}
