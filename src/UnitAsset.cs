/*
 * Defines a creature type: movement and jump forces, combat stats, AI timing, sounds, spawn weight
 * and loot. When the asset is enabled, it builds its loot table from the drops array, weighting
 * each item by that item's DropChance. On Awake, an asset without an id gets a timestamp-based
 * one.
 */
using UnityEngine;
using rds;

[CreateAssetMenu (fileName = "UnitAsset", menuName = "Items/Unit")]
public class UnitAsset : ScriptableObject {
   public int id;

   [Header ("Also used to determine pet healing rate")]
	public int maxHp;

   [Header ("This is the force value - 40 is standard")]
   public int moveSpeed;

   public Vector2 knockBackForce_Left = new Vector2 (-100, 200);

   public Vector2 knockBackForce_Right = new Vector2 (100, 200);

   public Vector2 jumpForce = new Vector2 (0, 350);

   public float maxVelocity;

   [Header ("Recheck for target frequency")]
   public float recheckTarget;

   public int damage;

   [Header ("Range attack uses Witch Script, will also use ammo damage")]
   public ItemAsset rangeAttack;

   public float rangeAttackDistance = 5f;

   [Header ("Smaller value = faster")]
	public float attackSpeed;

   public bool wallPasser = false;

   public bool air = false;

   public bool canBeAttacked;

   public bool canAttack;

   public bool canWander;

   public bool canTeleport = false;

   public float attackDelayOnHit;

   [Header ("Status such as poison")]
   public UnitStatus specialSkill;


   [Header ("Not used atm")]
   public int level;

   public int defense = 0;

   public float sightRange;

   public bool canJump = false;

   public float jumpDelay = 4f;

   [Header ("Normal enemy should be around 2.5, Boss should be like 10?")]
   public float jumpDistanceCheck = 2.5f;

   [Header ("Not used atm")]
   public bool stopAtEdge = false;

   public bool knockBackOnHit;

   public LayerMask seekingLayer;

   public GameObject prefab;

   public DeathEffect deathId;

   public Sfx hitSound;

   public Sfx deathSound;

   /// <summary>
   /// UnitAssetList uses this as the unit's spawn weight unless that list sets sameChance.
   /// </summary>
   public float rarity;

   /// <summary>
   /// Passed as the unique flag when UnitAssetList adds this unit to its spawn table.
   /// </summary>
   public bool unqiueSpawn = false;

   public int minLoot;

   public int maxLoot;

   public ItemAsset[] drops;

   public ItemAsset alwaysDrop;

   public bool localDropOnly = false;

   public RDSTable lootTable;

   #region Unity built-in methods
   void OnEnable () {
      // Built only when no table exists yet and drops is assigned. Each entry's index matches the
      // item's position in drops, and the item's own unique flag is passed along.
      if (lootTable == null && drops != null) {
         lootTable = new RDSTable ();
         for (int a = 0;a < drops.Length;a++)
            lootTable.AddEntry (new RDSItem (a, drops [a]), drops [a].DropChance, drops [a].unique);
      }
   }


   void Awake () {
      if (id == 0) {
         GenerateID ();
      }
   }
   #endregion


   #region other methods
   /// <summary>
   /// Same scheme as ItemAsset.GenerateID: only an unset id is filled.
   /// </summary>
   public void GenerateID () {
      if (id == 0)
         id = (int)(Helpers.GetTimeStamp () - 1469839200);
   }
   #endregion
}
