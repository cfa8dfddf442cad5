/*
 * Interacting with no item or with a tool opens crafting with this station's recipes.
 */
using UnityEngine;

public class WorkStationTrap : Trap
{
    public ReceipesAssetList recipes;

    public override void Interact(ItemAsset item)
    {
        if (item == null || item.Tool)
        {
            GameController.instance.hud.ShowWorkBenchCrafting(recipes);
        }
    }
}
