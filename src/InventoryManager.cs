/*
 * Keeps the player's 25-slot item grid as a list of InventoryItem objects, index-aligned with UI
 * slot components whose first five also appear as hotkey buttons, and moves items between that
 * grid, a storage panel, equipment slots and a combine panel. Drag handlers read the public
 * hoveringOver* indices and then either merge two stacks or swap contents, refreshing each slot
 * they touch. A hotkey press selects a slot and records it in equippedWeaponSlot, which moves and
 * clears check so the player is unequipped when that slot's contents leave. Save and Load persist
 * the list with ES2 under a path keyed by player slot. Awake must build the slots before Load
 * runs, because Load writes into list entries that already exist. Loading and adding items also
 * run quantity checks that call goods.ManWTF.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Anticheat = CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using SmartLocalization;
using UnityEngine.EventSystems;

public class InventoryManager : MonoBehaviour {

    /// <summary>
    /// Slot indices under the pointer during a drag, one per target kind, with -1 meaning none.
    /// hoveringOverSlotIndex also takes -99, which the IsTrashing methods treat as a trash drop.
    /// </summary>
    public int hoveringOverSlotIndex = -1;
    public int hoveringOverStorageSlotIndex = -1;
    public int hoveringOverEquipementSlotIndex = -1;
    public int hoveringOverCombineSlotIndex = -1;
    public Transform inventoryContainerList;
    public Transform inventoryBarContainerList;
    public GameObject InventorySlotPrefab;
    public GameObject InventoryHotKeyButtonPrefab;
    public GameObject DraggingItemImagePrefab;
    public Image draggingItemImage;
    public Transform draggingItemImageTransform;
    /// <summary>
    /// Grid slot that DropSlotItem acts on. It is range-checked there, so -1 simply makes a drop
    /// fail.
    /// </summary>
    public int selectedSlotIndex = -1;
    public ItemAsset GEM;
    /// <summary>
    /// While true, moves into storage and equipment are refused and SellItem becomes active.
    /// </summary>
    public bool selling = false;
    /// <summary>
    /// Grid size. Indices below hotkeySlots are both grid slots and hotkey-bar slots.
    /// </summary>
    private int maxSlots = 25;
    private int hotkeySlots = 5;
    /// <summary>
    /// Flips between a slot index and -1 as the same hotkey is pressed repeatedly. It is reset when
    /// that slot is cleared.
    /// </summary>
    private int lastSelectedSlot = -1;
    /// <summary>
    /// Obscured constant 1 that Load substitutes for any saved quantity above the item's stack
    /// size.
    /// </summary>
    private Anticheat.ObscuredInt m_one = 1;

    private UI_InventorySlot[] inventorySlot;
    private UI_InventorySlot[] inventoryBarSlot;
    /// <summary>
    /// Grid slot last selected with SelectSlot. The split methods use it as their source slot.
    /// ClearSlot resets it whatever slot is cleared.
    /// </summary>
    private int highlightedSlot = -1;
    [SerializeField]
    private UI_EquipementSlot[] equipmentSlot;

    /// <summary>
    /// Holds one InventoryItem per grid slot, created in SetupInventorySlots and never removed.
    /// Clearing a slot resets the entry's fields instead of replacing the object.
    /// </summary>
    private List<InventoryItem> inventory = new List<InventoryItem>();
    /// <summary>
    /// Reference to the same InventoryItem object that sits in the list at equippedWeaponSlot.
    /// UseEquipped reads the sound from it and must not run while it is null.
    /// </summary>
    private InventoryItem equippedWeaponItem = null;
    private ItemAsset equippedWeaponActualItem = null;
    private int equippedWeaponSlot = -1;
    private WaitForSeconds waitSecond = new WaitForSeconds(1);

    private bool started;
    /// <summary>
    /// Counts AddToInventory calls whose quantity exceeded the item's stack size. It is never reset
    /// in this class, so once it reaches 5 every later successful add calls ManWTF.
    /// </summary>
    private int violationC;

    /// <summary>
    /// Slots and the drag image are built here, before any Start or Load, so the prefab and
    /// container fields must already be assigned in the inspector.
    /// </summary>
    void Awake() {
        SetupInventorySlots();
        SetupDraggingSlot();
    }

    void Start() {
        // SelectSlot plays its click only after this is set, so selections made during setup stay
        // silent.
        started = true;
    }


    /// <summary>
    /// Path differs per GameController.playerSlot, so each character slot keeps its own inventory
    /// entry.
    /// </summary>
    public string SavePath {
        get {
            return Definitions.m_CharacterSavePath + "&tag=inventory_pSlot" + GameController.instance.playerSlot;
        }
    }
    public string SavePathBackup {
        get {
            return Definitions.m_CharacterSavePath + "&tag=bu_inventory_pSlot" + GameController.instance.playerSlot;
        }
    }
    public void ForceSave() {
        DoSave(true);
    }
    /// <summary>
    /// Skips saving until GameController reports the character as initialised. ForceSave bypasses
    /// that check.
    /// </summary>
    public void Save() {
        DoSave(GameController.instance.charInited);
    }
    private void DoSave(bool canSave) {
        if (canSave) {
            for (int i = 0; i < inventory.Count; i++) {
                // Writes the value Quantity reports into the serialized quantity field, so the
                // saved list holds the current counts even though moves and adds change useQty.
                inventory[i].quantity = inventory[i].Quantity;
            }
            ES2.Save(inventory, SavePath);


            // Each equipment slot saves itself; Delete removes those entries with a path built
            // from the slot index and player slot.
            for (int i = 0; i < equipmentSlot.Length; i++) {
                equipmentSlot[i].Save();
            }


        }
    }

    public void Delete() {
        ES2.Delete(SavePath);
        ES2.Delete(SavePathBackup);
        for (int i = 0; i < equipmentSlot.Length; i++) {
            ES2.Delete(Definitions.m_CharacterSavePath + "&tag=equipSlot_" + i + "_pSlot" + GameController.instance.playerSlot);
        }
        // Clears the in-memory slots as well, so the deleted save and the visible inventory agree.
        Clear();
    }

    public void LoadEquipment() {
        for (int i = 0; i < equipmentSlot.Length; i++) {
            equipmentSlot[i].Load();
        }

        // After restoring the equipment slots, tells the player to hold no weapon, so any weapon
        // from a previous session is dropped until a hotkey is pressed again.
        GameController.instance.player.EquipItem(ItemType.Weapon, null, 0);
    }

    public void Load() {
        string path = SavePath;
        if (ES2.Exists(path)) {
            // Saved entries are copied into the existing list by index. Entries whose assetId is
            // -1 or 0 count as empty slots.
            List<InventoryItem> items = ES2.LoadList<InventoryItem>(path);

            for (int i = 0; i < items.Count; i++) {
                if (items[i].assetId != -1 && items[i].assetId != 0) {
                    inventory[i].assetId = (int)items[i].assetId;
                    inventory[i].asset = GameController.instance.itemList.Item(inventory[i].assetId);
                    // Clamps an impossible saved stack: with stackSize 99, a saved 150 loads as 1
                    // while 40 loads as 40. useQty is then set to the same value.
                    inventory[i].quantity = (int)items[i].quantity > inventory[i].asset.stackSize ? m_one : items[i].quantity;
                    inventory[i].useQty = inventory[i].quantity;
                    inventorySlot[i].UpdateSlot(inventory[i].asset.sprite, inventory[i].quantity);

                    // For the listed asset ids, and for any character card, a loaded count above a
                    // threshold calls ManWTF when nothing has been purchased and HowOldAreYou() is
                    // below the paired limit. Larger counts are paired with larger limits.
                    if (!GameController.fingHacker) {
                        if ((int)inventory[i].assetId == 1846036) {
                            if ((int)inventory[i].quantity > 10 && !GameController.instance.goods.Purchased()
                                && GameController.instance.HowOldAreYou() < .2f)
                                GameController.instance.goods.ManWTF();
                            if ((int)inventory[i].quantity > 50 && !GameController.instance.goods.Purchased()
                                && GameController.instance.HowOldAreYou() < 5f)
                                GameController.instance.goods.ManWTF();
                            if ((int)inventory[i].quantity >= 99 && !GameController.instance.goods.Purchased()
                                && GameController.instance.HowOldAreYou() < 10f)
                                GameController.instance.goods.ManWTF();
                        }
                        if ((int)inventory[i].assetId == 1846035 && (int)inventory[i].quantity > 50 && !GameController.instance.goods.Purchased()
                            && GameController.instance.HowOldAreYou() < 4f)
                            GameController.instance.goods.ManWTF();

                        if (!GameController.instance.goods.Purchased() && (int)inventory[i].assetId == 1490879 && (int)inventory[i].quantity > 1000
                            && GameController.instance.HowOldAreYou() < 4f)
                            GameController.instance.goods.ManWTF();

                        if (!GameController.instance.goods.Purchased() && inventory[i].asset.type ==ItemType.characterCard && (int)inventory[i].quantity > 25
                            && GameController.instance.HowOldAreYou() < 3f)
                            GameController.instance.goods.ManWTF();
                    }
                } else {
                    inventory[i].assetId = -1;
                    inventory[i].quantity = 0;
                    inventory[i].useQty = 0;
                    inventory[i].asset = null;
                    inventorySlot[i].UpdateSlot(null, 0);
                }
            }
        } else {
            // With no save present every slot is reset to empty, so loading a fresh slot also
            // wipes whatever a previous character left in memory.
            for (int i = 0; i < inventory.Count; i++) {
                inventory[i].assetId = -1;
                inventory[i].quantity = 0;
                inventory[i].useQty = 0;
                inventory[i].asset = null;
                inventorySlot[i].UpdateSlot(null, 0);
            }
        }

        // Clears hotkey-bar highlights left over from the previous state.
        DeselectAll(true);
    }




    private void SetupInventorySlots() {
        inventorySlot = new UI_InventorySlot[maxSlots];
        inventoryBarSlot = new UI_InventorySlot[hotkeySlots];

        // Each loop pass adds one list entry and one grid slot, which keeps inventory[i] and
        // inventorySlot[i] aligned. A hotkey button with the same slotIndex is added for the first
        // five passes.
        for (int i = 0; i < maxSlots; i++) {
            GameObject newInventorySlot = Instantiate(InventorySlotPrefab) as GameObject;
            newInventorySlot.transform.SetParent(inventoryContainerList, false);
            newInventorySlot.name = "Slot_" + i;
            inventorySlot[i] = newInventorySlot.GetComponent<UI_InventorySlot>();
            inventorySlot[i].isHotKey = false;
            inventorySlot[i].slotIndex = i;
            inventory.Add(new InventoryItem());

            if (i < hotkeySlots) {
                GameObject newInventoryBarSlot = Instantiate(InventoryHotKeyButtonPrefab) as GameObject;
                newInventoryBarSlot.transform.SetParent(inventoryBarContainerList, false);
                inventoryBarSlot[i] = newInventoryBarSlot.GetComponent<UI_InventorySlot>();
                inventoryBarSlot[i].isHotKey = true;
                inventoryBarSlot[i].slotIndex = i;
                newInventoryBarSlot.name = "Slot_" + i;
            }
        }
    }

    public void Close() {
        selectedSlotIndex = -1;
        hoveringOverStorageSlotIndex = -1;
        hoveringOverEquipementSlotIndex = -1;
        hoveringOverCombineSlotIndex = -1;
        hoveringOverSlotIndex = -1;
        highlightedSlot = -1;
        selling = false;
    }

    private void SetupDraggingSlot() {
        GameObject newDraggingItemImagePrefab = Instantiate(DraggingItemImagePrefab) as GameObject;
        // Parented beside this component, not under it, and hidden until a drag shows it.
        newDraggingItemImagePrefab.transform.SetParent(transform.parent, false);
        draggingItemImage = newDraggingItemImagePrefab.GetComponent<Image>();
        draggingItemImageTransform = newDraggingItemImagePrefab.transform;
        draggingItemImage.enabled = false;
    }

    public void ItemRestore(int slot, int id, int qty) {
        MyAnalytics.LogScreen("GrantItm");
        StartCoroutine(_ItemRestore(slot,id,qty));
    }
    /// <summary>
    /// Polls once per second for up to 60 seconds waiting for GameController.Playing, then waits 2
    /// more seconds and adds the item. If play never starts in that window, the item is not
    /// granted.
    /// </summary>
    IEnumerator _ItemRestore(int slot, int id, int qty) {
        int tooLong = 60;
        while (true) {
            yield return waitSecond;
            tooLong--;
            if (GameController.instance.Playing) {
                yield return new WaitForSeconds(2);
                tooLong = -10;
                AddToInventory(GameController.instance.itemList.Item(id), qty);
                yield break;
            } else {
                if (tooLong <= 0) {
                    yield break;
                }
            }
        }
    }

    public bool AddToInventory(ItemAsset item, int quantity, bool silent = false) {

        // A null item or a quantity of zero or less adds nothing and reports failure.
        if (item == null || quantity <= 0) {
            return false;
        }

        // Gems never occupy a slot; they go to the goods gem count and the method returns before
        // any slot or quantity check.
        if (item == GEM) {
            if (!silent)
                GameController.instance.hud.message.Show(GameController.instance.lang.Translate("Looted").Replace("%s", item.Title), false);

            GameController.instance.goods.AddGem(quantity);
            GameController.instance.sound.PlaySfx(Sfx.gem);

            return true;
        }

        if(GameController.instance.HowOldAreYou() < .1f && !GameController.instance.goods.Purchased())
        {
            if (item.id == -199992 || item.id == 267885 || item.id == 267894 || item.id == 267893)
                GameController.instance.goods.ManWTF();
        }

        // The slot search considers this quantity, so a stack is only reused when the full amount
        // fits. Otherwise the first empty slot is used, and -1 means the grid is full.
        int slot = GetSameOrEmptySlot(item, quantity);
        if (slot != -1) {
            if (quantity > item.stackSize) {
                ++violationC;
            }
            if(violationC >= 5) {
                GameController.instance.goods.ManWTF();
            }
            inventory[slot].assetId = item.id;
            inventory[slot].asset = item;
            // The amount is added to the slot's current Quantity, which is zero for an empty slot,
            // so this both fills an empty slot and tops up a stack.
            inventory[slot].useQty = inventory[slot].Quantity + quantity;
            inventorySlot[slot].UpdateSlot(item.sprite, inventory[slot].Quantity);

            if (!GameController.fingHacker && (int)GameController.instance.goods.Gems < 0) {
                GameController.instance.goods.ManWTF();
            }

            if (!silent)
                GameController.instance.hud.message.Show(GameController.instance.lang.Translate("Looted").Replace("%s", item.Title), false);

            // Character cards also unlock their character and play a sound. Adding more than 3 in
            // one call calls ManWTF.
            if (item.type == ItemType.characterCard) {
                GameController.instance.hud.characterCreate.UnlockCharacter(item.character);
                GameController.instance.hud.message.Show(GameController.instance.lang.Translate(Definitions.kUnlockedCharacter).Replace("%s", item.Title), false);
                GameController.instance.sound.PlaySfx(Sfx.bossEnd);
                if (quantity > 3) {
                    GameController.instance.goods.ManWTF();
                }
            }

            return true;
        } else {
            return false;
        }
    }
    /// <summary>
    /// Subtracts every slot's quantity from max and stops as soon as the total exceeds it. Example:
    /// max 10 with slots of 4 and 7 returns false at the second slot, while 4 and 6 returns true.
    /// </summary>
    public bool ItemCountUnder(int max) {
        for (int i = 0; i < maxSlots; i++) {
            max -= inventory[i].Quantity;
            if (max < 0) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// The count is checked after each slot, so a req of 0 or less returns true on the first pass.
    /// Otherwise it returns true once req empty slots have been seen.
    /// </summary>
    public bool EmptySlotsOver(int req) {
        for (int i = 0; i < maxSlots; i++) {
            if (inventory[i].asset == null) {
                req--;
            }
            if (req <= 0) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies the id and asset from highlightedSlot; every caller passes highlightedSlot as
    /// fromSlot, so both refer to the same source. The new stack gets size and the source loses it.
    /// </summary>
    private void SplitStack(int fromSlot, int toSlot, int size) {
        inventory[toSlot].assetId = inventory[highlightedSlot].assetId;
        inventory[toSlot].asset = inventory[highlightedSlot].asset;
        inventory[toSlot].useQty = size;
        inventorySlot[toSlot].UpdateSlot(inventory[toSlot].Sprite, size);

        inventory[fromSlot].useQty -= size;
        inventorySlot[fromSlot].UpdateSlot(inventory[fromSlot].Sprite, inventory[fromSlot].Quantity);
    }
    /// <summary>
    /// The four split methods differ only in size. Each needs a highlighted slot and a free slot,
    /// and each requires strictly more than the split size, so the source never empties: 11 items
    /// split by ten leave 1 and 10, while exactly 10 does nothing and shows no message.
    /// </summary>
    public void SplitStackOne() {
        GameController.instance.sound.PlayClick();

        int slot = GetEmptySlot();
        if (highlightedSlot == -1) {
            GameController.instance.hud.message.Show(Definitions.kSelectToSplit, true);
            return;
        }
        if (slot == -1) {
            GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
            return;
        }

        int itemInSlot = inventory[highlightedSlot].Quantity;
        if (itemInSlot > 1) {
            SplitStack(highlightedSlot, slot, 1);
        }
    }

    public void SplitStackTen() {
        GameController.instance.sound.PlayClick();

        int slot = GetEmptySlot();
        if (highlightedSlot == -1) {
            GameController.instance.hud.message.Show(Definitions.kSelectToSplit, true);
            return;
        }
        if (slot == -1) {
            GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
            return;
        }

        int itemInSlot = inventory[highlightedSlot].Quantity;
        if (itemInSlot > 10) {
            SplitStack(highlightedSlot, slot, 10);
        }
    }

    public void SplitStackHundred() {
        GameController.instance.sound.PlayClick();

        int slot = GetEmptySlot();
        if (highlightedSlot == -1) {
            GameController.instance.hud.message.Show(Definitions.kSelectToSplit, true);
            return;
        }
        if (slot == -1) {
            GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
            return;
        }

        int itemInSlot = inventory[highlightedSlot].Quantity;
        if (itemInSlot > 100) {
            SplitStack(highlightedSlot, slot, 100);
        }
    }

    public void SplitStackThousand() {
        GameController.instance.sound.PlayClick();

        int slot = GetEmptySlot();
        if (highlightedSlot == -1) {
            GameController.instance.hud.message.Show(Definitions.kSelectToSplit, true);
            return;
        }
        if (slot == -1) {
            GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
            return;
        }

        int itemInSlot = inventory[highlightedSlot].Quantity;
        if (itemInSlot > 1000) {
            SplitStack(highlightedSlot, slot, 1000);
        }
    }

    private int GetEmptySlot() {
        for (int i = 0; i < maxSlots; i++) {
            if (inventory[i].asset == null) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Any existing stack with room wins over an empty slot wherever it sits. Example: slot 0 empty
    /// and slot 3 holding 10 of a stackable item with stackSize 99; adding 5 returns 3.
    /// Non-stackable items always get the first empty slot.
    /// </summary>
    public int GetSameOrEmptySlot(ItemAsset item, int qty = 1) {
        int slot = -1;
        for (int i = 0; i < maxSlots; i++) {
            // Matches by reference or by id, so an asset instance that differs from the stored one
            // but has the same id still counts as the same item.
            if (inventory[i].asset == item || (inventory[i].asset != null && inventory[i].assetId == item.id)) {
                if (item.stackable && (qty + inventory[i].Quantity) <= item.stackSize) {
                    return i;
                }
            }
            if (inventory[i].asset == null) {
                if (slot == -1) {
                    slot = i;
                }
            }
        }
        return slot;
    }
    /// <summary>
    /// Sums the item across all slots, so quantities split over several stacks together satisfy the
    /// request.
    /// </summary>
    public bool HaveItems(int id, int quantity) {
        int foundQuantity = 0;
        for (int i = 0; i < maxSlots; i++) {
            if (inventory[i].assetId == id) {
                foundQuantity += inventory[i].Quantity;
            }
        }
        if (foundQuantity >= quantity) {
            return true;
        } else {
            return false;
        }
    }
    /// <summary>
    /// Walks slots from the last to the first. Stacks smaller than the remainder are emptied, and
    /// the first stack large enough takes the rest. Example: slot 24 holds 3 and slot 20 holds 10;
    /// removing 5 empties slot 24 and leaves 8 in slot 20.
    /// </summary>
    public bool RemoveItems(int id, int quantity) {
        int left = quantity;
        bool worked = false;
        for (int i = (maxSlots - 1); i >= 0; i--) {
            if (inventory[i].assetId == id) {
                if (inventory[i].Quantity >= left) {
                    bool stackable = inventory[i].asset.stackable;
                    if (RemoveItemsFromSlot(i, left)) {
                        worked = true;
                    }

                    if (!stackable) {
                        // For non-stackable items the result is instead whether any of that id is
                        // still held after the removal.
                        worked = HaveItems(id, 1);
                    }
                    break;
                } else {
                    left -= inventory[i].Quantity;
                    RemoveItemsFromSlot(i, inventory[i].Quantity);
                }
            }
        }
        return worked;
    }

    /// <summary>
    /// Returns the first single slot holding at least qty of the id. Stacks are not combined, so 3
    /// plus 3 in two slots does not satisfy a request for 4.
    /// </summary>
    public int SlotIndexWithItemQuantity(int poolId, int qty) {
        for (int i = 0; i < inventory.Count; ++i) {
            if (inventory[i].assetId == poolId) {
                if (inventory[i].Quantity >= qty) {
                    return i;
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// Reduces the count and clears the slot when it reaches zero or below. It returns true only
    /// when some quantity remains.
    /// </summary>
    public bool RemoveItemsFromSlot(int slotIndex, int qty) {
        inventory[slotIndex].useQty -= qty;
        int quantity = inventory[slotIndex].Quantity;
        inventorySlot[slotIndex].UpdateSlot(null, quantity);
        if (quantity <= 0) {
            ClearSlot(slotIndex);
            return false;
        } else {
            return true;
        }
    }
    /// <summary>
    /// True while the grid container is active in the hierarchy. MoveItemFrom re-highlights the
    /// target slot only when this holds.
    /// </summary>
    public bool Opened {
        get {
            return inventoryContainerList.gameObject.activeInHierarchy;
        }
    }

    public ItemAsset GetItemAtSlot(int slot) {
        if (inventory[slot].asset != null) {
            return inventory[slot].asset;
        } else {
            return null;
        }
    }
    /// <summary>
    /// Consumes one unit from the equipped weapon's slot, which may clear the slot and unequip it
    /// through ClearSlot.
    /// </summary>
    public void UseEquipped() {
        GameController.instance.sound.PlaySfx(equippedWeaponItem.asset.usedSound);
        RemoveItemsFromSlot(equippedWeaponSlot, 1);
    }

    public bool DropSlotItem() {
        // Any of these three GameController flags blocks dropping before the selection is checked.
        if (GameController.fingHacker || GameController.UFO ||  GameController.TradeLock) {
            GameController.instance.hud.message.Show(Definitions.kCantDropText, true);
            return false;
        }

        if (selectedSlotIndex >= 0 && selectedSlotIndex < inventory.Count && inventory[selectedSlotIndex].asset != null && inventory[selectedSlotIndex].asset.discardable) {
            // An item on the undiscard list, or a stack larger than its stack size, is not
            // dropped. Instead it calls ManWTF, logs the event, and saves and disconnects when
            // online. It still returns true.
            if (GameController.instance.undiscardlist.ContainsItem(inventory[selectedSlotIndex].asset) || inventory[selectedSlotIndex].Quantity > inventory[selectedSlotIndex].asset.stackSize) {
                GameController.instance.hud.message.Show(Definitions.kCantDropText, true);
                GameController.instance.goods.ManWTF();
                MyAnalytics.LogWTF(GameController.instance.uid, " Discard Over");

                if (!PhotonNetwork.offlineMode) {
                    GameController.instance.SaveNoSync();
                    GameController.instance.networkManager.Disconnect();
                }
                return true;
            }

            // The drop is thrown to the side the player faces, with the sign of the direction
            // taken from player.Left.
            int direction = GameController.instance.player.Left ? -270 : 270;
            GameController.instance.dropManager.DropItem(GameController.instance.player.Position, direction, 250, inventory[selectedSlotIndex].asset, inventory[selectedSlotIndex].Quantity);
            // The slot is cleared and the game saved right after spawning the drop, so the item
            // exists only in the world.
            ClearSlot(selectedSlotIndex, true);
            Save();
            ValController.instance.ResetCounter();

            return true;
        } else {
            GameController.instance.hud.message.Show(Definitions.kCantDropText, true);
            return false;
        }
    }

    /// <summary>
    /// Equips the slot's asset as the weapon and always returns false.
    /// </summary>
    public bool UseSlot(int slotIndex) {
        GameController.instance.player.EquipItem(ItemType.Weapon, inventory[slotIndex].asset, slotIndex);
        return false;
    }

    /// <summary>
    /// Returns false on an empty slot. Otherwise a hotkey press re-selects and equips the slot. A
    /// grid press highlights the slot, shows item info, and feeds the sell price or the trade
    /// panel, whichever is active.
    /// </summary>
    public bool DownSlot(int slotIndex, bool isHotKey) {
        if (inventory[slotIndex].asset != null) {
            selling = false;
            hoveringOverStorageSlotIndex = -1;
            if (isHotKey) {
                DeselectAll(true);
                if (lastSelectedSlot == slotIndex) {
                    lastSelectedSlot = -1;
                } else {
                    lastSelectedSlot = slotIndex;
                }
                selectedSlotIndex = slotIndex;
                SelectSlot(slotIndex, true);
            } else {
                GameController.instance.hud.storage.DeselectAll();
                GameController.instance.hud.itemInfo.Show(inventory[slotIndex].asset);
                DeselectAll(false);
                SelectSlot(slotIndex, false);
                int qty = inventory[slotIndex].Quantity;
                if (GameController.instance.hud.sellScreen.Active) {
                    // The price covers the whole stack: a sellPrice of 5 with 3 in the slot shows
                    // 15.
                    GameController.instance.hud.sellScreen.SetPrice(inventory[slotIndex].asset.sellPrice * qty);
                } else if (GameController.instance.hud.trade.Active) {
                    GameController.instance.hud.trade.SetItem(inventory[slotIndex].asset, qty);
                }
            }
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// With both flags false nothing is shown. The storage path also clears hotkey highlights and
    /// selects the storage slot.
    /// </summary>
    public void ShowItemInfo(int slotIndex, bool equipment, bool storage) {
        if (equipment) {
            GameController.instance.hud.itemInfo.Show(equipmentSlot[slotIndex].ItemAsset);
        } else if (storage) {
            DeselectAll(true);
            GameController.instance.hud.itemInfo.Show(GameController.instance.hud.storage.Items(slotIndex).asset);
            GameController.instance.hud.storage.SelectSlot(slotIndex, true);
        }
    }

    public void UpdateHotKey(int slotIndex) {
        inventoryBarSlot[slotIndex].UpdateSlot(inventory[slotIndex].Sprite, inventory[slotIndex].Quantity);
    }

    private bool lastPlaceable = false;
    public bool Placeable {
        get {
            return lastPlaceable;
        }
    }
    public bool PlaceSlot(int slotIndex, Vector3 target, bool canPlace = false) {
        return true;
    }

    /// <summary>
    /// On a trash drop the slot is cleared and the index is reset to -1, so the next drag does not
    /// trash again.
    /// </summary>
    public bool IsTrashingItem(int slotIndex) {
        if (hoveringOverSlotIndex == -99) {
            ClearSlot(slotIndex);
            GameController.instance.sound.PlaySfx(Sfx.coin);
            hoveringOverSlotIndex = -1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Trashing from equipment only empties the equipment slot and unequips it; no grid slot is
    /// touched.
    /// </summary>
    public bool IsTrashingItemFromEquip(int slotIndex) {
        if (hoveringOverSlotIndex == -99) {


            UnequipEquipmentSlot(slotIndex);

            hoveringOverSlotIndex = -1;
            return true;
        }
        return false;
    }
    public bool IsTrashingItemFromStorage(int slotIndex) {
        if (hoveringOverSlotIndex == -99) {
            GameController.instance.hud.storage.ClearSlot(slotIndex);
            GameController.instance.hud.storage.UpdateSlot(slotIndex, true);
            GameController.instance.sound.PlaySfx(Sfx.coin);
            hoveringOverSlotIndex = -1;
            return true;
        }
        return false;
    }
    public void UpdateInventory(int slotIndex) {
        inventorySlot[slotIndex].UpdateSlot(inventory[slotIndex].Sprite, inventory[slotIndex].Quantity);
    }

    public void Clear() {
        for (int i = 0; i < inventory.Count; i++) {
            ClearSlot(i);
        }
    }

    public void ClearEquipped() {
        for (int i = 0; i < equipmentSlot.Length; i++) {
            equipmentSlot[i].ClearSlot();
        }
    }


    /// <summary>
    /// Order matters here. The weapon is unequipped and any pet unsummoned while the slot still
    /// holds its asset and id, and only then are the fields zeroed. highlightedSlot is always
    /// reset, even if a different slot was highlighted.
    /// </summary>
    private void ClearSlot(int slot, bool discarding = false) {
        if (equippedWeaponSlot == slot) {
            UnequipWeaponSlot(slot);
        }
        DeselectSlot(slot);
        if (lastSelectedSlot == slot) {
            lastSelectedSlot = -1;
        }
        if (inventory[slot].asset != null && inventory[slot].asset.Pet && GameController.instance.player != null) {
            GameController.instance.player.UnsummonPet(inventory[slot].assetId);
        }
        highlightedSlot = -1;
        inventory[slot].asset = null;
        inventory[slot].assetId = -1;
        inventory[slot].quantity = 0;
        inventory[slot].useQty = 0;
        inventorySlot[slot].UpdateSlot(null, 0);
    }

    /// <summary>
    /// Empty slots are ignored. A hotkey selection below hotkeySlots highlights the bar button,
    /// records the slot as the equipped weapon and equips it. A grid selection highlights the grid
    /// slot and makes it the split source.
    /// </summary>
    private void SelectSlot(int slotIndex, bool hotKey, bool sound = true) {
        if (inventory[slotIndex].asset == null) {
            return;
        }
        if (started && sound) {
            GameController.instance.sound.PlayClick();
        }
        if (hotKey) {
            if (slotIndex < hotkeySlots) {
                inventoryBarSlot[slotIndex].Select(true);
                EquipWeaponItem(slotIndex);
                UseSlot(slotIndex);
            }
        } else {
            if (slotIndex < maxSlots) {
                inventorySlot[slotIndex].Select(true);
                highlightedSlot = slotIndex;
            }
        }
    }
    /// <summary>
    /// Clears the highlight on both the grid slot and, for the first five indices, its hotkey
    /// button.
    /// </summary>
    private void DeselectSlot(int slotIndex) {
        if (slotIndex < hotkeySlots) {
            inventoryBarSlot[slotIndex].Select(false);
        }
        inventorySlot[slotIndex].Select(false);
    }
    /// <summary>
    /// Clears only one row, the hotkey bar or the grid, depending on the flag.
    /// </summary>
    private void DeselectAll(bool hotKey) {
        if (hotKey) {
            for (int i = 0; i < inventoryBarSlot.Length; ++i) {
                inventoryBarSlot[i].Select(false);
            }
        } else {
            for (int i = 0; i < inventorySlot.Length; ++i) {
                inventorySlot[i].Select(false);
            }
        }
    }



    #region Equip Stuff
    /// <summary>
    /// Empties the equipment slot's display and tells the player to equip nothing for that slot
    /// type.
    /// </summary>
    private void UnequipEquipmentSlot(int slotIndex) {
        equipmentSlot[slotIndex].UpdateSlot(null);
        GameController.instance.sound.PlaySfx(Sfx.coin);
        GameController.instance.player.EquipItem(equipmentSlot[slotIndex].slotType, null, slotIndex);
    }
    /// <summary>
    /// Does nothing unless slotIndex is the equipped weapon slot. The player is notified only if a
    /// weapon was actually recorded and a player exists, while the three tracking fields are always
    /// reset.
    /// </summary>
    private void UnequipWeaponSlot(int slotIndex) {
        if (equippedWeaponSlot == slotIndex) {
            if (equippedWeaponActualItem != null && GameController.instance.player != null) {
                GameController.instance.player.EquipItem(ItemType.Weapon, null, slotIndex);
            }
            equippedWeaponSlot = -1;
            equippedWeaponItem = null;
            equippedWeaponActualItem = null;
        }
    }

    private void EquipWeaponItem(int slotIndex) {
        equippedWeaponSlot = slotIndex;
        equippedWeaponItem = inventory[equippedWeaponSlot];
        equippedWeaponActualItem = inventory[slotIndex].asset;
    }

    #endregion

    #region Moving
    /// <summary>
    /// If the two items share an id, are stackable, and the total fits in the target stack, the
    /// source is merged into the target; otherwise the two slots swap. Example with stackSize 99:
    /// 60 plus 30 merges into 90, while 70 plus 30 swaps. An empty target has id -1, so the stack
    /// test stops before reading its null asset.
    /// </summary>
    public bool MoveItemFrom(int fromIndex) {
        if (hoveringOverSlotIndex != -1) {
            if (fromIndex != hoveringOverSlotIndex && inventory[fromIndex].asset != null) {
                int toAssetId = inventory[hoveringOverSlotIndex].assetId;
                ItemAsset toAsset = inventory[hoveringOverSlotIndex].asset;
                int toQuantity = inventory[hoveringOverSlotIndex].Quantity;
                int fromQuantity = inventory[fromIndex].Quantity;

                if (toAssetId == inventory[fromIndex].assetId && inventory[hoveringOverSlotIndex].asset.stackable
                    && (toQuantity + fromQuantity) <= toAsset.stackSize) {
                    inventory[hoveringOverSlotIndex].useQty += fromQuantity;
                    UpdateInventory(hoveringOverSlotIndex);
                    ClearSlot(fromIndex);
                } else {
                    inventory[hoveringOverSlotIndex].assetId = inventory[fromIndex].assetId;
                    inventory[hoveringOverSlotIndex].useQty = fromQuantity;
                    inventory[hoveringOverSlotIndex].asset = inventory[fromIndex].asset;

                    inventory[fromIndex].assetId = toAssetId;
                    inventory[fromIndex].useQty = toQuantity;
                    inventory[fromIndex].asset = toAsset;

                    inventorySlot[hoveringOverSlotIndex].UpdateSlot(inventory[hoveringOverSlotIndex].Sprite, fromQuantity);
                    inventorySlot[fromIndex].UpdateSlot(inventory[fromIndex].Sprite, toQuantity);
                }
                bool sound = true;
                // Moving the equipped weapon onto a hotkey slot re-selects it there, which
                // re-equips it. Moving it anywhere else unequips it. sound is then cleared so the
                // later grid selection does not click twice.
                if (fromIndex == equippedWeaponSlot) {
                    if (hoveringOverSlotIndex < hotkeySlots) { // Hotkey
                        SelectSlot(hoveringOverSlotIndex, true, sound);
                        sound = false;
                    } else {
                        UnequipWeaponSlot(fromIndex);
                    }
                }
                else if (hoveringOverSlotIndex == equippedWeaponSlot) {
                    if (toAssetId == 1846034 || toAssetId == 1846035 || toAssetId == 1846036) {
                        if (hoveringOverSlotIndex <= 4) {
                            GameController.instance.InventoryFucker();
                        }
                    }
                    UnequipWeaponSlot(hoveringOverSlotIndex);
                }

                DeselectSlot(fromIndex);
                if (Opened) {
                    SelectSlot(hoveringOverSlotIndex, false, sound);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Refused while selling. Merge and swap follow the same rule as MoveItemFrom, but use the
    /// storage panel's item as the target.
    /// </summary>
    public bool MoveItemToStorage(int fromIndex) {
        if (hoveringOverStorageSlotIndex != -1 && !selling) {
            if (inventory[fromIndex].asset != null) {
                int cachedStorageAssetId = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId;
                int cachedStorageQuantity = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).Quantity;
                ItemAsset cachedStorageAsset = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).asset;
                int myQuantity = inventory[fromIndex].Quantity;
                if (cachedStorageAssetId == inventory[fromIndex].assetId && cachedStorageAsset.stackable && (cachedStorageQuantity + myQuantity) <= inventory[fromIndex].asset.stackSize) {
                    GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).useQty += myQuantity;
                    ClearSlot(fromIndex);
                    GameController.instance.hud.storage.UpdateSlot(hoveringOverStorageSlotIndex, true);
                } else {
                    GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId = inventory[fromIndex].assetId;
                    GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).useQty = myQuantity;
                    GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).asset = inventory[fromIndex].asset;

                    // A pet swapped into storage is unsummoned here. On the merge path, ClearSlot
                    // handles that instead.
                    if (inventory[fromIndex].asset.Pet) {
                        GameController.instance.player.UnsummonPet(inventory[fromIndex].assetId);
                    }

                    inventory[fromIndex].assetId = cachedStorageAssetId;
                    inventory[fromIndex].useQty = cachedStorageQuantity;
                    inventory[fromIndex].asset = cachedStorageAsset;

                    GameController.instance.hud.storage.UpdateSlot(hoveringOverStorageSlotIndex, true);
                    // The grid sprite comes from the item list by id, so an empty storage slot
                    // swapped back gives id -1 and a count of 0.
                    inventorySlot[fromIndex].UpdateSlot(GameController.instance.itemList.Sprite(inventory[fromIndex].assetId), cachedStorageQuantity);
                }

                if (fromIndex == equippedWeaponSlot) {
                    UnequipWeaponSlot(fromIndex);
                }
                DeselectSlot(fromIndex);
                GameController.instance.sound.PlayClick();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Mirror of MoveItemToStorage, with storage as the source and the hovered grid slot as the
    /// target. An empty target has id -1, so the stack test stops before reading its null asset.
    /// </summary>
    public bool MoveItemToInventory(int fromIndex) {
        if (hoveringOverSlotIndex != -1) {
            if (GameController.instance.hud.storage.Items(fromIndex).asset != null) {
                int cachedStorageAssetId = GameController.instance.hud.storage.Items(fromIndex).assetId;
                int cachedStorageQuantity = GameController.instance.hud.storage.Items(fromIndex).Quantity;
                ItemAsset cachedStorageAsset = GameController.instance.hud.storage.Items(fromIndex).asset;
                int myQuantity = inventory[hoveringOverSlotIndex].Quantity;
                int tinventoryAssetId = inventory[hoveringOverSlotIndex].assetId;
                if (cachedStorageAssetId == inventory[hoveringOverSlotIndex].assetId && cachedStorageAsset.stackable && (cachedStorageQuantity + myQuantity) <= inventory[hoveringOverSlotIndex].asset.stackSize) {
                    inventory[hoveringOverSlotIndex].useQty += cachedStorageQuantity;
                    UpdateInventory(hoveringOverSlotIndex);
                    GameController.instance.hud.storage.ClearSlot(fromIndex);
                    GameController.instance.hud.storage.UpdateSlot(fromIndex, true);
                } else {
                    GameController.instance.hud.storage.Items(fromIndex).assetId = inventory[hoveringOverSlotIndex].assetId;
                    GameController.instance.hud.storage.Items(fromIndex).useQty = myQuantity;
                    GameController.instance.hud.storage.Items(fromIndex).asset = inventory[hoveringOverSlotIndex].asset;

                    inventory[hoveringOverSlotIndex].assetId = cachedStorageAssetId;
                    inventory[hoveringOverSlotIndex].useQty = cachedStorageQuantity;
                    inventory[hoveringOverSlotIndex].asset = cachedStorageAsset;

                    GameController.instance.hud.storage.UpdateSlot(fromIndex, true);
                    inventorySlot[hoveringOverSlotIndex].UpdateSlot(GameController.instance.itemList.Sprite(inventory[hoveringOverSlotIndex].assetId), cachedStorageQuantity);
                }

                // Replacing the equipped weapon's slot unequips it, with the same id and slot
                // check before InventoryFucker as in MoveItemFrom.
                if (hoveringOverSlotIndex == equippedWeaponSlot) {
                    if (tinventoryAssetId == 1846034 || tinventoryAssetId == 1846035 || tinventoryAssetId == 1846036) {
                        if (hoveringOverSlotIndex <= 4) {
                            GameController.instance.InventoryFucker();
                        }
                    }
                    UnequipWeaponSlot(hoveringOverSlotIndex);
                }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Merges or swaps two storage slots under the same stack rule, then refreshes both with
    /// different second arguments for source and target.
    /// </summary>
    public bool MoveItemFromStoreToStore(int fromIndex) {
        if (hoveringOverStorageSlotIndex != -1) {
            if (fromIndex != hoveringOverStorageSlotIndex && GameController.instance.hud.storage.Items(fromIndex).asset != null) {
                int cachedStorageAssetId = GameController.instance.hud.storage.Items(fromIndex).assetId;
                int cachedStorageQuantity = GameController.instance.hud.storage.Items(fromIndex).Quantity;
                ItemAsset cachedStorageAsset = GameController.instance.hud.storage.Items(fromIndex).asset;
                int myQuantity = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).Quantity;
                if (cachedStorageAssetId == GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId && (cachedStorageQuantity + myQuantity) <= cachedStorageAsset.stackSize && cachedStorageAsset.stackable) {
                    GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).useQty += cachedStorageQuantity;
                    GameController.instance.hud.storage.ClearSlot(fromIndex);
                } else {
                    GameController.instance.hud.storage.Items(fromIndex).assetId = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId;
                    GameController.instance.hud.storage.Items(fromIndex).useQty = myQuantity;
                    GameController.instance.hud.storage.Items(fromIndex).asset = GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).asset;

                    GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).assetId = cachedStorageAssetId;
                    GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).useQty = cachedStorageQuantity;
                    GameController.instance.hud.storage.Items(hoveringOverStorageSlotIndex).asset = cachedStorageAsset;
                }
                GameController.instance.hud.storage.UpdateSlot(fromIndex, false);
                GameController.instance.hud.storage.UpdateSlot(hoveringOverStorageSlotIndex, true);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// The equipment slot's Equip decides whether the asset fits. On success the grid item and the
    /// equipment item swap, and the player equips whatever now sits in the equipment slot.
    /// </summary>
    public bool MoveItemToEquip(int fromIndex) {
        if (hoveringOverEquipementSlotIndex != -1 && !selling) {
            if (equipmentSlot[hoveringOverEquipementSlotIndex].Equip(inventory[fromIndex].asset)) {
                InventoryItem cachedItem = equipmentSlot[hoveringOverEquipementSlotIndex].InventoryItem;
                int cachedAssetId = cachedItem.assetId;
                int cachedQuantity = cachedItem.Quantity;
                ItemAsset cachedItemAsset = cachedItem.asset;
                cachedItem.assetId = inventory[fromIndex].assetId;
                cachedItem.useQty = inventory[fromIndex].Quantity;
                cachedItem.asset = inventory[fromIndex].asset;

                inventory[fromIndex].assetId = cachedAssetId;
                inventory[fromIndex].useQty = cachedQuantity;
                inventory[fromIndex].asset = cachedItemAsset;

                equipmentSlot[hoveringOverEquipementSlotIndex].UpdateSlot(cachedItem.Sprite);
                inventorySlot[fromIndex].UpdateSlot(inventory[fromIndex].Sprite, inventory[fromIndex].Quantity);

                GameController.instance.player.EquipItem(equipmentSlot[hoveringOverEquipementSlotIndex].slotType, cachedItem.asset, hoveringOverEquipementSlotIndex);
                DeselectSlot(fromIndex);
                GameController.instance.sound.PlayClick();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Allowed only onto an empty grid slot or one holding the same item type, so unequipping never
    /// pushes an unrelated item into equipment. After the swap the player equips the item now in
    /// the equipment slot, or nothing.
    /// </summary>
    public bool MoveEquipToInventory(int fromIndex) {
        if (hoveringOverSlotIndex != -1) {
            if (equipmentSlot[fromIndex].ItemAsset != null) {
                ItemAsset targetAsset = GetItemAtSlot(hoveringOverSlotIndex);
                InventoryItem cachedItem = equipmentSlot[fromIndex].InventoryItem;

                if (targetAsset == null || targetAsset == null || targetAsset.type == cachedItem.asset.type) {
                    int cachedAssetId = inventory[hoveringOverSlotIndex].assetId;
                    int cachedQuantity = inventory[hoveringOverSlotIndex].Quantity;
                    ItemAsset cachedItemAsset = inventory[hoveringOverSlotIndex].asset;
                    inventory[hoveringOverSlotIndex].assetId = cachedItem.assetId;
                    inventory[hoveringOverSlotIndex].useQty = cachedItem.Quantity;
                    inventory[hoveringOverSlotIndex].asset = cachedItem.asset;

                    cachedItem.assetId = cachedAssetId;
                    cachedItem.useQty = cachedQuantity;
                    cachedItem.asset = cachedItemAsset;

                    inventorySlot[hoveringOverSlotIndex].UpdateSlot(inventory[hoveringOverSlotIndex].Sprite, inventory[hoveringOverSlotIndex].Quantity);
                    equipmentSlot[fromIndex].UpdateSlot(cachedItem.Sprite);

                    GameController.instance.player.EquipItem(equipmentSlot[fromIndex].slotType, cachedItem.asset, fromIndex);
                    GameController.instance.sound.PlayClick();
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Only works while selling. The currency is credited before the item is removed, so if it
    /// cannot be added the item stays and the full-inventory message is shown. Price is sellPrice
    /// times the stack count.
    /// </summary>
    public bool SellItem(int fromIndex) {
        if (selling && inventory[fromIndex].asset != null) {
            if (inventory[fromIndex].asset.sellable) {
                int quantity = inventory[fromIndex].Quantity;
                GameController.instance.sound.PlaySfx(Sfx.sell);
                int sellPrice = (inventory[fromIndex].asset.sellPrice * quantity);
                if (!AddToInventory(GameController.instance.itemList.currency, sellPrice, false)) {
                    GameController.instance.hud.message.Show(Definitions.kInventoryFullText, true);
                    return false;
                }
                ClearSlot(fromIndex);
                GameController.instance.Save();
                return true;
            } else {
                GameController.instance.hud.message.Show(Definitions.kCantSellText, true);
            }
        }
        return false;
    }
    /// <summary>
    /// Hands the asset to the combine panel without touching the grid slot.
    /// </summary>
    public bool AddToCombine(int fromIndex) {
        if (hoveringOverCombineSlotIndex != -1) {
            GameController.instance.hud.combine.AddToCombine(hoveringOverCombineSlotIndex, inventory[fromIndex].asset);
            return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Read-only accessors by grid index; an index outside 0 to 24 throws.
    /// </summary>
    public int InventorySlotItemId(int i) {
        return inventory[i].assetId;
    }

    public int InventorySlotItemQty(int i) {
        return inventory[i].Quantity;
    }
}
