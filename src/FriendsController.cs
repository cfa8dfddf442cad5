/*
 * Keeps the character's friends as a dictionary of friend id to nickname. The dictionary is loaded
 * from an ES2 tag on Start and written back after each add, nickname update or removal. Refresh
 * asks Photon to look up the stored ids, or empties the HUD friends list when there are none.
 * Clear only opens a yes/no prompt; the saved tag and the in-memory entries are erased only in the
 * yes callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FriendsController : MonoBehaviour 
{
	Dictionary<string, string> friendss = new Dictionary<string,string>();
	
	void Start () 
	{
		Load();
	}

	public void Load()
	{
		if (ES2.Exists(Definitions.m_CharacterSavePath + "&tag=friendss"))
		{
			friendss = ES2.LoadDictionary<string, string>(Definitions.m_CharacterSavePath + "&tag=friendss");
		}
		else
			friendss.Clear();
	}

	/// <summary>
	/// Empty ids are ignored, and an id already present keeps its old nickname. A silent add saves
	/// without the Photon lookup.
	/// </summary>
	public void AddFriend(string friend, string nickname = "", bool silent = false)
	{
		if (friend ==string.Empty)
			return;

		if (!friendss.ContainsKey(friend))
		{
			friendss.Add(friend, nickname);
			Save();

			if (!silent)		
				Refresh();
		}
	}

	public void Refresh()
	{
		if (HasFriends())
			PhotonNetwork.FindFriends(Friends());	
		else
			GameController.instance.hud.menu.ClearFriendsList();
	}

	/// <summary>
	/// Unknown ids give an empty string rather than throwing.
	/// </summary>
	public string Nickname(string uid)
	{
		if (friendss.ContainsKey(uid))
			return friendss[uid].ToString();
		
		return string.Empty;
	}

	public void Clear()
	{
		GameController.instance.sound.PlayClick();
		GameController.instance.hud.yesNoPrompt.ShowPrompt(GameController.instance.lang.Translate("Clear friends list?"), DeleteFriendsList, GameController.instance.lang.Translate(Definitions.kYes), null, GameController.instance.lang.Translate(Definitions.kNo));
	}

	void DeleteFriendsList()
	{
		ES2.Delete(Definitions.m_CharacterSavePath + "&tag=friendss");
		friendss.Clear();
		Refresh();
	}

	public bool HasFriends()
	{
		return friendss.Count > 0;
	}

	public string[] Friends()
	{
		return friendss.Keys.ToArray();
	}

	public void UpdateFriend(string uid, string nick)
	{
		if (friendss.ContainsKey(uid))
		{
			friendss[uid] = nick;
			Save();
		}
	}

	public bool IsFriend(string uid)
	{
		return friendss.ContainsKey(uid);
	}

	/// <summary>
	/// Unlike Refresh, removing the last friend skips the lookup and leaves the HUD list as it is.
	/// </summary>
	public void RemoveFriend(string friend)
	{
		friendss.Remove(friend);
		Save();
		if (HasFriends())
			PhotonNetwork.FindFriends(Friends());	
	}

	void Save()
	{
		ES2.Save<string, string>(friendss, Definitions.m_CharacterSavePath + "&tag=friendss");
	}
}
