using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slot of the combine panel: a drop target for bag items (0, 1, 2 = S slot, 4 = scroll; 3 is the
/// product); a click shows its item or takes the scroll out.
/// </summary>
public class UI_CombineSlot : MonoBehaviour
{
    public int slotIndex;
    public Image itemImage;

    public void UpdateSlot(Sprite sprite)
    {
        itemImage.sprite = sprite;
        itemImage.enabled = sprite != null;
    }

    public void Enter()
    {
        GameController.instance.hud.inventory.hoveringOverCombineSlotIndex = slotIndex;
    }

    public void Exit()
    {
        GameController.instance.hud.inventory.hoveringOverCombineSlotIndex = -1;
    }

    public void Click()
    {
        GameController.instance.hud.combine.ShowProductInfo(slotIndex);
    }
}
