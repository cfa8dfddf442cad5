/*
 * Storage slot that lets the player drag items out of a chest. Pressing the slot resets the shared
 * inventory state and starts dragging. Releasing it decides between a tap, trashing, moving the
 * item to the inventory or to another storage slot, or snapping it back.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class UI_ChestSlot : UI_InventorySlot
{
    public override void Enter()
    {
        GameController.instance.hud.inventory.hoveringOverStorageSlotIndex = slotIndex;
    }

    public override void Exit()
    {
        GameController.instance.hud.inventory.hoveringOverStorageSlotIndex = -1;
    }

    public override void Down()
    {
        // Clears every other slot's hover and selection state, so only this drag is tracked.
        GameController.instance.hud.inventory.selectedSlotIndex = -1;
        GameController.instance.hud.inventory.hoveringOverStorageSlotIndex = -1;
        GameController.instance.hud.inventory.hoveringOverEquipementSlotIndex = -1;
        GameController.instance.hud.inventory.hoveringOverCombineSlotIndex = -1;
        GameController.instance.hud.inventory.hoveringOverSlotIndex = -1;
        GameController.instance.hud.inventory.selling = false;

        if (GameController.instance.hud.storage.Items(slotIndex).asset != null)
        {
            GameController.instance.sound.PlayClick();
            moving = true;

            MovementEffects.Timing.RunCoroutine(_Moving());

            GameController.instance.hud.inventory.ShowItemInfo(slotIndex, false, true);
        }
    }

    public override void Up()
    {
        if (moving)
        {
            moving = false;

            // A release on the same slot within 0.2 seconds counts as a tap: the item image is
            // shown again and the drag ends.
            if (GameController.instance.hud.inventory.hoveringOverStorageSlotIndex == slotIndex && heldTime < 0.2f)
            {
                itemImage.enabled = true;

                GameController.instance.sound.PlayClick();
                HideDragging();
            }
            else if (EventSystem.current.IsPointerOverGameObject())
            {
                // Moving to another storage slot is tried only when moving to the inventory fails;
                // if both fail, the item snaps back.
                if (GameController.instance.hud.inventory.IsTrashingItemFromStorage(slotIndex))
                {
                    // draged to trash
                    HideDragging();
                }
                else if (!GameController.instance.hud.inventory.MoveItemToInventory(slotIndex) && 
                    !GameController.instance.hud.inventory.MoveItemFromStoreToStore(slotIndex))
                {
                    // hovering over some other UI element
                    ReturnToStartingPosition();
                }
                else
                {
                    GameController.instance.sound.PlayClick();
                    HideDragging();
                }
            }
            else
            {
                // Released outside any UI element: only the drag visual is hidden.
                HideDragging();
            }

            heldTime = 0;
        }

        // Runs on every release, moving or not, so no hover index survives the gesture.
        GameController.instance.hud.inventory.selectedSlotIndex = -1;
        GameController.instance.hud.inventory.hoveringOverStorageSlotIndex = -1;
        GameController.instance.hud.inventory.hoveringOverEquipementSlotIndex = -1;
        GameController.instance.hud.inventory.hoveringOverCombineSlotIndex = -1;
        GameController.instance.hud.inventory.hoveringOverSlotIndex = -1;
        GameController.instance.hud.inventory.selling = false;
    }
}
