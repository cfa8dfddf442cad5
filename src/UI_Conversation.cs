/*
 * Drives an NPC dialog panel. Show stores the lines, restarts at the first one, fills the title
 * and quest summary, opens the panel and sets the portrait trigger when one is given. Each Next
 * then advances one line until the lines run out and the panel closes itself.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog box of an NPC: its lines one at a time, and what its quest asks for and gives.
/// </summary>
public class UI_Conversation : MonoBehaviour
{
    public GameObject panel;
    public Animator portrait;
    public Text title;
    public Text dialog;
    public Text questText;

    string[] dialogs;
    int line;

    public void Show(string dialogAnim, string npcTitle, string[] dialogs, QuestAsset quest)
    {
        this.dialogs = dialogs;
        line = 0;
        title.text = npcTitle;
        questText.text = QuestText(quest);
        panel.SetActive(true);
        if (!string.IsNullOrEmpty(dialogAnim))
        {
            portrait.SetTrigger(dialogAnim);
        }
        ShowLine();
    }

    public void Next()
    {
        GameController.instance.sound.PlayClick();
        line++;
        ShowLine();
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    void ShowLine()
    {
        // Reading past the last line, or having no lines at all, closes the panel, so Next on the
        // final line ends the conversation.
        if (dialogs == null || line >= dialogs.Length)
        {
            Hide();
            return;
        }
        dialog.text = GameController.instance.lang.Translate(dialogs[line]);
    }

    string QuestText(QuestAsset quest)
    {
        if (quest == null || quest.completed)
        {
            return string.Empty;
        }
        string text = string.Empty;
        if (quest.required != null)
        {
            // A quest needing 3 of an item reads as that item's title and " x3"; a reward appends
            // " > " with the reward's title and count, and a completed quest shows nothing.
            text = quest.required.Title + " x" + quest.quantity;
        }
        if (quest.reward != null)
        {
            text += " > " + quest.reward.Title + " x" + quest.rewardQuantity;
        }
        return text;
    }
}
