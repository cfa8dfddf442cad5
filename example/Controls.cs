// The scene's controls, wired as the Unity scene's inspector wires them: a button's click to its handler, a held
// button's Down/Up, a list's rows to the handler with the row's index, and the controls inside a part that the game
// clones (slots, crafting panels) to a method of that part, so that every clone has them. An input line reaches these
// and nothing else.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Controls
{
    static readonly Dictionary<GameObject, Dictionary<string, Action>> wired = new Dictionary<GameObject, Dictionary<string, Action>>();
    static readonly Dictionary<Transform, Dictionary<string, Action<int>>> rows = new Dictionary<Transform, Dictionary<string, Action<int>>>();
    // The part's type, the control's path inside it, the event, and the part's method it calls.
    static readonly (Type, string, string, string)[] partEvents =
    {
        (typeof(UI_InventorySlot), "", "Down", "Down"), (typeof(UI_InventorySlot), "", "Enter", "Enter"),
        (typeof(UI_InventorySlot), "", "Exit", "Exit"), (typeof(UI_InventorySlot), "", "Up", "Up"),
        (typeof(UI_CraftSlot), "", "Click", "Click"), (typeof(UI_CombineSlot), "", "Click", "Click"),
        (typeof(UI_CombineSlot), "", "Enter", "Enter"), (typeof(UI_CombineSlot), "", "Exit", "Exit"),
        (typeof(UI_RecipeCombinationRow), "", "Click", "Choose"),
        (typeof(CraftingManager), "Panel/Craft", "Click", "Craft"), (typeof(CraftingManager), "Panel/Close", "Click", "Hide"),
        (typeof(CraftingManager), "Panel/Weapons", "Click", "ShowWeapons"), (typeof(CraftingManager), "Panel/Armors", "Click", "ShowArmors"),
        (typeof(CraftingManager), "Panel/Helmets", "Click", "ShowHelmets"), (typeof(CraftingManager), "Panel/Shields", "Click", "ShowShields"),
        (typeof(CraftingManager), "Panel/Others", "Click", "ShowOthers"),
    };

    public static void Clear()
    {
        wired.Clear();
        rows.Clear();
    }

    public static GameObject On(GameObject control, string name, Action action)
    {
        if (!wired.ContainsKey(control))
        {
            wired[control] = new Dictionary<string, Action>();
        }
        wired[control][name] = action;
        return control;
    }

    public static GameObject Click(GameObject control, Action action)
    {
        return On(control, "Click", action);
    }

    // Each row that the game adds to the list gets this event, run with the row's place in the list.
    public static void Rows(Transform list, string name, Action<int> action)
    {
        if (!rows.ContainsKey(list))
        {
            rows[list] = new Dictionary<string, Action<int>>();
        }
        rows[list][name] = action;
    }

    static Dictionary<string, Action> Events(GameObject go)
    {
        Dictionary<string, Action> events = wired.ContainsKey(go) ? new Dictionary<string, Action>(wired[go]) : new Dictionary<string, Action>();
        Transform parent = go.transform.parent;
        if (parent != null && rows.ContainsKey(parent))
        {
            int index = go.transform.GetSiblingIndex();
            foreach (KeyValuePair<string, Action<int>> row in rows[parent])
            {
                events[row.Key] = () => row.Value(index);
            }
        }
        string inside = "";
        for (Transform t = go.transform; t != null; inside = t.name + (inside == "" ? "" : "/" + inside), t = t.parent)
        {
            foreach ((Type type, string path, string name, string method) in partEvents)
            {
                Component part = path == inside ? t.GetComponent(type) : null;
                if (part != null)
                {
                    events[name] = () => Host.Send(part, method);
                }
            }
        }
        return events;
    }

    // Runs the event of the control at that path; returns why it could not, or null.
    public static string Run(GameObject go, string path, string name)
    {
        Dictionary<string, Action> events = go == null ? null : Events(go);
        if (events == null || events.Count == 0)
        {
            return "no control at " + path;
        }
        if (!go.activeInHierarchy)
        {
            return path + " is not shown";
        }
        UnityEngine.UI.Selectable selectable = go.GetComponent<UnityEngine.UI.Selectable>();
        if (selectable != null && !selectable.interactable)
        {
            return path + " is not interactable";
        }
        if (!events.ContainsKey(name))
        {
            return path + " has no " + name + " (it has " + string.Join(", ", events.Keys.OrderBy(k => k)) + ")";
        }
        try
        {
            events[name]();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return null;
    }
}
