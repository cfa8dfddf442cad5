/*
 * Finds a level trap asset by id; id 0 and ids with no match both return null.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "TrapsAssetList", menuName = "Items/TrapsAssetList")]
public class TrapsAssetList : ScriptableObject {
   public LevelTrapAsset[] traps;

   public LevelTrapAsset Item(int id)
   {
      if (id == 0)
         return null;
      
      for (int a = 0; a < traps.Length; a++)
         if (traps [a].id == id)
            return traps [a];

      return null;
   }
}
