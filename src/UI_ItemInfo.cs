/*
 * Fills an item detail panel from an ItemAsset, building the stats text in a reused StringBuilder.
 * ShowCraft first shows the recipe's product that way, then reuses the builder to list each
 * material as held over required.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Detail panel of an item: icon, name, description and stats; for a recipe also its materials
/// and how many of each the bag holds.
/// </summary>
public class UI_ItemInfo : MonoBehaviour
{
    public Image itemImage;
    public Text title;
    public Text desc;
    public Text stats;
    public Text materials;

    // The bag's slot count (InventoryManager).
    const int kBagSlots = 25;

    StringBuilder sb = new StringBuilder();

    public void Show(ItemAsset item)
    {
        if (item == null)
        {
            itemImage.enabled = false;
            title.text = string.Empty;
            desc.text = string.Empty;
            stats.text = string.Empty;
            return;
        }
        itemImage.sprite = item.sprite;
        itemImage.enabled = true;
        title.text = item.Title;
        desc.text = item.Desc;

        // The shared builder is emptied before each use because Show and ShowCraft both write into
        // it, ShowCraft right after Show.
        sb.Remove(0, sb.Length);
        if (item.Weapon)
        {
            Stat("ATK", item.MeleeAttack);
            Stat("MATK", item.MagicAttack);
        }
        Stat("DEF", item.Def);
        Stat("HP", item.HP);
        Stat("CRIT", (int)item.Crit);
        Stat("SELL", item.sellPrice);
        stats.text = sb.ToString();
    }

    public void ShowCraft(ReceipesAsset recipe)
    {
        Show(recipe.productAsset);
        InventoryManager inventory = GameController.instance.hud.inventory;
        sb.Remove(0, sb.Length);
        for (int i = 0; i < recipe.receipes.Length; i++)
        {
            ItemAsset material = recipe.receipes[i].itemAsset;
            int held = 0;
            // Sums the quantity of every bag slot holding the material, so stacks split over slots
            // count together; 3 and 4 in two slots against a need of 5 print "7/5".
            for (int slot = 0; slot < kBagSlots; slot++)
            {
                if (inventory.InventorySlotItemId(slot) == material.id)
                {
                    held += inventory.InventorySlotItemQty(slot);
                }
            }
            sb.Append(material.Title).Append(' ').Append(held).Append('/').Append(recipe.receipes[i].quantity).Append('\n');
        }
        materials.text = sb.ToString();
    }

    /// <summary>
    /// Zero stats are left out, so a weapon with no magic attack gets no MATK line; attack lines
    /// appear only for weapons.
    /// </summary>
    void Stat(string label, int value)
    {
        if (value != 0)
        {
            sb.Append(label).Append(' ').Append(value).Append('\n');
        }
    }
}
