// The game's data assets, made in code (Unity keeps them as asset files). Prefabs are left null: the scene assigns them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Catalogue
{
    public static ItemAsset Coin, Gem, SurvivalCoin, Wood, Stone, Axe, Pickaxe, Sword, Staff, Bolt, Armour, Hat, Shield, RegenRing, PoisonRing, Apple, Meat, SpikeTrap, HealTrap, MissileTurret, Missile, Workbench, ComboBook, CombineScroll, FailItem, GreatSword, PetItem, CharacterCard;
    // Resource nodes (Zone.nodeAssets) and the ad chest (AdPromoController.adChest).
    public static ItemAsset Tree, Rock, Chest;
    public static ItemAssetList Items;
    public static UndiscardableItemAssetList Undiscardable;
    public static TrapsAssetList Traps;
    public static UnitsAssetList Units;
    public static ValidationAssetList Validation;
    public static ReceipesAssetList Recipes, WorkbenchRecipes;
    public static CombineRecipeList Combines;
    public static CharacterRaceAsset Human, Elf;
    public static QuestAsset FirstQuest, SecondQuest, ThirdQuest;
    public static UnitAsset Slime, Boss, PetUnit;
    public static UnitAssetList ForestEnemies, ArenaEnemies;
    public static ZoneAsset Forest, Arena, Survival;
    public static SurvivalMonsterAssetList SurvivalMonsters;
    public static DropAssetList TreeDrops, RockDrops, ChestDrops;

    /// <summary>
    /// Every sprite in the catalogue is a blank 4x4 texture with a centred pivot, so only the name
    /// set here tells two sprites apart.
    /// </summary>
    public static Sprite Blank(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>
    /// Order matters here. An item must exist before a list, recipe, quest or unit refers to it.
    /// Its chance must also be set before the Load that builds a drop table holding it.
    /// </summary>
    public static void Build()
    {
        // Ids the scripts single out: -199992 must have a gem price (GameController.Start), 1490879 is
        // the coin (more than 1000 held early is suspect), 1819671 may also be placed in town.
        Gem = Item(-199992, "Gem", ItemType.None, 999, 0);
        // Gem stacks to 999 but has a sell price of 0, so Item leaves it unsellable. Coin and
        // SurvivalCoin are made the same way.
        Gem._gemPrice = 1;
        Gem._maxQuantity = 3;
        Gem.lootSound = Sfx.gem;
        Gem._discardable = false;
        Gem._canTrade = false;
        Coin = Item(1490879, "Coin", ItemType.None, 999, 0);
        Coin._maxQuantity = 5;
        Coin.lootSound = Sfx.coin;
        Coin.chance = 50;
        SurvivalCoin = Item(100001, "SurvivalCoin", ItemType.None, 999, 0);
        SurvivalCoin.lootSound = Sfx.coin;

        // A stack of 20 at price 1 makes Wood stackable and sellable for 1. Stone is the same.
        Wood = Item(100002, "Wood", ItemType.None, 20, 1);
        Wood.chance = 60;
        Stone = Item(100003, "Stone", ItemType.None, 20, 1);
        Stone.chance = 60;

        // toolLevel 1 meets the minLevelReq of 1 that Node gives Tree and Rock. Tree takes
        // ItemType.Axe and Rock takes ItemType.PickAxe.
        Axe = Item(100004, "Axe", ItemType.Axe, 1, 5);
        Weapon(Axe, 1, 0.45f);
        Axe.toolLevel = 1;
        Axe.toolDamage = 2;
        Pickaxe = Item(100005, "Pickaxe", ItemType.PickAxe, 1, 5);
        Weapon(Pickaxe, 1, 0.45f);
        Pickaxe.toolLevel = 1;
        Pickaxe.toolDamage = 2;

        Sword = Item(100006, "Sword", ItemType.Weapon, 1, 10);
        Weapon(Sword, 5, 0.45f);
        // Weapon gives a fixed damage of 5. Raising both max copies afterwards gives the sword a
        // range of 5 to 8 while the two copies still agree.
        Sword._maxDamage = Sword.maxDamage = 8;
        Sword.weaponCrit = 5;
        // Ammo deals _minDamage (Damage); minDamage stays 0 so holding it does not hit in melee.
        Bolt = Item(100008, "Bolt", ItemType.None, 99, 0);
        Bolt._minDamage = 4;
        Bolt.ammoSpeed = 8f;
        Bolt.lifeTime = 1.5f;
        Bolt.yBuffer = 0.2f;
        Bolt.knockbackMultiplier = 0.5f;
        Staff = Item(100007, "Staff", ItemType.Weapon, 1, 10);
        Weapon(Staff, 2, 0.6f);
        // Staff shoots Bolt, so Bolt has to be made first.
        Staff.ammo = Bolt;
        Staff.mpUse = 2;
        Staff.magic = true;
        Staff._extraMagicAtk = 3;

        Armour = Item(100009, "Armour", ItemType.Body, 1, 8);
        Armour.armorSprites = new[] { Blank("ArmourArm"), Blank("ArmourLeg") };
        Armour._extraDef = 3;
        Armour._extraHP = 10;
        Hat = Item(100010, "Hat", ItemType.Hat, 1, 4);
        Hat._extraDef = 1;
        Hat._extraMP = 5;
        Shield = Item(100011, "Shield", ItemType.Shield, 1, 6);
        Shield._extraDef = 2;
        Shield._extraStam = 5;
        RegenRing = Item(100012, "RegenRing", ItemType.Ring, 1, 12);
        RegenRing.ringProperties = new[] { ItemProperty.HPRegen };
        RegenRing.interval = 3f;
        RegenRing._extraHP = 5;
        PoisonRing = Item(100013, "PoisonRing", ItemType.Ring, 1, 12);
        PoisonRing.ringProperties = new[] { ItemProperty.PoisonImmune };

        Apple = Item(100014, "Apple", ItemType.Food, 10, 1);
        Apple.hp = 10;
        Apple.energy = 5;
        Apple._maxQuantity = 2;
        Apple.chance = 30;
        Meat = Item(100015, "Meat", ItemType.Food, 10, 2);
        Meat.hp = 25;
        Meat.removeStatus = true;
        Meat.statusEffect = UnitStatus.Poison;
        Meat.chance = 30;

        // Trap always sets a sell price of 5, so every trap is sellable.
        SpikeTrap = Trap(100016, "SpikeTrap", 5, 30);
        SpikeTrap.trapDmg = 10;
        SpikeTrap.trapLifePerUse = 10;
        SpikeTrap.knockbackMultiplier = 1f;
        HealTrap = Trap(100017, "HealTrap", 5, 1);
        HealTrap.trapDmg = 5;
        HealTrap.trapLifeTime = 10f;
        HealTrap.trapAttackInterval = 1f;
        HealTrap.usedSound = Sfx.resurrect;
        // Missile is made before MissileTurret, which takes it as both ammo and interact item.
        Missile = Item(100019, "Missile", ItemType.None, 20, 2);
        Missile._minDamage = 15;
        Missile.knockbackMultiplier = 1f;
        Missile.deathEffect = DeathEffect.Smoke;
        MissileTurret = Trap(100018, "MissileTurret", 1, 50);
        MissileTurret.ammo = Missile;
        MissileTurret.trapInteractItem = Missile;
        // Built through Trap, so the workbench is placeable like the traps.
        Workbench = Trap(1819671, "Workbench", 1, 100);

        ComboBook = Item(100020, "ComboBook", ItemType.ComboBook, 1, 5);
        ComboBook.bookTier = CombineTier.Basic;
        ComboBook.usedSound = Sfx.click;
        CombineScroll = Item(100021, "CombineScroll", ItemType.Scroll, 10, 3);
        CombineScroll.chance = 10;
        // Named "Ash". The combine uses it as its failAsset.
        FailItem = Item(100022, "Ash", ItemType.None, 10, 1);
        GreatSword = Item(100023, "GreatSword", ItemType.Weapon, 1, 30);
        Weapon(GreatSword, 12, 0.6f);
        GreatSword.knockbackMultiplier = 1.5f;
        GreatSword.colliderSize = new Vector2(1.5f, 1.2f);

        PetItem = Item(100024, "PetItem", ItemType.Pet, 1, 20);
        PetItem._discardable = false;
        CharacterCard = Item(100025, "CharacterCard", ItemType.characterCard, 5, 0);
        CharacterCard._discardable = false;
        CharacterCard._canTrade = false;
        CharacterCard.sellable = false;

        // This comes after Wood, Apple and Stone have their chances, because Load builds the drop
        // table at once from them.
        TreeDrops = Load<DropAssetList>("TreeDrops", d => d.items = new[] { Wood, Apple });
        RockDrops = Load<DropAssetList>("RockDrops", d => d.items = new[] { Stone });
        // Gear, the combo book and the card are loot (the boss's drops, the ad chest's); each needs a chance, or its rarity weighs 2000.
        foreach (ItemAsset gear in new[] { Armour, Hat, Shield, RegenRing, PoisonRing, ComboBook, CharacterCard })
        {
            gear.chance = 20;
        }
        // ComboBook and CharacterCard must get their chance of 20 above before this table is
        // built.
        ChestDrops = Load<DropAssetList>("ChestDrops", d => d.items = new[] { Coin, Apple, CombineScroll, ComboBook, CharacterCard });
        // Tree has 4 hp and drops 1 to 2 items from TreeDrops. Rock has 6 hp and drops 1 to 3 from
        // RockDrops.
        Tree = Node(100026, "Tree", ItemType.Axe, 4, 1, 2, TreeDrops);
        Tree.canFlip = true;
        Rock = Node(100027, "Rock", ItemType.PickAxe, 6, 1, 3, RockDrops);
        // Chest is made with Item rather than Node, so it stays tradable. It rolls 1 to 3 drops
        // from ChestDrops.
        Chest = Item(100028, "Chest", ItemType.TreasureChest, 1, 0);
        Chest.minDrop = 1;
        Chest.maxDrop = 3;
        Chest.drops = ChestDrops;

        Items = ScriptableObject.CreateInstance<ItemAssetList>();
        Items.name = "Items";
        // Lists every item made above, including the nodes and the chest.
        Items.items = new[] { Coin, Gem, SurvivalCoin, Wood, Stone, Axe, Pickaxe, Sword, Staff, Bolt, Armour, Hat, Shield, RegenRing, PoisonRing, Apple, Meat, SpikeTrap, HealTrap, MissileTurret, Missile, Workbench, ComboBook, CombineScroll, FailItem, GreatSword, PetItem, CharacterCard, Tree, Rock, Chest };
        Items.currency = Coin;

        // Items that may never leave a player; they are not discardable, so a drop attempt on one
        // that is means tampered data.
        Undiscardable = ScriptableObject.CreateInstance<UndiscardableItemAssetList>();
        Undiscardable.items = new[] { PetItem, CharacterCard };
        // These are empty arrays rather than null, following the same rule as in Item.
        Undiscardable.discardList = new ItemAsset[0];
        Undiscardable.tradeList = new ItemAsset[0];

        Traps = ScriptableObject.CreateInstance<TrapsAssetList>();
        Traps.traps = new LevelTrapAsset[0];

        Validation = ScriptableObject.CreateInstance<ValidationAssetList>();
        Validation.items = new[] { new ValidationAssetList.ValidateItem { item = CombineScroll, quantity = 30 } };
        Validation.minAge = 0f;
        Validation.maxAge = 2f;

        // Each recipe is the product and its quantity, then ingredient and quantity pairs. For
        // example, 1 Stone makes 5 Missiles.
        Recipes = RecipeList("Recipes", Recipe(Axe, 1, Wood, 2, Stone, 1), Recipe(SpikeTrap, 1, Wood, 3),
            Recipe(Workbench, 1, Wood, 4, Stone, 2), Recipe(HealTrap, 1, Apple, 2, Wood, 2), Recipe(MissileTurret, 1, Stone, 4, Wood, 2), Recipe(Missile, 5, Stone, 1));
        WorkbenchRecipes = RecipeList("WorkbenchRecipes", Recipe(Sword, 1, Wood, 1, Stone, 3));

        Combines = ScriptableObject.CreateInstance<CombineRecipeList>();
        Combines.recipes = new List<CombineRecipe>
        {
            new CombineRecipe { item1 = Sword, item2 = Stone, product = GreatSword, success = 40, tier = CombineTier.Basic, requireBook = ComboBook,
                successSound = Sfx.combineSuccess, failSound = Sfx.combineFail }
        };

        Elf = Race("Elf", 50, 80, 40, 60, Staff, Axe, Pickaxe, Meat);
        Human = Race("Human", 0, 100, 20, 50, Sword, Axe, Pickaxe, Apple);
        // Set after Race has made Elf, since the card refers to that race.
        CharacterCard.character = Elf;

        // Quests are made last to first because each one takes its successor. ThirdQuest's null
        // ends the chain.
        ThirdQuest = Quest(303, "ThirdQuest", Apple, 2, PetItem, 1, null,
            new[] { "The forest's apples feed its creatures.", "Bring me 2 Apples." }, new[] { "This little one will follow you." });
        SecondQuest = Quest(302, "SecondQuest", Stone, 2, Gem, 5, ThirdQuest,
            new[] { "The forest rocks hold good stone.", "Bring me 2 Stone." }, new[] { "Fine stone! Take these gems." });
        FirstQuest = Quest(301, "FirstQuest", Wood, 3, Coin, 10, SecondQuest,
            new[] { "Welcome, traveller.", "Cut 3 Wood in the forest and bring it to me." }, new[] { "Thank you! Here are some coins." });

        // Slime always drops a Coin, plus 0 to 1 more from Apple and Wood. Boss always drops a
        // Gem, plus 1 to 2 more from its list.
        Slime = Unit(200001, "Slime", 10, 3, Sfx.loot, Coin, 0, 1, Apple, Wood);
        Boss = Unit(200002, "Boss", 200, 15, Sfx.bossEnd, Gem, 1, 2, Meat, CombineScroll, Armour, Hat, Shield, RegenRing, PoisonRing);
        Boss.specialSkill = UnitStatus.Poison;
        // Damage 0 leaves canAttack false. With no drops and no alwaysDrop, it loots nothing.
        PetUnit = Unit(200003, "PetUnit", 20, 0, Sfx.none, null, 0, 0);
        Units = ScriptableObject.CreateInstance<UnitsAssetList>();
        Units.units = new[] { Slime, Boss, PetUnit };
        // boss gets an empty array rather than null.
        ForestEnemies = Load<UnitAssetList>("ForestEnemies", l => { l.unit = new[] { Slime }; l.boss = new UnitAsset[0]; });
        ArenaEnemies = Load<UnitAssetList>("ArenaEnemies", l => { l.unit = new[] { Slime }; l.boss = new[] { Boss }; });

        Forest = Zone(0, "Forest");
        Forest.canResurrect = true;
        Arena = Zone(1, "Arena");
        Arena.arena = true;
        Arena.canPlace = false;
        Arena.townOnDeath = true;
        // Each night brings a wave of the day's list: slimes on day 1, the boss too from day 2.
        Survival = Zone(2, "Survival");
        Survival.survival = true;
        SurvivalMonsters = ScriptableObject.CreateInstance<SurvivalMonsterAssetList>();
        SurvivalMonsters.dayMonsters = new[] { ForestEnemies, Load<UnitAssetList>("SurvivalDay2", l => { l.unit = new[] { Slime, Boss }; l.boss = new UnitAsset[0]; }) };
    }

    static ItemAsset Item(int id, string name, ItemType type, int stack, int sellPrice)
    {
        ItemAsset a = ScriptableObject.CreateInstance<ItemAsset>();
        a.name = name;
        a._id = id;
        a.title = name;
        a.desc = name;
        a.type = type;
        a.sprite = Blank(name);
        // Unity never leaves a serialized array null.
        a.armorSprites = new Sprite[0];
        a.spriteVariants = new Sprite[0];
        a.ringProperties = new ItemProperty[0];
        a.upgradePath = new ReceipesAsset[0];
        // A stack of 1 makes an item unstackable, and a sell price of 0 makes it unsellable. Wood
        // (20, 1) stacks and sells for 1; Gem (999, 0) stacks but cannot be sold.
        a._stackSize = stack;
        a._stackable = stack > 1;
        // Every item starts discardable and tradable; callers switch these off where needed.
        a._discardable = true;
        a._canTrade = true;
        a.sellable = sellPrice > 0;
        a._sellPrice = sellPrice;
        a.transPos = new Vector2(0.3f, 0f);
        a.colliderPos = new Vector2(0.5f, 0f);
        a.colliderSize = new Vector2(1f, 1f);
        return a;
    }

    static void Weapon(ItemAsset a, int damage, float speed)
    {
        // Min and max are equal in both copies, so the hit is fixed until a caller raises max.
        a._minDamage = damage;
        a.minDamage = damage;
        a._maxDamage = damage;
        a.maxDamage = damage;
        a.weaponSpeed = speed;
        a.knockbackMultiplier = 1f;
    }

    static ItemAsset Trap(int id, string name, int stack, int hp)
    {
        ItemAsset a = Item(id, name, ItemType.Traps, stack, 5);
        a.placeable = true;
        a.trapHP = hp;
        a.hitSound = Sfx.takeDamage;
        a.deathEffect = DeathEffect.Smoke;
        return a;
    }

    static ItemAsset Node(int id, string name, ItemType tool, int hp, int minDrop, int maxDrop, DropAssetList drops)
    {
        // A node is a single, untradable, unsellable item. Only its toolType harvests it, from
        // tool level 1.
        ItemAsset a = Item(id, name, ItemType.None, 1, 0);
        a._canTrade = false;
        a.toolType = tool;
        a.minLevelReq = 1;
        a.maxhp = hp;
        a.minDrop = minDrop;
        a.maxDrop = maxDrop;
        a.drops = drops;
        a.hitSound = Sfx.click;
        a.deadSound = Sfx.loot;
        return a;
    }

    // Made as Unity loads a saved asset: fields first, then Awake and OnEnable, which build the asset's
    // loot table. (With CreateInstance, UnitAssetList's OnEnable would run on an empty list and throw.)
    static T Load<T>(string name, Action<T> fields) where T : ScriptableObject
    {
        // This bypasses CreateInstance, so no OnEnable runs before the fields exist. The true
        // argument allows a non-public constructor.
        T a = (T)Activator.CreateInstance(typeof(T), true);
        a.name = name;
        // Fields are filled before Awake and OnEnable. Moving this call after them would make
        // OnEnable run on empty fields again.
        fields(a);
        Host.Send(a, "Awake");
        Host.Send(a, "OnEnable");
        return a;
    }

    /// <summary>
    /// Ingredients alternate item and quantity. Recipe(Axe, 1, Wood, 2, Stone, 1) yields two
    /// ingredients: 2 Wood and 1 Stone.
    /// </summary>
    static ReceipesAsset Recipe(ItemAsset product, int qty, params object[] ingredients)
    {
        ReceipesAsset r = ScriptableObject.CreateInstance<ReceipesAsset>();
        r.name = product.name + "Recipe";
        r.productAsset = product;
        r._productQty = qty;
        r._duration = 1;
        // Integer division, so an odd trailing argument is dropped. An argument of the wrong type
        // throws InvalidCastException.
        r.receipes = new ReceipesAsset.ReceipeItem[ingredients.Length / 2];
        for (int i = 0; i < r.receipes.Length; i++)
        {
            r.receipes[i] = new ReceipesAsset.ReceipeItem { itemAsset = (ItemAsset)ingredients[2 * i], _quantity = (int)ingredients[2 * i + 1] };
        }
        return r;
    }

    static ReceipesAssetList RecipeList(string name, params ReceipesAsset[] recipes)
    {
        ReceipesAssetList l = ScriptableObject.CreateInstance<ReceipesAssetList>();
        l.name = name;
        l.receipes = new List<ReceipesAsset>(recipes);
        return l;
    }

    /// <summary>
    /// weapon is kept apart from the starting items. gems is the race's gem value: 0 for Human, 50
    /// for Elf.
    /// </summary>
    static CharacterRaceAsset Race(string name, int gems, int hp, int mp, int stamina, ItemAsset weapon, params ItemAsset[] items)
    {
        CharacterRaceAsset r = ScriptableObject.CreateInstance<CharacterRaceAsset>();
        r.name = name;
        r.title = name;
        r.gemValue = gems;
        r.sprite = Blank(name);
        r.headSprite = Blank(name + "Head");
        r.hairSprite = Blank(name + "Hair");
        r.bodySprite = Blank(name + "Body");
        r.armSprite = Blank(name + "Arm");
        r.legSprite = Blank(name + "Leg");
        r.uiHairPos = new Vector2(0f, 40f);
        r.baseHP = hp;
        r.baseMP = mp;
        r.baseStamina = stamina;
        r.startingWeapon = weapon;
        r.startingItems = items;
        return r;
    }

    static QuestAsset Quest(int id, string name, ItemAsset required, int qty, ItemAsset reward, int rewardQty, QuestAsset next, string[] dialogs, string[] completeDialogs)
    {
        QuestAsset q = ScriptableObject.CreateInstance<QuestAsset>();
        q.name = name;
        q.questId = id;
        q.required = required;
        q._quantity = qty;
        q.reward = reward;
        q._rewardQuantity = rewardQty;
        q.nextQuest = next;
        q.dialogs = dialogs;
        q.completeDialogs = completeDialogs;
        // Every quest made here is saved.
        q.saveQuest = true;
        return q;
    }

    static UnitAsset Unit(int id, string name, int hp, int damage, Sfx deathSound, ItemAsset alwaysDrop, int minLoot, int maxLoot, params ItemAsset[] drops)
    {
        // Units go through Load so that their OnEnable sees the fields.
        return Load<UnitAsset>(name, u =>
        {
            u.id = id;
            u.maxHp = hp;
            u.damage = damage;
            u.moveSpeed = 40;
            u.maxVelocity = 2f;
            u.recheckTarget = 1f;
            u.attackSpeed = 1f;
            u.sightRange = 5f;
            u.canBeAttacked = true;
            // Only a unit with positive damage can attack.
            u.canAttack = damage > 0;
            u.canWander = true;
            u.knockBackOnHit = true;
            u.level = 1;
            u.rarity = 1f;
            u.deathId = DeathEffect.Smoke;
            u.hitSound = Sfx.takeDamage;
            u.deathSound = deathSound;
            u.alwaysDrop = alwaysDrop;
            u.minLoot = minLoot;
            u.maxLoot = maxLoot;
            u.drops = drops;
        });
    }

    static ZoneAsset Zone(int id, string name)
    {
        ZoneAsset z = ScriptableObject.CreateInstance<ZoneAsset>();
        z.name = name;
        z.zoneId = id;
        z.zoneTitle = name;
        z.desc = name;
        z.zoneImage = Blank(name);
        z.portalSprite = Blank(name + "Portal");
        z.enterSound = Sfx.portalOpen;
        return z;
    }
}
