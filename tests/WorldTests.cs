/*
 * Single-player tests of the forest and arena: portals, harvesting, melee, armour, poison, traps,
 * the turret, the pit and the elder's quest chain. Each test starts a game and drives it through
 * HUD input paths and walking. It then checks state on components found under a zone or anywhere
 * in the scene. The zone properties look the zone up through Game.map on every read. Blows samples
 * Hp frame by frame, so damage can be asserted per hit and per second.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests : InGameTest
{
    static Zone Forest
    {
        get { return Game.map.Zone(Catalogue.Forest.zoneId); }
    }

    static Zone Arena
    {
        get { return Game.map.Zone(Catalogue.Arena.zoneId); }
    }

    static Resource Node(ItemAsset item)
    {
        // Single throws unless the forest holds exactly one node of that item, so the tests rely
        // on one tree and one rock being there.
        return Forest.GetComponentsInChildren<Resource>().Single(r => r.itemAsset == item);
    }

    static Unit[] Enemies(Zone zone)
    {
        // With Unity's default, components on deactivated objects are left out of the array.
        return zone.GetComponentsInChildren<Unit>();
    }

    static T Placed<T>(ItemAsset item) where T : Trap
    {
        // FindObjectsOfType skips inactive objects, and Single needs exactly one placed trap of
        // that item in the scene.
        return Object.FindObjectsOfType<T>().Single(t => t.itemAsset == item);
    }

    // Holds the item and uses it where the player stands.
    static void Place(ItemAsset item)
    {
        // Place gives a fresh item each call, so a refused placement raises the bag's count by
        // one.
        Hold(Give(item));
        // Down then Up is one full press of attack, which uses the held item.
        Input("HUD/InGame/Attack Down");
        Input("HUD/InGame/Attack Up");
    }

    // Walks to a spot a held tool's swing reaches from: one to the left of the thing.
    static void WalkUpTo(Component thing)
    {
        WalkTo(thing.transform.position.x - 1f);
    }

    // Runs the game for a while and lists each blow the player takes, in order.
    static List<int> Blows(float seconds)
    {
        List<int> blows = new List<int>();
        // The loop steps by FrameTime, so the seconds are cut into frames; at a frame time of
        // 0.02, 1.2 seconds is 60 frames.
        for (float t = 0f; t < seconds; t += Host.FrameTime)
        {
            int before = Hp;
            Host.Frame();
            // Only drops in Hp count, so healing is ignored and two hits landing in the same frame
            // make one entry.
            if (Hp < before)
            {
                blows.Add(before - Hp);
            }
        }
        return blows;
    }

    static void EnterArena()
    {
        // The arena portal stands at x 7; a swing there enters it.
        WalkTo(7f);
        Swing();
    }

    static string Said
    {
        get { return Shown("HUD/InGame/Conversation/Panel/Dialog"); }
    }

    [Fact]
    public void SwingAtThePortalEntersTheForestAndTheExitBringsThePlayerBack()
    {
        StartSinglePlayer();
        Hold(0);
        // A swing short of the portal does nothing; standing in it shows its title.
        WalkTo(2f);
        Swing();
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.False(Active("World/Town/ForestPortal/Title"));
        WalkTo(4f);
        Assert.True(Active("World/Town/ForestPortal/Title"));
        Swing();
        Assert.Equal(Catalogue.Forest.zoneId, Game.map.myCurrentZone);
        Assert.Equal(Forest.entry.position, Player.Position);
        // Entering fills the forest with two resource nodes and two enemies.
        Assert.Equal(2, Forest.GetComponentsInChildren<Resource>().Length);
        Assert.Equal(2, Enemies(Forest).Length);

        // The forest exit lies 4 to the left of the entry.
        WalkTo(Forest.entry.position.x - 4f);
        Swing();
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.map.townEntry.position, Player.Position);
        // The zone nobody is in starts over.
        Assert.Empty(Forest.GetComponentsInChildren<Resource>());
        Assert.Empty(Enemies(Forest));
    }

    [Fact]
    public void AxeFellsTheTreeWhoseLootIsPickedUp()
    {
        // A fixed seed makes the loot thrown by the tree the same on every run.
        Random.InitState(3);
        StartSinglePlayer();
        EnterForest();
        Resource tree = Node(Catalogue.Tree);
        WalkUpTo(tree);
        Hold(1);
        Swing();
        // One axe swing leaves the tree at 2, so the second swing fells it; the run of a second
        // lets it finish going down.
        Assert.Equal(2, tree.currentHp);
        Swing();
        Host.Run(1f);
        Assert.False(tree.gameObject.activeSelf);

        ItemDrop[] drops = Object.FindObjectsOfType<ItemDrop>();
        Assert.NotEmpty(drops);
        int wood = Count(Catalogue.Wood), apples = Count(Catalogue.Apple);
        // The loot is thrown up and lands around the tree; he walks over the ground there to take it.
        float spot = Player.Position.x;
        WalkTo(spot - 3f);
        WalkTo(spot + 5f);
        Assert.All(drops, d => Assert.False(d.gameObject.activeSelf));
        Assert.Matches("^Looted (Wood|Apple)$", Shown("HUD/Message/Panel/Text"));
        // Each drop gives exactly one Wood or one Apple, so the two counts together rise by the
        // number of drops.
        Assert.Equal(drops.Length, Count(Catalogue.Wood) - wood + Count(Catalogue.Apple) - apples);
    }

    [Fact]
    public void StoneThrownOverTheStandingTreeLandsOnTheGroundWithinReach()
    {
        Random.InitState(8);
        StartSinglePlayer();
        EnterForest();
        Resource rock = Node(Catalogue.Rock), tree = Node(Catalogue.Tree);
        // He mines the rock from its right, facing it; with this seed a stone flies left over the tree.
        WalkTo(rock.transform.position.x + 1.5f);
        // Coming from further right and stepping left leaves him facing the rock.
        WalkTo(rock.transform.position.x + 1f);
        Hold(2);
        // Three pickaxe swings break the rock.
        for (int i = 0; i < 3; i++)
        {
            Swing();
        }
        Host.Run(2f);
        Assert.False(rock.gameObject.activeSelf);
        Assert.True(tree.gameObject.activeSelf);

        ItemDrop[] drops = Object.FindObjectsOfType<ItemDrop>().Where(d => d.gameObject.activeSelf).ToArray();
        // At least one stone lands within 1 of the tree's x, over the tree's other side from him.
        Assert.Contains(drops, d => System.Math.Abs(d.transform.position.x - tree.transform.position.x) < 1f);
        int stones = Count(Catalogue.Stone);
        // He walks right and then left past the tree, covering the ground where the stones lie.
        WalkTo(rock.transform.position.x + 3f);
        WalkTo(tree.transform.position.x - 2f);
        Assert.Equal(drops.Length, Count(Catalogue.Stone) - stones);
    }

    [Fact]
    public void HarvestWantsTheNodesToolAtItsLevel()
    {
        StartSinglePlayer();
        // A rock that needs a better pickaxe than the starting one.
        Catalogue.Rock.minLevelReq = 2;
        EnterForest();
        Resource tree = Node(Catalogue.Tree), rock = Node(Catalogue.Rock);

        WalkUpTo(tree);
        // Hold(0) is the sword, not the tree's tool. It still leaves the tree at 4 and shows no
        // need-better-equipment message.
        Hold(0);
        Swing();
        Assert.Equal(4, tree.currentHp);
        Assert.NotEqual(Definitions.kNeedBetterEquipement, Shown("HUD/Message/Panel/Text"));

        WalkUpTo(rock);
        Hold(2);
        Swing();
        // The refused pickaxe swing leaves the rock at 6 and the nearby tree still at 4.
        Assert.Equal(6, rock.currentHp);
        Assert.Equal(4, tree.currentHp);
        Assert.Equal(Definitions.kNeedBetterEquipement, Shown("HUD/Message/Panel/Text"));
    }

    [Fact]
    public void SwordHitsAnEnemyForItsDamage()
    {
        StartSinglePlayer();
        EnterForest();
        Unit slime = Enemies(Forest)[0];
        // The slime is put 1.2 to his right, within a swing's reach.
        MoveTo(slime, Player.Position + new Vector3(1.2f, 0f, 0f));

        // A swing while the sword is still being drawn does nothing.
        Input("HUD/InGame/Inventory/Hotkeys/Slot_0 Down");
        Assert.Equal(10, slime.hp);

        // Half a second lets the drawing finish, so the next swing lands.
        Host.Run(0.5f);
        Swing();
        Assert.Equal(10 - Catalogue.Sword.Damage, slime.hp);

        // Ammo held in hand has no melee damage.
        Hold(Give(Catalogue.Missile));
        Swing();
        Assert.Equal(10 - Catalogue.Sword.Damage, slime.hp);

        // Each hit knocks it back: he walks up to it again.
        WalkUpTo(slime);
        Hold(0);
        Swing();
        // One hit takes Sword.Damage off 10 and the second kills, so the sword deals at least 5.
        Assert.False(slime.alive);
        Assert.False(slime.gameObject.activeSelf);
    }

    [Fact]
    public void ASlimeHeWalksUpToStrikesOnceASecondAndArmourSoftensItsBlows()
    {
        // The seed fixes how much the armour takes off each blow.
        Random.InitState(7);
        StartSinglePlayer();
        // A single slime, so every blow comes from the same enemy.
        Forest.enemyCount = 1;
        EnterForest();
        WalkUpTo(Enemies(Forest)[0]);
        // Without defence each blow lands in full.
        Assert.Single(Blows(1.2f));
        Assert.Equal(new[] { 3, 3, 3 }, Blows(3.2f));

        Wear(Catalogue.Armour, "Body");
        Wear(Catalogue.Hat, "Helm");
        Wear(Catalogue.Shield, "Shield");
        List<int> blows = Blows(8.2f);
        // 8.2 seconds still brings 8 blows. Armour keeps each between 1 and 3 and softens at least
        // one, but never cancels a blow.
        Assert.Equal(8, blows.Count);
        Assert.All(blows, b => Assert.InRange(b, 1, 3));
        Assert.Contains(blows, b => b < 3);
    }

    [Fact]
    public void TheBossPoisonsUntilItWearsOffAndThePoisonRingWardsItOff()
    {
        StartSinglePlayer();
        EnterForest();
        Unit boss = Enemies(Forest)[0];
        // Init turns the forest's first enemy into the boss.
        boss.Init(Catalogue.Boss);
        Vector3 away = Player.Position + new Vector3(8f, 0f, 0f);
        // Moving the boss onto him lands one hit, then moves it away. From then on only poison
        // lowers Hp.
        MoveTo(boss, Player.Position);
        MoveTo(boss, away);
        Assert.Equal(100 - Catalogue.Boss.damage, Hp);
        Assert.True(Active("HUD/InGame/Status/Poison"));
        // Poison ticks twice in 4.1 seconds; six more seconds and it has worn off.
        Assert.Equal(2, Blows(4.1f).Count);

        Host.Run(6f);
        Assert.False(Active("HUD/InGame/Status/Poison"));
        Assert.Empty(Blows(4f));

        // With the ring in Ring1 the same contact brings no poison status and no ticks.
        Wear(Catalogue.PoisonRing, "Ring1");
        MoveTo(boss, Player.Position);
        MoveTo(boss, away);
        Assert.False(Active("HUD/InGame/Status/Poison"));
        Assert.Empty(Blows(4.1f));
    }

    [Fact]
    public void PlacedSpikeTrapHurtsEnemiesUntilItWearsOut()
    {
        StartSinglePlayer();
        // Four slimes this time: the trap lasts three uses, and the fourth comes while it fades.
        Forest.enemyCount = 4;
        EnterForest();
        Place(Catalogue.SpikeTrap);
        Assert.Equal(0, Count(Catalogue.SpikeTrap));
        Trap trap = Placed<Trap>(Catalogue.SpikeTrap);
        // The trap starts at its asset's trapHP; killing the first slime leaves it at 20.
        Assert.Equal(Catalogue.SpikeTrap.trapHP, trap.CurrentHP);

        Unit[] slimes = Enemies(Forest);
        Assert.Equal(4, slimes.Length);
        MoveTo(slimes[0], trap.transform.position);
        Assert.False(slimes[0].alive);
        Assert.Equal(20, trap.CurrentHP);
        MoveTo(slimes[1], trap.transform.position);
        MoveTo(slimes[2], trap.transform.position);
        Assert.False(slimes[2].alive);
        MoveTo(slimes[3], trap.transform.position);
        Assert.True(slimes[3].alive);
        // The 0.6 seconds let the fading trap go inactive.
        Host.Run(0.6f);
        Assert.False(trap.gameObject.activeSelf);
    }

    [Fact]
    public void TrapsArePlacedOnlyWhereTheZoneAllows()
    {
        StartSinglePlayer();
        Place(Catalogue.SpikeTrap);
        // In town the placement is refused and the trap stays in the bag.
        Assert.Equal(Definitions.kCantDropText, Shown("HUD/Message/Panel/Text"));
        Assert.Equal(1, Count(Catalogue.SpikeTrap));

        Hold(0);
        EnterArena();
        Place(Catalogue.SpikeTrap);
        Assert.Equal(Catalogue.Arena.zoneId, Game.map.myCurrentZone);
        // The arena refuses too: both given traps are in the bag and none stands in the scene.
        Assert.Equal(2, Count(Catalogue.SpikeTrap));
        Assert.DoesNotContain(Object.FindObjectsOfType<Trap>(), t => t.itemAsset == Catalogue.SpikeTrap);
    }

    [Fact]
    public void HealTrapHealsThePlayerInRangeUntilItExpires()
    {
        StartSinglePlayer();
        EnterForest();
        // He is hurt first so the heal has room to show.
        Player.TakeDamage(30);
        Place(Catalogue.HealTrap);
        LifeTimeTrap trap = Placed<LifeTimeTrap>(Catalogue.HealTrap);
        int healed = Hp;
        Host.Run(1f);
        // In range the trap heals 5 in a second.
        Assert.Equal(healed + 5, Hp);

        // 5 to the right is out of its range, so Hp holds still.
        WalkTo(trap.transform.position.x + 5f);
        healed = Hp;
        Host.Run(2f);
        Assert.Equal(healed, Hp);
        // Within ten more seconds the trap expires and deactivates.
        Host.Run(8f);
        Assert.False(trap.gameObject.activeSelf);
    }

    [Fact]
    public void MissileTurretFiresEachRoundAtEnemiesInRangeWhileItHasAmmo()
    {
        StartSinglePlayer();
        Forest.enemyCount = 3;
        EnterForest();
        Place(Catalogue.MissileTurret);
        HousingMissle turret = Placed<HousingMissle>(Catalogue.MissileTurret);
        // The turret starts with no ammo.
        Assert.Equal("0", turret.ammoText.text);

        // Each missile swung at the turret loads it.
        Hold(Give(Catalogue.Missile, 3));
        Swing();
        Swing();
        // Of the three given missiles two were swung in, so the turret holds two.
        Assert.Equal(1, Count(Catalogue.Missile));

        // He steps back out of the slimes' sight; they stay in its range, and each round it fires at one.
        WalkTo(Forest.entry.position.x - 3f);
        Host.Run(4.5f);
        // In 4.5 seconds it fires both, killing two of the three slimes.
        Assert.Equal(0, turret.ammo);
        Assert.Equal("0", turret.ammoText.text);
        Assert.Single(Enemies(Forest), u => u.alive);
        // Empty, it fires no more.
        Host.Run(4f);
        Assert.Single(Enemies(Forest), u => u.alive);
    }

    [Fact]
    public void ArenaStartsOnEntryAndBringsItsBoss()
    {
        StartSinglePlayer();
        EnterArena();
        Assert.Equal(Catalogue.Arena.zoneId, Game.map.myCurrentZone);
        Assert.Equal(Arena.entry.position, Player.Position);
        // Started: its gate closes so it cannot start twice.
        Assert.False(Arena.GetComponent<Collider2D>().enabled);
        // He waits out of the monsters' sight, or they would chase him down.
        WalkTo(Arena.entry.position.x - 2f);
        // After 6 seconds enemies have come but no boss yet.
        Host.Run(6f);
        Assert.NotEmpty(Enemies(Arena));
        Assert.DoesNotContain(Enemies(Arena), u => u.unitAsset == Catalogue.Boss);

        // About three minutes after entry the boss warning shows, and the boss arrives within five
        // more seconds.
        Host.Run(175f);
        Assert.Equal(Definitions.kImminentBoss, Shown("HUD/Message/Panel/Text"));
        Host.Run(5f);
        Assert.Contains(Enemies(Arena), u => u.unitAsset == Catalogue.Boss);
    }

    [Fact]
    public void ThePitKillsThePlayerAndBreaksTraps()
    {
        StartSinglePlayer();
        EnterForest();
        Transform pit = Program.Find("World/Forest/Pit").transform;
        Place(Catalogue.SpikeTrap);
        Trap trap = Placed<Trap>(Catalogue.SpikeTrap);
        // A trap moved into the pit is broken.
        MoveTo(trap, pit.position);
        Assert.False(trap.alive);

        // Walking left past the exit, he falls off the end of the ground into it.
        WalkTo(pit.position.x);
        Assert.True(Player.dead);
        Host.Run(2f);
        // The game-over panel names the zone he died in.
        Assert.Equal("Forest", Shown("HUD/Gameover/Panel/Info"));
    }

    [Fact]
    public void TheElderGivesHisQuestTakesTheWoodAndRemembersItIsDone()
    {
        StartSinglePlayer();
        EnterForest();
        WalkUpTo(Program.Find("World/Forest/Elder").transform);
        Hold(0);
        Swing();
        Assert.Equal("Welcome, traveller.", Said);
        // The quest line shows the demand and the reward.
        Assert.Equal("Wood x3 > Coin x10", Shown("HUD/InGame/Conversation/Panel/Quest"));
        Input("HUD/InGame/Conversation/Panel/Next Click");
        Assert.Equal("Cut 3 Wood in the forest and bring it to me.", Said);
        Input("HUD/InGame/Conversation/Panel/Next Click");
        Assert.False(Active("HUD/InGame/Conversation/Panel"));

        // Without the wood he only repeats himself.
        Swing();
        Assert.Equal("Welcome, traveller.", Said);
        Give(Catalogue.Wood, 3);
        Swing();
        Assert.Equal("Thank you! Here are some coins.", Said);
        // All three wood are taken and ten coins given.
        Assert.Equal(0, Count(Catalogue.Wood));
        Assert.Equal(10, Count(Catalogue.Coin));

        // The next quest of the chain.
        Swing();
        Assert.Equal("The forest rocks hold good stone.", Said);

        // After a relaunch the elder opens with the next quest and the coins are still there, so
        // the finished quest was saved with the character.
        Launch();
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Singleplayer Click");
        EnterForest();
        WalkUpTo(Program.Find("World/Forest/Elder").transform);
        Hold(0);
        Swing();
        Assert.Equal("The forest rocks hold good stone.", Said);
        Assert.Equal(10, Count(Catalogue.Coin));
    }

    [Fact]
    public void QuestWaitsForRoomInTheBag()
    {
        StartSinglePlayer();
        EnterForest();
        WalkUpTo(Program.Find("World/Forest/Elder").transform);
        Hold(0);
        Swing();
        Give(Catalogue.Wood, 3);
        // Swords are given until EmptySlotsOver(1) turns false, which leaves no room for the
        // reward.
        while (Game.hud.inventory.EmptySlotsOver(1))
        {
            Give(Catalogue.Sword);
        }
        Swing();
        Assert.Equal(Definitions.kInventoryFullText, Shown("HUD/Message/Panel/Text"));
        // The refused hand-in keeps the wood and leaves the quest open.
        Assert.Equal(3, Count(Catalogue.Wood));
        Assert.False(Catalogue.FirstQuest.completed);
    }
}
