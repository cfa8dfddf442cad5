using System.Collections.Generic;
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
        return text != null ? text.text : go.GetComponent<TMP_Text>().text;
    }

    protected static bool Active(string path)
    {
        return Program.Find(path).activeInHierarchy;
    }

    // Puts items in the bag as loot does; returns the first slot holding them.
    protected static int Give(ItemAsset item, int quantity = 1)
    {
        Assert.True(Game.hud.inventory.AddToInventory(item, quantity));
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
        Host.Run(0.6f);
    }

    // Drags a bag item onto an equipment slot.
    protected static void Wear(ItemAsset item, string slot)
    {
        int bag = Give(item);
        Input("HUD/InGame/Inventory/Bag/Slot_" + bag + " Down");
        Input("HUD/InGame/Inventory/Equipment/" + slot + " Enter");
        Input("HUD/InGame/Inventory/Bag/Slot_" + bag + " Up");
    }

    // The attack button and the swing of the attack clip.
    protected static void Swing()
    {
        Input("HUD/InGame/Attack Down");
        Input("Player(Clone)/Weapon Swing");
        Input("HUD/InGame/Attack Up");
    }

    protected static void EnterForest()
    {
        Input("World/Town/ForestPortal TakeHit 1");
        Assert.Equal(Catalogue.Forest.zoneId, Game.map.myCurrentZone);
    }

    // Something walks (the bodies are not simulated): its transform is moved and a frame runs.
    protected static void MoveTo(Component thing, Vector3 position)
    {
        thing.transform.position = position;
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
    public void MovingTurnsThePlayerAndHisWeapon()
    {
        StartSinglePlayer();
        Hold(0);
        Transform weapon = Player.transform.Find("Weapon");

        // The pad's buttons hold the move fields while pressed.
        Player.m_Left = 1;
        Host.Frame();
        Assert.True(Player.Left);
        Assert.Equal(-3f, Body.velocity.x);
        Assert.True(Anim.GetBool("Moving"));
        Assert.Equal(0f, Anim.GetFloat("Direction"));
        Assert.Equal(-Catalogue.Sword.transPos.x, weapon.localPosition.x);

        Player.m_Left = 0;
        Player.m_Right = 1;
        Host.Frame();
        Assert.False(Player.Left);
        Assert.Equal(3f, Body.velocity.x);
        Assert.Equal(1f, Anim.GetFloat("Direction"));
        Assert.Equal(Catalogue.Sword.transPos.x, weapon.localPosition.x);

        Player.m_Right = 0;
        Host.Frame();
        Assert.False(Anim.GetBool("Moving"));
        Assert.Equal(Vector2.zero, Body.velocity);
    }

    [Fact]
    public void JumpingIsFreeFromTheGroundAndCostsStaminaInTheAir()
    {
        StartSinglePlayer();
        Input("Player(Clone) Jump");
        Assert.True(Body.velocity.y > 0f);
        Assert.True(Anim.GetBool("Jump"));
        Assert.Equal("50/50", Shown("HUD/InGame/Stamina/Text"));

        Input("Player(Clone) Jump");
        Assert.Equal("49/50", Shown("HUD/InGame/Stamina/Text"));

        while (Player.Stats.currentStamina > 0)
        {
            Player.Jump();
        }
        float rising = Body.velocity.y;
        Player.Jump();
        Assert.Equal(rising, Body.velocity.y);

        // Stamina comes back with time.
        Host.Run(2.6f);
        Assert.Equal(1, Player.Stats.currentStamina);
        Player.Jump();
        Assert.True(Body.velocity.y > rising);
        Assert.Equal(0, Player.Stats.currentStamina);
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
        Assert.False(Anim.GetBool("Attack"));
        Host.Run(0.15f);
        Assert.True(Anim.GetBool("Attack"));

        Input("HUD/InGame/Attack Up");
        Anim.ResetTrigger("Attack");
        Host.Run(1f);
        Assert.False(Anim.GetBool("Attack"));
    }

    [Fact]
    public void DefenceBlocksPartOfAHitButNeverAllOfIt()
    {
        StartSinglePlayer();
        Random.InitState(7);
        // Without defence a hit lands in full.
        Player.TakeDamage(10);
        Assert.Equal("90/100", Shown("HUD/InGame/Hp/Text"));

        Wear(Catalogue.Armour, "Body");
        Wear(Catalogue.Hat, "Helm");
        Wear(Catalogue.Shield, "Shield");
        Assert.Equal(6, Player.Stats.ExtraDefenseValue);
        Assert.Equal("90/110", Shown("HUD/InGame/Hp/Text"));

        List<int> taken = new List<int>();
        for (int i = 0; i < 8; i++)
        {
            int before = Hp;
            Player.TakeDamage(10);
            taken.Add(before - Hp);
        }
        Assert.All(taken, t => Assert.InRange(t, 5, 10));
        Assert.Contains(taken, t => t < 10);

        for (int i = 0; i < 8; i++)
        {
            int before = Hp;
            Player.TakeDamage(1);
            Assert.Equal(before - 1, Hp);
        }
    }

    [Fact]
    public void PoisonBitesUntilItWearsOffAndTheRingWardsItOff()
    {
        StartSinglePlayer();
        Player.AddStatus(UnitStatus.Poison);
        Assert.True(Active("HUD/InGame/Status/Poison"));
        Host.Run(4.1f);
        Assert.Equal(98, Hp);
        Assert.Equal("98/100", Shown("HUD/InGame/Hp/Text"));

        Host.Run(6f);
        Assert.False(Active("HUD/InGame/Status/Poison"));
        Assert.Equal(96, Hp);
        Host.Run(4f);
        Assert.Equal(96, Hp);

        Wear(Catalogue.PoisonRing, "Ring1");
        Player.AddStatus(UnitStatus.Poison);
        Assert.False(Active("HUD/InGame/Status/Poison"));
        Host.Run(4.1f);
        Assert.Equal(96, Hp);
    }

    [Fact]
    public void DeathEndsTheGameAndResurrectAtTownRevives()
    {
        StartSinglePlayer();
        EnterForest();
        Player.TakeDamage(150);
        Assert.True(Player.dead);
        Assert.Equal("0/100", Shown("HUD/InGame/Hp/Text"));
        Input("Player(Clone) Jump");
        Assert.Equal(Vector2.zero, Body.velocity);

        Host.Run(2f);
        Assert.True(Active("HUD/Gameover/Panel"));
        Assert.Equal("Forest", Shown("HUD/Gameover/Panel/Info"));
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.map.townEntry.position, Player.Position);
        Assert.True(Player.dead);

        Input("HUD/InGame/DeathCountDown ResurrectAtTown");
        Assert.False(Player.dead);
        Assert.Equal("100/100", Shown("HUD/InGame/Hp/Text"));
        Assert.True(Player.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void SuicideAsksFirstAndOnlyOutsideTown()
    {
        StartSinglePlayer();
        Input("GameController Suicide");
        Assert.False(Active("HUD/YesNo/Panel"));
        Assert.False(Player.dead);

        EnterForest();
        Input("GameController Suicide");
        Assert.Equal("Suicide?", Shown("HUD/YesNo/Panel/Text"));
        Input("HUD/YesNo No");
        Assert.False(Player.dead);

        Input("GameController Suicide");
        Input("HUD/YesNo Yes");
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
        Input("GameController BackToTown");
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.map.townEntry.position, Player.Position);
        Assert.Equal("100/100", Shown("HUD/InGame/Hp/Text"));

        // The bag was saved: a new launch loads the wood back.
        Launch();
        Input("HUD/Menu/Main/Slot0 Select");
        Input("GameController/Network Singleplayer");
        Assert.Equal(3, Count(Catalogue.Wood));
    }
}
