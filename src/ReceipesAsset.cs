using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Recipe producing productQty of productAsset from the ingredient list.
/// </summary>
[CreateAssetMenu (fileName = "ReceipesAsset", menuName = "Items/ReceipeItem")]
public class ReceipesAsset : ScriptableObject {
   [System.Serializable]
   public class ReceipeItem {
      public ItemAsset itemAsset;
      public ObscuredInt _quantity;

      public int quantity {
         get { return _quantity; }
      }
   }

   public ItemAsset productAsset;

   public ObscuredInt _productQty;

   public int productQty {
      get { return _productQty; }
   }

   // How long it take to craft this item
   // Different scroll require different time
   public ObscuredInt _duration;

   public int duration
   {
      get { return _duration; }
   }

   // This holding item is different from other item, we need this save in coordinate as well
   // which does not applicable for normal items
   [Header ("This is for furnace crafting")]
   public ItemAsset holdingItem;

   [Header("MAX 3")]
   public ReceipeItem[] receipes;

   public bool log;
}
