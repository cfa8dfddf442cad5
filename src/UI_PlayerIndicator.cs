/*
 * Keeps one name-labelled arrow per tracked player in two parallel lists. Each frame it places
 * every arrow on a circle around the container's centre in the direction of that player, and shows
 * it only when the player is farther away than range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Arrows pointing from the screen centre toward other players who are out of sight.
/// </summary>
public class UI_PlayerIndicator : MonoBehaviour
{
    public Transform container;
    public GameObject arrowPrefab;
    // Beyond this world distance another player is off screen.
    public float range = 12f;
    public float radius = 300f;

    List<PhotonPlayer> players = new List<PhotonPlayer>();
    List<GameObject> arrows = new List<GameObject>();

    void Update()
    {
        PlayerController me = GameController.instance.player;
        for (int i = 0; i < players.Count; i++)
        {
            PlayerController other = players[i].TagObject as PlayerController;
            // An arrow stays hidden while the local player, or the other player's controller read
            // from its TagObject, is missing.
            bool show = me != null && other != null;
            if (show)
            {
                Vector3 offset = other.Position - me.Position;
                show = offset.magnitude > range;
                // The direction is scaled to radius, so a player 20 units to the right puts the
                // arrow 300 units right of centre whatever the distance.
                arrows[i].transform.localPosition = offset.normalized * radius;
            }
            arrows[i].SetActive(show);
        }
    }

    public void Add(PhotonPlayer player)
    {
        if (players.Contains(player))
        {
            return;
        }
        GameObject arrow = Instantiate(arrowPrefab);
        arrow.transform.SetParent(container, false);
        arrow.GetComponentInChildren<Text>(true).text = player.name;
        arrow.SetActive(false);
        players.Add(player);
        arrows.Add(arrow);
    }

    public void Remove(PhotonPlayer player)
    {
        int i = players.IndexOf(player);
        if (i >= 0)
        {
            Destroy(arrows[i]);
            players.RemoveAt(i);
            arrows.RemoveAt(i);
        }
    }

    public void Reset()
    {
        for (int i = 0; i < arrows.Count; i++)
        {
            Destroy(arrows[i]);
        }
        players.Clear();
        arrows.Clear();
    }
}
