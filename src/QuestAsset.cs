/*
 * Describes one quest in a chain: the item and count to hand in, the reward, dialogue lines and
 * the next quest. TriggerQuest walks the chain to the first quest not yet completed. CheckComplete
 * takes the required items out of the inventory, and CompleteQuest pays the reward and marks the
 * quest done. When saveQuest is set, CompleteQuest also writes an ES2 flag that TriggerQuest reads
 * back.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu (fileName = "QuestAsset", menuName = "Items/QuestAsset")]
public class QuestAsset : ScriptableObject {
   public int questId;
 
   public QuestAsset nextQuest;

   public string[] dialogs;

   public string[] completeDialogs;

   public ItemAsset reward;

   public ObscuredInt _rewardQuantity = (ObscuredInt)1;

   /// <summary>
   /// These flags are state held on the shared asset itself, not on a per-player object.
   /// </summary>
   public ObscuredBool started;
   public ObscuredBool completed;

   public ItemAsset required;

   public ObscuredInt _quantity;

   [Header ("Quest completion need to be saved to file otherwise it will reset")]
   public bool saveQuest = false;

   public void GenerateID () {
      if (questId == 0)
         questId = (int)(Helpers.GetTimeStamp () - 1469839200);
   }

   private void Start () {
   }


   public int rewardQuantity {
      get { return _rewardQuantity; }
   }

   public int quantity {
      get { return _quantity; }
   }

   /// <summary>
   /// Recurses along nextQuest: a completed quest hands off to the one after it, and the walk
   /// returns null once the last quest is complete. Example: A done and B not done returns B.
   /// </summary>
   public QuestAsset TriggerQuest () {
      if (!completed) {
         // This ES2 key must match the one CompleteQuest writes, built from the same save path and
         // questId.
         completed = ES2.Exists(Definitions.m_CharacterSavePath + "&tag=quest_" + questId);
      }

      if (completed) {
         if (nextQuest != null) {
            return nextQuest.TriggerQuest ();
         }


         return null;
      }

      return this;
   }

   public void BeginQuest () {
      started = true;
   }

   public void CompleteQuest () {
      // The reward is optional; when one is set, the quest completes only if the whole reward
      // quantity fits into the inventory, and otherwise the inventory-full message is shown.
      if (reward == null || GameController.instance.hud.inventory.AddToInventory (reward, rewardQuantity)) {
         completed = true;
         started = false;

         GameController.instance.Save ();
         GameController.instance.sound.PlaySfx (Sfx.bossEnd);

         if (saveQuest) {
            ES2.Save (true, Definitions.m_CharacterSavePath + "&tag=quest_" + questId);
         }
      }
      else {
         GameController.instance.hud.message.Show (Definitions.kInventoryFullText, true);
      }
   }

   public bool CheckComplete () {
      // Required items are removed only after both the ownership check and the free-slot check
      // pass, so a failed check leaves the inventory unchanged.
      if (GameController.instance.hud.inventory.HaveItems (required.id, quantity)) {
         if (GameController.instance.hud.inventory.EmptySlotsOver (1)) {
            GameController.instance.hud.inventory.RemoveItems (required.id, quantity);
            return true;
         }
         else
            GameController.instance.hud.message.Show (Definitions.kInventoryFullText, true);
      }

      return false;
   }
}
