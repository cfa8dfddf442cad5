using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The world: the zones by id, the town entry, and the traps placed outside zones, which are saved
/// per character slot (offline play) and placed again when a game starts.
/// </summary>
public class Map : MonoBehaviour
{
    public Zone[] zones = new Zone[0];

    public Transform townEntry;

    // -1 is the town (no zone).
    public int myCurrentZone = -1;

    List<Trap> traps = new List<Trap>();
    bool wasPlaying, changed;

    string SavePath
    {
        get { return Definitions.m_CharacterSavePath + "&tag=traps_pSlot" + GameController.instance.playerSlot; }
    }

    public Zone Zone(int id)
    {
        for (int i = 0; i < zones.Length; i++)
        {
            if (zones[i].zoneAsset.zoneId == id)
            {
                return zones[i];
            }
        }
        return null;
    }

    public Zone CurrentZone
    {
        get { return myCurrentZone == -1 ? null : Zone(myCurrentZone); }
    }

    public bool InSurvivalZone
    {
        get { return CurrentZone != null && CurrentZone.zoneAsset.survival; }
    }

    void Update()
    {
        // A game starts when Playing turns true: the saved traps of this slot are placed again.
        bool playing = GameController.instance.Playing;
        if (playing && !wasPlaying)
        {
            LoadTraps();
        }
        wasPlaying = playing;

        // Nothing tells the map when one of its traps is gone, so gone traps are dropped here. New
        // traps are saved here too, once their Init has set their hit points.
        if (traps.RemoveAll(t => t == null || !t.gameObject.activeInHierarchy) > 0 || changed)
        {
            Save();
        }
    }

    void OnApplicationQuit()
    {
        Save();
    }

    public void AddSpawned(Trap trap)
    {
        if (!traps.Contains(trap))
        {
            traps.Add(trap);
        }
        changed = true;
    }

    void Save()
    {
        // Online the traps belong to the room, so only offline play keeps them.
        changed = false;
        if (!PhotonNetwork.offlineMode || !GameController.instance.Playing)
        {
            return;
        }
        List<TrapSave> save = new List<TrapSave>();
        foreach (Trap t in traps)
        {
            if (t != null && t.gameObject.activeInHierarchy)
            {
                GunTrap gun = t as GunTrap;
                save.Add(new TrapSave(t.itemAsset.id, t.transform.position, false, t.CurrentHP, gun != null ? gun.ammo : -1));
            }
        }
        ES2.Save(save, SavePath);
    }

    void LoadTraps()
    {
        traps.Clear();
        if (!PhotonNetwork.offlineMode || !ES2.Exists(SavePath))
        {
            return;
        }
        foreach (TrapSave t in ES2.LoadList<TrapSave>(SavePath))
        {
            ItemAsset item = GameController.instance.itemList.Item(t.id);
            if (item != null && item.prefab != null)
            {
                // A trap whose hit points were not set yet keeps its full hit points.
                GameController.instance.dropManager.PlaceItem(t.pos, item, -1, t.left, true, t.hp > 0 ? t.hp : -1, t.ammo);
            }
        }
    }

    public void Delete()
    {
        ES2.Delete(SavePath);
    }

    public void Reset()
    {
        for (int i = 0; i < zones.Length; i++)
        {
            zones[i].Reset();
        }
        myCurrentZone = -1;
    }

    public void RestartEnemies()
    {
        for (int i = 0; i < zones.Length; i++)
        {
            zones[i].RestartEnemies();
        }
    }
}
