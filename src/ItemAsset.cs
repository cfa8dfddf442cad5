/*
 * Defines one editor-made item as a ScriptableObject, with fields for every item kind: food,
 * resource, tool, equipment, weapon, ammo, ring, trap, book, egg and character unlock. The type
 * field decides which group applies, through the boolean type properties. Stack, trade, price and
 * combat values sit in ObscuredInt and ObscuredBool fields and are read back as plain int, bool or
 * float through read-only properties that convert on each read. Drop weights come from the chance
 * field or an enum value. Title and Desc translate the raw strings when read. An asset whose id is
 * still 0 is never found by ItemAssetList.Item(int), so GenerateID must run on a new asset.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The values double as drop weights, because DropChance and ChestChance cast the member to int
/// when chance is 0. A member without an explicit value takes the previous value plus one, so
/// Normal_500 is 24001 and the rest count up to Junk_2000 at 24007, before Banned is set to 26000.
/// </summary>
public enum Chance
{
   Common_1000 = 1000,
   uncommon_2000 = 2000,
   rare_6000 = 6000,
   epic_24000 = 24000,
   Normal_500,
   Rare_1500,
   Elite_5000,
   Unique_16000,
   Legendary_21000,
   SetItems_20000,
   Junk_2000,
   Banned = 26000
}

[CreateAssetMenu(fileName = "ItemAsset", menuName = "Items/Item", order = 2)]
public class ItemAsset : ScriptableObject
{
   /// <summary>
   /// Stays 0 until GenerateID runs; the id property reads it through ObscuredInt's implicit int
   /// conversion.
   /// </summary>
   [SerializeField]
   public ObscuredInt _id;


   // bag pack icon, must be 1:1
   public Sprite sprite;

   // 0-Arm, 1-Leg
   [Header("0-Arm, 1-Leg")]
   public Sprite[] armorSprites;
   // sprite for random items
   public Sprite[] spriteVariants;

   // item type

   public ItemType type;

   // prefab to be used when this item is placed in the world.
   [Header("Must Assign if can be picked up")]
   public GameObject prefab;
   public string title;
   public string desc;

   [SerializeField]
   public ObscuredInt _stackSize = (ObscuredInt)99;

   [SerializeField]
   public ObscuredBool _stackable;

   // If provided, will be its tile into tilemap rather than entities
   [Header("If provided, it will only be placeable on the tile")]
   public string tileMapTile = string.Empty;
   public bool placeable;

   [SerializeField]
   public ObscuredBool _discardable;

   [SerializeField]
   public ObscuredBool _canTrade;

   // Determine rarity/drop rate
   [Header("Drop Chance")]
   public Chance rarity = Chance.Junk_2000;

   [SerializeField]
   public ObscuredInt _maxQuantity = (ObscuredInt)1;

   public Sfx lootSound = Sfx.loot;

   /// <summary>
   /// A value above 0 overrides both rarity and chestRarity in DropChance and ChestChance; 0 or
   /// less falls back to the enum values.
   /// </summary>
   public int chance = 0;

   /// <summary>
   /// Passed as the unique flag when UnitAsset.OnEnable adds this item to a unit's loot table.
   /// </summary>
   public bool unique;

   [Header("Trading")]

   public bool sellable;

   public ObscuredInt _sellPrice;

   public ObscuredInt _buyPrice;

   public ObscuredInt _gemPrice;

   [Header("Only use tokens for now, if need others then need to modifiy shopcontroller to show different message")]
   public ItemAsset tradeAsset;

   // chest's rarity determining priority of dropping this item.
   public Chance chestRarity = Chance.Common_1000;

   // food properties
   public Sfx usedSound;

   [Header("Food")]
   public int energy = 0;

   public int hp = 0;

   public bool giveStatus;

   public bool removeStatus;

   public UnitStatus statusEffect;

   public float statusEffectDuration;

   // resource properties
   [Header("Resource Property")]
   public int minDrop;

   public int maxDrop;

   public int maxhp;

   public Sfx hitSound;

   public Sfx deadSound;

   public DropAssetList drops;

   public bool allowWeaponDamage;

   public bool canShake;

   public bool canFlip;

   public int minLevelReq;

   // tool properties

   public ItemType toolType;

   [Header("Tool Properties")]
   public int toolLevel;

   public int toolDamage;

   // equipable properties

   [Header("Equipable Properties")]
   public Vector2 transPos;

   public Vector2 colliderPos;

   public Vector2 colliderSize;

   /// <summary>
   /// The Def, Extra*, MeleeAttack, MagicAttack and HP properties read these obscured fields; no
   /// property in this class reads the plain int stat fields below.
   /// </summary>
   public ObscuredInt _extraHP;

   public ObscuredInt _extraAtk;

   public ObscuredInt _extraMP;

   public ObscuredInt _extraStam;

   public ObscuredInt _extraMagicAtk;

   public ObscuredInt _extraDef;

   public int extraHP;

   public int extraAtk;

   public int extraMP;

   public int extraStam;

   public int extraMagicAtk;

   public int extraDef;


   // weapon properties

   [Header("Weapon Properties")]
   public ObscuredInt _minDamage;

   /// <summary>
   /// Damage, MeleeAttack and MagicAttack use only _minDamage, and WeaponSpeed reads the plain
   /// weaponSpeed field rather than _weaponSpeed.
   /// </summary>
   public ObscuredInt _maxDamage;

   public ObscuredFloat _weaponSpeed;


   public int minDamage;

   public int maxDamage;

   public float knockbackMultiplier;

   /// <summary>
   /// WeaponSpeed swaps in 0.5 only when this is exactly 0, so the 0.45 default is returned
   /// unchanged unless someone sets it to zero.
   /// </summary>
   public float weaponSpeed = 0.45f;

   public float weaponCrit;

   public Sfx swingSound;

   public ItemAsset ammo;

   public int mpUse;

   public bool magic;

   public ReceipesAsset[] upgradePath;
   public Magic castMagic;

   [Header("required to use")]
   public ItemAsset ammoLookup;

   // ammo properties

   [Header("Ammo Properties")]
   public float yBuffer;

   public float lifeTime;

   public float ammoSpeed;

   // ring properties
   [Header("Ring Properties")]
   public ItemProperty[] ringProperties;

   public float interval;

   // Trap Properties
   [Header("Trap Properties")]
   public int trapDmg;

   public int trapHP;

   public float trapLifeTime;

   public float trapAttackInterval;

   public int trapLifePerUse;

   public DeathEffect deathEffect;

   public ItemAsset trapInteractItem;

   // Book Property
   [Header("Book Property")]
   public CombineTier bookTier;

   // Egg/Plant Property
   [Header("Egg/Plant Property")]
   public DropAssetList hatchList;

   // characters
   [Header("Character Unlock")]
   public CharacterRaceAsset character;

   [Header("XIAO MI LIMIT")]
   public int buyLimitPerDay = -1;

   #region Properties
   public int id {
      get {
         return _id;
      }
   }


   // How many of this item can be stacked at one inventory slot.
   public int stackSize {
      get { return _stackSize; }
   }

   // whether or not the item can be stacked
   public bool stackable {
      get { return _stackable; }
   }

   // can the item be discarded or rejected
   public bool discardable {
      get { return _discardable; }
   }

   public bool canTrade {
      get { return _canTrade; }
   }

   // maximum number of this item that is in game
   public int maxQuantity {
      get { return _maxQuantity; }
   }


   /// <summary>
   /// Fills only an unset id, so calling it again keeps the existing one. The value is the current
   /// timestamp minus a fixed offset, cast to int, so two assets created on the same timestamp
   /// value get the same id.
   /// </summary>
   public void GenerateID () {
      if ((int)_id == 0)
         _id = (int)(Helpers.GetTimeStamp () - 1469839200);
   }

   // sprite properties
   public Sprite RandomSprite {
      get {
         // With zero or one variant the base sprite is used. Otherwise the int overload of
         // Random.Range leaves out its upper bound, so with 3 variants the index is 0, 1 or 2.
         if (spriteVariants.Length <= 1)
            return sprite;
         var index = UnityEngine.Random.Range (0, spriteVariants.Length);
         return spriteVariants [index];
      }
   }

   public Sprite SpriteAtIndex (int i) {
      // Falls back to the base sprite when there are no variants or i is past the end, for example
      // i = 2 with two variants.
      if (spriteVariants != null && spriteVariants.Length > i)
         return spriteVariants [i];

      return sprite;
   }

   public Sprite LegSprite {
      get {
         // The leg sprite sits at index 1, as the armorSprites header states, so the array needs
         // at least two entries.
         return armorSprites[1];
      }
   }

   public Sprite ArmSprite {
      get {
         // The arm sprite sits at index 0 of armorSprites.
         return armorSprites[0];
      }
   }

   // item type determination
   public bool Tool {
      get { return type == ItemType.Axe || type == ItemType.PickAxe; }
   }

   // applicable for weapon, armor and ring.
   public bool Equipment {
      get { return Weapon || Body || Hat || Shield; }
   }

   public bool Weapon {
      get { return type == ItemType.Weapon; }
   }

   public bool Body {
      get { return type == ItemType.Body; }
   }

   public bool Ring {
      get { return type == ItemType.Ring; }
   }

   public bool Hat {
      get { return type == ItemType.Hat; }
   }

   public bool Shield {
      get { return type == ItemType.Shield; }
   }

   public bool Food {
      get { return type == ItemType.Food; }
   }

   public bool ComboBook {
      get { return type == ItemType.ComboBook; }
   }

   public bool Pet {
      get { return type == ItemType.Pet; }
   }

   public bool Egg {
      get { return type == ItemType.Egg; }
   }

   public bool Scroll {
      get { return type == ItemType.Scroll; }
   }

   public bool TreasureChest {
      get { return type == ItemType.TreasureChest; }
   }

   public bool Trap {
      get { return type == ItemType.Traps; }
   }

   // weapon speed
   public float WeaponSpeed {
      get {
         // Treats exactly zero as unset and replaces it with 0.5; any other value is returned as
         // it is.
         return weaponSpeed == 0f ? 0.5f : weaponSpeed;
      }
   }

   // gear stat
   // used to add a + to a number when it's positive
   string NumberVal (int num) {
      // Zero counts as non-negative, so 0 becomes "+0" and 5 becomes "+5", while -3 keeps its own
      // sign.
      return num < 0 ? num.ToString () : "+" + num;
   }

   // weapon damage.
   public int Damage {
      get {
         // Only the minimum damage is reported; _maxDamage plays no part.
         return (int)_minDamage;
      }
   }

   // defense of this item.
   public int Def {
      get { return (int)_extraDef; }
   }

   public int ExtraHP {
      get { return (int)_extraHP; }
   }

   public int ExtraAtk {
      get { return (int)_extraAtk; }
   }

   public int ExtraMP {
      get { return (int)_extraMP; }
   }

   public int ExtraStam {
      get { return (int)_extraStam; }
   }

   public int ExtraMagicAtk {
      get { return (int)_extraMagicAtk; }
   }

   public int ExtraDef {
      get { return (int)_extraDef; }
   }

   public int MeleeAttack {
      // Example: _extraAtk 3 and _minDamage 10 give 13. MagicAttack adds the same base damage to
      // _extraMagicAtk instead.
      get { return (int)_extraAtk + (int)_minDamage; }
   }

   public int MagicAttack {
      get { return (int)_extraMagicAtk + (int)_minDamage; }
   }

   // extra hp.
   public int HP {
      get { return (int)_extraHP; }
   }

   // weapon critical chance
   public float Crit {
      get {
         // A weapon reports its own weaponCrit. A ring gets a fixed 5 only if ringProperties lists
         // CriticalChance, and every other item reports 0.
         if (Weapon)
            return weaponCrit;
         if (Ring && ContainsItemProperty (ItemProperty.CriticalChance))
            return 5;

         return 0;
      }
   }

   public int gemPrice {
      get { return _gemPrice; }
   }

   public int sellPrice {
      get { return _sellPrice; }
   }

   public int buyPrice {
      get { return _buyPrice; }
   }

   public int ChestChance {
      get {
         // Example: chance 0 with chestRarity Common_1000 gives 1000, while chance 250 gives 250
         // whatever the enum holds.
         return chance > 0 ? chance : (int)chestRarity;
      }
   }

   public int DropChance {
      get {
         // With chance 0 and the default rarity Junk_2000, the weight is that member's int value,
         // 24007.
         return chance > 0 ? chance : (int)rarity;
      }
   }

   public int Quantity {
      get {
         // The int overload of Random.Range leaves out the maximum, so the added 1 makes the roll
         // run from 1 to maxQuantity inclusive; maxQuantity 4 gives 1, 2, 3 or 4.
         return UnityEngine.Random.Range (1, maxQuantity + 1);
      }
   }

   // used to check for critical chance and damage absorption from ring.
   public bool ContainsItemProperty (ItemProperty prop) {
      // Linear scan that returns true at the first matching property.
      for (int a = 0; a < ringProperties.Length; a++)
         if (ringProperties [a] == prop)
            return true;

      return false;
   }

   // description for the ring based on its item properties.
   string RingString {
      get {
         return string.Empty;
      }
   }

   // it's better that translation is not stored on front end assets.
   public string Title {
      get {
         // Translates on every read through the global GameController instance, so that instance
         // and its lang must already exist; the raw title field is the lookup key.
         return GameController.instance.lang.Translate (title);
      }
   }

   public string Desc {
      get {
         // Same per-read translation as Title, keyed by the raw desc field.
         return GameController.instance.lang.Translate (desc);
      }
   }
  #endregion
}
