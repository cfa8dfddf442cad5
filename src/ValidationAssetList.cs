/*
 * Lists items, each with a set quantity and a current count, together with an age range, and finds
 * an entry by its item's id.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "ValidationAssetList", menuName = "Items/ValidationAssetList")]
public class ValidationAssetList : ScriptableObject {

   [System.Serializable]
   public class ValidateItem {
      public ItemAsset item;
      public int quantity;
      public int current;
   }

   public ValidateItem[] items;
   public float minAge = 0f;
   public float maxAge = 2f;

   /// <summary>
   /// Unlike the other id lookups there is no early return for id 0; the first entry whose item id
   /// matches is returned.
   /// </summary>
   public ValidateItem Item (int id) {
      for (int a = 0; a < items.Length; a++)
         if (items [a].item.id == id)
            return items [a];

      return null;
   }
}
