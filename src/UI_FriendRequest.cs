/*
 * Queues friend prompts, ignoring a player already queued, and always shows the oldest request.
 * Accept adds that player as a friend and Decline drops the request; then the next prompt is
 * shown, or the panel closes when the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks whether to befriend players who joined this game from their friends list, one at a time.
/// </summary>
public class UI_FriendRequest : MonoBehaviour
{
    public GameObject panel;
    public Text text;

    List<PhotonPlayer> requests = new List<PhotonPlayer>();

    public void Show(PhotonPlayer player)
    {
        if (requests.Contains(player))
        {
            return;
        }
        requests.Add(player);
        ShowNext();
    }

    public void Accept()
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.friends.AddFriend(requests[0].userId, requests[0].name, true);
        requests.RemoveAt(0);
        ShowNext();
    }

    public void Decline()
    {
        GameController.instance.sound.PlayClick();
        requests.RemoveAt(0);
        ShowNext();
    }

    public void Clear()
    {
        requests.Clear();
        ShowNext();
    }

    void ShowNext()
    {
        panel.SetActive(requests.Count > 0);
        if (requests.Count > 0)
        {
            // The translated prompt has its %s placeholder replaced with the player's name.
            text.text = GameController.instance.lang.Translate("Add %s as a friend?").Replace("%s", requests[0].name);
        }
    }
}
