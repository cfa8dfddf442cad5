/*
 * Runs the item-combining screen. The player fills two required ingredient slots, an optional
 * third slot and an optional scroll slot; the controller then looks up a matching recipe and shows
 * its product and success chance, and on Combine it rolls the outcome and updates the inventory.
 * Each slot change goes through AddToCombine, which clears duplicates and calls CheckCombine; that
 * finds the recipe index and refreshes the title, product image and success text. Combine checks
 * the inventory and any book requirement, BeginCombine rolls success, and CombineIt plays a shake
 * tween whose completion callback consumes ingredients, adds the product or the fail item, and
 * saves the inventory. The canCombine flag blocks input from the roll until that callback runs.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

public class CombineController : MonoBehaviour
{
    public CombineRecipeList combinationList;
    public GameObject mainContainer;
    public TextMeshProUGUI title;
    public TextMeshProUGUI success;
    public UnityEngine.UI.Image productImg;
    public Transform productTransform;
    public GameObject combineBuffer;
    public TextMeshProUGUI combineListTitle;
    public GameObject combineListContainer;
    public GameObject combineListPrefab;
    public Transform combineActualList;
    /// <summary>
    /// One row per entry of combinationList.recipes, created in Awake in the same order, so row i
    /// always matches recipe i.
    /// </summary>
    private List<UI_RecipeCombinationRow> combineRecipe = new List<UI_RecipeCombinationRow>();
    public UI_CombineSlot slot1;
    public UI_CombineSlot slot2;
    public UI_CombineSlot slotS;
    public UI_CombineSlot scrollSlot;
    public UnityEngine.UI.Button combineButton;
    public ItemAsset failAsset;
    [SerializeField] private ItemAsset combineScroll;
    /// <summary>
    /// s1 and s2 are the two required ingredients, s3 the optional third one (shown in slotS) and
    /// sSlot the scroll. AddToCombine fills them with indexes 0, 1, 2 and 4, while RemoveItems uses
    /// 1, 2, 3 and 4 for the same slots.
    /// </summary>
    private ItemAsset s1;
    private ItemAsset s2;
    private ItemAsset s3;
    private ItemAsset sSlot;
    private ItemAsset previewProduct;
    /// <summary>
    /// Recipe matched by the current slots, or null when nothing matches or fewer than two
    /// ingredients are set; CheckCombine and UpdateRecipe keep it in step with the slots.
    /// </summary>
    private CombineRecipe recipe;
    /// <summary>
    /// Set by UsingBook and reset whenever an ingredient slot changes, so a book only counts if it
    /// is chosen after the ingredients; it adds 50 to the chance used for the roll.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredBool usingBook = false;
    private ItemAsset book;
    private bool[] unlocked;
    /// <summary>
    /// False from BeginCombine until the shake tween's callback runs, so slot changes and new
    /// Combine calls are ignored while a roll is in progress; Clear also sets it back to true.
    /// </summary>
    private bool canCombine = true;

	private void Save()
	{
	}

    private void Awake()
    {
        // Builds the recipe rows once, up front; ShowRecipeList later only filters them by tier.
        for (int i = 0; i < combinationList.recipes.Count; i++)
        {
            GameObject recipeObj = Instantiate(combineListPrefab);
            recipeObj.transform.SetParent(combineActualList, false);
            combineRecipe.Add(recipeObj.GetComponent<UI_RecipeCombinationRow>());
            combineRecipe[i].Init(combinationList.recipes[i],true);
        }
        // Both panels start hidden; Show or ShowRecipeList opens them.
        mainContainer.SetActive(false);
        combineListContainer.SetActive(false);
    }
    
    // Use this for initialization
    void Start()
    {
        // The slots are empty at start, so the button and preview stay off until CheckCombine
        // finds two ingredients.
        combineButton.interactable = false;
        productImg.enabled = false;
    }

    //======================================================
    public void SetCombineListTitle(string title)
    {
        combineListTitle.text = title;
    }

    //======================================================
    public void AddToCombine(int slotIndex, ItemAsset asset)
    {
        // While a roll is in progress, slot changes are dropped silently, before any sound plays.
        if (!canCombine)
        {
            return;
        }
        // The sound plays for every index, including unhandled ones that reach default and return.
        GameController.instance.sound.PlaySfx(Sfx.combineSlot);
        switch(slotIndex)
        {
            // Placing an ingredient drops any chosen book. If the same asset already sits in
            // another ingredient slot, that slot is emptied, so one asset never fills two slots:
            // with s2 = A, putting A into slot 0 leaves s1 = A and s2 = null. For a null asset, an
            // already empty slot also compares equal and is simply nulled again.
            case 0:
                usingBook = false;
                book = null;
                s1 = asset;
                slot1.UpdateSlot(asset == null ? null : asset.sprite);
                if (s1 == s2)
                {
                    s2 = null;
                    slot2.UpdateSlot(null);
                }
                if (s1 == s3)
                {
                    s3 = null;
                    slotS.UpdateSlot(null);
                }
                break;
            case 1:
                usingBook = false;
                book = null;
                s2 = asset;
                slot2.UpdateSlot(asset == null ? null : asset.sprite);
                if (s1 == s2)
                {
                    s1 = null;
                    slot1.UpdateSlot(null);
                }
                if (s2 == s3)
                {
                    s3 = null;
                    slotS.UpdateSlot(null);
                }
                break;
            case 2:
                usingBook = false;
                book = null;
                s3 = asset;
                slotS.UpdateSlot(asset == null ? null : asset.sprite);
                if (s1 == s3)
                {
                    s1 = null;
                    slot1.UpdateSlot(null);
                }
                if (s2 == s3)
                {
                    s2 = null;
                    slot2.UpdateSlot(null);
                }
                break;
            // For the scroll slot, only assets flagged Scroll are accepted; anything else, or
            // null, empties it. Unlike slots 0 to 2, it leaves the book choice as it is.
            case 4:
                if (asset == null || !asset.Scroll)
                {
                    sSlot = null;
                    scrollSlot.UpdateSlot(null);
                }
                else
                {
                    sSlot = asset;
                    scrollSlot.UpdateSlot(asset.sprite);
                }
                break;
            // Index 3 and any others do nothing here; in ShowProductInfo, index 3 means the
            // product preview.
            default:
                return;
        }

        // The recipe is recomputed after every accepted change, including a scroll change, so the
        // success text picks up the scroll bonus.
        CheckCombine();
    }

    //======================================================
    public void UsingBook(ItemAsset requireBook)
    {
        // Must come after the ingredients are placed, because any later ingredient change resets
        // usingBook and book. Only the text is refreshed here; the bonus itself is applied by
        // SuccessRate(true) at roll time.
        book = requireBook;
        usingBook = true;
        UpdateSuccessText();
    }

    //======================================================
    public void Show()
    {
        mainContainer.SetActive(true);
        combineBuffer.SetActive(true);
        // Opening the screen always starts from empty slots.
        Clear();
        combineListContainer.SetActive(false);
    }

    //======================================================
    public void Hide()
    {
        // Slots are cleared only when the main panel was open; combineBuffer is turned off either
        // way.
        if (mainContainer.activeInHierarchy)
        {
            mainContainer.SetActive(false);
            Clear();
        }
        combineBuffer.SetActive(false);
    }

    //======================================================
    public void ShowRecipeList(CombineTier tier)
    {
        // Each row decides its own visibility from the tier, and the combine panel and buffer are
        // hidden while the list shows.
        combineListContainer.SetActive(true);
        for (int i = 0; i < combineRecipe.Count; i++)
        {
            combineRecipe[i].Show(tier);
        }
        mainContainer.SetActive(false);
        combineBuffer.SetActive(false);
    }

    //======================================================
    public void HideRecipeList()
    {
        combineListContainer.SetActive(false);
    }

    //======================================================
    public void ShowProductInfo(int slot)
    {
        // Slots 0 to 3 open item info only once a recipe is matched: 0 to 2 show the ingredient in
        // that slot, and 3 shows the recipe product.
        if (recipe != null)
        {
            switch(slot)
            {
                case 0:
                    if (s1 != null)
                    {
                        GameController.instance.sound.PlayClick();
                        GameController.instance.hud.itemInfo.Show(s1);
                    }
                    break;
                case 1:
                    if (s2 != null)
                    {
                        GameController.instance.sound.PlayClick();
                        GameController.instance.hud.itemInfo.Show(s2);
                    }
                    break;
                case 2:
                    if (s3 != null)
                    {
                        GameController.instance.sound.PlayClick();
                        GameController.instance.hud.itemInfo.Show(s3);
                    }
                    break;
                case 3:
                    GameController.instance.sound.PlayClick();
                    GameController.instance.hud.itemInfo.Show(recipe.product);
                    break;
            }
        }
        // Slot 4 is the scroll slot. Tapping it removes the scroll through AddToCombine(4, null)
        // whether or not a recipe is matched, and AddToCombine plays the slot sound as well when
        // canCombine is true.
        if (slot == 4)
        {
            AddToCombine(4, null);
            GameController.instance.sound.PlaySfx(Sfx.combineSlot);
        }
    }


    //======================================================
    private void Clear()
    {
        // Resets every slot, the preview and the text, and unlocks combining; usingBook and book
        // are left as they are.
        s1 = null;
        s2 = null;
        s3 = null;
        sSlot = null;

        slot1.UpdateSlot(null);
        slot2.UpdateSlot(null);
        slotS.UpdateSlot(null);
        scrollSlot.UpdateSlot(null);

        productImg.enabled = false;

        canCombine = true;

        title.text = string.Empty;
        success.text = string.Empty;

        combineButton.interactable = false;

        recipe = null;
    }

    //======================================================
    private void CheckCombine(bool checkOnly = false)
    {
        // Both required ingredients must be set. Otherwise the whole preview is cleared and recipe
        // is nulled, even when checkOnly is true.
        if (s1 == null || s2 == null)
        {
            productImg.enabled = false;
            title.text = string.Empty;
            success.text = string.Empty;
            combineButton.interactable = false;
            recipe = null;
            return;
        }
        else if (!checkOnly)
        {
            // With checkOnly, the recipe and text stay unchanged while both ingredients remain.
            // Without it, the button is enabled even for an unknown mix, which BeginCombine turns
            // into failAsset.
            combineButton.interactable = true;
            UpdateRecipe(FindRecipeIndex());
        }
    }

    //======================================================
    private void UpdateRecipe(int index)
    {
        // -1 is FindRecipeIndex's no-match value; such a mix can still be combined and yields
        // failAsset.
        if (index == -1)
        {
            // unknow recipe
            title.text = GameController.instance.lang.Translate(Definitions.kCombineUnknown);
            success.text = "???";
            productImg.enabled = false;
            recipe = null;
        }
        else
        {
            // UpdateSuccessText reads recipe, so recipe has to be assigned before it is called.
            recipe = GetRecipeAtIndex(index);
            title.text = recipe.product.Title;
            UpdateSuccessText();
            productImg.enabled = true;
            productImg.sprite = recipe.product.sprite;
        }
    }

    //======================================================
    private void UpdateSuccessText()
    {
        // The %d placeholder gets only the base chance, SuccessRate(false), and the bonuses are
        // appended separately. For example, base 40 with a book and combineScroll shows 40
        // followed by AdditionalSuccess(85).
        success.text = GameController.instance.lang.Translate(Definitions.kCombineSuccess).Replace("%d", SuccessRate(false).ToString());
        
        // Additional text
        int addedChance = 0;
        if ((bool)usingBook)
        {
            addedChance += 50;
        }
        // Only the specific combineScroll asset gives the 35-point bonus; any other scroll in
        // sSlot adds nothing.
        if (sSlot == combineScroll)
        {
            addedChance += 35;
        }

        if (addedChance > 0)
        {
            success.text += Definitions.AdditionalSuccess(addedChance);
        }
    }

    //======================================================
    private float SuccessRate(bool calculate)
    {
        // Reads recipe.success, so recipe must be non-null. With calculate true, it adds 35 for
        // combineScroll and 50 for a book, so base 40 with both gives 125. BeginCombine compares
        // this against Random.Range(0, 100), which returns 0 to 99: a rate of 40 succeeds on 40 of
        // 100 rolls, and any rate of 100 or more always succeeds.
        return (float)recipe.success + (calculate && sSlot == combineScroll ? 35 : 0) + (calculate && usingBook ? 50 : 0);
    }

    //======================================================
    private int FindRecipeIndex()
    {
        // Returns the first recipe whose two main items match s1 and s2 in either order and whose
        // item3 equals s3 exactly; a null s3 matches only recipes without item3. For example,
        // recipe (A, B, none) matches s1 = B, s2 = A, s3 = null through the second check, but not
        // when s3 = C. Returns -1 when no recipe matches.
        for (int i = 0; i < combinationList.recipes.Count; i++)
        {
            if (combinationList.recipes[i].item1 == s1 && combinationList.recipes[i].item2 == s2)
            {
                if (s3 != null)
                {
                    if (combinationList.recipes[i].item3 == s3)
                    {
                        return i;
                    }
                }
                else if (s3 == null)
                {
                    if (combinationList.recipes[i].item3 == null)
                    {
                        return i;
                    }
                }
            }

            if (combinationList.recipes[i].item1 == s2 && combinationList.recipes[i].item2 == s1)
            {
                if (s3 != null)
                {
                    if (combinationList.recipes[i].item3 == s3)
                    {
                        return i;
                    }
                }
                else if (s3 == null)
                {
                    if (combinationList.recipes[i].item3 == null)
                    {
                        return i;
                    }
                }
            }
        }
        return -1;
    }

    //======================================================
    private void UnlockRecipe(int index)
    {
    }

    //======================================================
    private CombineRecipe GetRecipeAtIndex(int index)
    {
        // -1 maps to null, so FindRecipeIndex's result can be passed straight in.
        return index == -1 ? null : combinationList.recipes[index];
    }

    //======================================================
    public void Combine()
    {
        // Same lock as in AddToCombine: the call is ignored while a previous roll's tween is
        // running.
        if (!canCombine)
        {
            return;
        }
        bool valid = true;
        // A missing required ingredient only plays the slot sound and stops.
        if (s1 == null)
        {
            GameController.instance.sound.PlaySfx(Sfx.combineSlot);
            return;
        }
        else
        {
            // SlotIndexWithItemQuantity returns -1 when no slot holds at least one of the item.
            // Each missing ingredient shows its own message and the checks continue, so several
            // messages can appear before the single return below.
            if (GameController.instance.hud.inventory.SlotIndexWithItemQuantity(s1.id, 1) == -1)
            {
                GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kMissingItem).Replace("%s", s1.Title), false);
                valid = false;
            }
        }
        if (s2 == null)
        {
            GameController.instance.sound.PlaySfx(Sfx.combineSlot);
            return;
        }
        else
        {
            if (GameController.instance.hud.inventory.SlotIndexWithItemQuantity(s2.id, 1) == -1)
            {
                GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kMissingItem).Replace("%s", s2.Title), false);
                valid = false;
            }
        }
        // The third ingredient is checked only when it is set; the scroll is not checked here.
        if (s3 != null)
        {
            if (GameController.instance.hud.inventory.SlotIndexWithItemQuantity(s3.id, 1) == -1)
            {
                GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kMissingItem).Replace("%s", s3.Title), false);
                valid = false;
            }
        }

        if (valid == false)
        {
            GameController.instance.sound.PlaySfx(Sfx.combineSlot);
            return;
        }

        // A recipe that needs a book proceeds only if UsingBook was called with exactly that book
        // after the last ingredient change; an unknown mix (recipe null) skips this check.
        if (recipe != null && recipe.RequireBook != null && book != recipe.RequireBook)
        {
            GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kMissingItem).Replace("%s", recipe.RequireBook.Title), false);
            GameController.instance.sound.PlaySfx(Sfx.combineSlot);
            return;
        }

        BeginCombine();
        
    }

    //======================================================
    private void BeginCombine()
    {
        // Locked here and unlocked inside CombineIt's tween callback, or by Clear if the screen
        // was closed.
        canCombine = false;
        if (recipe != null)
        {
            // The roll succeeds when the boosted rate is greater than a roll of 0 to 99;
            // SuccessRate shows the numbers.
            bool success = (SuccessRate(true) > Random.Range(0, 100));
            // When GameController.fingHacker is set, the rate is replaced by a roll that passes
            // only on 0, which is one roll in 100.
            if (GameController.fingHacker)
            {
                success = Random.Range(0, 100) < 1;
            }
            MyAnalytics.LogCombine(recipe.product.title);
            CombineIt(success, recipe.product, recipe.quantity, recipe.successSound, recipe.failSound);
        }
        else
        {
            // An unknown combination always takes the success path with failAsset as the product,
            // so the ingredients are consumed and failAsset is added.
            CombineIt(true, failAsset, 1, Sfx.combineSuccess, Sfx.combineFail);
        }
        
    }

    //======================================================
    private void CombineIt(bool success, ItemAsset product, int quantity, Sfx successSound, Sfx failSound)
    {
        // Stays true unless a scroll is consumed; in that case CheckCombine recomputes the recipe
        // and text instead of only checking that both ingredients remain.
        bool checkOnly = true;

        GameController.instance.sound.PlaySfx(Sfx.combining);

        // Just incase the player closes the combine screen
        if (!mainContainer.activeInHierarchy)
        {
            // Clear also resets canCombine, so combining does not stay locked even though no tween
            // runs.
            Clear();
            return;
        }

        // Shakes the product for 0.75 s with DOTween. The outcome is applied only when the shake
        // completes, and the slots are read at that moment, not when Combine was pressed.
        productTransform.DOShakePosition(0.75f, 8, 10, 90, false, true).OnComplete(delegate ()
        {
            // Unlocked first, so the early return below cannot leave combining locked.
            canCombine = true;
            // If Hide ran during the shake, Clear has emptied all slots, and the callback returns
            // without touching the inventory.
            if (s1 == null && s2 == null & s3 == null)
            {
                return;
            }
            if (success)
            {
                // The product is added before any ingredient is removed, and nothing is removed if
                // it does not fit.
                bool added = GameController.instance.hud.inventory.AddToInventory(product, quantity, false);
                if (added)
                {
                    // Each call removes one unit and empties its slot when the inventory call
                    // returns false; the numbers are RemoveItems' slot codes, not AddToCombine's
                    // indexes.
                    RemoveItems(s1.id, 1);
                    RemoveItems(s2.id, 2);
                    if (s3 != null)
                    {
                        // The third ingredient is consumed for an unknown mix, or when it is part
                        // of the matched recipe.
                        if (recipe == null || recipe.item3 == s3)
                        {
                            RemoveItems(s3.id, 3);
                        }
                    }
                    if (sSlot != null)
                    {
                        checkOnly = false;
                        RemoveItems(sSlot.id, 4);
                    }
                    // Refreshes the preview: if a slot was emptied above, the recipe and text are
                    // cleared.
                    CheckCombine(checkOnly);
                    GameController.instance.sound.PlaySfx(successSound);
                }
                else
                {
                    // not enough space
                    GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
                }
            }
            else
            {
                // A failed roll consumes every filled slot, including the scroll, and grants
                // failAsset instead of the product.
                RemoveItems(s1.id, 1);
                RemoveItems(s2.id, 2);
                if (s3 != null)
                {
                    RemoveItems(s3.id, 3);
                }

                if (sSlot != null)
                {
                    checkOnly = false;
                    RemoveItems(sSlot.id, 4);
                }
                
                CheckCombine(checkOnly);
                GameController.instance.hud.inventory.AddToInventory(failAsset, 1, false);
                GameController.instance.hud.message.Show(Definitions.kCombineFailed, true);
                GameController.instance.sound.PlaySfx(failSound);
            }
            // Saves the inventory after either outcome, including the full-inventory case.
            GameController.instance.hud.inventory.Save();
        });
    }

    /// <summary>
    /// slot is 1, 2, 3 or 4 for s1, s2, s3 and sSlot. Exactly one unit is removed whatever the
    /// slot; when the inventory call returns false, that slot and its icon are cleared, so the
    /// screen stops offering the item.
    /// </summary>
    private void RemoveItems(int itemId, int slot)
    {
        if (!GameController.instance.hud.inventory.RemoveItems(itemId, 1))
        {
            if (slot == 1)
            {
                s1 = null;
                slot1.UpdateSlot(null);
            }
            else if (slot == 2)
            {
                s2 = null;
                slot2.UpdateSlot(null);
            }
            else if (slot == 3)
            {
                s3 = null;
                slotS.UpdateSlot(null);
            }
            else if (slot == 4)
            {
                sSlot = null;
                scrollSlot.UpdateSlot(null);
            }
        }
    }
}
