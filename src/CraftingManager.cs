/*
 * Runs the crafting screen. It builds one hidden slot per crafting recipe, shows only the slots of
 * the chosen category, and crafts the selected recipe from materials in the inventory. A slot tap
 * goes through ShowCraft, which records currentRecipe and deselects the other slots; Craft then
 * works on that recipe, so ShowCraft must run before Craft. Craft checks for room for the product,
 * then checks every material, and only then removes the materials and adds the product, optionally
 * counting crafts in saved data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class CraftingManager : MonoBehaviour {

    public ReceipesAssetList craftingList;
    public GameObject craftPrefab;
    [SerializeField] private Transform actualList;
    /// <summary>
    /// Parallel to craftingList.receipes: slot i shows recipe i.
    /// </summary>
    private UI_CraftSlot[] craftSlots;
    [SerializeField] private UI_ItemInfo itemInfo;
    [SerializeField] private GameObject mainContainer;
    public Image[] boxButtons;

    /// <summary>
    /// Set by ShowCraft and dereferenced by Craft, so it stays null until a slot is chosen.
    /// </summary>
    private ReceipesAsset currentRecipe;

    /// <summary>
    /// Number of category buttons. boxButtons needs at least this many entries, in the order
    /// weapons, armor, helmets, shields, others.
    /// </summary>
    private const int BOXES = 5;

    //========================================
    private void Awake()
    {
        craftSlots = new UI_CraftSlot[craftingList.receipes.Count];
        for (int i = 0; i < craftingList.receipes.Count; i++)
        {
            GameObject recipeObj = Instantiate(craftPrefab);
            recipeObj.transform.SetParent(actualList, false);
            craftSlots[i] = recipeObj.GetComponent<UI_CraftSlot>();
            craftSlots[i].Init(craftingList.receipes[i]);
            // Every slot starts hidden; ShowWeapons and the other category methods reveal a
            // subset.
            recipeObj.SetActive(false);
        }

        mainContainer.SetActive(false);
    }

    //========================================
    public void Show()
    {
        mainContainer.SetActive(true);
    }

    //========================================
    public void Hide()
    {
        mainContainer.SetActive(false);
    }

    //========================================
    public void ShowCraft(ReceipesAsset recipe, int slotIndex)
    {
        // slotIndex is the slot's position in craftSlots; that slot keeps its selection while all
        // the others are deselected.
        DeselectAllBut(slotIndex);
        currentRecipe = recipe;
        GameController.instance.hud.itemInfo.Show(recipe.productAsset);
        itemInfo.ShowCraft(recipe);
    }

    //==========================================
    public void DeselectAllBut(int slotIndex)
    {
        for (int i = 0; i < craftSlots.Length; i++)
        {
            if (i == slotIndex)
            {
                continue;
            }

            craftSlots[i].Deselect();
        }
    }

    //=========================================
    public void Craft()
    {
        bool passAll = true;
        // Room is checked before the materials, so nothing is consumed when the product cannot
        // fit; -1 means there is no same or empty slot for productQty.
        int invSlot = GameController.instance.hud.inventory.GetSameOrEmptySlot(currentRecipe.productAsset, currentRecipe.productQty);

        if (invSlot == -1)
        {
            GameController.instance.sound.PlayClick();
            GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
            return;
        }

        // Stops at the first material with too little quantity and shows a single message; nothing
        // is removed unless every material passes.
        for (int i = 0; i < currentRecipe.receipes.Length; i++)
		{
            if (!GameController.instance.hud.inventory.HaveItems(currentRecipe.receipes[i].itemAsset.id, 
                currentRecipe.receipes[i].quantity))
            {
                passAll = false;
                GameController.instance.hud.message.Show(Definitions.kMissingMaterialsText, true);
                break;
            }
        }

        if (passAll)
        {
            for (int i = 0; i < currentRecipe.receipes.Length; i++)
            {
                GameController.instance.hud.inventory.RemoveItems(currentRecipe.receipes[i].itemAsset.id, 
                    currentRecipe.receipes[i].quantity);
            }
            GameController.instance.sound.PlaySfx(Sfx.craft);
			GameController.instance.hud.inventory.AddToInventory (currentRecipe.productAsset, currentRecipe.productQty, false);
            MyAnalytics.LogCraft(currentRecipe.productAsset.title);
            if (currentRecipe.log)
            {
                // For recipes flagged log, a per-product craft counter is kept in ES2 under the
                // save path plus &tag= and the product asset name. A missing key reads as 0, so
                // the first craft saves 1 and the next saves 2.
                int nUsed = 0;
                if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=" + currentRecipe.productAsset.name))
                {
                    nUsed = ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=" + currentRecipe.productAsset.name);
                }

                nUsed++;
                ES2.Save(nUsed, Definitions.m_CharacterSavePath + "&tag=" + currentRecipe.productAsset.name);
            }
            // Crafting this one product id also triggers SaveNoSync.
            if(currentRecipe.productAsset.id == 1136452)
            {
                GameController.instance.SaveNoSync();
            }
        }
        else
        {
            GameController.instance.sound.PlayClick();
        }
    }

    //========================================
    public void ShowWeapons()
    {
        GameController.instance.sound.PlayClick();
        ShowOnly(ItemType.Weapon);
        UpdateBoxColor(0);
    }

    //========================================
    public void ShowArmors()
    {
        GameController.instance.sound.PlayClick();
        ShowOnly(ItemType.Body);
        UpdateBoxColor(1);
    }

    //========================================
    public void ShowHelmets()
    {
        GameController.instance.sound.PlayClick();
        ShowOnly(ItemType.Hat);
        UpdateBoxColor(2);
    }

    //========================================
    public void ShowShields()
    {
        GameController.instance.sound.PlayClick();
        for (int i = 0; i < craftSlots.Length; i++)
        {
            // Shields are picked by the item's Shield flag rather than by its type.
            craftSlots[i].gameObject.SetActive(craftSlots[i].Item.Shield);
        }
        UpdateBoxColor(3);
    }

    //========================================
    public void ShowOthers()
    {
        GameController.instance.sound.PlayClick();
        for (int i = 0; i < craftSlots.Length; i++)
        {
            // The others category is every item that is not equipment.
            craftSlots[i].gameObject.SetActive(!craftSlots[i].Item.Equipment);
        }
        UpdateBoxColor(4);
    }

    //=========================================
    private void ShowOnly(ItemType type)
    {
        for (int i = 0; i < craftSlots.Length; i++)
        {
            craftSlots[i].gameObject.SetActive(craftSlots[i].Item.type == type);
        }
    }

    //========================================
    private void UpdateBoxColor(int selected)
    {
        // Highlights the chosen category button green and sets the rest to white; selected values
        // 0 to 4 match the five category methods in order.
        for (int i = 0; i < BOXES; i++)
        {
            if (selected == i)
            {
                boxButtons[i].color = Color.green;
            }
            else
            {
                boxButtons[i].color = Color.white;
            }
        }
    }
}
