/*
 * Switches among the main, ready, room and character-creation screens through ShowScreen, which
 * activates this object and only the requested screen. Two pairs of parallel lists keep each room
 * player's user id and each friend's info at the same index as its instantiated row, so every
 * addition or removal touches both lists of a pair. Network callbacks add or remove room rows as
 * players join or leave, and the friends list is rebuilt whole each time it is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu and lobby: character slots, character creation, the single/multiplayer screen with
/// the friends list, and the room screen listing who joined.
/// </summary>
public class UI_Menu : MonoBehaviour
{
    public GameObject mainScreen;
    public GameObject readyScreen;
    public GameObject roomScreen;
    public GameObject friendsListButton;
    public Text uid;
    public Transform roomList;
    public Transform friendsList;
    public GameObject entryPrefab;

    List<string> roomIds = new List<string>();
    List<GameObject> roomRows = new List<GameObject>();
    List<FriendInfo> friends = new List<FriendInfo>();
    List<GameObject> friendRows = new List<GameObject>();

    void Start()
    {
        MainMenu();
    }

    /// <summary>
    /// Returning to the main menu hides the in-game HUD and drops all room rows.
    /// </summary>
    public void MainMenu()
    {
        ShowScreen(mainScreen);
        GameController.instance.hud.inGame.SetActive(false);
        ClearRoom();
        friendsListButton.SetActive(true);
    }

    public void CreateCharacter(string savePath)
    {
        UI_CharacterCreate create = GameController.instance.hud.characterCreate;
        create.savePath = savePath;
        ShowScreen(create.gameObject);
    }

    public void ReadyScreen()
    {
        ShowScreen(readyScreen);
    }

    public void Connected(bool connected)
    {
        ShowScreen(connected ? roomScreen : readyScreen);
        // Losing the connection empties the room list and brings the friends list button back.
        if (!connected)
        {
            ClearRoom();
            friendsListButton.SetActive(true);
        }
    }

    public void SetUID(string id)
    {
        uid.text = "UID: " + id;
    }

    public void PlayerJoin(PhotonPlayer player)
    {
        // Players are matched by user id; a repeat join for a known id only relabels its row, so
        // no second row is added.
        int i = roomIds.IndexOf(player.userId);
        if (i < 0)
        {
            roomIds.Add(player.userId);
            roomRows.Add(AddRow(roomList, player.name));
        }
        else
        {
            roomRows[i].GetComponentInChildren<Text>(true).text = player.name;
        }
        // Players also join while the game runs, when the menu is hidden.
        if (gameObject.activeSelf)
        {
            Connected(true);
        }
    }

    public void Disconnected(string userId)
    {
        int i = roomIds.IndexOf(userId);
        if (i >= 0)
        {
            Destroy(roomRows[i]);
            roomIds.RemoveAt(i);
            roomRows.RemoveAt(i);
        }
    }

    public void HideFriendsListButton()
    {
        friendsListButton.SetActive(false);
    }

    public void ShowFriendsList(List<FriendInfo> list)
    {
        ClearFriendsList();
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            string nick = GameController.instance.friends.Nickname(list[i].Name);
            // An empty nickname falls back to the friend's name; friends currently in a room get a
            // translated join hint appended.
            string label = nick == string.Empty ? list[i].Name : nick;
            if (list[i].IsInRoom)
            {
                label += " - " + GameController.instance.lang.Translate("Join");
            }
            friends.Add(list[i]);
            friendRows.Add(AddRow(friendsList, label));
        }
    }

    public void ClearFriendsList()
    {
        for (int i = 0; i < friendRows.Count; i++)
        {
            Destroy(friendRows[i]);
        }
        friends.Clear();
        friendRows.Clear();
    }

    public void JoinFriend(int index)
    {
        GameController.instance.sound.PlayClick();
        // Only a friend who is in a room can be joined; otherwise the click only plays its sound.
        if (friends[index].IsInRoom)
        {
            GameController.instance.networkManager.JoinFriendGame(friends[index].Room, friends[index].Name);
        }
    }

    public void RemoveFriend(int index)
    {
        GameController.instance.sound.PlayClick();
        GameController.instance.friends.RemoveFriend(friends[index].Name);
        // The row and the friend info are removed at the same index, so later rows move down one
        // index in both lists.
        Destroy(friendRows[index]);
        friends.RemoveAt(index);
        friendRows.RemoveAt(index);
    }

    void ShowScreen(GameObject screen)
    {
        gameObject.SetActive(true);
        mainScreen.SetActive(screen == mainScreen);
        readyScreen.SetActive(screen == readyScreen);
        roomScreen.SetActive(screen == roomScreen);
        UI_CharacterCreate create = GameController.instance.hud.characterCreate;
        create.gameObject.SetActive(screen == create.gameObject);
        // Every screen change also asks the ad promo to check for a menu ad.
        GameController.instance.adPromo.CheckForMenuAd();
    }

    void ClearRoom()
    {
        for (int i = 0; i < roomRows.Count; i++)
        {
            Destroy(roomRows[i]);
        }
        roomIds.Clear();
        roomRows.Clear();
    }

    GameObject AddRow(Transform list, string label)
    {
        GameObject row = Instantiate(entryPrefab);
        // Parenting with worldPositionStays false keeps the prefab's local layout inside the list.
        row.transform.SetParent(list, false);
        row.GetComponentInChildren<Text>(true).text = label;
        return row;
    }
}
