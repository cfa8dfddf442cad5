// The scene's world (the town with its portals and trade stands, a forest zone with an NPC, an arena) and the GameController with its controllers.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    // Each zone stands on its ground; the player walks (3 units a second) from its entry to what he swings at. In town
    // the own trade stand is 2 to the left, the forest portal 4, the arena portal 7 and the survival portal 10 to the
    // right; the survival zone lies at x -70, y 31, within the bounds its player is kept in; in each zone the
    // exit is 4 to the left of the entry. The forest's elder, tree and rock are 2.5, 4.5 and 6.5 to the right, and past
    // the end of its ground, left of the exit, a pit.
    static GameObject World()
    {
        GameObject root = Root("World");
        // map is a static field, read later by Game.
        map = root.AddComponent<Map>();

        town = Obj(root.transform, "Town", typeof(TownController)).GetComponent<TownController>();
        Transform t = town.transform;
        town.entry = Obj(t, "Entry").transform;
        // The town's entry is also the map's town entry; both hold the same transform.
        map.townEntry = town.entry;
        town.otherEntry = Obj(t, "ChestSpot").transform;
        // ChestSpot, kept as town.otherEntry, sits 2 units to the right of the town's origin.
        town.otherEntry.localPosition = new Vector3(2f, 0f, 0f);
        // Ground from -12 to 16 gives a box centred at x 2 and 28 wide.
        Ground(t, -12f, 16f);
        Portal(t, "ForestPortal", new Vector2(4f, 0f), Catalogue.Forest, false);
        Portal(t, "ArenaPortal", new Vector2(7f, 0f), Catalogue.Arena, false);
        Portal(t, "SurvivalPortal", new Vector2(10f, 0f), Catalogue.Survival, false);
        Teleporter host = Portal(t, "HostPortal", new Vector2(-8f, 0f), null, false);
        // The host portal has no zone and its collider is disabled here; HostPortal keeps a
        // reference to it.
        host.GetComponent<Collider2D>().enabled = false;
        town.hostPortal = host.gameObject.AddComponent<HostPortal>();
        town.hostPortal.portal = host;

        trade = Obj(t, "Trade", typeof(TradeController)).GetComponent<TradeController>();
        string[] stands = { "Mine", "Stand1", "Stand2" };
        // xs runs parallel to stands: Mine at -2, Stand1 at -4, Stand2 at -6.
        float[] xs = { -2f, -4f, -6f };
        trade.nodes = new TradeNode[stands.Length];
        for (int i = 0; i < stands.Length; i++)
        {
            GameObject go = Thing(trade.transform, stands[i], new Vector2(xs[i], 0f), Definitions.kBlockTrap, new Vector2(0.4f, 1f), false, typeof(PhotonView), typeof(TradeNode));
            TradeNode node = go.GetComponent<TradeNode>();
            Set(node, "itemIcon", Part(go.transform, "Icon"));
            // Each stand gets four TextMesh children, one for each field name, and Set assigns
            // each to the field of that name.
            foreach (string field in new[] { "playerName", "cost", "qty", "itemName" })
            {
                Set(node, field, Obj(go.transform, Named(field), typeof(TextMesh)).GetComponent<TextMesh>());
            }
            trade.nodes[i] = node;
        }

        // The zones sit apart: the forest at x 100, the arena at 200, and the survival zone at
        // -70, 31.
        Zone forest = ZoneObject(root.transform, "Forest", typeof(Zone), Catalogue.Forest, 100f);
        forest.nodeAssets = new[] { Catalogue.Tree, Catalogue.Rock };
        forest.nodePoints = new[] { Point(forest.transform, "Node0", 4.5f), Point(forest.transform, "Node1", 6.5f) };
        // Two enemy points, at 9 and 11, match enemyCount 2.
        forest.enemyPoints = new[] { Point(forest.transform, "Enemy0", 9f), Point(forest.transform, "Enemy1", 11f) };
        forest.enemyCount = 2;
        forest.enemyLists = new[] { Catalogue.ForestEnemies };
        GameObject elder = Thing(forest.transform, "Elder", new Vector2(2.5f, 0f), Definitions.kNPCLayer, new Vector2(0.4f, 1f), false, typeof(Npc));
        Npc npc = elder.GetComponent<Npc>();
        npc.npcName = "Elder";
        npc.dialogAnim = "Talk";
        npc.dialogs = new[] { "The forest is quiet today." };
        npc.errorDialog = new[] { "You carry too much." };
        npc.quest = Catalogue.FirstQuest;
        // A pit behind the exit, below the ground's end: a player who falls in dies (InstaFuc).
        Thing(forest.transform, "Pit", new Vector2(-9f, -3f), 0, new Vector2(6f, 1f), true, typeof(InstaFuc));

        ArenaMapController arena = (ArenaMapController)ZoneObject(root.transform, "Arena", typeof(ArenaMapController), Catalogue.Arena, 200f);
        // The arena gets its own 3 by 3 trigger box centred on its origin, which is where its
        // entry point is.
        BoxCollider2D gate = arena.gameObject.AddComponent<BoxCollider2D>();
        gate.isTrigger = true;
        gate.size = new Vector2(3f, 3f);
        arena.enemyLists = new[] { Catalogue.ArenaEnemies };
        arena.spawnPoints = new[] { Point(arena.transform, "Spawn0", 5f), Point(arena.transform, "Spawn1", 7f) };

        SurvivalZoneController survival = (SurvivalZoneController)ZoneObject(root.transform, "Survival", typeof(SurvivalZoneController), Catalogue.Survival, -70f, 31f);
        survival.monsters = Catalogue.SurvivalMonsters;
        survival.enemyPoints = new[] { Point(survival.transform, "Enemy0", 4f), Point(survival.transform, "Enemy1", 6f) };
        survival.enemyCount = 2;

        // map.zones lists forest, arena and survival in that order.
        map.zones = new[] { forest, arena, survival };
        return root;
    }

    /// <summary>
    /// Gives a zone its entry at 0, ground from -6 to 14, and an exit portal at -4. It reads
    /// asset.zoneId, so a null asset throws here.
    /// </summary>
    static Zone ZoneObject(Transform parent, string name, Type script, ZoneAsset asset, float x, float y = 0f)
    {
        GameObject go = Obj(parent, name, typeof(PhotonView), script);
        go.transform.localPosition = new Vector3(x, y, 0f);
        Zone zone = (Zone)go.GetComponent(script);
        zone.zoneAsset = asset;
        zone.entry = Point(go.transform, "Entry", 0f);
        Ground(go.transform, -6f, 14f);
        Teleporter exit = Portal(go.transform, "Exit", new Vector2(-4f, 0f), asset, true);
        // The exit records the zone it leads out of.
        exit.fromZone = asset.zoneId;
        return zone;
    }

    // Solid ground from one x to another, its top under the feet of a player standing at y 0.
    static void Ground(Transform parent, float from, float to)
    {
        // For example, from -6 and to 14 gives centre x 4 and width 20, with the box centred at y
        // -1.
        Thing(parent, "Ground", new Vector2((from + to) / 2f, -1f), 0, new Vector2(to - from, 1f), false);
    }

    static Transform Point(Transform parent, string name, float x)
    {
        Transform point = Obj(parent, name).transform;
        point.localPosition = new Vector3(x, 0f, 0f);
        return point;
    }

    static Teleporter Portal(Transform parent, string name, Vector2 pos, ZoneAsset zone, bool exit)
    {
        // A portal is a 1.6 by 2 trigger on the interactable layer, with a TextMeshPro title as a
        // child.
        GameObject go = Thing(parent, name, pos, Definitions.kInteractableLayer, new Vector2(1.6f, 2f), true, typeof(PhotonView), typeof(Teleporter));
        Teleporter portal = go.GetComponent<Teleporter>();
        portal.zoneAsset = zone;
        portal.exit = exit;
        portal.enableEffect = DeathEffect.Smoke;
        portal.title = Obj(go.transform, "Title", typeof(TMPro.TextMeshPro)).GetComponent<TMPro.TextMeshPro>();
        return portal;
    }

    /// <summary>
    /// Wires the GameController to hud, map, town, trade and playerPrefab. These are read from
    /// static fields set by Hud, World and Prefabs, so those must run first or the fields stay
    /// null.
    /// </summary>
    static GameObject Game()
    {
        GameObject root = Root("GameController");
        Transform t = root.transform;
        GameController gc = root.AddComponent<GameController>();
        gc.coinCurrency = Catalogue.Coin;
        gc.survivalCurrency = Catalogue.SurvivalCoin;
        gc.itemList = Catalogue.Items;
        gc.unitsList = Catalogue.Units;
        gc.undiscardlist = Catalogue.Undiscardable;
        gc.traps = Catalogue.Traps;
        gc.playerPrefab = playerPrefab;
        gc.hud = hud;
        gc.map = map;
        gc.town = town;
        gc.trade = trade;

        gc.sound = Obj(t, "Sound", typeof(SoundController)).GetComponent<SoundController>();
        InAudioNode sfx = Obj(gc.sound.transform, "Sfx", typeof(InAudioNode)).GetComponent<InAudioNode>();
        // Enum.GetNames orders names by their underlying values, so the sound node's children
        // follow the Sfx values rather than alphabetical order.
        foreach (string name in Enum.GetNames(typeof(Sfx)))
        {
            sfx._getChildren.Add(Obj(sfx.transform, name, typeof(InAudioNode)).GetComponent<InAudioNode>());
        }
        Set(gc.sound, "soundNode", sfx);
        string[] music = { "Day", "Night", "Arena", "SpinShop", "Boss", "December" };
        gc.sound.musicGroups = new InMusicGroup[music.Length];
        // musicGroups follows the names array: 0 Day, 1 Night, 2 Arena, 3 SpinShop, 4 Boss, 5
        // December.
        for (int i = 0; i < music.Length; i++)
        {
            gc.sound.musicGroups[i] = Obj(gc.sound.transform, music[i], typeof(InMusicGroup)).GetComponent<InMusicGroup>();
        }

        gc.time = Obj(t, "Time", typeof(TimeController)).GetComponent<TimeController>();
        gc.server = Obj(t, "Server", typeof(PhotonView), typeof(ServerController)).GetComponent<ServerController>();
        gc.goods = Obj(t, "Goods", typeof(GoodsController)).GetComponent<GoodsController>();
        gc.friends = Obj(t, "Friends", typeof(FriendsController)).GetComponent<FriendsController>();
        gc.lang = Obj(t, "Language", typeof(LanguageController)).GetComponent<LanguageController>();
        gc.background = Obj(t, "Background", typeof(BackgroundController)).GetComponent<BackgroundController>();
        Part(gc.background.transform, "Sky");
        Part(gc.background.transform, "Hills");
        gc.suvivalWeather = Obj(t, "Weather", typeof(SurvivalWeather)).GetComponent<SurvivalWeather>();
        gc.tutorial = Obj(t, "Tutorial", typeof(TutorialController)).GetComponent<TutorialController>();
        gc.screenshot = Obj(t, "Screenshot", typeof(TakeScreenShot)).GetComponent<TakeScreenShot>();
        Set(gc.screenshot, "screenshotAdds", Obj(gc.screenshot.transform, "Adds"));
        gc.pppp = Obj(t, "Shop", typeof(PPPP)).GetComponent<PPPP>();
        // Finds the Restore button that Menu created under the main screen, by name.
        Set(gc.pppp, "restoreButton", hud.menu.mainScreen.transform.Find("Restore").gameObject);
        gc.adPromo = Obj(t, "AdPromo", typeof(AdPromoController)).GetComponent<AdPromoController>();
        gc.adPromo.adChest = Catalogue.Chest;
        gc.social = Obj(t, "Social", typeof(SocialController)).GetComponent<SocialController>();
        gc.social.saveImage = new Texture2D(4, 4);
        // Finds the Share button that Hud placed in the game-over panel, by name.
        Set(gc.social, "fbShareButton", hud.gameover.panel.transform.Find("Share").GetComponent<UnityEngine.UI.Button>());
        gc.networkManager = Obj(t, "Network", typeof(NetworkManager)).GetComponent<NetworkManager>();
        gc.dropManager = Obj(t, "Drops", typeof(PhotonView), typeof(DropManager)).GetComponent<DropManager>();
        // The validation controller gets its data but is not kept on gc.
        Obj(t, "Validation", typeof(ValController)).GetComponent<ValController>().validation = Catalogue.Validation;

        EventController events = Obj(t, "Events", typeof(EventController)).GetComponent<EventController>();
        foreach (string name in new[] { "midAutumn", "xmas", "cny" })
        {
            // Each holiday name serves both to make the object's name through Named and as the
            // field name passed to Set.
            GameObject holiday = Obj(events.transform, Named(name));
            Obj(holiday.transform, "Particles", typeof(ParticleSystem));
            // Only xmas also gets an animated Lights child.
            if (name == "xmas")
            {
                Obj(holiday.transform, "Lights", typeof(Animator));
            }
            Set(events, name, holiday);
        }
        // particles is set to an empty array.
        Set(events, "particles", new ParticleSystem[0]);
        return root;
    }
}
