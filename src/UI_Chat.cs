/*
 * Chat panel with two paths. ChatMessage() sends the typed line as "name: text" through the game
 * server. ChatMessage(string) shows a received line by spawning a pooled message under the list.
 * When the Definitions flag checked here is set, text is word-filtered before sending, and
 * UI_ChatMessage filters again on display.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Text;
using Crosstales.BWF;
using Crosstales.BWF.Manager;

public class UI_Chat : MonoBehaviour
{
    public GameObject mainContainer;
    public Transform list;
    public GameObject messagePrefab;
    public UnityEngine.UI.InputField input;
    public GameObject emoteButton;

    public Sprite[] emotes;
    public GameObject emoteContainer;

    [SerializeField]
    Text placeholderText;

    StringBuilder sb = new StringBuilder();

    void Awake()
    {
        emoteContainer.SetActive(false);

        if (Definitions.XIAOMI)
        {
            placeholderText.text = "聊天..";
        }
    }

    public Sprite EmoteAtIndex(int index)
    {
        // There is no range check, so the index must be within emotes.
        return emotes[index];
    }

    public void HideActions(bool hide)
    {
        // A hidden panel always hides the input and the emote button, whatever hide says.
        if (!mainContainer.activeSelf)
        {
            hide = true;
        }

        input.gameObject.SetActive(!hide);
        emoteButton.SetActive(!hide);
    }

    public void Show(bool enable)
    {
        mainContainer.SetActive(enable);
    }

    public void ToggleEmote()
    {
        GameController.instance.sound.PlayClick();

        if (emoteContainer.activeInHierarchy)
        {
            emoteContainer.SetActive(false);
        }
        else
        {
            emoteContainer.SetActive(true);
        }
    }

    public void SendEmote(int i)
    {
        GameController.instance.player.ShowEmote(i);
        emoteContainer.SetActive(false);
    }

    public void ChatMessage()
    {
        if (input.text.Length > 0)
        {
            if (Definitions.XIAOMI)
            {
                BadWordManager.isSimpleCheck = true;
                input.text = BadWordManager.ReplaceAll(input.text, "xiaomi_cn");
                BadWordManager.isSimpleCheck = false;
                input.text = BadWordManager.ReplaceAll(input.text, "xiaomi_en");
            }

            sb.Remove(0, sb.Length);
            sb.Append(PhotonNetwork.player.name);
            sb.Append(": ");
            sb.Append(input.text);
            // The input is cleared only after sending, and empty input sends nothing.
            GameController.instance.server.SendChat(sb.ToString());
            input.text = string.Empty;
        }
    }

    public void ChatMessage(string str)
    {
        // Pool id 10101010 must match the id UI_ChatMessage uses to return the message. SetParent
        // with false keeps the prefab's local layout.
        GameObject o = FastPoolManager.GetPool(10101010, messagePrefab).FastInstantiate();
        o.transform.SetParent(list, false);
        o.GetComponent<UI_ChatMessage>().ChatMessage(str);
    }
}
