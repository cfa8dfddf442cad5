using UnityEngine;

/// <summary>
/// A villager who gives a chain of quests: talking begins the current quest, and once its
/// required items are held, completes it and moves on to the next.
/// </summary>
public class Npc : MonoBehaviour
{
    public string npcName;
    public string dialogAnim;
    public string[] dialogs;
    public string[] errorDialog;
    public QuestAsset quest;

    /// <summary>
    /// Reads only the quest assets and the save, so it also answers on the prefab.
    /// </summary>
    public bool HasQuest()
    {
        return quest != null && quest.TriggerQuest() != null;
    }

    public void Talk()
    {
        UI_Conversation conversation = GameController.instance.hud.conversation;
        string title = GameController.instance.lang.Translate(npcName);
        QuestAsset current = quest != null ? quest.TriggerQuest() : null;

        if (current == null)
        {
            conversation.Show(dialogAnim, title, dialogs, null);
        }
        else if (!current.started)
        {
            current.BeginQuest();
            conversation.Show(dialogAnim, title, current.dialogs, current);
        }
        else if (current.required == null || current.CheckComplete())
        {
            current.CompleteQuest();
            if (current.completed)
            {
                conversation.Show(dialogAnim, title, current.completeDialogs, current);
            }
        }
        else
        {
            conversation.Show(dialogAnim, title, current.dialogs, current);
        }
    }
}
