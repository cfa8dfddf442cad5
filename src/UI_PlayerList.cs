/*
 * Keeps one UI row per room player in a panel that can be toggled or hidden. The players and rows
 * lists run in parallel, so rows[i] always shows players[i]. Joining appends to both lists,
 * leaving removes both at one index, and clearing destroys every row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game list of the other players in the room; each can be added as a friend.
/// </summary>
public class UI_PlayerList : MonoBehaviour
{
    public GameObject panel;
    public Transform list;
    public GameObject entryPrefab;

    /// <summary>
    /// Each change to this list is made to rows at the same index, so a row's position in the list
    /// is also its player's index for AddFriend.
    /// </summary>
    List<PhotonPlayer> players = new List<PhotonPlayer>();
    List<GameObject> rows = new List<GameObject>();

    public void PlayerJoin(PhotonPlayer player)
    {
        // A player already listed gets no second row.
        if (players.Contains(player))
        {
            return;
        }
        GameObject row = Instantiate(entryPrefab);
        row.transform.SetParent(list, false);
        row.GetComponentInChildren<Text>(true).text = player.name;
        players.Add(player);
        rows.Add(row);
    }

    public void PlayerLeft(PhotonPlayer player)
    {
        // A player not in the list gives -1, and nothing is removed.
        int i = players.IndexOf(player);
        if (i >= 0)
        {
            Destroy(rows[i]);
            players.RemoveAt(i);
            rows.RemoveAt(i);
        }
    }

    public void ClearList()
    {
        for (int i = 0; i < rows.Count; i++)
        {
            Destroy(rows[i]);
        }
        players.Clear();
        rows.Clear();
    }

    public void AddFriend(int index)
    {
        GameController.instance.sound.PlayClick();
        // index must be the row's position, which matches players because both lists grow and
        // shrink together.
        GameController.instance.friends.AddFriend(players[index].userId, players[index].name);
    }

    public void Toggle()
    {
        panel.SetActive(!panel.activeSelf);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }
}
