/*
 * Extends a recipe with an array of growth stages, each holding a sprite and a duration.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "PlantRecipeAsset", menuName = "Items/PlantRecipeAsset")]
public class PlantRecipeAsset : ReceipesAsset {
   [System.Serializable]
   public struct PlantStage {
      public Sprite stage;
      public int time; // in seconds
   }

   public PlantStage[] plantStages;
}
