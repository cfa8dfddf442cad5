using UnityEngine;
using rds;

/// <summary>
/// Items a resource drops or an egg hatches into, picked from lootTable by their DropChance.
/// </summary>
[CreateAssetMenu(fileName = "DropAssetList", menuName = "Items/DropAssetList")]
public class DropAssetList : ScriptableObject
{
    public ItemAsset[] items;

    public RDSTable lootTable;

    /// <summary>
    /// Builds the loot table once from items, like UnitAsset does.
    /// </summary>
    void OnEnable()
    {
        if (lootTable == null && items != null)
        {
            lootTable = new RDSTable();
            for (int a = 0; a < items.Length; a++)
            {
                lootTable.AddEntry(new RDSItem(a, items[a]), items[a].DropChance, items[a].unique);
            }
        }
    }
}
