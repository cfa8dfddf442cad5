using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One inventory, storage or equipment slot. useQty is the live count; quantity is the count
/// written to the save (copied from Quantity just before saving, and copied back into useQty
/// after loading). asset is restored from assetId after loading.
/// </summary>
[Serializable]
public class InventoryItem
{
    public int assetId = -1;

    public ObscuredInt quantity;

    [NonSerialized]
    public int useQty;

    [NonSerialized]
    public ItemAsset asset;

    public int Quantity
    {
        get { return useQty; }
    }

    public Sprite Sprite
    {
        get { return asset != null ? asset.sprite : null; }
    }
}
