/*
 * Plain data for one zone: its image, title and description, the arena and survival mode flags,
 * and the rules for death, resurrection and saving. It also holds the entry cost and cost item,
 * the portal sprite and sound, the required item and owning npc, item-limit flags and whether
 * placing is allowed.
 */
using UnityEngine;

[CreateAssetMenu (fileName = "ZoneAsset", menuName = "Items/ZoneAsset")]
public class ZoneAsset : ScriptableObject {
   public int zoneId;

   public Sprite zoneImage;

   public string zoneTitle;

   public string desc;

   public bool arena;

   public bool survival;

   public bool townOnDeath;

   public bool canResurrect;

   public bool saveOnDeath = false;

   [Header ("Close teleporter on use?")]
   public bool closeOnUse;

   public int cost;

   public ItemAsset costAsset;

   public Sprite portalSprite;

   public Sfx enterSound;

   [Header ("Check for selected item, if not blocked by npc")]
   public ItemAsset itemRequired;

   public Npc npcOwner;

   public bool EighItemsMax = false;

   public bool OneItemMax = false;

   public bool canPlace = true;
}
