// The scene's prefabs (kept under an inactive root, so each clone comes alive), its pools and the network prefab names.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Set by Prefabs and read by the HUD builders; they stay null until Prefabs has run.
    /// </summary>
    static GameObject inventorySlotPrefab, hotkeySlotPrefab, chestSlotPrefab, draggingPrefab, craftSlotPrefab, combineRowPrefab,
        chatMessagePrefab, entryPrefab, arrowPrefab;

    /// <summary>
    /// Builds every UI and world prefab under p. It also registers pools, builds the player, which
    /// gets registered for the network, and then the item prefabs.
    /// </summary>
    static void Prefabs(Transform p)
    {
        inventorySlotPrefab = SlotPrefab(p, "InventorySlot", typeof(UI_InventorySlot));
        hotkeySlotPrefab = SlotPrefab(p, "HotkeySlot", typeof(UI_InventorySlot));
        chestSlotPrefab = SlotPrefab(p, "ChestSlot", typeof(UI_ChestSlot));
        // The dragging image is a bare Image with no script of its own.
        draggingPrefab = UI(p, "DraggingImage", typeof(Image));

        UI_CraftSlot craft = Add<UI_CraftSlot>(p, "CraftSlot");
        craft.itemImage = Img(craft.transform, "Image");
        craft.highlight = Panel(craft.transform, "Highlight", false);
        craftSlotPrefab = craft.gameObject;

        UI_RecipeCombinationRow row = Add<UI_RecipeCombinationRow>(p, "CombineRow");
        row.item1 = Img(row.transform, "Item1");
        row.item2 = Img(row.transform, "Item2");
        row.item3 = Img(row.transform, "Item3");
        row.product = Img(row.transform, "Product");
        combineRowPrefab = row.gameObject;

        // Text and UI_ChatMessage share one object, and message.text points to that same Text.
        UI_ChatMessage message = UI(p, "ChatMessage", typeof(Text), typeof(UI_ChatMessage)).GetComponent<UI_ChatMessage>();
        message.text = message.GetComponent<Text>();
        chatMessagePrefab = message.gameObject;
        entryPrefab = UI(p, "Entry", typeof(Image));
        Label(entryPrefab.transform, "Text");
        arrowPrefab = UI(p, "Arrow", typeof(Image));
        Label(arrowPrefab.transform, "Text");

        GameObject damage = Obj(p, "DamageText", typeof(TextMesh), typeof(DamageText));
        // Each GetPool call pairs an id with a prefab. The chat message pool uses a literal id, so
        // anything that takes from that pool must use the same number.
        FastPoolManager.GetPool(Definitions.kDmgTextPoolId, damage);
        FastPoolManager.GetPool(10101010, chatMessagePrefab);
        // Each effect's int value is both its pool id and part of its object name, "Effect" plus
        // that number. Two of these values being equal would make them share one id.
        foreach (int effect in new[] { (int)DeathEffect.Smoke, (int)DeathEffect.Blood, (int)Magic.Fireball })
        {
            FastPoolManager.GetPool(effect, Obj(p, "Effect" + effect, typeof(SpriteRenderer), typeof(ParticleSystem)));
        }

        // The player prefab is registered under its name, "Player", before the item prefabs are
        // built.
        playerPrefab = Player(p);
        Network(playerPrefab);
        Items(p);
    }

    /// <summary>
    /// SlotParts reads the script as UI_InventorySlot, so the type passed in must be
    /// UI_InventorySlot or derive from it, UI_ChestSlot included. Otherwise GetComponent returns
    /// null.
    /// </summary>
    static GameObject SlotPrefab(Transform p, string name, Type script)
    {
        GameObject slot = UI(p, name, typeof(Image), script);
        SlotParts(slot.GetComponent<UI_InventorySlot>());
        return slot;
    }

    static GameObject Player(Transform p)
    {
        GameObject go = Obj(p, "Player", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(PhotonView), typeof(PlayerController));
        go.layer = Definitions.kPlayerLayer;
        PlayerController player = go.GetComponent<PlayerController>();
        player.deathEffect = DeathEffect.Smoke;
        Transform body = Obj(go.transform, "Sprite", typeof(PlayerSprite), typeof(Animator)).transform;
        Set(player, "anim", body.GetComponent<Animator>());
        Set(player, "headSprite", Part(body, "Head"));
        Set(player, "hatSprite", Part(body, "Hat"));
        Set(player, "faceSprite", Part(body, "Face"));
        Set(player, "armorSprite", Part(body, "Body"));
        Set(player, "legSprites", new[] { Part(body, "LegBack"), Part(body, "LegFront") });
        Set(player, "armSprites", new[] { Part(body, "ArmBack"), Part(body, "ArmFront") });

        GameObject weapon = Obj(go.transform, "Weapon", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(PhotonView), typeof(WeaponTrigger));
        BoxCollider2D reach = weapon.GetComponent<BoxCollider2D>();
        reach.isTrigger = true;
        // The weapon's reach is a trigger box 0.4 wide and 1 tall.
        reach.size = new Vector2(0.4f, 1f);
        WeaponTrigger trigger = weapon.GetComponent<WeaponTrigger>();
        trigger.real = true;
        Set(trigger, "collider", reach);
        Set(trigger, "sprite", weapon.GetComponent<SpriteRenderer>());
        Set(player, "weaponTrigger", trigger);
        // The attack clip's animation event calls Swing on the animated body, whose trigger hands it on to the weapon.
        body.GetComponent<Animator>().AddClipEvent("Attack", "Swing");
        // The relay on the animated body points at the weapon's trigger and shares its collider,
        // so both refer to the same reach box.
        WeaponTrigger relay = body.gameObject.AddComponent<WeaponTrigger>();
        relay.trigger = trigger;
        Set(relay, "collider", reach);

        Set(player, "nameTag", Obj(go.transform, "NameTag", typeof(TextMesh)).GetComponent<TextMesh>());
        // The resurrect object sits at the player's origin on the interactable layer.
        Set(player, "ressurectObject", Thing(go.transform, "Resurrect", Vector2.zero, Definitions.kInteractableLayer, Vector2.one, true, typeof(ResurrectObject)));
        Set(player, "emote", Part(go.transform, "Emote"));
        return go;
    }

    static SpriteRenderer Part(Transform parent, string name)
    {
        SpriteRenderer s = Obj(parent, name, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        // Every part gets Catalogue.Blank keyed by its own name, so each renderer starts with a
        // sprite.
        s.sprite = Catalogue.Blank(name);
        return s;
    }

    // Every item that exists in the world gets its prefab; its pool id is its item id.
    static void Items(Transform p)
    {
        foreach (ItemAsset item in new[] { Catalogue.Coin, Catalogue.Gem, Catalogue.SurvivalCoin, Catalogue.Wood, Catalogue.Stone, Catalogue.Axe,
            Catalogue.Pickaxe, Catalogue.Sword, Catalogue.Staff, Catalogue.Armour, Catalogue.Hat, Catalogue.Shield, Catalogue.RegenRing,
            Catalogue.PoisonRing, Catalogue.Apple, Catalogue.Meat, Catalogue.ComboBook, Catalogue.CombineScroll, Catalogue.FailItem,
            Catalogue.GreatSword, Catalogue.CharacterCard })
        {
            // Each world item is a 1.2 by 1.2 object with a Rigidbody2D, a PhotonView and an
            // ItemDrop that points back at its asset.
            GameObject drop = Thing(p, item.name, Vector2.zero, 0, new Vector2(1.2f, 1.2f), true, typeof(Rigidbody2D), typeof(PhotonView), typeof(ItemDrop));
            drop.GetComponent<ItemDrop>().itemAsset = item;
            // The assignment stores the drop on item.prefab and passes that same object to
            // Network, which registers it under item.name.
            Network(item.prefab = drop);
        }

        // The bolt has no PhotonView and is not passed to Network, unlike the missile below.
        GameObject bolt = Thing(p, Catalogue.Bolt.name, Vector2.zero, 0, new Vector2(0.3f, 0.3f), true, typeof(Ammo));
        bolt.GetComponent<Ammo>().itemAsset = Catalogue.Bolt;
        Catalogue.Bolt.prefab = bolt;
        GameObject missile = Thing(p, Catalogue.Missile.name, Vector2.zero, 0, new Vector2(0.3f, 0.3f), true, typeof(PhotonView), typeof(HomingMissle));
        missile.GetComponent<HomingMissle>().itemAsset = Catalogue.Missile;
        Network(Catalogue.Missile.prefab = missile);

        TrapPrefab(p, Catalogue.SpikeTrap, typeof(Trap));
        TrapPrefab(p, Catalogue.HealTrap, typeof(LifeTimeTrap));
        HousingMissle turret = (HousingMissle)TrapPrefab(p, Catalogue.MissileTurret, typeof(HousingMissle));
        // The turret's box is widened to 24 by 3, replacing the 1 by 1 size TrapPrefab gives it.
        turret.GetComponent<BoxCollider2D>().size = new Vector2(24f, 3f);
        turret.ammoText = Obj(turret.transform, "Ammo", typeof(TextMesh)).GetComponent<TextMesh>();
        turret.offsets = new GameObject[3];
        for (int i = 0; i < turret.offsets.Length; i++)
        {
            turret.offsets[i] = Obj(turret.transform, "Offset" + i);
            // i - 1 places the three offsets at x -1, 0 and 1, each 2 units above the turret.
            turret.offsets[i].transform.localPosition = new Vector3(i - 1, 2f, 0f);
        }
        ((WorkStationTrap)TrapPrefab(p, Catalogue.Workbench, typeof(WorkStationTrap))).recipes = Catalogue.WorkbenchRecipes;

        // Tree and rock get a Resource script and no PhotonView, and are not registered with
        // Network.
        foreach (ItemAsset node in new[] { Catalogue.Tree, Catalogue.Rock })
        {
            GameObject go = Thing(p, node.name, Vector2.zero, 0, Vector2.one, true, typeof(Resource));
            go.GetComponent<Resource>().itemAsset = node;
            node.prefab = go;
        }
        GameObject chest = Thing(p, Catalogue.Chest.name, Vector2.zero, Definitions.kInteractableLayer, Vector2.one, false, typeof(AdChest));
        chest.GetComponent<AdChest>().itemAsset = Catalogue.Chest;
        Catalogue.Chest.prefab = chest;
        GameObject pet = Thing(p, Catalogue.PetItem.name, Vector2.zero, 0, new Vector2(0.6f, 0.6f), true, typeof(PhotonView), typeof(Pet));
        pet.GetComponent<Pet>().itemAsset = Catalogue.PetItem;
        Network(Catalogue.PetItem.prefab = pet);

        foreach (UnitAsset unit in Catalogue.Units.units)
        {
            // Every unit in Catalogue.Units becomes an enemy-layer prefab with physics and a
            // PhotonView, registered under the unit's name.
            GameObject go = Thing(p, unit.name, Vector2.zero, Definitions.kEnemyLayer, Vector2.one, false, typeof(Rigidbody2D), typeof(PhotonView), typeof(Unit));
            go.GetComponent<Unit>().unitAsset = unit;
            Network(unit.prefab = go);
        }
    }

    static Trap TrapPrefab(Transform p, ItemAsset item, Type script)
    {
        // Every trap lands on the Definitions.kBlockTrap layer as a 1 by 1 trigger with a
        // PhotonView.
        GameObject go = Thing(p, item.name, Vector2.zero, Definitions.kBlockTrap, Vector2.one, true, typeof(PhotonView), script);
        // The cast throws InvalidCastException unless script derives from Trap.
        Trap trap = (Trap)go.GetComponent(script);
        trap.itemAsset = item;
        Network(item.prefab = go);
        return trap;
    }

    // PhotonNetwork.Instantiate finds prefabs by name.
    static void Network(GameObject prefab)
    {
        // The indexer overwrites, so when two prefabs share a name the one registered last wins.
        PhotonNetwork.PrefabCache[prefab.name] = prefab;
    }
}
