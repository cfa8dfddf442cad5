/*
 * Groups three item arrays. ContainsItem searches only items, so entries that appear only in
 * discardList or tradeList are not found by it.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "UndiscardableItemAssetList", menuName = "Items/UndiscardableItemAssetList")]
public class UndiscardableItemAssetList : ScriptableObject {
   public ItemAsset[] items;
   public ItemAsset[] discardList;
   public ItemAsset[] tradeList;

   public bool ContainsItem (ItemAsset asset) {
      for (int a = 0; a < items.Length; a++)
         if (items [a] == asset)
            return true;
      return false;
   }
}
