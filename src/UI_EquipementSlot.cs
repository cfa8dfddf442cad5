/*
 * Keeps one worn item in its own InventoryItem in step with the icon, saves its asset id per
 * character slot, and on Load restores it and has the player controller wear it. Down starts the
 * base class's drag coroutine and shows the item's info. Up asks the inventory to trash the item
 * or move it to the bag; if neither accepts it, the drag image snaps back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MovementEffects;

/// <summary>
/// Equipment slot (helm, body, shield, rings); slotIndex is its place in the inventory's equipment
/// list, and index 3 is the first ring. Dragging its item out puts it in the bag or the trash.
/// </summary>
public class UI_EquipementSlot : UI_InventorySlot
{
    public ItemType slotType;

    InventoryItem item = new InventoryItem();

    public InventoryItem InventoryItem
    {
        get { return item; }
    }

    public ItemAsset ItemAsset
    {
        get { return item.asset; }
    }

    string SavePath
    {
        // The key InventoryManager.Delete removes.
        get { return Definitions.m_CharacterSavePath + "&tag=equipSlot_" + slotIndex + "_pSlot" + GameController.instance.playerSlot; }
    }

    /// <summary>
    /// Only checks that the asset fits this slot's type; it does not change the slot.
    /// </summary>
    public bool Equip(ItemAsset asset)
    {
        return asset != null && asset.type == slotType;
    }

    public void UpdateSlot(Sprite sprite)
    {
        // A null sprite marks the slot empty, so the item data is reset to no asset, id -1 and
        // zero counts, and the base class then hides the icon with quantity 0.
        if (sprite == null)
        {
            item.asset = null;
            item.assetId = -1;
            item.quantity = 0;
            item.useQty = 0;
        }
        UpdateSlot(sprite, sprite == null ? 0 : 1);
    }

    public void ClearSlot()
    {
        UpdateSlot(null);
    }

    public void Save()
    {
        // Only the asset id is stored, under a key that includes the character slot, so each
        // character keeps its own equipment.
        ES2.Save(item.assetId, SavePath);
    }

    /// <summary>
    /// Restores the saved item and has the player wear it (or take the slot off).
    /// </summary>
    public void Load()
    {
        ItemAsset asset = ES2.Exists(SavePath) ? GameController.instance.itemList.Item(ES2.Load<int>(SavePath)) : null;
        if (asset == null)
        {
            UpdateSlot(null);
        }
        else
        {
            item.assetId = asset.id;
            item.asset = asset;
            item.quantity = 1;
            item.useQty = 1;
            UpdateSlot(asset.sprite);
        }
        // With no player spawned yet, only the slot's UI is restored.
        if (GameController.instance.player != null)
        {
            GameController.instance.player.EquipItem(slotType, asset, slotIndex);
        }
    }

    public override void Enter()
    {
        GameController.instance.hud.inventory.hoveringOverEquipementSlotIndex = slotIndex;
    }

    public override void Exit()
    {
        GameController.instance.hud.inventory.hoveringOverEquipementSlotIndex = -1;
    }

    public override void Down()
    {
        InventoryManager inventory = GameController.instance.hud.inventory;
        inventory.hoveringOverSlotIndex = -1;
        inventory.hoveringOverStorageSlotIndex = -1;
        inventory.hoveringOverCombineSlotIndex = -1;
        if (item.asset != null)
        {
            GameController.instance.sound.PlayClick();
            moving = true;
            Timing.RunCoroutine(_Moving());
            inventory.ShowItemInfo(slotIndex, true, false);
        }
    }

    public override void Up()
    {
        InventoryManager inventory = GameController.instance.hud.inventory;
        if (moving)
        {
            moving = false;
            // A drop counts only over UI; trashing is tried before the move to the bag, and if
            // neither takes the item the drag image returns here.
            if (EventSystem.current.IsPointerOverGameObject() &&
                (inventory.IsTrashingItemFromEquip(slotIndex) || inventory.MoveEquipToInventory(slotIndex)))
            {
                HideDragging();
            }
            else
            {
                ReturnToStartingPosition();
            }
            heldTime = 0;
        }
        ClearHover(inventory);
    }
}
