using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Gem shop: one entry per gem package, filled in when the store is ready.
/// </summary>
public class UI_Iap : MonoBehaviour
{
    public GameObject panel;
    public Text[] prices;

    string[] productIds;

    // The store's purchase dialog sends the game to the background while the shop is open.
    public bool IAPActive
    {
        get { return panel.activeInHierarchy; }
    }

    public void InitIAP(Product product, string productId, int index)
    {
        if (productIds == null)
        {
            productIds = new string[prices.Length];
        }
        productIds[index] = productId;
        prices[index].text = product != null ? product.metadata.localizedPriceString : string.Empty;
    }

    public void Show()
    {
        GameController.instance.sound.PlayClick();
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    public void Buy(int index)
    {
        GameController.instance.sound.PlayClick();
        if (productIds != null && productIds[index] != null)
        {
            GameController.instance.pppp.BuyProductID(productIds[index]);
        }
    }
}
