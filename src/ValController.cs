using UnityEngine;

/// <summary>
/// Checks the inventory against the validation list: for accounts whose age in days lies within
/// minAge..maxAge, holding more of a listed item than its quantity flags the player.
/// </summary>
public class ValController : MonoBehaviour
{
    public static ValController instance;

    // InventoryManager's slot count.
    private const int inventorySlots = 25;

    public ValidationAssetList validation;

    void Awake()
    {
        instance = this;
    }

    public void Validate()
    {
        double age = GameController.instance.HowOldAreYou();
        if (age < validation.minAge || age > validation.maxAge)
        {
            return;
        }

        ResetCounter();
        InventoryManager inventory = GameController.instance.hud.inventory;
        for (int i = 0; i < inventorySlots; i++)
        {
            ValidationAssetList.ValidateItem item = validation.Item(inventory.InventorySlotItemId(i));
            if (item != null)
            {
                item.current += inventory.InventorySlotItemQty(i);
            }
        }

        for (int i = 0; i < validation.items.Length; i++)
        {
            if (validation.items[i].current > validation.items[i].quantity)
            {
                MyAnalytics.LogWTF(GameController.instance.uid, "Validate " + validation.items[i].item.title);
                GameController.instance.goods.ManWTF();
            }
        }
    }

    /// <summary>
    /// Zeroes the running tallies after a legitimate drop, loot or trade.
    /// </summary>
    public void ResetCounter()
    {
        for (int i = 0; i < validation.items.Length; i++)
        {
            validation.items[i].current = 0;
        }
    }
}
