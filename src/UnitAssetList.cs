/*
 * Holds the regular units and the bosses of one spawn set, and builds a weighted RDSTable of the
 * regular units when enabled; bosses are not added to it.
 */
using rds;
using UnityEngine;

[CreateAssetMenu (fileName = "UnitAssetList", menuName = "Items/UnitAssetList")]
public class UnitAssetList : ScriptableObject {
   public UnitAsset[] unit;
   public RDSTable lootTable;
	public UnitAsset[] boss;
   public bool sameChance = false; // if true, every unit gets the same spawn chance

   void OnEnable () {
      if (lootTable == null) {
         lootTable = new RDSTable ();

         for (int a = 0;a < unit.Length;a++) {
            // With sameChance every unit gets weight 1, so three units are picked with equal odds;
            // otherwise each unit's rarity is its weight.
            if (sameChance)
               lootTable.AddEntry (new RDSItem (a, unit [a]), 1, unit [a].unqiueSpawn);
            else
               lootTable.AddEntry (new RDSItem (a, unit [a]), unit [a].rarity, unit [a].unqiueSpawn);
         }
      }
   }
}
