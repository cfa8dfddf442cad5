using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Status icons of the local player. A status lasts its duration, then the player is rid of it.
/// </summary>
public class UI_Status : MonoBehaviour
{
    // One icon per UnitStatus value, indexed by the value.
    public GameObject[] icons;

    Dictionary<UnitStatus, float> endTimes = new Dictionary<UnitStatus, float>();
    List<UnitStatus> expired = new List<UnitStatus>();

    void Update()
    {
        foreach (KeyValuePair<UnitStatus, float> status in endTimes)
        {
            if (Time.time >= status.Value)
            {
                expired.Add(status.Key);
            }
        }
        for (int i = 0; i < expired.Count; i++)
        {
            RemoveStatus(expired[i]);
        }
        expired.Clear();
    }

    public void AddStatus(UnitStatus status, float duration)
    {
        PlayerController player = GameController.instance.player;
        if (player == null)
        {
            return;
        }
        // A status already on only gets its time renewed, so its countdown runs once.
        if (!endTimes.ContainsKey(status))
        {
            player.Stats.AddStatus(status);
            player.StatusCountdown(status);
        }
        endTimes[status] = Time.time + duration;
        icons[(int)status].SetActive(true);
    }

    public void RemoveStatus(UnitStatus status)
    {
        if (endTimes.Remove(status))
        {
            PlayerController player = GameController.instance.player;
            if (player != null)
            {
                player.RemoveStatusCountdown(status);
            }
        }
        icons[(int)status].SetActive(false);
    }

    public void ClearStatus()
    {
        List<UnitStatus> active = new List<UnitStatus>(endTimes.Keys);
        for (int i = 0; i < active.Count; i++)
        {
            RemoveStatus(active[i]);
        }
    }

    public void Reset()
    {
        ClearStatus();
    }
}
