/*
 * Keeps the recipe list, finds a recipe's position by its product's id and returns a recipe by
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu (fileName = "ReceipesAssetList", menuName = "Items/ReceipesList")]
public class ReceipesAssetList : ScriptableObject {
   public List<ReceipesAsset> receipes;

   /// <summary>
   /// Returns the position of the first recipe whose product id matches, or -1 when none does.
   /// </summary>
   public int FindReceipeIndex (int id) {
      for (int a = 0; a < receipes.Count; a++)
         if (receipes [a].productAsset.id == id)
            return a;

      return -1;
   }

   public ReceipesAsset GetReceipe (int index) {
      if (index < receipes.Count) {
         return receipes [index];
      }

      // An index equal to or beyond Count throws instead of returning null.
      throw new UnityEngine.UnassignedReferenceException ("Invalid receipe index");
   }
}
