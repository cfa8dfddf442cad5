using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One combine recipe in a combo book's list, shown for the book's tier; choosing it puts its items
/// in the combine slots with the book's bonus.
/// </summary>
public class UI_RecipeCombinationRow : MonoBehaviour
{
    public Image item1;
    public Image item2;
    public Image item3;
    public Image product;

    CombineRecipe recipe;

    public void Init(CombineRecipe recipe, bool unlocked)
    {
        this.recipe = recipe;
        SetImage(item1, recipe.item1, unlocked);
        SetImage(item2, recipe.item2, unlocked);
        SetImage(item3, recipe.item3, unlocked);
        SetImage(product, recipe.product, unlocked);
    }

    public void Show(CombineTier tier)
    {
        gameObject.SetActive(recipe.tier == tier);
    }

    public void Choose()
    {
        CombineController combine = GameController.instance.hud.combine;
        combine.Show();
        combine.AddToCombine(0, recipe.item1);
        combine.AddToCombine(1, recipe.item2);
        if (recipe.item3 != null)
        {
            combine.AddToCombine(2, recipe.item3);
        }
        // AddToCombine drops the book, so it is taken up after the items.
        combine.UsingBook(recipe.RequireBook);
    }

    // A locked recipe shows its items as black silhouettes.
    void SetImage(Image image, ItemAsset item, bool unlocked)
    {
        image.enabled = item != null;
        if (item != null)
        {
            image.sprite = item.sprite;
            image.color = unlocked ? Color.white : Color.black;
        }
    }
}
