/*
 * Pairs one item with a count as a standalone ingredient asset.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "ReceipeItemAsset", menuName = "Items/ReceipeIngredient")]
public class ReceipeItemAsset : ScriptableObject {
   public ItemAsset itemAsset;
   public int quantity;
}
