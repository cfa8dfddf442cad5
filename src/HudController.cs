/*
 * Scene-wide UI hub: other code reaches each panel through these public fields, and its methods
 * switch the menu to the in-game view, open panels and prompts, and keep one crafting panel per
 * workbench recipe list. Workbench panels are copied from an inactive template on first use and
 * reused after that.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's UI root: holds every panel and switches between the menu and the game.
/// </summary>
public class HudController : MonoBehaviour
{
    public GameObject inGame;
    public GameObject disconnectButton;
    public GameObject adForGemButton;
    public GameObject loading;
    public GameObject miWarn;
    public GameObject playerListButton;
    public Image flash;

    public UI_Menu menu;
    public UI_Message message;
    public UI_YesNoPrompt yesNoPrompt;
    public UI_Storage storage;
    public UI_Status status;
    public UI_DeathCountDown deathCountDown;
    public UI_AttackButton attackButton;
    public UI_PlayerList playerList;
    public UI_PlayerIndicator playerIndicator;
    public UI_Gems uiGems;
    public UI_Iap uiIap;
    public UI_Trade trade;
    public UI_SellScreen sellScreen;
    public UI_Gameover gameover;
    public UI_FriendRequest friendRequest;
    public UI_Conversation conversation;
    public UI_CharacterInfo charInfo;
    public UI_CharacterCreate characterCreate;
    public UI_Chat chat;
    public UI_ItemInfo itemInfo;
    public UI_Bar hp;
    public UI_Bar mp;
    public UI_Bar stamina;
    public InventoryManager inventory;
    public CombineController combine;
    public CraftingManager crafting;
    // Stays inactive: each workbench recipe list gets its own copy of it.
    public CraftingManager workbenchCrafting;
    public SalePromo salePromo;

    /// <summary>
    /// Keyed by the recipe list asset, so opening the same kind of bench again returns the same
    /// panel with whatever state it kept.
    /// </summary>
    Dictionary<ReceipesAssetList, CraftingManager> workbenches = new Dictionary<ReceipesAssetList, CraftingManager>();

    /// <summary>
    /// Storage loads after inGame is switched on; the menu is deactivated, not destroyed.
    /// </summary>
    public void StartGame()
    {
        menu.gameObject.SetActive(false);
        inGame.SetActive(true);
        storage.Load();
    }

    public void ShowComboBook(CombineTier tier)
    {
        combine.ShowRecipeList(tier);
    }

    public void ShowWorkBenchCrafting(ReceipesAssetList list)
    {
        CraftingManager bench;
        if (!workbenches.TryGetValue(list, out bench))
        {
            // CraftingManager builds its slots from its list in Awake, so the list is set before
            // the copy first comes alive.
            bench = Instantiate(workbenchCrafting);
            // worldPositionStays false keeps the template's local layout under the same parent.
            bench.transform.SetParent(workbenchCrafting.transform.parent, false);
            bench.craftingList = list;
            // The copy comes out inactive like its template, so its Awake runs here, after
            // craftingList is set.
            bench.gameObject.SetActive(true);
            workbenches.Add(list, bench);
        }
        bench.Show();
    }

    public void ShowTrade()
    {
        trade.Show();
        // The inventory's container list is switched on together with the trade panel.
        inventory.inventoryContainerList.gameObject.SetActive(true);
    }

    public void ShowGameover(bool show, int zoneId, int mode, bool survival)
    {
        // When show is false only Hide runs.
        if (show)
        {
            gameover.Show(zoneId, survival);
        }
        else
        {
            gameover.Hide();
        }
    }

    public void ShowQuit()
    {
        LanguageController lang = GameController.instance.lang;
        // Yes is wired to GameController.Quit and No to null; both labels go through Translate
        // like the question.
        yesNoPrompt.ShowPrompt(lang.Translate("Quit?"), GameController.instance.Quit, lang.Translate(Definitions.kYes), null, lang.Translate(Definitions.kNo));
    }

    public void ShowDisconnectButton(bool show)
    {
        disconnectButton.SetActive(show);
    }
}
