using UnityEngine;

/// <summary>
/// The town's ad chest: a hit offers a rewarded video, and watching it opens the chest, drops its
/// item's loot and starts the wait for the next chest.
/// </summary>
public class AdChest : Objects
{
    public void Init(Vector3 position)
    {
        myTransform.position = position;
        alive = true;
    }

    public override bool TakeHit(int dmg)
    {
        if (alive)
        {
            AdManager.instance.ShowAdWithCallback(Open);
        }
        return true;
    }

    void Open()
    {
        if (!alive)
        {
            return;
        }
        alive = false;

        int dropAmount = Random.Range(itemAsset.minDrop, itemAsset.maxDrop + 1);
        if (dropAmount > 0 && itemAsset.drops != null)
        {
            itemAsset.drops.lootTable.rdsCount = dropAmount;
            foreach (var item in itemAsset.drops.lootTable.rdsResult)
            {
                RDSItem loot = item as RDSItem;
                if (loot != null && loot.ItemAssetId.prefab != null)
                {
                    GameController.instance.dropManager.DropItem(myTransform.position, Random.Range(-150, 150), Random.Range(200, 250), loot.ItemAssetId, loot.ItemAssetId.Quantity, -1);
                }
            }
        }

        GameController.instance.adPromo.AdChestOpened();
        Remove();
    }
}
