using rds;

/// <summary>
/// Entry of a loot table (an item) or of a spawn table (a unit); index is its place in the list
/// the table was built from.
/// </summary>
public class RDSItem : RDSObject
{
    public readonly int index;

    private readonly ItemAsset item;
    private readonly UnitAsset unit;

    public RDSItem(int index, ItemAsset item)
    {
        this.index = index;
        this.item = item;
    }

    public RDSItem(int index, UnitAsset unit)
    {
        this.index = index;
        this.unit = unit;
    }

    public ItemAsset ItemAssetId
    {
        get { return item; }
    }

    public UnitAsset UnitAssetId
    {
        get { return unit; }
    }
}
