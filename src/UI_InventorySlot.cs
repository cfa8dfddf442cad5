using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MovementEffects;

/// <summary>
/// Bag slot or hotkey button. A tap selects the item (a hotkey equips it); a drag drops it on
/// another slot, the chest, the equipment, the combine slots, the sell box or the trash.
/// </summary>
public class UI_InventorySlot : MonoBehaviour
{
    public int slotIndex;
    public bool isHotKey;
    [SerializeField] protected Image itemImage;
    [SerializeField] Text quantityText;
    [SerializeField] GameObject highlight;

    protected bool moving;
    protected float heldTime;
    int quantity;

    // Shorter presses are taps, not drags.
    const float kTapTime = 0.2f;
    // Bag slots 0 to 4 are also the hotkey buttons.
    const int kHotKeys = 5;

    public void UpdateSlot(Sprite sprite, int qty)
    {
        if (sprite != null)
        {
            itemImage.sprite = sprite;
        }
        quantity = qty;
        itemImage.enabled = qty > 0;
        quantityText.text = qty > 1 ? qty.ToString() : string.Empty;

        InventoryManager inventory = GameController.instance.hud.inventory;
        if (!isHotKey && slotIndex < kHotKeys && transform.parent == inventory.inventoryContainerList)
        {
            inventory.UpdateHotKey(slotIndex);
        }
    }

    public void Select(bool select)
    {
        highlight.SetActive(select);
    }

    public virtual void Enter()
    {
        GameController.instance.hud.inventory.hoveringOverSlotIndex = slotIndex;
    }

    public virtual void Exit()
    {
        GameController.instance.hud.inventory.hoveringOverSlotIndex = -1;
    }

    public virtual void Down()
    {
        InventoryManager inventory = GameController.instance.hud.inventory;
        inventory.hoveringOverStorageSlotIndex = -1;
        inventory.hoveringOverEquipementSlotIndex = -1;
        inventory.hoveringOverCombineSlotIndex = -1;

        // A negative index marks the trash (-99), which holds nothing.
        if (slotIndex < 0 || !inventory.DownSlot(slotIndex, isHotKey))
        {
            return;
        }
        if (!isHotKey)
        {
            // The drop button acts on this slot.
            inventory.selectedSlotIndex = slotIndex;
            moving = true;
            Timing.RunCoroutine(_Moving());
        }
    }

    public virtual void Up()
    {
        InventoryManager inventory = GameController.instance.hud.inventory;
        if (moving)
        {
            moving = false;
            if (inventory.hoveringOverSlotIndex == slotIndex && heldTime < kTapTime)
            {
                HideDragging();
            }
            else if (EventSystem.current.IsPointerOverGameObject() &&
                (inventory.IsTrashingItem(slotIndex) || inventory.SellItem(slotIndex) || inventory.MoveItemToStorage(slotIndex)
                || inventory.MoveItemToEquip(slotIndex) || inventory.AddToCombine(slotIndex) || inventory.MoveItemFrom(slotIndex)))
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

    protected static void ClearHover(InventoryManager inventory)
    {
        inventory.hoveringOverSlotIndex = -1;
        inventory.hoveringOverStorageSlotIndex = -1;
        inventory.hoveringOverEquipementSlotIndex = -1;
        inventory.hoveringOverCombineSlotIndex = -1;
        inventory.selling = false;
    }

    /// <summary>
    /// Lifts the item onto the dragging image once the press outlasts a tap, until the release or
    /// until the slot is hidden.
    /// </summary>
    protected IEnumerator<float> _Moving()
    {
        InventoryManager inventory = GameController.instance.hud.inventory;
        heldTime = 0;
        inventory.draggingItemImage.sprite = itemImage.sprite;
        inventory.draggingItemImageTransform.position = transform.position;
        while (true)
        {
            yield return Timing.WaitForSeconds(0f);
            if (!moving)
            {
                yield break;
            }
            if (!gameObject.activeInHierarchy)
            {
                moving = false;
                HideDragging();
                yield break;
            }
            heldTime += Time.deltaTime;
            if (heldTime >= kTapTime && !inventory.draggingItemImage.enabled)
            {
                inventory.draggingItemImage.enabled = true;
                itemImage.enabled = false;
            }
        }
    }

    protected void HideDragging()
    {
        GameController.instance.hud.inventory.draggingItemImage.enabled = false;
        itemImage.enabled = quantity > 0;
    }

    protected void ReturnToStartingPosition()
    {
        GameController.instance.hud.inventory.draggingItemImageTransform.position = transform.position;
        HideDragging();
    }
}
