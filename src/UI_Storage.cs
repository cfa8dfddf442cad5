/*
 * Shows a grid of chest slots over a parallel list of InventoryItem records, one per slot, both
 * made by Build on first use. Load fills each record from the save of the current character slot
 * and redraws it. UpdateSlot redraws one slot, can select it, and saves the chest, and each chest
 * save is followed by an inventory save.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chest storage: a grid of chest slots over a list of items, kept per character slot and saved
/// after every change.
/// </summary>
public class UI_Storage : MonoBehaviour
{
    public GameObject slotPrefab;
    public Transform container;
    public int size = 25;

    UI_ChestSlot[] slots;
    List<InventoryItem> items = new List<InventoryItem>();

    string SavePath
    {
        // playerSlot is appended to the path, so each character slot reads and writes its own
        // chest save.
        get { return Definitions.m_CharacterSavePath + "&tag=storage_pSlot" + GameController.instance.playerSlot; }
    }

    public InventoryItem Items(int slot)
    {
        // Builds first, so a slot can be read before the panel has ever been shown.
        Build();
        return items[slot];
    }

    public void ClearSlot(int slot)
    {
        // Empties the record in place, so the same InventoryItem object stays in the list.
        InventoryItem item = Items(slot);
        item.asset = null;
        item.assetId = -1;
        item.quantity = 0;
        item.useQty = 0;
    }

    public void UpdateSlot(int slot, bool select)
    {
        Refresh(slot);
        if (select)
        {
            DeselectAll();
        }
        // An empty slot is never left selected, even when select is true.
        slots[slot].Select(select && items[slot].asset != null);
        Save();
    }

    public void SelectSlot(int slot, bool select)
    {
        DeselectAll();
        slots[slot].Select(select);
    }

    public void DeselectAll()
    {
        Build();
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].Select(false);
        }
    }

    public void Load()
    {
        Build();
        // Without a save, the list is empty, and the loop below empties every slot.
        List<InventoryItem> saved = ES2.Exists(SavePath) ? ES2.LoadList<InventoryItem>(SavePath) : new List<InventoryItem>();
        for (int i = 0; i < items.Count; i++)
        {
            ClearSlot(i);
            // Saved entries past the chest size are not read, and an asset id the item list
            // doesn't resolve leaves the slot empty.
            ItemAsset asset = i < saved.Count ? GameController.instance.itemList.Item(saved[i].assetId) : null;
            if (asset != null)
            {
                items[i].assetId = asset.id;
                items[i].asset = asset;
                items[i].quantity = saved[i].quantity;
                items[i].useQty = saved[i].quantity;
            }
            Refresh(i);
            slots[i].Select(false);
        }
    }

    void Save()
    {
        for (int i = 0; i < items.Count; i++)
        {
            // quantity is set from the Quantity property first, so the save holds that value.
            items[i].quantity = items[i].Quantity;
        }
        ES2.Save(items, SavePath);
        GameController.instance.hud.inventory.Save();
    }

    void Refresh(int slot)
    {
        slots[slot].UpdateSlot(items[slot].Sprite, items[slot].Quantity);
    }

    // Slots are made on first use, as the panel may still be hidden (no Awake) when the game loads it.
    void Build()
    {
        if (slots != null)
        {
            return;
        }
        // With the default size of 25, this makes slots Chest_0 to Chest_24 and 25 empty items, so
        // items.Count equals size after the first Build.
        slots = new UI_ChestSlot[size];
        for (int i = 0; i < size; i++)
        {
            GameObject slot = Instantiate(slotPrefab);
            slot.transform.SetParent(container, false);
            slot.name = "Chest_" + i;
            slots[i] = slot.GetComponent<UI_ChestSlot>();
            slots[i].slotIndex = i;
            items.Add(new InventoryItem());
        }
    }
}
