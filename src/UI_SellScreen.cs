using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop sell panel: shows the price of the selected stack; an item dropped on its sell box is sold.
/// </summary>
public class UI_SellScreen : MonoBehaviour
{
    public GameObject panel;
    public Text priceText;

    public bool Active
    {
        get { return panel.activeInHierarchy; }
    }

    public void Show()
    {
        GameController.instance.sound.PlayClick();
        priceText.text = string.Empty;
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
        GameController.instance.hud.inventory.selling = false;
    }

    public void SetPrice(int price)
    {
        priceText.text = price.ToString();
    }

    // Pointer over the sell box: a stack released there is sold (InventoryManager.SellItem).
    public void Enter()
    {
        GameController.instance.hud.inventory.selling = true;
    }

    public void Exit()
    {
        GameController.instance.hud.inventory.selling = false;
    }
}
