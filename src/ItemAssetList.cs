/*
 * Holds the master array of item assets plus the currency item, and resolves an item either by
 * reference or by numeric id. The Sprite and Title helpers return null or an empty string when
 * nothing matches.
 */
using rds;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "ItemAssetList", menuName = "Items/List", order = 1)]
public class ItemAssetList : ScriptableObject {
   public ItemAsset[] items;

   // reference to the currency (coin) asset.
   public ItemAsset currency;

   /// <summary>
   /// Returns the argument itself when it is in the array, so it acts as a membership check; any
   /// reference not listed gives null.
   /// </summary>
   public ItemAsset Item (ItemAsset asset) {
      for (int a = 0; a < items.Length; a++)
         if (items [a] == asset)
            return items [a];

      return null;
   }

   public Sprite Sprite (ItemAsset asset) {
      var item = Item (asset);
      if (item != null)
         return item.sprite;

      return null;
   }

   public string Title (ItemAsset asset) {
      var item = Item (asset);
      // Returns the Unity object name, not the item's title field or its translation.
      if (item != null)
         return item.name;

      return string.Empty;
   }

   public ItemAsset Item (int id) {
      // Id 0 is rejected before the scan, so an asset that has not yet been through GenerateID can
      // never be matched.
      if (id == 0)
         return null;

      for (int a = 0; a < items.Length; a++)
         if (items [a].id == id)
            return items [a];

      return null;
   }

   public Sprite Sprite (int poolId) {
      var item = Item (poolId);
      if (item != null)
         return item.sprite;

      return null;
   }

   public string Title (int poolId) {
      var item = Item (poolId);
      if (item != null)
         return item.name;

      return string.Empty;
   }
}
