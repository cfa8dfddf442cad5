using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One recipe in a crafting list; a click shows what it makes and needs.
/// </summary>
public class UI_CraftSlot : MonoBehaviour
{
    public Image itemImage;
    public GameObject highlight;

    ReceipesAsset recipe;

    public ItemAsset Item
    {
        get { return recipe.productAsset; }
    }

    public void Init(ReceipesAsset recipe)
    {
        this.recipe = recipe;
        itemImage.sprite = recipe.productAsset.sprite;
        highlight.SetActive(false);
    }

    public void Click()
    {
        GameController.instance.sound.PlayClick();
        highlight.SetActive(true);
        // CraftingManager parents its slots under its list in order, so the sibling index is the
        // slot's index.
        GetComponentInParent<CraftingManager>().ShowCraft(recipe, transform.GetSiblingIndex());
    }

    public void Deselect()
    {
        highlight.SetActive(false);
    }
}
