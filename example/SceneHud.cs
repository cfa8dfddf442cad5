// The scene's HUD: the menu, character creation and every in-game panel the scripts reach, each control wired to its handler.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Builds the HUD root and fills the shared static hud controller with every panel. It reads
    /// entryPrefab, arrowPrefab, inventorySlotPrefab and the other prefab fields that Prefabs
    /// assigns, so if it runs before Prefabs those fields are still null.
    /// </summary>
    static GameObject Hud()
    {
        GameObject root = Root("HUD");
        // Adding a RectTransform replaces the root's plain Transform, so every UI child below
        // hangs from a rect-based parent.
        root.AddComponent<RectTransform>();
        Transform t = root.transform;
        // hud is a static field that every builder method below reads instead of taking it as a
        // parameter, so it has to be set before Menu and CharacterCreate run.
        hud = root.AddComponent<HudController>();

        // Menu and CharacterCreate are parented to the root, not to the in-game container, so
        // toggling hud.inGame never hides or shows them.
        Menu(t);
        CharacterCreate(t);

        // Shown when the scene starts, as its panels wake here; the menu hides it at once.
        hud.inGame = UI(t, "InGame");
        // Everything parented to g appears and disappears together with hud.inGame.
        Transform g = hud.inGame.transform;
        hud.hp = Bar(g, "Hp");
        hud.mp = Bar(g, "Mp");
        hud.stamina = Bar(g, "Stamina");
        hud.uiGems = Add<UI_Gems>(g, "Gems");
        hud.uiGems.inGameGemCount = Label(hud.uiGems.transform, "Count", "0");
        hud.status = Add<UI_Status>(g, "Status");
        // icons[i] is the panel named statuses[i], so the order None, Poison, Fatigue fixes which
        // index (0, 1, 2) shows which icon.
        hud.status.icons = new GameObject[3];
        string[] statuses = { "None", "Poison", "Fatigue" };
        for (int i = 0; i < statuses.Length; i++)
        {
            hud.status.icons[i] = Panel(hud.status.transform, statuses[i], false);
        }
        hud.attackButton = Add<UI_AttackButton>(g, "Attack");
        // Attack and move buttons are wired to separate Down and Up events rather than a single
        // click, so their scripts receive both edges of a press.
        Controls.On(hud.attackButton.gameObject, "Down", hud.attackButton.Down);
        Controls.On(hud.attackButton.gameObject, "Up", hud.attackButton.Up);
        foreach (string side in new[] { "Left", "Right" })
        {
            UI_MoveButton move = Add<UI_MoveButton>(g, side);
            // Only this flag tells the two otherwise identical buttons apart: true for "Left",
            // false for "Right".
            move.left = side == "Left";
            Controls.On(move.gameObject, "Down", move.Down);
            Controls.On(move.gameObject, "Up", move.Up);
        }
        // The lambdas read Gc.player and the other Gc members when clicked, not now, so those may
        // still be unset while the scene is built.
        Button(g, "Jump", () => Gc.player.Jump());
        Button(g, "Save", () => Gc.Save());
        Button(g, "BackToTown", () => Gc.BackToTown());
        Button(g, "Suicide", () => Gc.Suicide());
        Button(g, "Quit", () => Gc.Quit());
        Button(g, "CloudLoad", () => Gc.social.LoadFromCloud());
        Inventory(g);
        Storage(g);
        // The hand-crafting panel lists Catalogue.Recipes. The workbench copy gets a null list
        // here and starts inactive.
        hud.crafting = Crafting(g, "Crafting", Catalogue.Recipes);
        // hud.crafting.Show is bound to the instance made on the line above, so the two lines
        // cannot swap. A delegate cannot be made from a null instance.
        Button(g, "CraftingButton", hud.crafting.Show);
        hud.workbenchCrafting = Crafting(g, "WorkbenchCrafting", null);
        hud.workbenchCrafting.gameObject.SetActive(false);
        Combine(g);
        // hud.combine is assigned inside Combine, so Combine must run before its Show method is
        // bound here.
        Button(g, "CombineButton", hud.combine.Show);
        // Passing false leaves out the Materials label; only the crafting panels' copies get one.
        hud.itemInfo = ItemInfo(g, "ItemInfo", false);
        Chat(g);
        CharacterInfo(g);

        hud.playerList = Add<UI_PlayerList>(g, "PlayerList");
        hud.playerList.panel = Panel(hud.playerList.transform, "Panel", false);
        hud.playerList.list = UI(hud.playerList.panel.transform, "List").transform;
        hud.playerList.entryPrefab = entryPrefab;
        Controls.Rows(hud.playerList.list, "Click", hud.playerList.AddFriend);
        hud.playerListButton = Controls.Click(Button(g, "PlayerListButton", false), hud.playerList.Toggle);
        hud.playerIndicator = Add<UI_PlayerIndicator>(g, "Indicator");
        hud.playerIndicator.container = UI(hud.playerIndicator.transform, "Arrows").transform;
        hud.playerIndicator.arrowPrefab = arrowPrefab;

        hud.deathCountDown = Add<UI_DeathCountDown>(g, "DeathCountDown");
        hud.deathCountDown.panel = Panel(hud.deathCountDown.transform, "Panel", false);
        hud.deathCountDown.timeText = Label(hud.deathCountDown.panel.transform, "Time");
        Button(hud.deathCountDown.panel.transform, "Resurrect", hud.deathCountDown.ResurrectAtTown);

        hud.trade = Add<UI_Trade>(g, "Trade");
        hud.trade.panel = Panel(hud.trade.transform, "Panel", false);
        hud.trade.itemImage = Img(hud.trade.panel.transform, "Item");
        hud.trade.itemText = Label(hud.trade.panel.transform, "Text");
        hud.trade.priceInput = Add<InputField>(hud.trade.panel.transform, "Price");
        Button(hud.trade.panel.transform, "Post", hud.trade.Post);
        Button(hud.trade.panel.transform, "Close", hud.trade.Hide);

        hud.sellScreen = Add<UI_SellScreen>(g, "SellScreen");
        hud.sellScreen.panel = Panel(hud.sellScreen.transform, "Panel", false);
        hud.sellScreen.priceText = Label(hud.sellScreen.panel.transform, "Price");
        GameObject sellBox = Img(hud.sellScreen.panel.transform, "SellBox").gameObject;
        Controls.On(sellBox, "Enter", hud.sellScreen.Enter);
        Controls.On(sellBox, "Exit", hud.sellScreen.Exit);
        Button(hud.sellScreen.panel.transform, "Close", hud.sellScreen.Hide);
        Button(g, "SellButton", hud.sellScreen.Show);

        hud.uiIap = Add<UI_Iap>(g, "Iap");
        hud.uiIap.panel = Panel(hud.uiIap.transform, "Panel", false);
        // Five price labels, one for each button Buy0 to Buy4.
        hud.uiIap.prices = new Text[5];
        for (int i = 0; i < hud.uiIap.prices.Length; i++)
        {
            // The for loop shares a single i across all iterations, so each lambda needs its own
            // copy. Without it, every button would call Buy(5), the value i holds after the loop
            // ends.
            int product = i;
            // prices[i] is the Price label nested inside the button "Buy" + i. For example,
            // prices[2] sits on the button that calls Buy(2).
            hud.uiIap.prices[i] = Label(Button(hud.uiIap.panel.transform, "Buy" + i, () => hud.uiIap.Buy(product)).transform, "Price");
        }
        Button(hud.uiIap.panel.transform, "Close", hud.uiIap.Hide);
        Button(g, "GemShop", hud.uiIap.Show);
        Button(g, "AdForCoins", () => AdManager.instance.ShowAdForCoins());

        hud.salePromo = Add<SalePromo>(g, "SalePromo");
        hud.salePromo.text = Tmp(hud.salePromo.transform, "Text");
        Button(hud.salePromo.transform, "Buy", hud.salePromo.Buy);
        Button(hud.salePromo.transform, "Close", hud.salePromo.Hide);
        hud.disconnectButton = Controls.Click(Button(g, "Disconnect", false), () => Gc.networkManager.DisconnectAndSync());

        hud.conversation = Add<UI_Conversation>(g, "Conversation");
        GameObject talk = Panel(hud.conversation.transform, "Panel", false);
        hud.conversation.panel = talk;
        // The portrait object carries both an Image and an Animator, and the conversation keeps
        // only the Animator.
        hud.conversation.portrait = UI(talk.transform, "Portrait", typeof(Image), typeof(Animator)).GetComponent<Animator>();
        hud.conversation.title = Label(talk.transform, "Title");
        hud.conversation.dialog = Label(talk.transform, "Dialog");
        hud.conversation.questText = Label(talk.transform, "Quest");
        Button(talk.transform, "Next", hud.conversation.Next);

        hud.friendRequest = Add<UI_FriendRequest>(g, "FriendRequest");
        hud.friendRequest.panel = Panel(hud.friendRequest.transform, "Panel", false);
        hud.friendRequest.text = Label(hud.friendRequest.panel.transform, "Text");
        Button(hud.friendRequest.panel.transform, "Accept", hud.friendRequest.Accept);
        Button(hud.friendRequest.panel.transform, "Decline", hud.friendRequest.Decline);

        // Over both the menu and the game.
        hud.gameover = Add<UI_Gameover>(t, "Gameover");
        GameObject over = Panel(hud.gameover.transform, "Panel", false);
        hud.gameover.panel = over;
        hud.gameover.screenshotImage = Img(over.transform, "Screenshot");
        hud.gameover.info = Label(over.transform, "Info");
        Img(over.transform, "Promo");
        Button(over.transform, "Share", () => Gc.social.PostFacebook());
        Button(over.transform, "ShareOthers", () => Gc.social.ShareOthers());
        Button(over.transform, "Continue", () => Gc.Restart());

        hud.message = Add<UI_Message>(t, "Message");
        hud.message.panel = Panel(hud.message.transform, "Panel", false);
        hud.message.text = Label(hud.message.panel.transform, "Text");

        hud.yesNoPrompt = Add<UI_YesNoPrompt>(t, "YesNo");
        GameObject prompt = Panel(hud.yesNoPrompt.transform, "Panel", false);
        hud.yesNoPrompt.panel = prompt;
        hud.yesNoPrompt.text = Label(prompt.transform, "Text");
        // GetComponentInChildren with true also searches inactive children, so the button's label
        // is found even though the prompt panel may be inactive.
        hud.yesNoPrompt.yesText = Button(prompt.transform, "Yes", hud.yesNoPrompt.Yes).GetComponentInChildren<Text>(true);
        hud.yesNoPrompt.noText = Button(prompt.transform, "No", hud.yesNoPrompt.No).GetComponentInChildren<Text>(true);

        hud.loading = Panel(t, "Loading", false);
        Label(hud.loading.transform, "Text", "Loading...");
        hud.miWarn = Panel(t, "MiWarn", false);
        // This finds by name the AdForGems button that Menu created under mainScreen. If that name
        // changes in Menu, Find returns null and reading .gameObject throws.
        hud.adForGemButton = hud.menu.mainScreen.transform.Find("AdForGems").gameObject;
        hud.flash = Img(t, "Flash");
        // The flash image starts inactive.
        hud.flash.gameObject.SetActive(false);
        return root;
    }

    static void Menu(Transform t)
    {
        hud.menu = Add<UI_Menu>(t, "Menu");
        Transform m = hud.menu.transform;
        hud.menu.mainScreen = UI(m, "Main");
        Transform main = hud.menu.mainScreen.transform;
        // Builds three character slots, Slot0 to Slot2, each with an index equal to its position.
        for (int i = 0; i < 3; i++)
        {
            UI_CharacterSlot slot = Add<UI_CharacterSlot>(main, "Slot" + i);
            slot.index = i;
            slot.sprite = Img(slot.transform, "Portrait");
            slot.nickname = Label(slot.transform, "Nickname");
            slot.level = Tmp(slot.transform, "Race");
            slot.deleteButton = Controls.Click(Button(slot.transform, "Delete", false), slot.Delete);
            Controls.Click(slot.gameObject, slot.Select);
        }
        // This button and Restore below are looked up later by their names: AdForGems in Hud,
        // Restore in Game. Renaming either breaks those lookups.
        Controls.Click(Button(main, "AdForGems", false), () => Gc.adPromo.WatchAdForGems());
        Button(main, "Restore", () => Gc.pppp.RestorePurchases());
        Button(main, "Update", () => Gc.UpdateNow());
        Button(main, "SigninGoogle", () => Gc.social.SigninGoogle());
        Button(main, "Sound", () => Gc.sound.ToggleSound());
        Button(main, "Music", () => Gc.sound.ToggleMusic());
        Button(main, "Rate", () => Gc.Rate());
        Button(main, "Leaderboard", () => Gc.social.GetHighScores());
        Img(main, "Promo");

        hud.menu.readyScreen = UI(m, "Ready");
        Transform ready = hud.menu.readyScreen.transform;
        Label(ready, "Title", "Single player or multiplayer?");
        Button(ready, "Singleplayer", () => Gc.networkManager.Singleplayer());
        Button(ready, "Multiplayer", () => Gc.networkManager.Multiplayer());
        Button(ready, "FindGame", () => Gc.networkManager.FindGame());
        Button(ready, "CreatePrivateRoom", () => Gc.networkManager.CreatePrivateRoom());
        // Back disconnects first and only then returns to the main screen.
        Button(ready, "Back", () =>
        {
            Gc.networkManager.Disconnect();
            hud.menu.MainMenu();
        });
        hud.menu.friendsListButton = Button(ready, "Friends", () => Gc.networkManager.FindFriends());
        Button(ready, "ClearFriends", () => Gc.friends.Clear());
        // The friends list's rows get two handlers: Click joins a friend and Remove removes one.
        hud.menu.friendsList = UI(ready, "FriendsList").transform;
        Controls.Rows(hud.menu.friendsList, "Click", hud.menu.JoinFriend);
        Controls.Rows(hud.menu.friendsList, "Remove", hud.menu.RemoveFriend);
        UI_AddFriend addFriend = Add<UI_AddFriend>(ready, "AddFriend");
        addFriend.input = Add<TMP_InputField>(addFriend.transform, "Input");
        Button(addFriend.transform, "Add", addFriend.AddFriend);
        Button(addFriend.transform, "Cancel", addFriend.Cancel);
        // The add-friend panel is opened simply by setting its GameObject active.
        Button(ready, "AddFriendButton", () => addFriend.gameObject.SetActive(true));
        hud.menu.roomScreen = UI(m, "Room");
        Label(hud.menu.roomScreen.transform, "Title", "Players in the room");
        Button(hud.menu.roomScreen.transform, "Start", () => Gc.networkManager.StartingGame());
        Button(hud.menu.roomScreen.transform, "Leave", () => Gc.networkManager.Disconnect());
        hud.menu.roomList = UI(hud.menu.roomScreen.transform, "List").transform;
        // The uid label is parented to the menu itself, not to any one of its three screens.
        hud.menu.uid = Label(m, "Uid");
        hud.menu.entryPrefab = entryPrefab;
    }

    static void CharacterCreate(Transform t)
    {
        UI_CharacterCreate create = Add<UI_CharacterCreate>(t, "CharacterCreate");
        hud.characterCreate = create;
        Transform c = create.transform;
        Set(create, "nicknameInput", Add<InputField>(c, "Nickname"));
        UI_ChracterCreateItem race = Add<UI_ChracterCreateItem>(c, "Race");
        // The race picker's array puts Human at index 0 and Elf at index 1; Next and Previous move
        // through it.
        race.races = new[] { Catalogue.Human, Catalogue.Elf };
        race.raceName = Label(race.transform, "Name");
        race.price = Label(race.transform, "Price");
        race.buyButton = Controls.Click(Button(race.transform, "Buy", false), create.BuyCharacter);
        Button(race.transform, "Next", race.Next);
        Button(race.transform, "Previous", race.Previous);
        Set(create, "race", race);
        Button(c, "Create", create.Create);
        Button(c, "Back", () => hud.menu.MainMenu());
        create.gemText = Tmp(c, "Gems");
        create.gemTextTransform = create.gemText.transform;
        create.hp = Tmp(c, "Hp");
        create.mp = Tmp(c, "Mp");
        create.stamina = Tmp(c, "Stamina");
        create.item1 = Img(c, "Item1");
        create.item2 = Img(c, "Item2");
        create.item3 = Img(c, "Item3");
        Transform preview = UI(c, "Preview").transform;
        create.head = Img(preview, "Head");
        create.face = Img(preview, "Face");
        create.hair = Img(preview, "Hair");
        // hairRect is the RectTransform of the hair image created on the line above.
        Set(create, "hairRect", create.hair.GetComponent<RectTransform>());
        create.body = Img(preview, "Body");
        create.arm = Img(preview, "Arm");
        create.weapon = Img(preview, "Weapon");
        // The creation screen starts inactive; its Back button returns to the main menu.
        create.gameObject.SetActive(false);
    }

    /// <summary>
    /// A bar pairs a text and a slider under one object named by the caller: Hp, Mp or Stamina.
    /// </summary>
    static UI_Bar Bar(Transform parent, string name)
    {
        UI_Bar bar = Add<UI_Bar>(parent, name);
        bar.text = Tmp(bar.transform, "Text");
        bar.slider = Add<Slider>(bar.transform, "Slider");
        return bar;
    }

    static void Inventory(Transform g)
    {
        // The manager stays awake under the menu (an item the server restores at login waits there for the game);
        // its bag, hotkeys and equipment are in game.
        InventoryManager inventory = Add<InventoryManager>(hud.transform, "Inventory");
        hud.inventory = inventory;
        // The bag, hotkeys and equipment sit under an "Inventory" object inside g. The manager
        // component lives on a separate object under hud.transform.
        Transform i = UI(g, "Inventory").transform;
        // The bag is always open here: nothing in the scripts opens it (in Unity a button toggles it).
        inventory.inventoryContainerList = UI(i, "Bag").transform;
        inventory.inventoryBarContainerList = UI(i, "Hotkeys").transform;
        inventory.InventorySlotPrefab = inventorySlotPrefab;
        inventory.InventoryHotKeyButtonPrefab = hotkeySlotPrefab;
        inventory.DraggingItemImagePrefab = draggingPrefab;
        inventory.GEM = Catalogue.Gem;
        Transform equipment = UI(i, "Equipment").transform;
        // names and types are parallel arrays: index s gives the slot's name, its type and its
        // slotIndex. Ring1 and Ring2 both take ItemType.Accesory and differ only by slotIndex, 3
        // and 4.
        string[] names = { "Helm", "Body", "Shield", "Ring1", "Ring2" };
        ItemType[] types = { ItemType.Helm, ItemType.Body, ItemType.Shield, ItemType.Accesory, ItemType.Accesory };
        UI_EquipementSlot[] slots = new UI_EquipementSlot[names.Length];
        for (int s = 0; s < names.Length; s++)
        {
            slots[s] = Add<UI_EquipementSlot>(equipment, names[s]);
            SlotParts(slots[s]);
            slots[s].slotType = types[s];
            slots[s].slotIndex = s;
        }
        // The array is handed over after the loop, so its order (0 Helm through 4 Ring2) matches
        // each slot's slotIndex.
        Set(inventory, "equipmentSlot", slots);
        Button(i, "SplitOne", inventory.SplitStackOne);
        Button(i, "SplitTen", inventory.SplitStackTen);
        Button(i, "SplitHundred", inventory.SplitStackHundred);
        Button(i, "SplitThousand", inventory.SplitStackThousand);
        Button(i, "Drop", () => inventory.DropSlotItem());
        UI_InventorySlot trash = Add<UI_InventorySlot>(i, "Trash");
        SlotParts(trash);
        // The trash slot takes index -99, outside the 0 to 4 used by the equipment slots above.
        trash.slotIndex = -99;
    }

    /// <summary>
    /// Shared by the equipment slots, the trash slot and the slot prefabs. Each gets an image, a
    /// quantity label and a highlight panel.
    /// </summary>
    static void SlotParts(UI_InventorySlot slot)
    {
        Image image = Img(slot.transform, "Image");
        // The item image starts disabled, so an empty slot shows no picture.
        image.enabled = false;
        Set(slot, "itemImage", image);
        Set(slot, "quantityText", Label(slot.transform, "Quantity"));
        Set(slot, "highlight", Panel(slot.transform, "Highlight", false));
    }

    static void Storage(Transform g)
    {
        hud.storage = Add<UI_Storage>(g, "Chest");
        hud.storage.container = UI(hud.storage.transform, "Slots").transform;
        hud.storage.slotPrefab = chestSlotPrefab;
    }

    /// <summary>
    /// Builds one crafting panel. Hud calls it twice: with Catalogue.Recipes for the hand panel and
    /// with null for the workbench panel.
    /// </summary>
    static CraftingManager Crafting(Transform g, string name, ReceipesAssetList list)
    {
        CraftingManager crafting = Add<CraftingManager>(g, name);
        crafting.craftingList = list;
        crafting.craftPrefab = craftSlotPrefab;
        GameObject panel = Panel(crafting.transform, "Panel", true);
        Set(crafting, "mainContainer", panel);
        Set(crafting, "actualList", UI(panel.transform, "List").transform);
        Set(crafting, "itemInfo", ItemInfo(panel.transform, "Info", true));
        // Its tabs and buttons call it by their place in it (Controls), in the workbench's copies too.
        string[] tabs = { "Weapons", "Armors", "Helmets", "Shields", "Others" };
        // boxButtons follows the tabs order: 0 Weapons, 1 Armors, 2 Helmets, 3 Shields, 4 Others.
        crafting.boxButtons = new Image[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            crafting.boxButtons[i] = Img(panel.transform, tabs[i]);
        }
        Button(panel.transform, "Craft");
        Button(panel.transform, "Close");
        return crafting;
    }

    static UI_ItemInfo ItemInfo(Transform parent, string name, bool materials)
    {
        UI_ItemInfo info = Add<UI_ItemInfo>(parent, name);
        info.itemImage = Img(info.transform, "Image");
        info.title = Label(info.transform, "Title");
        info.desc = Label(info.transform, "Desc");
        info.stats = Label(info.transform, "Stats");
        // Only calls with materials true assign info.materials; in the other copies the field is
        // left unassigned here.
        if (materials)
        {
            info.materials = Label(info.transform, "Materials");
        }
        return info;
    }

    static void Combine(Transform g)
    {
        CombineController combine = Add<CombineController>(g, "Combine");
        hud.combine = combine;
        combine.combinationList = Catalogue.Combines;
        combine.failAsset = Catalogue.FailItem;
        Set(combine, "combineScroll", Catalogue.CombineScroll);
        combine.combineListPrefab = combineRowPrefab;
        GameObject panel = Panel(combine.transform, "Panel", true);
        combine.mainContainer = panel;
        Transform p = panel.transform;
        combine.title = Tmp(p, "Title");
        combine.success = Tmp(p, "Success");
        combine.productImg = Img(p, "Product");
        combine.productTransform = combine.productImg.transform;
        // Each slot's slotIndex equals its position: 0 Slot1, 1 Slot2, 2 SlotS, 3 ProductSlot, 4
        // Scroll.
        string[] slots = { "Slot1", "Slot2", "SlotS", "ProductSlot", "Scroll" };
        UI_CombineSlot[] made = new UI_CombineSlot[slots.Length];
        for (int i = 0; i < slots.Length; i++)
        {
            made[i] = Add<UI_CombineSlot>(p, slots[i]);
            made[i].slotIndex = i;
            made[i].itemImage = Img(made[i].transform, "Image");
        }
        // The controller's named slot fields take made[0], made[1], made[2] and made[4].
        combine.slot1 = made[0];
        combine.slot2 = made[1];
        combine.slotS = made[2];
        combine.scrollSlot = made[4];
        combine.combineButton = Button(p, "Combine", combine.Combine).GetComponent<UnityEngine.UI.Button>();
        Button(p, "Close", combine.Hide);
        combine.combineBuffer = Panel(combine.transform, "Buffer", false);
        GameObject list = Panel(combine.transform, "RecipeList", true);
        combine.combineListContainer = list;
        combine.combineListTitle = Tmp(list.transform, "Title");
        combine.combineActualList = UI(list.transform, "List").transform;
        Button(list.transform, "Close", combine.HideRecipeList);
    }

    static void Chat(Transform g)
    {
        UI_Chat chat = Add<UI_Chat>(g, "Chat");
        hud.chat = chat;
        GameObject panel = Panel(chat.transform, "Panel", false);
        chat.mainContainer = panel;
        chat.list = UI(panel.transform, "List").transform;
        chat.messagePrefab = chatMessagePrefab;
        chat.input = Add<InputField>(panel.transform, "Input");
        // The placeholder label is created as a child of the chat input field.
        Set(chat, "placeholderText", Label(chat.input.transform, "Placeholder", "Chat.."));
        chat.emoteButton = Button(panel.transform, "EmoteButton", chat.ToggleEmote);
        Button(panel.transform, "Send", chat.ChatMessage);
        Button(panel.transform, "Close", () => chat.Show(false));
        Button(g, "ChatButton", () => chat.Show(true));
        chat.emoteContainer = UI(panel.transform, "Emotes");
        // Four emotes, each a Catalogue.Blank sprite named Emote0 to Emote3.
        chat.emotes = new Sprite[4];
        for (int i = 0; i < chat.emotes.Length; i++)
        {
            // This copy gives each click lambda its own index, as in the shop loop; otherwise
            // every emote would send 4.
            int emote = i;
            chat.emotes[i] = Catalogue.Blank("Emote" + i);
            Image image = Img(chat.emoteContainer.transform, "Emote" + i);
            // The image shows the same sprite stored in chat.emotes[i], so the emote shown at
            // index i is the one SendEmote(i) refers to.
            image.sprite = chat.emotes[i];
            Controls.Click(image.gameObject, () => chat.SendEmote(emote));
        }
    }

    static void CharacterInfo(Transform g)
    {
        UI_CharacterInfo info = Add<UI_CharacterInfo>(g, "CharacterInfo");
        hud.charInfo = info;
        GameObject panel = Panel(info.transform, "Panel", false);
        Set(info, "mainContainer", panel);
        Transform p = panel.transform;
        info.nick = Label(p, "Nick");
        info.race = Tmp(p, "Race");
        info.uid = Tmp(p, "Uid");
        info.hp = Tmp(p, "Hp");
        info.mp = Tmp(p, "Mp");
        info.stamina = Tmp(p, "Stamina");
        info.str = Tmp(p, "Str");
        info.intl = Tmp(p, "Int");
        info.dex = Tmp(p, "Dex");
        Button(p, "Close", info.Hide);
        // The Info button on the in-game container opens the panel, and the Close button inside it
        // hides it.
        Button(g, "Info", info.Show);
    }
}
