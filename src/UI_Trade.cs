using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads the player's trade stand: pick a stack in the bag, set a price, then post it; the items
/// leave the bag and go on the stand.
/// </summary>
public class UI_Trade : MonoBehaviour
{
    public GameObject panel;
    public Image itemImage;
    public Text itemText;
    public InputField priceInput;

    ItemAsset item;
    int quantity;

    public bool Active
    {
        get { return panel.activeInHierarchy; }
    }

    public void Show()
    {
        item = null;
        quantity = 0;
        itemImage.enabled = false;
        itemText.text = string.Empty;
        priceInput.text = string.Empty;
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    public void SetItem(ItemAsset asset, int qty)
    {
        // The stand shows only items with a prefab (TradeNode.LoadItem).
        if (!asset.canTrade || asset.prefab == null)
        {
            GameController.instance.hud.message.Show(Definitions.kCantSellText, true);
            return;
        }
        item = asset;
        quantity = qty;
        itemImage.sprite = asset.sprite;
        itemImage.enabled = true;
        itemText.text = asset.Title + " x" + qty;
    }

    public void Post()
    {
        int price;
        if (item == null || !int.TryParse(priceInput.text, out price) || price <= 0)
        {
            GameController.instance.sound.PlayClick();
            return;
        }
        InventoryManager inventory = GameController.instance.hud.inventory;
        if (!inventory.HaveItems(item.id, quantity))
        {
            GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kMissingItem).Replace("%s", item.Title), false);
            return;
        }
        inventory.RemoveItems(item.id, quantity);
        GameController.instance.myTradeNode.LoadItem(item.id, quantity, price);
        GameController.instance.sound.PlaySfx(Sfx.coin);
        Hide();
    }
}
